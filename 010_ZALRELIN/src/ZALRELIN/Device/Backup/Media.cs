/*
 * Builds the backup-side media object hierarchy on DeviceObject. FileMedia holds file identity,
 * size, timestamps and thumbnail handling, and routes content transfers to its FileManager. Media
 * adds a category, and PlayableMedia adds duration, artist, album, genre, year and an Int64 id.
 * Each level's Assign calls its base first and then copies what its source interface exposes, so
 * one call on a PlayableMedia fills all three levels. The record stores times in UTC, and the
 * public time properties convert them to local time.
 */
using System;
using System.IO;

using ZALRELIN.Common;
using ZALRELIN.Device;
using ZALRELIN.Device.Backup;
using ZALRELIN.Device.Backup.Serialization;
using ZALRELIN.Device.Backup.Archive;

namespace ZALRELIN.Device.Backup
{
    abstract class FileMedia<T> : DeviceObject<T>
        where T : FileMediaRecord, new()
    {
        /// <summary>
        /// Supplied by each concrete subclass; Open, Get, Put, the thumbnail path lookup and
        /// SetThumbnail all go through it.
        /// </summary>
        public abstract FileManager FileManager
        { get; }

        /// <summary>
        /// New items start with a fixed attribute set and the Music store medium; the string
        /// constructor and the derived parameterless constructors build on this.
        /// </summary>
        public FileMedia()
        {
            Record.Attributes = MediaAttributes.UserProps
                | MediaAttributes.Played
                | MediaAttributes.Added
                | MediaAttributes.SyncFlag; // 0x187;
            Record.StoreMedium = StoreMedium.Music;
        }

        /// <summary>
        /// Wraps an existing record without applying the defaults of the parameterless constructor.
        /// </summary>
        public FileMedia(T record)
            : base(record)
        {
        }

        public FileMedia(string fullName)
            : this()
        {
            // Path parts are split with UnixPath. For "Music/a/Song.mp3", Title becomes "Song",
            // FileName "Song.mp3" and Extension "mp3", and the media and MIME types are looked up
            // from "mp3". An empty name leaves these fields unset, but the times below are still
            // stamped.
            if (!string.IsNullOrEmpty(fullName))
            {
                Record.Title = UnixPath.GetFileNameWithoutExtension(fullName);
                Record.FileName = UnixPath.GetFileName(fullName);
                string ext = Record.Extension = UnixPath.GetExtensionWithoutDot(fullName);
                Record.Path = fullName;
                Record.MediaType = MediaTypeHelper.MediaTypeByExtension(ext);
                Record.MimeType = MimeTypes.MimeTypeByExtension(ext);
            }

            // Added and modified times both start as the current time converted to UTC.
            Record.ModifiedTime = Record.AddedTime = Util.LocalToUtc(DateTime.Now);
        }

        /// <summary>
        /// Size and media type are always overwritten from the source, but title, file name and
        /// extension are filled only while still empty. Source times are treated as local and
        /// converted to UTC, and default times are skipped.
        /// </summary>
        public override void Assign(Object source)
        {
            base.Assign(source);
            IFileMedia filemediaSource = source as IFileMedia;
            if (filemediaSource != null)
            {
                Record.Size = filemediaSource.Size;
                Record.MediaType = filemediaSource.MediaType;
                if (string.IsNullOrEmpty(Title))
                {
                    Record.Title = filemediaSource.Title;
                }

                if (string.IsNullOrEmpty(FileName))
                {
                    Record.FileName = filemediaSource.FileName;
                }

                if (string.IsNullOrEmpty(Extension))
                {
                    Record.Extension = filemediaSource.Extension;
                }

                if (filemediaSource.AddedTime != default(DateTime))
                {
                    Record.AddedTime = Util.LocalToUtc(filemediaSource.AddedTime);
                }

                if (filemediaSource.ModifiedTime != default(DateTime))
                {
                    Record.ModifiedTime = Util.LocalToUtc(filemediaSource.ModifiedTime);
                }
            }
        }

        public Stream Open(FileStreamAccess mode, FileOptions options)
        {
            return FileManager.Open(this.Path, mode, options);
        }
        #region IFileMedia Members
        public IAsyncTask Get(IFileConsumer storage, SyncCompletedHandler completed, Object userState)
        {
            return FileManager.GetFile(Path, storage, completed, userState);
        }

        /// <summary>
        /// Size and times are written to the record before the upload is queued, so they are set
        /// even if the copy later fails or is cancelled. The times pass through the local-to-UTC
        /// property setters.
        /// </summary>
        public IAsyncTask Put(IFileProvider source, SyncCompletedHandler completed, Object userState)
        {
            Record.Size = source.Length;

            if (source is IFileInfo)
            {
                IFileInfo fileInfo = (IFileInfo)source;
                DateTime datetime = fileInfo.CreationTime;
                if (datetime != default(DateTime))
                { AddedTime = datetime; }

                datetime = fileInfo.LastWriteTime;
                if (datetime != default(DateTime))
                { ModifiedTime = datetime; }
            }

            return FileManager.PutFile(this.Path, source, completed, userState);
        }

        public IAsyncTask GetThumbnail(IFileConsumer storage, System.Drawing.Size resolution,
           SyncCompletedHandler completed, Object userState)
        {
            // Started directly with Start rather than through the FileManager's scheduler.
            AsyncTask task = AsyncTask.NewTask<IFileConsumer, System.Drawing.Size>(string.Empty, DoGetThumbnail, storage, resolution, completed, userState);
            task.Start();
            return task;
        }

        private bool DoGetThumbnail(AsyncTask task, IFileConsumer storage, System.Drawing.Size resolution)
        {
            // Embedded thumbnail bytes take priority. Otherwise the file at ThumbnailPath is
            // fetched from the archive. With neither, the result is false.
            byte[] thumbnailData = Record.Thumbnail;
            bool ret = false;
            if (thumbnailData != null && thumbnailData.Length > 0)
            {
                ret = true;
                using (Stream outStream = (Stream)storage.Create(FileOptions.SequentialScan))
                {
                    outStream.Write(thumbnailData, 0, thumbnailData.Length);
                }
            }
            else if (!string.IsNullOrEmpty(Record.ThumbnailPath))
            {
                // The nested GetFile's result becomes this task's result.
                ret = task.ExecuteTask(FileManager.GetFile(Record.ThumbnailPath, storage, null, null));
            }

            return ret;
        }

        private const String thumbnailsPath = "Thumbnails";
        public IAsyncTask SetThumbnail(IFileProvider source, SyncCompletedHandler completed, Object userState)
        {
            // The path is generated only once and reused by later calls, so each new thumbnail is
            // written to the same entry. The first two hex digits of the 32-digit GUID name choose
            // the subfolder, for example Thumbnails/3f/3f....jpg.
            if (string.IsNullOrEmpty(Record.ThumbnailPath))
            {
                string fileName = Guid.NewGuid().ToString("N") + ".jpg";
                string seed = fileName.Substring(0, 2);
                Record.ThumbnailPath = UnixPath.Combine(thumbnailsPath, seed, fileName);
            }

            return FileManager.PutFile(Record.ThumbnailPath, source, completed, userState);
        }

        /// <summary>
        /// Gets or sets a value indicating what type of media this is.
        /// </summary>
        public MediaType MediaType
        { get { return Record.MediaType; } set { Record.MediaType = value; } }

        /// <summary>
        /// Gets or sets the title of this media file.
        /// </summary>
        public string Title
        { get { return Record.Title; } set { Record.Title = value; } }

        /// <summary>
        /// Gets or sets the file name of this media file.
        /// </summary>
        public String FileName
        { get { return Record.FileName; } set { Record.FileName = value; } }

        /// <summary>
        /// Gets the path of this object.
        /// </summary>
        public string Path
        { get { return Record.Path; } }

        /// <summary>
        /// Gets or sets the file extension of the file that this object represents.
        /// </summary>
        public String Extension
        { get { return Record.Extension; } set { Record.Extension = value; } }

        /// <summary>
        /// Gets or sets the mime type of the file that this object represents.
        /// </summary>
        public String MimeType
        { get { return Record.MimeType; } set { Record.MimeType = value; } }

        /// <summary>
        /// Gets or sets the store medium of the file that this object represents.
        /// </summary>
        public StoreMedium StoreMedium
        { get { return Record.StoreMedium; } set { Record.StoreMedium = value; } }

        /// <summary>
        /// Gets the metadata attributes associated with this media file instance.
        /// </summary>
        public MediaAttributes Attributes
        { get { return Record.Attributes; } }

        /// <summary>
        /// Gets or sets the date and time that this file was added.
        /// </summary>
        public DateTime AddedTime
        {
            // Converts the stored UTC value to local time on read and converts back to UTC on
            // write.
            get { return Util.UtcToLocal(Record.AddedTime); }
            set { Record.AddedTime = Util.LocalToUtc(value); }
        }

        /// <summary>
        /// Gets or sets the date and time that this media file was last written to.
        /// </summary>
        public DateTime ModifiedTime
        {
            get { return Util.UtcToLocal(Record.ModifiedTime); }
            set { Record.ModifiedTime = Util.LocalToUtc(value); }
        }

        /// <summary>
        /// Gets the size of the file, in bytes.
        /// </summary>
        public long Size
        { get { return Record.Size; } }

        #endregion
    }
    #region Media

    /// <summary>
    /// Adds a category; Assign copies it from any IMedia source.
    /// </summary>
    abstract class Media<T> : FileMedia<T>
        where T : MediaRecord, new()
    {
        public Media()
            : base()
        {
        }

        public Media(T record)
            : base(record)
        {
        }

        public Media(string fullName)
            : base(fullName)
        {
        }

        public override void Assign(Object source)
        {
            base.Assign(source);
            IMedia mediaSource = source as IMedia;
            if (mediaSource != null)
            {
                Record.Category = mediaSource.Category;
            }
        }

        public MediaCategoryType Category
        { get { return Record.Category; } }
    }
    #endregion

    abstract class PlayableMedia<T> : Media<T>
        where T : PlayableMediaRecord, new()
    {
        public PlayableMedia()
            : base()
        {
        }

        public PlayableMedia(T record)
            : base(record)
        {
        }

        /// <summary>
        /// The category is set after the base constructor has already filled the file fields from
        /// fullName.
        /// </summary>
        public PlayableMedia(string fullName, MediaCategoryType category)
            : base(fullName)
        {
            Record.Category = category;
        }

        /// <summary>
        /// Overwrites all five playable fields from the source, empty values included, unlike the
        /// fill-if-empty fields in FileMedia.
        /// </summary>
        public override void Assign(Object source)
        {
            base.Assign(source);
            IPlayableMedia playableSource = source as IPlayableMedia;
            if (playableSource != null)
            {
                Record.Duration = playableSource.Duration;
                Record.Artist = playableSource.Artist;
                Record.Album = playableSource.Album;
                Record.Genre = playableSource.Genre;
                Record.Year = playableSource.Year;
            }
        }

        public Object Id
        {
            get { return Record.Id; }
            // The cast unboxes, so only a boxed long is accepted; other types such as a boxed int
            // throw InvalidCastException.
            set { Record.Id = (Int64)value; }
        }

        public Double Duration
        { get { return Record.Duration; } set { Record.Duration = value; } }

        public string Artist
        { get { return Record.Artist; } set { Record.Artist = value; } }

        public string Album
        { get { return Record.Album; } set { Record.Album = value; } }

        public string Genre
        { get { return Record.Genre; } set { Record.Genre = value; } }

        public Int32 Year
        { get { return Record.Year; } set { Record.Year = value; } }
    }
}
