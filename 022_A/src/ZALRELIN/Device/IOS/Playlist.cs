/*
 * Represents one device playlist as a record of its database fields plus a list of its entries,
 * and writes its pending change back to the iOS media database. GetSaveTask sets attribute flags
 * from the item state and returns a task that adds, deletes or edits the playlist according to
 * that state; Save queues the same task on the parent's write connection. When the task succeeds,
 * a newly added playlist is reread from the database under its final id, and the playlist and its
 * entries accept their changes. The database and connections are all reached through Parent, which
 * must be set first.
 */
using System;
using System.Data.SQLite;
using System.Drawing;

using ZALRELIN.Device;
using ZALRELIN.Device.IOS;

namespace ZALRELIN.Device.IOS
{
    class Playlist : DataItem<Playlist.PlaylistRecord>, IPlaylist
    {
        /// <summary>
        /// Field set mirroring a playlist row; the parameterless constructor leaves every field at
        /// its default.
        /// </summary>
        public class PlaylistRecord : DataRecord
        {
            public long id;
            public long parentid;
            public String name;
            public bool isSmart;
            public bool isFolder;
            public int playOrder;
            public byte[] smartCriteria;
            public byte[] smartInfo;
            public PlaylistKind kind;
            public DateTime addedTime;
            public DateTime modifiedTime;
            public bool shuffled;
            public bool shuffleItems;
            public long storecloudid;

            public PlaylistRecord() 
            { 

            }

            /// <summary>
            /// For a new playlist: kind Regular and both timestamps set to the local current time,
            /// with all other fields at their defaults.
            /// </summary>
            public PlaylistRecord(long id, String title)
            {
                this.id = id;
                this.name = title;
                this.kind = PlaylistKind.Regular;
                this.addedTime = DateTime.Now;
                this.modifiedTime = DateTime.Now;
            }

            /// <summary>
            /// Copies each field from the database info. Parentid and isFolder are fixed at 0 and
            /// false, and kind is Smart or Regular according to the info's Smart flag.
            /// </summary>
            public PlaylistRecord(IPlayListInfo playListInfo)
            {
                id = playListInfo.Id;
                parentid = 0;
                isFolder = false;
                name = playListInfo.Title;
                kind = playListInfo.Smart ? PlaylistKind.Smart : PlaylistKind.Regular;
                isSmart = playListInfo.Smart;
                smartCriteria = playListInfo.SmartCriteria;
                smartInfo = playListInfo.SmartInfo;
                addedTime = playListInfo.CreateTime;
                modifiedTime = playListInfo.ModifiedTime;
                playOrder = playListInfo.PlayOrder;
                shuffled = playListInfo.Shuffled;
                shuffleItems = playListInfo.ShuffleItems;
                storecloudid = playListInfo.StoreCloudId;
            }
        }

        /// <summary>
        /// Owning collection through which MediaDB, ReadConn and WriteConn are reached; it stays
        /// null until Parent is set.
        /// </summary>
        Playlists parent;
        private PlaylistItems items;
        /// <summary>
        /// Pending-operation flags exposed as Attributes; the save task clears AddNew, Deleted and
        /// Modified when it completes.
        /// </summary>
        private MediaAttributes attrs;

        /// <summary>
        /// A playlist created locally starts flagged AddNew.
        /// </summary>
        public Playlist(long id, String title)
        {
            Record = new PlaylistRecord(id, title);
            items = new PlaylistItems(this);
            attrs = MediaAttributes.AddNew;
        }

        /// <summary>
        /// A playlist read from the database starts with no attribute flags.
        /// </summary>
        public Playlist(IPlayListInfo playListInfo)
        {
            Assign(playListInfo);
            items = new PlaylistItems(this);
        }

        /// <summary>
        /// Replaces the whole record, so any field set locally, such as a changed title, is
        /// overwritten by the info's values.
        /// </summary>
        public void Assign(IPlayListInfo playListInfo)
        {
            Record = new PlaylistRecord(playListInfo);
        }

        /// <summary>
        /// Requires Parent, since the task is queued on its write connection with delayed commit.
        /// </summary>
        public IAsyncTask Save(SyncItemCompletedHandler callback, object userState)
        {
            AsyncTask task = GetSaveTask(callback, userState);
            parent.WriteConn.AddTaskDelayCommit(task);

            return task;
        }

        /// <summary>
        /// Only sets flags and builds the task; the database work happens when the task executes.
        /// </summary>
        public AsyncTask GetSaveTask(SyncItemCompletedHandler callback, object userState)
        {
            switch (ItemState)
            {
                case DataItemState.AddNew:
                    attrs |= MediaAttributes.Modified;
                    break;
                case DataItemState.Deleted:
                    attrs |= MediaAttributes.Deleted;
                    break;
                case DataItemState.Modified:
                    attrs |= MediaAttributes.Modified;
                    break;
            }

            SavePlayListAsyncTask task = new SavePlayListAsyncTask(this,
                callback, userState);

            return task;
        }



        /// <summary>
        /// Passes no completion handler to the base; the item callback is raised from OnComplete
        /// instead.
        /// </summary>
        class SavePlayListAsyncTask : AsyncExecuteTask
        {
            SyncItemCompletedHandler callback;

            Playlist playlist;
            SyncItemAction action;

            public SavePlayListAsyncTask(Playlist playlist,
                SyncItemCompletedHandler callback, object userState)
                : base(playlist, userState, null)
            {
                if (playlist == null)
                    throw new ArgumentNullException("playlist");

                this.playlist = playlist;
                this.callback = callback;
            }

            protected override void OnExecute()
            {
                IMediaDB mediaDB = playlist.MediaDB;

                // An Unchanged playlist completes at once with no database call.
                switch (playlist.ItemState)
                {
                    case DataItemState.AddNew:
                        AddAction(mediaDB, this);
                        this.action = SyncItemAction.Add;
                        break;
                    case DataItemState.Deleted:
                        DeleteAction(mediaDB, this);
                        this.action = SyncItemAction.Remove;
                        break;
                    case DataItemState.Modified:
                        this.action = SyncItemAction.Update;
                        ModifiedAction(mediaDB, this);
                        break;
                    case DataItemState.Unchanged:
                        FireComplete();
                        break;
                }
            }

            /// <summary>
            /// Clears the pending flags whatever the result; changes are accepted only on success.
            /// </summary>
            protected override void OnComplete(EventArgs e)
            {
                playlist.attrs &= ~(MediaAttributes.AddNew |
                    MediaAttributes.Deleted | MediaAttributes.Modified);

                if (SyncResult == SyncResult.Success)
                {
                    // A playlist still marked AddNew is finished in the database. The info read
                    // back under the new id then replaces the record, so Id takes the database's
                    // value.
                    if (playlist.ItemState == DataItemState.AddNew)
                    {
                        IMediaDB mediaDB = playlist.MediaDB;

                        long newId;
                        mediaDB.EndAddPlaylist(playlist.Id, out newId);

                        IPlayListInfo listInfo = mediaDB.GetPlaylist(newId);
                        if (listInfo != null)
                            playlist.Assign(listInfo);
                    }

                    playlist.Items.AcceptChanges();
                    playlist.AcceptChanges();
                }

                if (callback != null)
                    callback(playlist, new SyncItemCompletedEventArgs(userState,
                        playlist, SyncResult, 0, errorText, action));

                base.OnComplete(e);
            }

            /// <summary>
            /// Looks up the playlist by its current id and creates it only when absent. If the task
            /// has already completed by then, the add is finished at once and the playlist is
            /// reread under its new id.
            /// </summary>
            private void AddAction(IMediaDB mediaDB, IProgress progress)
            {
                IPlayListInfo playList = mediaDB.GetPlaylist(playlist.Id);
                if (playList == null)
                    mediaDB.AddPlaylist(playlist.Id, playlist.Title, out playList, progress);

                if (IsCompleted)
                {
                    long newId;
                    mediaDB.EndAddPlaylist(playlist.Id, out newId);
                    playList = mediaDB.GetPlaylist(newId);
                }

                // Every entry, not just changed ones, is added under the playlist's database id,
                // each with its own fresh progress object.
                foreach (PlaylistItem item in playlist.Items)
                    mediaDB.AddMediaToPlaylist(playList.Id, item.MediaId,
                         new ZALRELIN.Device.IOS.Progress());

                playlist.Assign(playList);
            }

            private void DeleteAction(IMediaDB mediaDB, IProgress progress)
            {
                // An id of 0 means there is no database row to delete, so the task completes
                // without a call.
                if (playlist.Id == 0)
                {
                    progress.FireComplete();
                    return;
                }

                mediaDB.DeletePlaylist(playlist.Id, progress);
            }

            private void ModifiedAction(IMediaDB mediaDB, IProgress progress)
            {
                Progress itemProgress = new Progress();
                PlaylistItem[] playItems = playlist.items.GetChanges();

                // One step for the title edit plus one per changed entry; with three changed
                // entries there are four steps.
                StepsProgress steps = new StepsProgress(progress,
                    playItems.Length + 1);

                mediaDB.EditPlaylist(playlist.Id, playlist.Title, steps);

                foreach (PlaylistItem item in playItems)
                {
                    switch (item.ItemState)
                    {
                        case DataItemState.Deleted:
                            mediaDB.RemoveMediaFromPlaylist(playlist.Id, item.MediaId, steps);
                            break;
                        case DataItemState.AddNew:
                            mediaDB.AddMediaToPlaylist(playlist.Id, item.MediaId, steps);
                            break;
                        case DataItemState.Modified:
                            // itunesdb change item to file order, so must remove
                            // and insert item in playlist

                            steps.OnProgress(20);
                            // Removal uses the media id from the original record and insertion the
                            // current one, so an entry whose media id changed is moved. Both calls
                            // share one separate progress object while the steps progress is
                            // advanced by hand.
                            mediaDB.RemoveMediaFromPlaylist(playlist.Id, item.OriginalRecord.mediaid, itemProgress);

                            steps.OnProgress(60);
                            mediaDB.AddMediaToPlaylist(playlist.Id, item.MediaId, itemProgress);

                            steps.FireComplete();
                            break;
                        default:
                            steps.FireComplete();
                            break;
                    }
                }
            }
        }

        public long Id { get { return Record.id; } }

        object IObjectIdKeyDataItem.Id { get { return Record.id; } }

        public String Title
        {
            get { return Record.name; }
            set { Record.name = value; }
        }

        public MediaFolderCategory Category
        {
            get { return MediaFolderCategory.Playlist; }
        }

        public PlaylistItems Items
        {
            get { return items; }
        }

        IPlaylistItems IPlaylist.Items
        {
            get { return Items; }
        }

        /// <summary>
        /// No thumbnail is produced; the method returns null.
        /// </summary>
        public IAsyncTask GetThumbnail(IFileConsumer storage, 
            Size resolution, SyncCompletedHandler completed, 
            object userState)
        {
            return null;
        }

        public PlaylistKind Kind
        {
            get { return Record.kind; }
        }

        public MediaAttributes Attributes
        {
            get { return attrs; }
        }

        internal Playlists Parent
        {
            get { return parent; }
            set { parent = value; }
        }

        public IMediaDB MediaDB
        {
            get { return parent.MediaDB; }
        }

        public IAsyncTaskScheduler ReadConn
        {
            get { return parent.ReadConn; }
        }

        public Transaction WriteConn
        {
            get { return parent.WriteConn; }
        }

        public bool IsSmart { get { return Record.isSmart; } }
        public byte[] SmartCriteria { get { return Record.smartCriteria; } }
        public byte[] SmartInfo { get { return Record.smartInfo; } }
        public DateTime AddedTime { get { return Record.addedTime; } }
        public DateTime ModifiedTime { get { return Record.modifiedTime; } }
        public object ParentId { get { return Record.parentid; } }
        public Boolean IsFolder { get { return Record.isFolder; } }
        public int PlayOrder { get { return Record.playOrder; } }
        public Boolean Shuffled { get { return Record.shuffled; } }
        public Boolean ShuffleItems { get { return Record.shuffleItems; } }
        /// <summary>
        /// True when the record carries a store cloud id greater than zero.
        /// </summary>
        public Boolean IsAppleMusic { get { return Record.storecloudid > 0; } } 
    }
}
