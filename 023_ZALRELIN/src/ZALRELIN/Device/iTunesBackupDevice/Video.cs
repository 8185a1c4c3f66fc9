using System;
using System.Drawing;
using System.IO;
using Syromex.iTunes;
using ZALRELIN.Common;

namespace ZALRELIN.Device.iTunesBackupDevice
{
    /// <summary>
    /// A video of the backup: a movie of the iTunes library or a camera roll video of the photo
    /// database. Its file is read where Path points; a backup is not written to.
    /// </summary>
    internal class Video : DataItem<Video.VideoRecord>, IVideo
    {
        internal class VideoRecord : DataRecord
        {
            public long id;
            public string title;
            public string filename;
            public string extension;
            public string path;
            public double duration;
            public long fileSize;
            public DateTime addedTime;
            public DateTime modifiedTime;
            public string album;
            public string artist;
            public string genre;
            public int year;
            public MediaCategoryType category;
        }

        /// <summary>
        /// A movie of the library (its length in milliseconds there).
        /// </summary>
        public Video(VideoFolder folder, Track track)
        {
            Record.id = track.Id;
            Record.title = track.Name;
            Path = track.Path;
            Record.duration = track.TotalTime / 1000;
            Record.fileSize = track.Size;
            Record.addedTime = track.DateAdded;
            Record.modifiedTime = track.DateModified;
            Record.album = track.Album;
            Record.artist = track.Artist;
            Record.genre = track.Genre;
            Record.year = track.Year;
            Record.category = MediaCategoryType.VideoMovie;
        }

        /// <summary>
        /// A camera roll video.
        /// </summary>
        public Video(IPhotoInfo photoInfo)
        {
            Record.id = photoInfo.Id;
            Record.title = photoInfo.Title;
            Path = photoInfo.Path;
            Record.fileSize = photoInfo.Size;
            Record.addedTime = photoInfo.CreateTime;
            Record.modifiedTime = photoInfo.CreateTime;
            Record.category = MediaCategoryType.Camera;
        }

        object IObjectIdKeyDataItem.Id
        {
            get { return Record.id; }
        }

        public string Title
        {
            get { return Record.title; }
            set { Record.title = value; }
        }

        public string FileName
        {
            get { return Record.filename; }
        }

        /// <summary>
        /// Setting the path also sets the file name and the extension (without its dot).
        /// </summary>
        public string Path
        {
            get { return Record.path; }
            set
            {
                Record.path = value;
                Record.filename = System.IO.Path.GetFileName(value);
                Record.extension = System.IO.Path.GetExtension(value).TrimStart('.');
            }
        }

        public string Extension
        {
            get { return Record.extension; }
        }

        public long Size
        {
            get { return Record.fileSize; }
        }

        public DateTime AddedTime
        {
            get { return Record.addedTime; }
        }

        public DateTime ModifiedTime
        {
            get { return Record.modifiedTime; }
        }

        public double Duration
        {
            get { return Record.duration; }
        }

        public string Artist
        {
            get { return Record.artist; }
        }

        public string Album
        {
            get { return Record.album; }
        }

        public string Genre
        {
            get { return Record.genre; }
        }

        public int Year
        {
            get { return Record.year; }
        }

        public MediaCategoryType Category
        {
            get { return Record.category; }
        }

        public MediaType MediaType
        {
            get { return MediaType.Video; }
        }

        public string MimeType
        {
            get { return MimeTypes.MimeTypeByFileName(Record.filename); }
        }

        public StoreMedium StoreMedium
        {
            get { return StoreMedium.Device; }
        }

        public MediaAttributes Attributes
        {
            get { return MediaAttributes.Readable; }
        }

        /// <summary>
        /// Neither the library nor the photo database gives a video's frame size.
        /// </summary>
        public Size Resolution
        {
            get { return System.Drawing.Size.Empty; }
        }

        /// <summary>
        /// The file is opened read-only whatever access is asked.
        /// </summary>
        public Stream Open(FileStreamAccess access, FileOptions options)
        {
            return File.Open(this.Path, FileMode.Open, FileAccess.Read);
        }

        public IAsyncTask Get(IFileConsumer storage, SyncCompletedHandler completed, object userState)
        {
            return FileManager.CopyFile(this.Path, storage, completed, userState);
        }

        public IAsyncTask Put(IFileProvider source, SyncCompletedHandler completed, object userState)
        {
            throw new NotSupportedException();
        }

        public IAsyncTask GetThumbnail(IFileConsumer storage, Size resolution, SyncCompletedHandler completed, object userState)
        {
            return null;
        }

        public IAsyncTask SetThumbnail(IFileProvider source, SyncCompletedHandler completed, object userState)
        {
            throw new NotSupportedException();
        }

        public void Delete()
        {
            throw new NotSupportedException();
        }

        public IAsyncTask Save(SyncItemCompletedHandler callback, object userState)
        {
            throw new NotSupportedException();
        }
    }
}
