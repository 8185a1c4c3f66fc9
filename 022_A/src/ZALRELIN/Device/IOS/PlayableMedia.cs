using System;

namespace ZALRELIN.Device.IOS
{
    /// <summary>
    /// One item of the player's media library. An item read from the database keeps the database
    /// media behind it; an item added from the desktop has only its file name and category until
    /// its save uploads it and reloads it from the database.
    /// </summary>
    internal class PlayableMedia : DataItem<PlayableMedia.MediaRecord>, IPlayableMedia
    {
        public class MediaRecord : DataRecord
        {
            public long id;
            public string name;
            public string filename;
            public string path;
            public long filesize;
            public MediaCategoryType category;
            internal Media media;

            public MediaRecord()
            {
            }

            public MediaRecord(Media media)
            {
                this.id = media.Id;
                this.name = media.Name;
                this.path = media.Path;
                this.filename = System.IO.Path.GetFileName(media.Path);
                this.filesize = media.FileSize;
                this.category = IOSMediaManager.DBCategoryToCategory(media.Category);
                this.media = media;
            }
        }

        private PlayableMediaList parent;
        private MediaAttribute attrs;

        public PlayableMedia(Media media)
        {
            Record = new MediaRecord(media);
        }

        /// <summary>
        /// An item for a desktop file, for example "C:\a\song.mp3" gives the name "song".
        /// </summary>
        public PlayableMedia(string fileName, MediaCategoryType category)
        {
            Record.name = System.IO.Path.GetFileNameWithoutExtension(fileName);
            Record.filename = System.IO.Path.GetFileName(fileName);
            Record.path = fileName;
            Record.category = category;
        }

        /// <summary>
        /// Takes the id the database reserved for this item.
        /// </summary>
        public void Assign(long id)
        {
            Record.id = id;
        }

        public long Id
        {
            get { return Record.id; }
        }

        object IPlayableMedia.Id
        {
            get { return Record.id; }
        }

        public string Title
        {
            get { return Record.name; }
        }

        public string FileName
        {
            get { return Record.filename; }
        }

        public string Path
        {
            get { return Record.path; }
        }

        public long Size
        {
            get { return Record.filesize; }
        }

        public MediaCategoryType Category
        {
            get { return Record.category; }
        }

        public double Duration
        {
            get { return Record.media != null ? Record.media.Duration / 1000 : 0; }
        }

        public string Artist
        {
            get { return Record.media != null ? Record.media.Artist : null; }
        }

        public string Album
        {
            get { return Record.media != null ? Record.media.Album : null; }
        }

        public string Genre
        {
            get { return Record.media != null ? Record.media.Genre : null; }
        }

        public int Year
        {
            get { return Record.media != null ? Record.media.Year : 0; }
        }

        public MediaAttribute Attributes
        {
            get { return attrs; }
            set { attrs = value; }
        }

        internal PlayableMediaList Parent
        {
            get { return parent; }
            set { parent = value; }
        }

        public AsyncTask GetSaveTask(SyncItemCompletedHandler callback, object userState)
        {
            return new SaveAsyncTask(this, callback, userState);
        }

        /// <summary>
        /// Writes the item's pending change to the database: a deleted item is removed from the
        /// player, a modified one is written back. A new item has no file to upload from here and
        /// is left as it is.
        /// </summary>
        private class SaveAsyncTask : AsyncExecuteTask
        {
            private PlayableMedia media;
            private SyncItemCompletedHandler itemComplete;
            private SyncItemAction action;

            public SaveAsyncTask(PlayableMedia media, SyncItemCompletedHandler complete, object userState)
                : base(userState)
            {
                this.media = media;
                this.itemComplete = complete;
            }

            protected override void OnExecute()
            {
                base.SyncResult = SyncResult.Success;
                IMediaDB db = media.Parent.MediaManager.MediaDB;
                db.SuspendSync();
                try
                {
                    switch (media.ItemState)
                    {
                        case DataItemState.Deleted:
                            if (media.Id != 0 && !db.DeleteMedia(media.Id, this))
                            {
                                errorText = "Delete Media Error";
                                syncResult = SyncResult.Failed;
                            }
                            action = SyncItemAction.Delete;
                            break;
                        case DataItemState.Modified:
                            if (media.Record.media != null && !db.EditMedia(media.Record.media, this))
                            {
                                errorText = "Edit Media Error";
                                syncResult = SyncResult.Failed;
                            }
                            action = SyncItemAction.Change;
                            break;
                    }
                }
                finally
                {
                    db.PerformSync();
                }
                FireComplete();
            }

            protected override void OnComplete(EventArgs e)
            {
                if (IsSuccess)
                {
                    media.AcceptChanges();
                }
                if (itemComplete != null)
                {
                    itemComplete(this, new SyncItemCompletedEventArgs(AsyncState, this, syncResult, 0, errorText, action));
                }
                base.OnComplete(e);
            }
        }
    }
}
