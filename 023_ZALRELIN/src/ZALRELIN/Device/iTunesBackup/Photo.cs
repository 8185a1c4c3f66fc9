/*
 * Represents one photo or video from an iOS backup as a data item whose PhotoRecord holds all its
 * fields, and exposes it through both IPhoto and IVideo. A new Photo takes a fresh integer id from
 * the folder's PhotoManager and a new Guid. A Photo built from a loaded record, or given one
 * through Assign, has a negative stored size replaced by the size measured on disk. Get and Open
 * reach the device's file manager through folder, then Owner, then Device, passing the record's
 * path. The attrs flags hold New/Added/InMe state, which the handlers and ResetNewAdded clear.
 */
using System;
using System.IO;
using System.Drawing;

using ZALRELIN.Device.DeviceManage;
using ZALRELIN.Conversion;
using ZALRELIN.Device.Base;

namespace ZALRELIN.Device.iTunesBackup
{
    class Photo : DataItem<Photo.PhotoRecord>, IPhoto, IVideo
    {
        #region PhotoRecord Class
        /// <summary>
        /// Plain field holder for one photo or video. Latitude and longitude start at
        /// double.PositiveInfinity rather than 0, both here and in Create, so an unset location
        /// differs from a real 0,0 position.
        /// </summary>
        public class PhotoRecord : DataRecord
        {
            public int id;
            public Guid uid;
            public string title;
            public string filename;
            public string extension;
            public string path;
            public long filesize;
            public DateTime addedTime;
            public DateTime modifiedTime;
            public double longitude;
            public double latitude;
            public double duration;
            public Size resolution;
            public PhotoOrientation orientation;
            
            public StoreMedium storeMedium = StoreMedium.HardDisk;
            public MediaType mediaType = MediaType.Image;
            public string mimetype = string.Empty;
            public int thumbnailindex = -1;

            public PhotoRecord()
                : base()
            {
                longitude = double.PositiveInfinity;
                latitude = double.PositiveInfinity;
            }
            /// <summary>
            /// The path is first cleaned, with invalid file-name characters replaced by '_', and
            /// then split into title, file name and extension. The path field itself is set to
            /// empty, so a new photo has names but no stored path until Path is set. For example,
            /// "IMG_0001.JPG" gives title "IMG_0001", filename "IMG_0001.JPG" and extension "JPG".
            /// If the cleaned path is null or empty, those four fields keep their current values.
            /// </summary>
            public void Create(int id, Guid uid, string path, MediaType mediaType, DateTime createTime, DateTime modifiedTime)
            {
                path = PathUtils.ReplaceFileNameInvalidChars(path, '_');
                if (!string.IsNullOrEmpty(path))
                {
                    this.title = global::System.IO.Path.GetFileNameWithoutExtension(path);
                    this.filename = global::System.IO.Path.GetFileName(path);
                    // TrimStart removes every leading dot from the extension; a name with no
                    // extension gives an empty string.
                    this.extension = global::System.IO.Path.GetExtension(path).TrimStart(new char[] { '.' });
                    this.path = string.Empty;
                }

                this.id = id;
                this.uid = uid;
                this.mediaType = mediaType;
                this.addedTime = createTime;
                // The modifiedTime argument is stored as given.
                this.modifiedTime = modifiedTime;
                this.longitude = double.PositiveInfinity;
                this.latitude = double.PositiveInfinity;
            }
        }
        #endregion

        PhotoFolder folder;
        MediaAttributes attrs;

        /// <summary>
        /// A new photo starts with the New attribute. Its id comes from
        /// folder.Owner.CreateNewPhotoId, so folder and its owner must not be null. This path does
        /// not run the size correction.
        /// </summary>
        public Photo(PhotoFolder folder, string path,
            MediaType mediaType, DateTime createTime, DateTime modifiedTime)
        {
            this.folder = folder;
            this.attrs = MediaAttributes.New;

            int id = folder.Owner.CreateNewPhotoId();
            Guid uid = Guid.NewGuid();
            Record.Create(id, uid, path, mediaType, createTime, modifiedTime);
        }

        public Photo(PhotoFolder folder, PhotoRecord photoInfo)
            : base(photoInfo)
        {
            this.folder = folder;
            this.FixVeryLargeFileSize();
        }

        /// <summary>
        /// Replaces the whole record, then runs the same size correction as the loaded-record
        /// constructor.
        /// </summary>
        internal void Assign(PhotoRecord record)
        {
            Record = record;
            FixVeryLargeFileSize();
        }

        /// <summary>
        /// Only a negative stored size is replaced, by the length of the file at Record.path. In
        /// that case the path must name an existing file, because FileInfo.Length throws
        /// FileNotFoundException when the file is absent.
        /// </summary>
        private void FixVeryLargeFileSize()
        {
            if (Record.filesize < 0)
            {
                FileInfo info = new FileInfo(Record.path);
                if (info != null)
                {
                    Record.filesize = info.Length;
                }
            }
        }

        #region Save
        public IAsyncTask Save(SyncItemCompletedHandler callback, object userState)
        {
            return null;
        }

        private bool OnSaveWorker(AsyncTask sender, object userState)
        {
            return true;
        }

        /// <summary>
        /// Clears the New and Added flags through ResetNewAdded.
        /// </summary>
        private void OnAdded(object sender, SyncCompletedEventArgs e)
        {
            ResetNewAdded();
        }

        /// <summary>
        /// Clears only InMe and keeps every other flag.
        /// </summary>
        private void OnDeleted(object sender, SyncCompletedEventArgs e)
        {
            attrs &= ~MediaAttributes.InMe;
        }
        #endregion

        #region Put
        public IAsyncTask Put(IFileProvider source, SyncCompletedHandler completed, object userState)
        {
            return null;
        }
        #endregion

        #region GetThumbnail
        public IAsyncTask GetThumbnail(IFileConsumer storage, Size resolution, SyncCompletedHandler completed, object userState)
        {
            return null;
        }
        #endregion

        #region SetThumbnail
        public IAsyncTask SetThumbnail(IFileProvider source, SyncCompletedHandler completed, object userState)
        {
            throw new NotSupportedException();
        }
        #endregion

        #region Get
        /// <summary>
        /// Manager is null when folder is null, so Get and Open need a folder. Both use
        /// Record.path, which Create leaves empty until Path is set.
        /// </summary>
        public IAsyncTask Get(IFileConsumer storage, SyncCompletedHandler completed, object userState)
        {
            return Manager.Device.FileManager.GetFile(this.Path, storage, completed, userState);
        }
        #endregion

        #region Open
        public System.IO.Stream Open(FileStreamAccess access, FileOptions options)
        {
            return Manager.Device.FileManager.Open(this.Path, access, options);
        }
        #endregion

        /// <summary>
        /// Clears New and Added together with one mask; the other flags stay as they are.
        /// </summary>
        internal void ResetNewAdded()
        {
            attrs &= ~(MediaAttributes.New | MediaAttributes.Added);
        }

        public PhotoFolder Folder { get { return folder; } }

        public PhotoManager Manager { get { return folder == null ? null : folder.Owner; } }

        /// <summary>
        /// The key is the Guid, not the integer IntId; Id and UID return the same Guid.
        /// </summary>
        object IObjectIdKeyDataItem.Id
        {
            get { return UID; }
        }
        public int IntId
        {
            get { return Record.id; }
        }
        public Guid Id
        {
            get { return Record.uid; }
        }
        public Guid UID
        {
            get { return Record.uid; }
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
        public string Extension
        {
            get { return Record.extension; }
        }
        public string Path
        {
            get { return Record.path; }
            set { Record.path = value; }
        }
        public long Size
        {
            get { return Record.filesize; }
            set { Record.filesize = value; }
        }
        public DateTime AddedTime
        {
            get { return Record.addedTime; }
            set { Record.addedTime = value; }
        }
        public DateTime ModifiedTime
        {
            get { return Record.modifiedTime; }
            set { Record.modifiedTime = value; }
        }
        public double Latitude
        {
            get { return Record.latitude; }
            set { Record.latitude = value; }
        }
        public double Longitude
        {
            get { return Record.longitude; }
            set { Record.longitude = value; }
        }
        public int ThumbnailIndex
        {
            get { return Record.thumbnailindex; }
        }
        public PhotoOrientation Orientation
        {
            get { return Record.orientation; }
        }

        /// <summary>
        /// Reads Folder.Id directly, so it needs a non-null folder, unlike Manager, which checks
        /// for null.
        /// </summary>
        public Guid FolderId { get { return Folder.Id; } }
        public StoreMedium StoreMedium
        {
            get { return Record.storeMedium; }
        }
        public MediaType MediaType
        {
            get { return Record.mediaType; }
            set { Record.mediaType = value; }
        }
        public string MimeType
        {
            get { return Record.mimetype; }
        }
        public MediaAttributes Attributes { get { return attrs; } }
        /// <summary>
        /// Video is always Video. Any other media type is MyPicture when the folder's category is
        /// MyPicture, and Photo otherwise; that branch needs a non-null folder.
        /// </summary>
        public MediaCategoryType Category
        {
            get
            {
                if (this.MediaType != MediaType.Video)
                    return folder.Category == MediaFolderCategory.MyPicture ? MediaCategoryType.MyPicture : MediaCategoryType.Photo;
                else
                    return MediaCategoryType.Video;
            }
        }

        public Size Resolution
        {
            get { return Record.resolution; }
            set { Record.resolution = value; }
        }
        public double Duration
        {
            get { return Record.duration; }
        }
        /// <summary>
        /// Artist, Album, Genre and Year return fixed empty or zero values, and their setters
        /// discard what they are given.
        /// </summary>
        public string Artist
        {
            get { return string.Empty; }
            set { }
        }
        public string Album
        {
            get { return string.Empty; }
            set { }
        }
        public string Genre
        {
            get { return string.Empty; }
            set { }
        }
        public int Year
        {
            get { return 0; }
            set { }
        }
   }
}
