using System;

namespace ZALRELIN.Device.IOS
{
    /// <summary>
    /// The visible playlists of the player's library. Their saves go to the device's write
    /// connection, their loads to its read connection.
    /// </summary>
    internal class Playlists : DataItemList<Playlist, IPlaylist>, IPlaylists
    {
        private IOSMediaManager owner;
        private SyncState syncState;

        public Playlists(IOSMediaManager owner)
        {
            this.owner = owner;
        }

        public IMediaDB MediaDB
        {
            get { return owner.MediaDB; }
        }

        public IAsyncTaskScheduler ReadConn
        {
            get { return owner.Device.MediaReadConn; }
        }

        public Transaction WriteConn
        {
            get { return owner.Device.MediaWriteConn; }
        }

        public MobileSyncMethods SupportSyncMethods
        {
            get { return owner.SupportSyncMethods; }
        }

        public SyncState SyncState
        {
            get { return syncState; }
        }

        /// <summary>
        /// The first playlist with this id (a boxed long), or null.
        /// </summary>
        public IPlaylist Find(object id)
        {
            foreach (Playlist playlist in this)
            {
                if (playlist.Id == (long)id)
                    return playlist;
            }
            return null;
        }

        /// <summary>
        /// A new playlist under the id the database reserves for it; it reaches the player when it
        /// is saved.
        /// </summary>
        public IPlaylist Add(string name)
        {
            long id;
            MediaDB.BeginAddPlaylist(out id);
            Playlist playlist = new Playlist(id, name);
            Add(playlist);
            return playlist;
        }

        public IAsyncTask Load(SyncCompletedHandler callback, object userState)
        {
            syncState = SyncState.Loading;
            LoadAsyncTask task = new LoadAsyncTask(this, callback, userState);
            owner.Device.MediaReadConn.Add(task);
            task.Start();
            return task;
        }

        public MobileSyncSupports SyncSupports
        {
            get { return owner.SyncSupports; }
        }

        public IAsyncTask Save(SyncCompletedHandler callback, object userState)
        {
            return Save(callback, null, userState);
        }

        /// <summary>
        /// One save task for each changed playlist, queued together with a delayed commit.
        /// </summary>
        public IAsyncTask Save(SyncCompletedHandler allCompleted, SyncItemCompletedHandler itemCompleted, object userState)
        {
            MultiAsyncTask task = new MultiAsyncTask(allCompleted, userState);
            foreach (Playlist playlist in GetChanges())
            {
                task.Add(playlist.GetSaveTask(itemCompleted, userState));
            }
            WriteConn.AddTaskDelayCommit(task);
            return task;
        }

        protected override void OnItemChanged(DataItemChangeEventArgs e)
        {
            base.OnItemChanged(e);
            if (e.Action == DataItemAction.Add || e.Action == DataItemAction.Commit)
            {
                ((Playlist)e.DataItem).Parent = this;
            }
        }

        /// <summary>
        /// Rebuilds the list from the database: every playlist that is not hidden, with its media
        /// in playlist order.
        /// </summary>
        private class LoadAsyncTask : AsyncExecuteTask
        {
            private Playlists playlists;

            public LoadAsyncTask(Playlists playlists, SyncCompletedHandler complete, object userState)
                : base(playlists, userState, complete)
            {
                this.playlists = playlists;
            }

            protected override void OnExecute()
            {
                IMediaDB mediaDB = playlists.MediaDB;
                StepsProgress steps = new StepsProgress(this, 2);
                playlists.ListClear();
                if (!mediaDB.Refresh(true, steps))
                {
                    playlists.syncState = SyncState.Error;
                    syncResult = SyncResult.Failed;
                    steps.FinalComplete();
                    return;
                }
                foreach (IPlayListInfo info in mediaDB.GetPlaylists())
                {
                    if (info.Hidden)
                        continue;
                    Playlist playlist = new Playlist(info);
                    playlists.ListAdd(playlist);
                    playlist.Parent = playlists;
                    long[] ids = mediaDB.GetPlaylistMedias(info.Id, MediaDBCategoryType.All);
                    if (ids != null)
                    {
                        for (int i = 0; i < ids.Length; i++)
                        {
                            playlist.Items.ListAdd(new PlaylistItem(playlist, ids[i], i));
                        }
                    }
                    playlist.Items.AcceptChanges();
                    playlist.AcceptChanges();
                }
                playlists.syncState = SyncState.Loaded;
                steps.FinalComplete();
            }
        }
    }
}
