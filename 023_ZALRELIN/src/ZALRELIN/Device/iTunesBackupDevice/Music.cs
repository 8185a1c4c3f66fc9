/*
 * Represents one track of an iTunes library backup as a read-only audio item. MusicRecord copies
 * the values of a Syromex.iTunes Track once, when it is constructed, and Music exposes them
 * through IAudio and the related media properties. Later changes to those Track properties are
 * therefore not seen here. File access in Get, Read and Open goes through the Path stored in the
 * record. The owning MusicList is kept in parent and is used to reach the MusicManager.
 */
namespace ZALRELIN.Device.iTunesBackupDevice
{
    using System;
    using System.IO;
    using System.Drawing;
    using ZALRELIN.Device.Backup;
    using ZALRELIN.Device.IOS;
    using Syromex.iTunes;

    class Music : DataItem<Music.MusicRecord>, IAudio, IObjectIdKeyDataItem
    {
        /// <summary>
        /// Plain field bag held as the item's Record. The Track constructor fills it from library
        /// data, while the parameterless constructor leaves filling it to the caller.
        /// </summary>
        public class MusicRecord : DataRecord
        {
            /// <summary>
            /// Library track id; Id, IObjectIdKeyDataItem.Id and Assign all read or write this
            /// field.
            /// </summary>
            public long id = 0;
            public string title;
            public string filename;
            public string extension;
            public string path;
            public double duration;
            public long fileSize;
            /// <summary>
            /// Defaults used by both constructors unless overwritten: mimeType stays empty,
            /// storeMedium stays Device and type stays Music, and only the title constructor
            /// changes category.
            /// </summary>
            public string mimeType = string.Empty;
            public StoreMedium storeMedium = StoreMedium.Device;
            public MediaType type = MediaType.Music;
            public MediaCategoryType category = MediaCategoryType.Music;
            public DateTime addedTime;
            public DateTime modifiedTime;
            public string album;
            public string artist;
            public string genre;
            public int year;

            Track media;
            public MusicRecord()
            {

            }

            public MusicRecord(Track media)
            {
                this.id = media.Id;
                title = media.Name;
                path = media.Path;
                filename = System.IO.Path.GetFileName(path);
                // Extension is stored without the dot, e.g. a path ending in "Track 01.m4a" gives
                // "m4a"; a path with no extension gives an empty string.
                extension = System.IO.Path.GetExtension(path).TrimStart(new char[] { '.' });
                // TotalTime is divided by 1000 to give duration, e.g. 215000 gives 215.
                duration = media.TotalTime / 1000;
                fileSize = media.Size;
                addedTime = media.DateAdded;
                modifiedTime = media.DateModified;

                album = media.Album;
                artist = media.Artist;
                genre = media.Genre;
                year = media.Year;

                this.media = media;
            }
        }

        #region fields & constructors
        /// <summary>
        /// Only the title constructor sets this, to Owned; items built from a Track keep the enum's
        /// default value.
        /// </summary>
        private MediaAttributes attrs;
        /// <summary>
        /// Owning list, null until the internal Parent setter is called; the MusicManager property
        /// reads through it.
        /// </summary>
        private MusicList parent;
        #endregion

        #region constructors 20130512
        public Music(Track track)
        {
            // All data comes from the record; attrs and parent are left unset here.
            Record = new MusicRecord(track); 
        }
        #endregion

        #region constructors
        /// <summary>
        /// Builds an item from a file name rather than a library track, so id stays 0 and path,
        /// size and times keep their defaults.
        /// </summary>
        public Music(string title, MediaCategoryType category)
        {
            this.Record = new MusicRecord();
            // For "song.mp3" the title becomes "song", the file name "song.mp3" and the extension
            // ".mp3", keeping the dot that the Track constructor strips.
            this.Record.title = System.IO.Path.GetFileNameWithoutExtension(title);
            this.Record.filename = System.IO.Path.GetFileName(title);
            this.Record.extension = System.IO.Path.GetExtension(title);
            this.Record.category = category;
            this.attrs = MediaAttributes.Owned; // Owned by current device
        }
        #endregion

        #region IObjectIdKeyDataItem Members

        /// <summary>
        /// Returns the id boxed as a long, so an Equals comparison against a boxed int of the same
        /// value is false.
        /// </summary>
        object IObjectIdKeyDataItem.Id
        {
            get { return this.Record.id; }
        }

        #endregion

        #region IAudio Members

        public double Duration
        {
            get { return this.Record.duration; }
        }

        public string MimeType
        {
            get { return this.Record.mimeType; }
        }

        public string Artist
        {
            get { return this.Record.artist; }
            set { this.Record.artist = value; }
        }

        public string Album
        {
            get { return this.Record.album; }
            set { this.Record.album = value; }
        }

        public string Genre
        {
            get { return this.Record.genre; }
            set { this.Record.genre = value; }
        }

        public int Year
        {
            get { return this.Record.year; }
            set { this.Record.year = value; }
        }

        public string Title
        {
            get { return this.Record.title; }
            set { this.Record.title = value; }
        }

        #endregion

        #region IFileMedia Members

        public string FileName
        {
            get { return this.Record.filename; }
        }

        public string Path
        {
            get { return this.Record.path; }
        }

        public string Extension
        {
            get { return this.Record.extension; }
        }

        public long Size
        {
            get { return this.Record.fileSize; }
        }

        public DateTime AddedTime
        {
            get { return this.Record.addedTime; }
        }

        public DateTime ModifiedTime
        {
            get { return this.Record.modifiedTime; }
        }

        #endregion

        #region IBaseMedia Members

        public StoreMedium StoreMedium
        {
            get { return this.Record.storeMedium; }
        }

        public MediaType MediaType
        {
            get { return this.Record.type; }
        }

        public MediaAttributes Attributes
        {
            get { return this.attrs; }
        }

        public MediaCategoryType Category
        {
            get { return this.Record.category; }
        }

        #endregion

        #region IMusic Members

        public long Id
        {
            get { return this.Record.id; }
        }

        public MusicManager MusicManager
        {
            // Throws NullReferenceException while Parent has not been set.
            get { return this.parent.MusicManager; }
        }

        public MusicList Parent
        {
            get { return this.parent; }
            internal set { this.parent = value; }
        }

        /// <summary>
        /// Overwrites the record id, which changes what both Id properties return.
        /// </summary>
        public void Assign(long id)
        {
            this.Record.id = id;
        }

        #endregion

        #region IMobileItemSync Members

        public IAsyncTask Save(SyncItemCompletedHandler callback, object userState)
        {
            throw new NotImplementedException();
        }


        #endregion

        #region IMedia Members

        public IAsyncTask Write(Stream stream, SyncCompletedHandler completed, object userState)
        {
            return null;
        }

        public IAsyncTask GetThumbnail(Stream stream, Size resolution, SyncCompletedHandler completed, object userState)
        {
            return null;
        }

        #endregion

        #region IMobileSetSync Members

        public IAsyncTask SetThumbnail(Stream sourceStream, SyncCompletedHandler completed, object userState)
        {
            throw new NotSupportedException();
        }

        public IAsyncTask SetThumbnail(IFileProvider source, SyncCompletedHandler completed, object userState)
        {
            throw new NotSupportedException();
        }

        public IAsyncTask Get(IFileConsumer storage, SyncCompletedHandler completed, object userState)
        {
            // Hands the file at Path, the consumer, the callback and the user state to
            // FileManager.CopyFile and returns its task.
            return FileManager.CopyFile(this.Path, storage, completed, userState);
        }

        /// <summary>
        /// Writing back is not offered, as with Write.
        /// </summary>
        public IAsyncTask Put(IFileProvider source, SyncCompletedHandler completed, object userState)
        {
            return null;
        }

        public IAsyncTask GetThumbnail(IFileConsumer storage, Size resolution, SyncCompletedHandler completed, object userState)
        {
            return null;
        }

        #endregion

        #region IMobileFileSync Members

        public IAsyncTask Read(Stream destStream, SyncCompletedHandler completed, object userState)
        {
            // The task reads the file at Path into destStream; its fourth argument is passed as
            // null.
            ReadStreamFileAsyncTask task = new ReadStreamFileAsyncTask(this.Path, destStream, completed, null, userState);

            // Execute runs on a thread-pool thread through the delegate's BeginInvoke, so the task
            // is returned before reading finishes; the BeginInvoke callback does nothing and
            // completed is only its state object, while the task was given completed itself.
            IAsyncResult a = new ZALRELIN.Device.IOS.VoidReturnHandler(() => { task.Execute(); }).BeginInvoke((ia) => { }, completed);
            return task;
        }

        public IAsyncTask Read(string destPath, SyncCompletedHandler completed, object userState)
        {
            return null;
        }

        /// <summary>
        /// Opens the file at Path for reading whatever access and options are passed; File.Open
        /// throws if the file is missing, and the caller owns the returned stream and must dispose
        /// it.
        /// </summary>
        public Stream Open(FileStreamAccess access, FileOptions options)
        {
            return File.Open(this.Path, FileMode.Open, FileAccess.Read);

        }

        #endregion
    }
}
