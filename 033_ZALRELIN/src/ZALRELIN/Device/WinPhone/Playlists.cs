/*
 * Holds the phone's playlists and syncs them with the device. Load runs an asynchronous task that
 * clears the list, adds a Playlist for each cached MTP object of the playlist format that is an
 * MtpPlayList, and then reads each one's songs. Add by name returns the playlist with that title
 * when one exists; otherwise it creates a new playlist flagged for saving. Save runs a task that
 * saves every playlist in turn and waits for each, and only flagged playlists write to the device.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZALRELIN.Device;
using ZALRELIN.Device.MTP;

namespace ZALRELIN.Device.WinPhone
{
    class Playlists : DataItemList<Playlist, ZALRELIN.Device.IPlaylist>, IPlaylists, IMobileListSync 
    { 
        private MusicManager owner;
        /// <summary>
        /// Set to Loading while OnLoadWork runs and to Loaded after it; nothing in this class sets
        /// a failed state.
        /// </summary>
        protected SyncState syncState;

        #region ctor
        public Playlists(MusicManager owner)
        {
            this.owner = owner;
        }
        #endregion

        #region IPlaylists 成员

        public MusicManager MusicManager
        {
            get { return owner; }
        }
        #endregion

        IPlaylist IPlaylists.Find(object id)
        {
            // The id must be a string or null; any other type throws InvalidCastException.
            return Find((string)id);
        }
        #region IMobileListSync 成员

        public SyncState SyncState
        {
            get { return syncState; }
        }

        public Playlist Find(string id)
        {
            foreach (Playlist value in this)
            {
                // String equality is ordinal and case-sensitive. A null id matches a new, unsaved
                // playlist, whose Id stays null until it gets a device object.
                if (value.Id == id)
                    return value;
            }
            return null;
        }

        public MobileSyncSupports SyncSupports
        {
            get { return MobileSyncSupports.Both; }
        }

        #endregion
        public MobileSyncMethods SupportSyncMethods
        {
            // Reports incremental sync only, while PhotoManager reports full, incremental and
            // append-only.
            get
            {
                // 支持增量同步
                return MobileSyncMethods.Incremental;
            }
        }
        #region IPlaylists 成员
        /// <summary>
        ///     新建播放列表，将播放列表名赋值并保存到本地对象中。
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public IPlaylist Add(string name)
        {
            foreach (Playlist p in this)
            {
                // Titles compare ordinally and with case, so "Rock" and "rock" become two
                // playlists; an existing match is returned unchanged.
                if (p.Title == name)
                    return p;
            }
            // The name constructor flags the playlist for save. AcceptChanges is called on the
            // list here, and the device is written only by a later Save.
            Playlist result = new Playlist(this, name);
            Add(result);
            AcceptChanges();
            return result;
        }
        /// <summary>
        ///     根据设备上的MTP播放列表对象添加播放列表
        /// </summary>
        /// <param name="wpd"></param>
        /// <returns></returns>
        public IPlaylist Add(MtpPlayList wpd)
        {
            // Unlike Add by name, this makes no duplicate check and does not call AcceptChanges;
            // OnLoadWork accepts the list once all device playlists are in.
            Playlist pl = new Playlist(this, wpd);
            Add(pl);
            return pl;
        }
        #endregion

        #region IMobileListSync 成员

        /// <summary>
        /// Asynchronously write the playlist, and specified a completion callback.
        /// </summary>
        /// <param name="allCompleted">a completion callback</param>
        /// <param name="itemCompleted">-</param>
        /// <param name="userState">a user-defined state object</param>
        public IAsyncTask Save(SyncCompletedHandler allCompleted, SyncItemCompletedHandler itemCompleted, object userState)
        {
            // itemCompleted is ignored; only allCompleted hears about the batch.
            return this.Save(allCompleted, userState);
        }
        /// <summary>
        ///     实现IMobileListSync的Save接口
        /// </summary>
        /// <param name="completed">指向处理回调函数</param>
        /// <param name="userState">用户状态对象</param>
        /// <returns>异步任务状态对象</returns>
        public IAsyncTask Save(SyncCompletedHandler completed, object userState)
        {
            // The task runs OnBatchSave and reports to completed.
            AsyncTask task = new AsyncTask(
                this.OnBatchSave,
                null,
                completed,
                userState
                );
            task.Start();
            return task;
        }
        /// <summary>
        ///     依次保存所有播放列表，每个列表保存完成后再处理下一个。
        /// </summary>
        /// <param name="task"></param>
        /// <param name="userState"></param>
        /// <returns></returns>
        private bool OnBatchSave(AsyncTask task, object userState)
        {
            // Saves run one at a time: each playlist's task is started and waited on before the
            // next. Unflagged playlists finish at once, and the result is always true whatever the
            // single saves report.
            foreach (Playlist lt in this)
            {
                // No callback is passed, so the outcome of each playlist is not reported.
                IAsyncTask subTask = lt.Save(null, null);
                subTask.WaitDone();
            }
            return true;
        }
        #endregion

        #region internal
        /// <summary>
        /// Perform the loading task.
        /// </summary>
        protected bool OnLoadWork(AsyncTask task, object userState)
        {
            // 每次初始化时清空所有数据
            base.ListClear();
            // 初始化同步状态属性
            syncState = SyncState.Loading;
            // With no storage the list stays empty, yet the load still ends as Loaded and returns
            // true.
            if (owner.Device.MTPDevice.StorageMtpObjects != null && owner.Device.MTPDevice.StorageMtpObjects.Count > 0)
            {
                System.Collections.Generic.List<MtpObject> tList = owner.Device.MTPDevice.GetCacheItems();
                foreach (MtpObject tObj in tList)
                {
                    // Only objects of this MTP format are considered, and of those only
                    // MtpPlayList instances are added; others are traced and skipped.
                    if (tObj != null && tObj.FileType == MTP_File_Type.WMP_PROPERTY_VALUE_OBJECTFORMAT_ASSOCIATION_UNDEFINED)
                    {
                        System.Diagnostics.Trace.WriteLine("add Playlists name = " + tObj.Name + ",type=" + tObj.FileType);
                        MtpPlayList mpl = tObj as MtpPlayList;
                        if (mpl != null)
                            Add(mpl);
                        else
                            System.Diagnostics.Trace.WriteLine("error ============= as MtpPlayList = " + tObj.Name);
                    }
                }
            }

            // Reading each playlist's songs and accepting its changes happen under a lock on this
            // list.
            lock (this)
            {
                foreach (Playlist playlist in this)
                {
                        // iniData reads the song ids from the device into the playlist's items
                        // through the base Add, so loading flags nothing for save; each item gets
                        // a new random id.
                        playlist.iniData();    
                        playlist.AcceptChanges();    
                }
                base.AcceptChanges();
            }
            
            // 加载完成后初始化同步状态属性
            syncState = SyncState.Loaded;
            return true;
        }

        /// <summary>
        /// Asynchronously load the playlist, and specified a completion callback.
        /// </summary>
        /// <param name="callback">a completion callback</param>
        public IAsyncTask Load(SyncCompletedHandler callback, object userState)
        {
            // The task runs OnLoadWork and reports to callback.
            AsyncTask task = new AsyncTask(
                this.OnLoadWork,
                null,
                callback,
                userState
                );
            task.Start();
            return task;
        }
        #endregion

        #region IMobileListSync 成员


        /// <summary>
        /// Comes from the version kept by the DataItemList base.
        /// </summary>
        int IMobileReadSync.SyncVersion
        {
            get { return base.SyncVersion; }
        }

        #endregion

        #region IPlaylists 成员


        bool IPlaylists.Contains(IPlaylist value)
        {
            return base.Contains(value);
        }

        void IPlaylists.Clear()
        {
            base.Clear();
        }

        bool IPlaylists.Remove(IPlaylist value)
        {
            return base.Remove(value);
        }

        void IPlaylists.RemoveAt(int index)
        {
            base.RemoveAt(index);
        }

        IPlaylist IPlaylists.this[int index]
        {
            get { return base[index]; }
        }
        #endregion
    }
}
