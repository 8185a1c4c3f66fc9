/*
 * Wraps one video file on the device as an IVideo. The constructor copies the file's name, path,
 * size and write time into a MovieRecord, and the properties read that record back. Reading,
 * writing and streaming the content go through the shared FileManager, always keyed by the
 * record's path, so the path set at construction decides which file Get, Put and Open touch.
 * Metadata the record does not hold comes back as fixed values such as empty strings, zero or
 * Size.Empty.
 */
using System;
using System.Drawing;
using System.IO;
using ZALRELIN.Device;

namespace ZALRELIN.Device.Symbian
{
    internal class Movie : DataItem<Movie.MovieRecord>, IVideo
    {
        private IVideoFolder folder;
        private FileManager fileManager;

        public Movie(IVideoFolder folder, FileManager fileManager,
            IDeviceFileInfo fileInfo)
        {
            this.folder = folder;
            this.fileManager = fileManager;

            // The record must be filled before any property is read, because every getter below
            // returns values that FromFileInfo sets.
            this.Record.FromFileInfo(fileInfo);
        }

        public IAsyncTask Get(IFileConsumer destStream, SyncCompletedHandler completed, object userState)
        {
            // The file manager does the transfer and receives the path along with the caller's
            // callback and state.
            return fileManager.GetFile(this.Path, destStream, completed, userState);
        }

		public IAsyncTask Put(IFileProvider destStream, SyncCompletedHandler completed, object userState)
        {
            return fileManager.PutFile(this.Path, destStream, completed, userState);
        }

        public IAsyncTask GetThumbnail(IFileConsumer destStream, Size resolution, SyncCompletedHandler completed, object userState)
        {
            return new DummyAsyncTask(false, completed, userState);
        }

        public IAsyncTask SetThumbnail(IFileProvider sourceStream, SyncCompletedHandler completed, object userState)
        {
            throw new NotSupportedException();
        }

        public IVideoFolder Folder
        {
            get { return this.folder; }
        }

        public string Title
        {
            get { return this.Record.name; }
            // Setting Title changes only the in-memory record name; FileName and Path keep their
            // values.
            set { this.Record.name = value; }
        }

        public string FileName
        {
            get { return this.Record.filename; }
        }

        public string Extension
        {
            get { return this.Record.extension; }
        }

        public String Path
        {
            get { return this.Record.path; }
        }

        public Int64 Size
        {
            get { return this.Record.filesize; }
        }

        public DateTime AddedTime
        {
            get { return this.Record.addedTime; }
        }

        public DateTime ModifiedTime
        {
            get { return this.Record.modifiedTime; }
        }

        public StoreMedium StoreMedium
        {
            get { return this.Record.storeMedium; }
        }

        public MediaAttributes Attributes
        {
            get { return MediaAttributes.None; }
        }

        public MediaType MediaType
        {
            get { return this.Record.type; }
        }

        public MediaCategoryType Category
        {
            get { return MediaCategoryType.Playable; }
        }

        public Object Id
        {
            // FromFileInfo sets id to 0, so a movie built by this constructor reports a boxed 0 as
            // its Id.
            get { return this.Record.id; }
        }

        public Size Resolution
        {
            get { return System.Drawing.Size.Empty; }
        }

        public double Duration
        {
            get { return this.Record.duration; }
        }

        public Int32 Year
        {
            get { return 0; }
            set { }
        }

        public String MimeType
        {
            get { return string.Empty; }
        }

        public String Artist
        {
            get { return string.Empty; }
            set { }
        }

        public String Genre
        {
            get { return string.Empty; }
            set { }
        }

        public String Album
        {
            get { return string.Empty; }
            set { }

        }

        public IAsyncTask Save(SyncItemCompletedHandler callback, object userState)
        {
            throw new NotSupportedException();
        }

        public Stream Open(FileStreamAccess access, FileOptions options)
        {
            return this.fileManager.Open(this.Path, access, options);
        }

        /// <summary>
        /// Plain field holder for the movie's data; storeMedium and type start as Fixed and Mpeg4,
        /// and FromFileInfo then overwrites storeMedium.
        /// </summary>
        public class MovieRecord : DataRecord
        {
            public int id;

            public String name;

            public String filename;

            public String extension;

            public String path;

            public Int64 filesize;

            public double duration;

            public DateTime addedTime;

            public DateTime modifiedTime;

            public StoreMedium storeMedium = StoreMedium.Fixed;

            public MediaType type = MediaType.Mpeg4;

            public void FromFileInfo(IDeviceFileInfo fileInfo) 
            {
                this.id = 0;
                this.name = System.IO.Path.GetFileNameWithoutExtension(fileInfo.Name);
                this.filename = fileInfo.Name;
                // Example: Name "clip.mp4" gives name "clip" and extension "mp4", because
                // TrimStart removes the leading dot that GetExtension keeps; a name with no
                // extension gives an empty extension.
                this.extension = System.IO.Path.GetExtension(fileInfo.Name).TrimStart(new char[] { '.' });
                this.duration = 0;
                this.path = fileInfo.Path;
                this.filesize = fileInfo.Length;
                // Both timestamps take the last write time, so AddedTime and ModifiedTime are
                // equal right after construction.
                this.addedTime = fileInfo.LastWriteTime;
                this.modifiedTime = fileInfo.LastWriteTime;
                // Any path that contains the substring "C:" counts as fixed storage:
                // "C:\Data\Videos\a.mp4" gives Fixed, and "E:\Videos\a.mp4" gives External.
                this.storeMedium = fileInfo.Path.Contains("C:") ? StoreMedium.Fixed : StoreMedium.External;
            }
        }
    }
}
