/*
 * Represents one audio track from an iTunes library backup as an IAudio item, keeping all its
 * values in a MusicRecord. The track constructor copies everything from a Syromex.iTunes.Track
 * into the record once, and after that the properties only read or write the record, never the
 * track. File access goes through the record's path. Get hands that path to the device file
 * manager, reached through parent list, manager and device, while Open reads the local file
 * directly. The file-name constructor builds a detached item with no parent, no path and the
 * IsTemp attribute, and its id can be set later with Assign.
 */
using System;
using System.IO;
using System.Drawing;

using ZALRELIN;
using ZALRELIN.Device;
using ZALRELIN.Device.Backup;


namespace ZALRELIN.Device.iTunesBackup
{
    class Music : DataItem<Music.MusicRecord>, IAudio
    {
        /// <summary>
        /// Left at the enum's default for items made from a track; only the file-name constructor
        /// sets IsTemp.
        /// </summary>
        private MediaAttributes attrs;
        /// <summary>
        /// The list that created the item; null for items built from a file name, which makes
        /// Manager return null.
        /// </summary>
        private MusicList parent;
        public Music(MusicList parent, Syromex.iTunes.Track track)
        {
            this.parent = parent;
            this.Record = new MusicRecord(track);
        }

        /// <summary>
        /// Splits a file name into record fields, e.g. "song.mp3" gives title "song", filename
        /// "song.mp3" and extension ".mp3"; unlike the track constructor, this one keeps the dot on
        /// the extension.
        /// </summary>
        public Music(string title, MediaCategoryType category)
        {
            this.Record = new MusicRecord();
            Record.title = System.IO.Path.GetFileNameWithoutExtension(title);
            Record.filename = System.IO.Path.GetFileName(title);
            Record.extension = System.IO.Path.GetExtension(title);
            Record.category = category;
            this.attrs = MediaAttributes.IsTemp;
        }

        #region IAudio Members

        /// <summary>
        /// Gives a detached item its id afterwards, since the file-name constructor leaves it at
        /// zero.
        /// </summary>
        public void Assign(long id)
        {
            Record.id = id;
        }

        public IAsyncTask Save(SyncItemCompletedHandler callback, object userState)
        {
            throw new NotSupportedException();
        }

        public IAsyncTask Put(IFileProvider source, SyncCompletedHandler completed, object userState)
        {
            return null;
        }

        public IAsyncTask GetThumbnail(IFileConsumer storage, Size resolution, SyncCompletedHandler completed, object userState)
        {
            return null;
        }

        public IAsyncTask SetThumbnail(IFileProvider source, SyncCompletedHandler completed, object userState)
        {
            throw new NotSupportedException();
        }

        public IAsyncTask Get(IFileConsumer storage, SyncCompletedHandler completed, object userState)
        {
            // Needs the parent chain: for an item without a parent, Manager is null and this call
            // throws NullReferenceException.
            return this.Manager.Device.FileManager.GetFile(this.Path, storage, completed, userState);
        }

        /// <summary>
        /// Opens Path with FileMode.Open and read access whatever access and options are passed, so
        /// a missing file throws.
        /// </summary>
        public Stream Open(FileStreamAccess access, FileOptions options)
        {
            return File.Open(this.Path, FileMode.Open, FileAccess.Read);
        }

        #endregion

        public MusicManager Manager
        {
            // Resolves through the parent list's owner; null when the item has no parent.
            get { return parent != null ? parent.Owner : null; }
        }

        /// <summary>
        /// Plain field bag for one track; neither constructor assigns mimeType, so MimeType returns
        /// an empty string.
        /// </summary>
        public class MusicRecord : DataRecord
        {
            public long id;
            public string title;
            public string filename;
            public string extension;
            public string path;
            public string mimeType = string.Empty;
            public double duration;
            public long fileSize;
            public DateTime addedTime;
            public DateTime modifiedTime;
            public StoreMedium storeMedium = StoreMedium.All;
            public MediaType type = MediaType.Music;
            public MediaCategoryType category = MediaCategoryType.None;
            public string album;
            public string artist;
            public string genre;
            public int year;

            private Syromex.iTunes.Track media;
            public MusicRecord()
            {
            }
            public MusicRecord(Syromex.iTunes.Track media)
            {
                this.id = media.Id;
                this.title = media.Name;
                this.path = media.Path;
                // Takes the file name from the full path, e.g. a path ending in "Music/song.m4a"
                // gives "song.m4a".
                this.filename = System.IO.Path.GetFileName(path);
                // Leading dots are trimmed, so ".m4a" becomes "m4a"; a path without an extension
                // gives an empty string, and a null path makes TrimStart throw.
                this.extension = System.IO.Path.GetExtension(path).TrimStart(new char[] { '.' });
                this.duration = media.TotalTime / 1000;
                this.fileSize = media.Size;
                this.addedTime = media.DateAdded;
                this.modifiedTime = media.DateModified;
                this.album = media.Album;
                this.artist = media.Artist;
                this.genre = media.Genre;
                this.year = media.Year;

                this.media = media;
            }
        }

        public double Duration
        {
            get { return this.Record.duration; }
        }

        public string MimeType
        {
            get { return this.Record.mimeType; }
        }

        #region IEditMetaInfo Members

        public string Artist
        {
            get { return this.Record.artist; }
            set { Record.artist = value; }
        }

        public string Album
        {
            get { return this.Record.album; }
            set { Record.album = value; }
        }

        public string Genre
        {
            get { return this.Record.genre; }
            set { Record.genre = value; }
        }

        public int Year
        {
            get { return Record.year; }
            set { Record.year = value; }
        }

        #endregion

        public string Title
        {
            get { return Record.title; }
            set { Record.title = value; }
        }

        public string FileName
        {
            get { return Record.filename; }
        }

        public string Path
        {
            get { return Record.path; }
        }

        #region IMedia Members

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

        public StoreMedium StoreMedium
        {
            get { return Record.storeMedium; }
        }

        public MediaType MediaType
        {
            get { return Record.type; }
        }

        public MediaAttributes Attributes
        {
            get { return attrs; }
        }

        public MediaCategoryType Category
        {
            get { return Record.category; }
        }
        #endregion

        public long Id
        {
            get { return Record.id; }
        }

        /// <summary>
        /// Boxes the long id for callers that key items by object.
        /// </summary>
        object IObjectIdKeyDataItem.Id
        {
            get { return Record.id; }
        }

        public MusicManager MusicManager
        {
            // Same manager as Manager, but parent is dereferenced directly, so an item without a
            // parent throws here instead of returning null.
            get { return parent.MusicManager; }
        }

        /// <summary>
        /// Gets the parent that contains this item.
        /// </summary>
        /// <value>The parent that contains this item.</value>
        public MusicList Parent
        {
            get { return this.parent; }
        }
    }
}
