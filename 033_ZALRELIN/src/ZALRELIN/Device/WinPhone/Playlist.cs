using System;
using System.Collections.Generic;
using ZALRELIN.Device;
using ZALRELIN.Device.MTP;

namespace ZALRELIN.Device.WinPhone
{
    /// <summary>
    /// One phone playlist. Id and Title come from the MTP object when one exists (Title but while a
    /// save is pending), and from the local record otherwise.
    /// </summary>
    class Playlist : DataItem<Playlist.ListRecord>, IPlaylist
    {
     
        PlaylistItems items;
        MtpPlayList wpdPlaylistObject;
        Playlists parent;
        /// <summary>
        /// Set for playlists created by name or renamed, and when items are added or removed through IPlaylistItems.
        /// OnSaveWork writes only flagged playlists.
        /// </summary>
        private bool mBneedSave=false;
        #region IObjectIdKeyDataItem 成员
        object IObjectIdKeyDataItem.Id
        {
            get { return Id; }
        }
        #endregion

        #region ctor
        public Playlist(Playlists ower)
        {
            this.parent = ower;
            this.items = new PlaylistItems(this);
      
        }
        /// <summary>
        /// Wraps an existing device playlist. It is not flagged for save, and its songs are read
        /// later by iniData.
        /// </summary>
        public Playlist(Playlists ower, MtpPlayList wpd)
        {
            this.parent = ower;
            this.items = new PlaylistItems(this);
            wpdPlaylistObject = wpd;
            this.Record.id = wpdPlaylistObject.ObjectID;
            this.Record.name =wpdPlaylistObject.Name;
            
        }
        /// <summary>
        /// A local-only playlist with a null id and no device object. It is flagged so the first
        /// save creates it on the device.
        /// </summary>
        public Playlist(Playlists ower,string name)
        {
            this.parent = ower;
            this.items = new PlaylistItems(this);
            wpdPlaylistObject = null;
            this.Record.id = null;
            this.Record.name = name;
            mBneedSave = true;
        }

        /// <summary>
        /// Precondition: the playlist must be device-backed. Each song's media id becomes a new
        /// item with a fresh random id, and items are appended to the current list, not replaced.
        /// </summary>
        public void iniData()
        {
            string filename = wpdPlaylistObject.Name;
            string FullPath = wpdPlaylistObject.FullPath;
            List<string> songs = wpdPlaylistObject.readMtpPlayList();
            foreach (string str in songs)
            {
                PlaylistItem item = new PlaylistItem(str);
                items.Add(item);
            }
            AcceptChanges();
        }
        #endregion

        #region IPlaylist 成员

        public MtpObject WpdPlaylistObject
        {
            get { return wpdPlaylistObject; }
        }
        /// <summary>
        /// Whenever a device object exists, its ObjectID takes precedence over Record.id.
        /// </summary>
        public string Id
        {
            get 
                {
                    if(wpdPlaylistObject!=null)
                        return wpdPlaylistObject.ObjectID;
                    else
                        return Record.id;
                }
                set
                {
                    Record.id = value;
                }
        }
     
        /// <summary>
        /// The device object's name takes precedence over Record.name but while a save is pending,
        /// when Record.name may hold a new name. Record.name is the name the next save writes to the
        /// device.
        /// </summary>
        public string Title
        {
            get
            {
                if (wpdPlaylistObject != null && !mBneedSave)
                    return wpdPlaylistObject.Name;
                else
                    return Record.name;
            }
            set
            {
                // 保存修改后的列表名
                Record.name = value;
                mBneedSave = true;
            }
        } 

        public PlaylistKind Kind
        {
            get {
                return PlaylistKind.Playlist;
            }
        }

        public MediaAttributes Attributes
        {
            get { return MediaAttributes.None; }         
        }

        public MediaFolderCategory Category
        {
            get { return MediaFolderCategory.Playlist; }
        }

        IPlaylistItems IPlaylist.Items
        {
            get { return items; }
        }
        public PlaylistItems Items
        {
            get { return items; }
        }
       
        #endregion

        #region IBaseFolder 成员
        /// <summary>
        /// Asynchronously get the folder or playlist associated thumbnail of the specific resolution,
        /// and specified a completion callback.
        /// </summary>
        /// <param name="storage">a thumbnail data storage interface instance</param>
        /// <param name="resolution">a thumbnail image size</param>
        /// <param name="completed">a completion callback</param>
        public IAsyncTask GetThumbnail(IFileConsumer storage, System.Drawing.Size resolution, SyncCompletedHandler completed, object userState)
        {
            throw new NotSupportedException();
        }
        #endregion

        #region Save
       

        /// <summary>
        /// 调用MtpPlayList的方法将播放列表添加到设备中，
        /// 播放列表已存在时更新其内容。
        /// </summary>
        private void AddPlayList()
        {
            // Collects media ids in the current item order. Each MediaId must be a string.
            List<string> mediaList = new List<string>();
            mediaList.Clear();
            foreach (PlaylistItem item in items)
            {
                mediaList.Add((string)item.MediaId);
            }
            // The first save creates the playlist under "/Music/Playlist" on the first storage.
            // Later saves replace its whole contents with this list, and write a changed name.
            if (wpdPlaylistObject == null)
            {
                MtpStorage sorage = parent.MusicManager.Device.MTPDevice.StorageMtpObjects[0];
                MtpFileObject mObj = parent.MusicManager.Device.MTPDevice.GetMtpFolderByPath(sorage.FullPath+ "/Music/Playlist");
                // From here on the playlist is device-backed, so Id and Title are read from this
                // object.
                wpdPlaylistObject = new MtpPlayList(parent.MusicManager.Device.MTPDevice, mObj, Record.name, null);
                wpdPlaylistObject.createPlayList(mediaList);
            }
            else
            {
                wpdPlaylistObject.updatePlayList(mediaList, Record.name != wpdPlaylistObject.Name ? Record.name : null);
            }
        }

        /// <summary>
        /// 处理异步操作。将播放列表修改后的结果同步到设备
        /// 由于一次存储操作存储的是一个播放列表，所以这里的
        /// 异步操作要求也是针对一个列表的处理。
        /// </summary>
        /// <param name="task">执行异步任务</param>
        /// <param name="userState">异步应用程序回调状态</param>
        /// <returns>音乐列表存储完成</returns>
        protected virtual bool OnSaveWork(AsyncTask task, object userState)
        {
            // Unflagged playlists finish at once with success, so a batch save only writes new or
            // edited playlists. The flag is cleared once the write is done, so a write that throws
            // leaves the playlist for the next save.
            if (mBneedSave)
            {
                AddPlayList();
                mBneedSave = false;
                AcceptChanges();
            }
            return true;
        }

        /// <summary>
        /// 异步任务完成
        /// </summary>
        /// <param name="sender">object为列表实现异步任务的实体</param>
        /// <param name="e">异步任务的状态</param>
        private void OnSaveCompleted(object sender, SyncCompletedEventArgs e)
        {
            if (e.Result == SyncResult.Succeeded)
            {
                AcceptChanges();
            }
        }

        /// <summary>
        /// 保存列表项，完成后调用CompletedCallback 
        /// </summary>
        /// <param name="callback">已完成后触发</param>
        /// <param name="userState"></param>
        /// <returns></returns>
        public IAsyncTask Save(SyncItemCompletedHandler callback, object userState)
        {
            // On success OnSaveCompleted accepts the playlist's changes.
            SyncItemAsyncTask task = new SyncItemAsyncTask(
                this.OnSaveWork,
                null,
                this.OnSaveCompleted,
                userState,
                callback,
                this
            );
            task.Start();
            return task;
        }

        #endregion

        #region IPlaylist 成员


        /// <summary>
        /// These members always throw NotSupportedException, so callers must not read them for this
        /// device.
        /// </summary>
        public bool IsSmart
        {
            get { throw new NotSupportedException(); }
        }

        public bool IsFolder
        {
            get { throw new NotSupportedException(); }
        }

        public bool Shuffled
        {
            get { throw new NotSupportedException(); }
        }

        public bool ShuffleItems
        {
            get { throw new NotSupportedException(); }
        }

        public object ParentId
        {
            get { throw new NotSupportedException(); }
        }

        public int PlayOrder
        {
            get { throw new NotSupportedException(); }
        }

        public DateTime AddedTime
        {
            get { throw new NotSupportedException(); }
        }

        public DateTime ModifiedTime
        {
            get { throw new NotSupportedException(); }
        }

        public byte[] SmartCriteria
        {
            get { throw new NotSupportedException(); }
        }

        public byte[] SmartInfo
        {
            get { throw new NotSupportedException(); }
        }
        public bool IsAppleMusic
        {
            get {
                return false;
            }
        }
        #endregion

        public bool IsNeedSave
        {
            get { return mBneedSave; }
        }

        /// <summary>
        /// Called by PlaylistItems when an item is added or removed, so the next save rewrites this playlist.
        /// </summary>
        public void setNeedSave()
        {
            mBneedSave = true;
        }
        #region class
        public class ListRecord : DataRecord
        {
            public string id;
            public string name;
        }
        #endregion
    }
}
