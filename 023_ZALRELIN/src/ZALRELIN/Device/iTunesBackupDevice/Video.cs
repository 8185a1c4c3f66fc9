using System;
using System.IO;
using Syromex.iTunes;

namespace ZALRELIN.Device.iTunesBackupDevice
{
    /// <summary>
    /// A video of the backup: a movie of the iTunes library or a camera roll video of the photo
    /// database. Its file is read where Path points.
    /// </summary>
    internal class Video : DataItem<Video.VideoRecord>, IVideo
    {
        internal class VideoRecord : DataRecord
        {
            public string title;
            public string filename;
            public string extension;
            public string path;
            public long fileSize;
        }

        private VideoFolder folder;

        public Video(VideoFolder folder, Track track)
        {
            this.folder = folder;
            Record.title = track.Name;
            Path = track.Path;
            Record.fileSize = track.Size;
        }

        public Video(IPhotoInfo photoInfo)
        {
            Record.title = photoInfo.Title;
            Path = photoInfo.Path;
            Record.fileSize = photoInfo.Size;
        }

        public string Title
        {
            get { return Record.title; }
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

        /// <summary>
        /// Neither the library nor the photo database gives a video's frame size.
        /// </summary>
        public System.Drawing.Size Resolution
        {
            get { return System.Drawing.Size.Empty; }
        }

        /// <summary>
        /// Copies the file into destStream on a pool thread; the returned task reports the end.
        /// </summary>
        public IAsyncTask Read(Stream destStream, SyncCompletedHandler completed, object userState)
        {
            ReadStreamFileAsyncTask task = new ReadStreamFileAsyncTask(this.Path, destStream, completed, null, userState);
            new ZALRELIN.Device.IOS.VoidReturnHandler(() => { task.Execute(); }).BeginInvoke((ia) => { }, completed);
            return task;
        }

        /// <summary>
        /// The file is opened read-only whatever access is asked.
        /// </summary>
        public Stream Open(FileStreamAccess access, FileOptions options)
        {
            return File.Open(this.Path, FileMode.Open, FileAccess.Read);
        }
    }
}
