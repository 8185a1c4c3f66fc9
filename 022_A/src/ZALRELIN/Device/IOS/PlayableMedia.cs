using System;
using System.Drawing;
using System.IO;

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

        object IObjectIdKeyDataItem.Id
        {
            get { return Record.id; }
        }

        public string Title
        {
            get { return Record.name; }
            set { Record.name = value; }
        }

        /// <summary>
        /// Without a database media (an item added from the desktop) the type is not known yet.
        /// </summary>
        public MediaType MediaType
        {
            get { return Record.media != null ? IOSMediaManager.DBMediaTypeToMediaType(Record.media.MediaType) : MediaType.Unknown; }
        }

        public DateTime AddedTime
        {
            get { return Record.media != null ? Record.media.AddedTime : DateTime.MinValue; }
        }

        public DateTime ModifiedTime
        {
            get { return Record.media != null ? Record.media.ModifiedTime : DateTime.MinValue; }
        }

        /// <summary>
        /// Without its leading dot, for example "mp3".
        /// </summary>
        public string Extension
        {
            get { return System.IO.Path.GetExtension(Record.path).TrimStart('.'); }
        }

        public string MimeType
        {
            get { return string.Empty; }
        }

        public StoreMedium StoreMedium
        {
            get { return StoreMedium.Device; }
        }

        MediaAttributes IFileMedia.Attributes
        {
            get { return MediaAttributes.CanErase | MediaAttributes.CanRead | MediaAttributes.CanRename | MediaAttributes.CanWrite | MediaAttributes.Removable; }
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

        public IAsyncTask Save(SyncItemCompletedHandler callback, object userState)
        {
            AsyncTask task = GetSaveTask(callback, userState);
            parent.MediaManager.Device.MediaWriteConn.AddTaskDelayCommit(task);
            return task;
        }

        /// <summary>
        /// Uploads the file of an item added to the list; the item then takes the id, path and
        /// size the database gives it.
        /// </summary>
        public IAsyncTask Put(IFileProvider source, SyncCompletedHandler completed, object userState)
        {
            SaveAsyncTask task = new SaveAsyncTask(this, source, completed, userState);
            parent.MediaManager.Device.MediaWriteConn.AddTaskDelayCommit(task);
            return task;
        }

        public IAsyncTask Get(IFileConsumer storage, SyncCompletedHandler completed, object userState)
        {
            return IOSFileManager.GetFile(parent.MediaManager.Device.BaseDevice.FileSystem, Path, storage, completed, userState);
        }

        public Stream Open(FileStreamAccess access, FileOptions options)
        {
            return parent.MediaManager.Device.FileManager.Open(Path, access, options);
        }

        /// <summary>
        /// The artwork the database keeps for the item, read on the read connection.
        /// </summary>
        public IAsyncTask GetThumbnail(IFileConsumer storage, Size resolution, SyncCompletedHandler completed, object userState)
        {
            AsyncTask task = AsyncTask.NewTask(string.Empty, t => parent.MediaManager.MediaDB.ReadArtwork(Id, storage, resolution.Height, resolution.Width, Progress.Empty), completed, userState);
            ((IAsyncTaskScheduler)parent.MediaManager.Device.MediaReadConn).Add(task);
            task.Start();
            return task;
        }

        public IAsyncTask SetThumbnail(IFileProvider source, SyncCompletedHandler completed, object userState)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Writes the item's pending change to the database: a deleted item is removed from the
        /// player, a modified one is written back, a new one is uploaded from the source that Put
        /// gives (a new item saved without Put is left as it is).
        /// </summary>
        private class SaveAsyncTask : AsyncExecuteTask
        {
            private PlayableMedia media;
            private IFileProvider source;
            private SyncItemCompletedHandler itemComplete;
            private SyncItemAction action;

            public SaveAsyncTask(PlayableMedia media, IFileProvider source, SyncCompletedHandler completed, object userState)
                : base(media, userState, completed)
            {
                this.media = media;
                this.source = source;
            }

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
                        case DataItemState.Added:
                            if (source != null && !db.UploadMedia(media.Id, media.Title, media.FileName, media.Path, source, IOSMediaManager.CategoryToDBCategory(media.Category), this))
                            {
                                errorText = "Upload Media Error";
                                syncResult = SyncResult.Failed;
                            }
                            action = SyncItemAction.Add;
                            break;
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
                    if (source != null && media.ItemState == DataItemState.Added)
                    {
                        IMediaDB db = media.Parent.MediaManager.MediaDB;
                        long mediaId;
                        db.EndAddMedia(media.Id, IOSMediaManager.CategoryToDBCategory(media.Category), out mediaId);
                        Media stored = db.GetMedia(mediaId);
                        if (stored != null)
                            media.Record = new MediaRecord(stored);
                    }
                    media.AcceptChanges();
                }
                if (itemComplete != null)
                {
                    itemComplete(this, new SyncItemCompletedEventArgs(AsyncState, media, syncResult, 0, errorText, action));
                }
                base.OnComplete(e);
            }
        }
    }
}
