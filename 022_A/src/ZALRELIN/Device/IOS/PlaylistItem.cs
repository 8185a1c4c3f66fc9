/*
 * Represents one entry of a device playlist, tied to a media id, and saves that entry into the iOS
 * media database. GetSaveTask sets attribute flags and returns a task whose action follows the
 * owning playlist's state unless the entry itself is deleted. The task then adds the media to the
 * playlist, removes it, or removes and re-adds it. On success the entry accepts its changes, and
 * the callback receives the entry together with its playlist.
 */
using System;

using ZALRELIN.Device;

namespace ZALRELIN.Device.IOS
{
    class PlaylistItem : DataItem<PlaylistItem.ItemRecord>, IPlaylistItem
    {
        /// <summary>
        /// Row fields for an entry: its id, its position and the media it points at.
        /// </summary>
        public class ItemRecord : DataRecord
        {
            public long id;
            public int order;
            public long mediaid;

            public ItemRecord()
            {

            }

            public ItemRecord(long id, long mediaid, int order)
            {
                this.id = id;
                this.mediaid = mediaid;
                this.order = order;
            }
        }

        private Playlist parent;
        private IPlayableMedia music;
        private MediaAttributes attrs;

        /// <summary>
        /// The record id is set to the media id too, so Id and MediaId hold the same value for
        /// entries built here.
        /// </summary>
        public PlaylistItem(Playlist parent, long mediaId, int order)
        {
            this.parent = parent;
            Record = new ItemRecord(mediaId, mediaId, order);
        }

        public PlaylistItem(Playlist parent, long mediaId)
            : this(parent, mediaId, 0)
        { }

        /// <summary>
        /// Queued on the owning playlist's write connection with delayed commit, so the playlist
        /// must have a Parent.
        /// </summary>
        public IAsyncTask Save(SyncItemCompletedHandler callback, object userState)
        {
            AsyncTask task = GetSaveTask(callback, userState);
            parent.WriteConn.AddTaskDelayCommit(task);

            return task;
        }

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

            SavePlayListAsyncTask task = new SavePlayListAsyncTask(parent, this,
                callback, userState);

            return task;
        }

        /// <summary>
        /// Passes the playlist, not the entry, to the base along with no completion handler; the
        /// item callback is raised from OnComplete.
        /// </summary>
        class SavePlayListAsyncTask : AsyncExecuteTask
        {
            SyncItemCompletedHandler callback;

            Playlist playlist;
            PlaylistItem playlistItem;
            SyncItemAction action;

            public SavePlayListAsyncTask(Playlist playlist, PlaylistItem playlistItem,
                SyncItemCompletedHandler callback, object userState)
                : base(playlist, userState, null)
            {
                if (playlist == null)
                    throw new ArgumentNullException("playlist");

                this.playlist = playlist;
                this.playlistItem = playlistItem;
                this.callback = callback;
            }

            /// <summary>
            /// The branch is chosen by the owning playlist's state, unless this entry is deleted, so
            /// the entry is added, removed or moved according to what the playlist is doing.
            /// </summary>
            protected override void OnExecute()
            {
                IMediaDB mediaDB = playlist.MediaDB;

                switch (playlistItem.ItemState == DataItemState.Deleted ? DataItemState.Deleted : playlist.ItemState)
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
            /// Pending flags are cleared on any result; only the entry, not the playlist, accepts
            /// its changes on success.
            /// </summary>
            protected override void OnComplete(EventArgs e)
            {
                playlistItem.attrs &= ~(MediaAttributes.AddNew |
                    MediaAttributes.Deleted | MediaAttributes.Modified);

                if (SyncResult == SyncResult.Success)
                {
                    playlistItem.AcceptChanges();
                }

                if (callback != null)
                    callback(playlistItem, new SyncItemCompletedEventArgs(userState,
                        playlist, SyncResult, 0, errorText, action));

                base.OnComplete(e);
            }

            /// <summary>
            /// Reads the playlist back by its id, adds this entry's media to it, then refreshes the
            /// playlist's record from that info.
            /// </summary>
            private void AddAction(IMediaDB mediaDB, IProgress progress)
            {
                IPlayListInfo playList = mediaDB.GetPlaylist(playlist.Id);

                mediaDB.AddMediaToPlaylist(playList.Id, playlistItem.MediaId, progress);

                playlist.Assign(playList);
            }

            private void DeleteAction(IMediaDB mediaDB, IProgress progress)
            {
                // A playlist id of 0 has no database row, so nothing is removed and the task
                // completes.
                if (playlist.Id == 0)
                {
                    progress.FireComplete();
                    return;
                }

                mediaDB.RemoveMediaFromPlaylist(playlist.Id, playlistItem.MediaId, progress);
            }

            private void ModifiedAction(IMediaDB mediaDB, IProgress progress)
            {
                // Two steps: one before removing the media named in the original record and one
                // before adding the current media, which moves an entry whose media id changed.
                StepsProgress steps = new StepsProgress(progress, 2);
                // change item to file order, so must remove and insert item in playlist

                steps.PerformStep();
                mediaDB.RemoveMediaFromPlaylist(playlist.Id, playlistItem.OriginalRecord.mediaid, steps);

                steps.PerformStep();
                mediaDB.AddMediaToPlaylist(playlist.Id, playlistItem.MediaId, steps);

                steps.FireComplete();
            }
        }

        object IObjectIdKeyDataItem.Id { get { return Record.id; } }

        public long Id { get { return Record.id; } }
        public long MediaId { get { return Record.mediaid; } }
        object IPlaylistItem.MediaId { get { return Record.mediaid; } }

        public int Order
        {
            get { return Record.order; }
            set { Record.order = value; }
        }

        public bool Checked { get; set; }

        /// <summary>
        /// Holds whatever media object is assigned; nothing here fills it.
        /// </summary>
        public IPlayableMedia Media
        {
            get { return music; }
            set { music = value; }
        }
    }
}
