/*
 * Wraps one photo or video held by a PhotoFolder. A PhotoRecord stores ids, file names, size,
 * times, location, resolution and media type, and the attribute flags are kept outside the record.
 * A Photo is either created from a file path, with ids from the owning PhotoManager, a fresh Guid
 * and the NewAdded flag, or rebuilt from a stored PhotoRecord, or filled from a
 * PhotoManager.PhotoInfo, which marks it as stored on the phone. File access goes through Path:
 * Get copies the file into a consumer asynchronously, and Open returns a read-only stream.
 * Category is derived from the media type and the containing folder's category.
 */
namespace ZALRELIN.Device.BlackBerry
{
    using System;
    using System.IO;
    using System.Drawing;
    using WUL.Common;
    using System.Drawing.Drawing2D;
    using System.Xml.Serialization;
    using ZALRELIN.Common;
    using ZALRELIN.Device;

    internal class Photo : DataItem<Photo.PhotoRecord>, IPhoto
    {
        #region Nested type -- PhotoRecord struct

        public class PhotoRecord : DataRecord
        {
            public int id;
            public Guid uid;
            public string title;
            public string filename;
            public string extension;     // file extension field
            public string path;
            public long filesize;  // file size field
            public DateTime addedTime;
            public DateTime modifiedTime;
            public double longitude;
            public double latitude;
            public double duration;
            public Size resolution;
            public PhotoOrientation orientation;

            /// <summary>
            /// Defaults for fields that nothing else fills. A record built by Create keeps Local
            /// storage and the empty MIME type, because Create sets neither.
            /// </summary>
            public StoreMedium storeMedium  = StoreMedium.Local;
            public MediaType mediaType      = MediaType.Video;
            public string mimetype          = string.Empty;

            public int thumbnailindex       = -1;  // file thumbnail index field

            /// <summary>
            /// Coordinates start at positive infinity rather than 0, a value no real latitude or
            /// longitude can take; Create sets them the same way again.
            /// </summary>
            public PhotoRecord()
            {
                longitude = double.PositiveInfinity;
                latitude  = double.PositiveInfinity;
            }

            /// <summary>
            /// Fills a record for a new file. The path first goes through
            /// ReplaceFileNameInvalidChars with '_' as the replacement. If the result is not empty,
            /// the title, file name and dot-less extension are split from it, and the stored path
            /// is set to empty. A name with nothing to replace, such as IMG_01.jpg, gives title
            /// IMG_01, filename IMG_01.jpg and extension jpg; clip.tar.gz gives title clip.tar and
            /// extension gz. An empty result leaves those four fields as they were.
            /// </summary>
            public void Create(int id, Guid uid, string path, MediaType mediaType, DateTime createTime, DateTime modifiedTime)
            {
                path = System.IO.PathUtils.ReplaceFileNameInvalidChars(path, '_');

                if (!string.IsNullOrEmpty(path))
                {
                    this.title      = System.IO.Path.GetFileNameWithoutExtension(path);
                    this.filename   = System.IO.Path.GetFileName(path);
                    this.extension  = System.IO.Path.GetExtension(path).TrimStart(new char[] { '.' });
                    this.path       = string.Empty;
                }

                this.id            = id;
                this.uid           = uid;
                this.mediaType     = mediaType;
                this.addedTime     = createTime;
                // The modifiedTime argument is stored as given.
                this.modifiedTime  = modifiedTime;
                this.longitude     = double.PositiveInfinity;
                this.latitude      = double.PositiveInfinity;
            }
        }

        #endregion

        #region Fields

        PhotoFolder folder;
        MediaAttributes attrs;

        #endregion

        /// <summary>
        /// Creates a new photo from a file path. NewAdded is set, the int id comes from the
        /// folder's PhotoManager, and the uid is a new Guid. A null folder or Owner makes the id
        /// lookup throw NullReferenceException.
        /// </summary>
        public Photo(PhotoFolder folder, string path, MediaType mediaType, DateTime createTime, DateTime modifiedTime)
        {
            this.folder = folder;
            this.attrs = MediaAttributes.NewAdded;
            int id               = folder.Owner.CreateNewPhotoId();
            Guid uid             = Guid.NewGuid();
            Record.Create(id, uid, path, mediaType, createTime, modifiedTime);
        }

        /// <summary>
        /// Rebuilds a photo from a stored record. The attributes stay 0, and a negative size is
        /// read again from the file.
        /// </summary>
        public Photo(PhotoFolder folder, PhotoRecord photoInfo)
            : base(photoInfo)
        {
            this.folder = folder;
            FixVeryLargeFileSize();
        }

        /// <summary>
        /// Fills a fresh record from PhotoInfo. Assign runs before the folder is set, because it
        /// does not read the folder.
        /// </summary>
        public Photo(PhotoManager.PhotoInfo photoInfo, PhotoFolder folder)
        {
            Assign(photoInfo);
            this.folder = folder;
        }

        /// <summary>
        /// Copies device-side info into the record and marks it as stored on the phone. Only a
        /// non-empty Path replaces the stored path, and a null Path leaves filename null. The
        /// extension falls back to empty when Path.GetExtension yields null, so the MIME lookup
        /// always gets a string; a path ending in photo.JPG gives the extension JPG.
        /// </summary>
        internal void Assign(PhotoManager.PhotoInfo photoInfo)
        {
            Record.id = photoInfo.Id;
            Record.addedTime = photoInfo.CreateTime;
            Record.extension = (System.IO.Path.GetExtension(photoInfo.Path) ?? string.Empty).TrimStart(new char[] { '.' });
            Record.title = photoInfo.Title;
            Record.filename = System.IO.Path.GetFileName(photoInfo.Path);
            Record.storeMedium = StoreMedium.Phone;
     
            switch(photoInfo.Type)
            {
                case MediaType.Image:
                    Record.mediaType = MediaType.Image;
                    break;
	            case MediaType.Video:
                    Record.mediaType = MediaType.Video;
                    break;
            }

            if (!String.IsNullOrEmpty(photoInfo.Path))
            {
                Record.path = photoInfo.Path;
            }

            // The final media type is the info's type as given, including values the switch above
            // does not list.
            Record.mediaType = photoInfo.Type;
            Record.filesize = photoInfo.Size;
            Record.mimetype = MimeTypes.MimeTypeByExtension(Record.extension);
        }

        /// <summary>
        /// Replaces the whole record, then re-reads a negative size the same way the record
        /// constructor does.
        /// </summary>
        internal void Assign(PhotoRecord record)
        {
            Record = record;
            FixVeryLargeFileSize();
        }

        /// <summary>
        /// A negative stored size is read again from the file at Record.path, and non-negative
        /// sizes are left alone. A null path makes FileInfo throw ArgumentNullException, an empty
        /// one (as Create leaves it) throws ArgumentException, and a missing file makes Length
        /// throw FileNotFoundException.
        /// </summary>
        private void FixVeryLargeFileSize()
        {
            // 2GB
            if (Record.filesize < 0L)
            {
                FileInfo f = new FileInfo(Record.path);

                if (f != null)
                {
                    Record.filesize = f.Length;
                }
            }
        }

        #region Implements IMobileItemSync

        public IAsyncTask Save(SyncItemCompletedHandler callback, object userState)
        {
            return null;
        }

        private bool OnSaveWorker(AsyncTask sender, object userState)
        {
            return true;
        }

        /// <summary>
        /// Completion handler that clears NewAdded and Updated once an add has finished.
        /// </summary>
        private void OnAdded(object sender, SyncCompletedEventArgs e)
        {
            ResetNewAdded();
        }

        /// <summary>
        /// Completion handler that clears only the Saved flag.
        /// </summary>
        private void OnDeleted(object sender, SyncCompletedEventArgs e)
        {
            attrs &= ~MediaAttributes.Saved;
        }

        #endregion
        #region Implements IFileStorable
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

        public IAsyncTask Get(IFileConsumer storage, ZALRELIN.Device.SyncCompletedHandler completed, object userState)
        {
            // Copies the file at Path into storage. The task is started here, so the caller
            // receives one that is already running.
            AsyncTask at = IFileProviderHelper.CopyToAsync(new FileProvider(Path),
                storage, completed, userState);
            at.Start();
            return at;
        }

        /// <summary>
        /// Opens the existing file at Path read-only. The access and options arguments are not
        /// consulted, and a missing file throws FileNotFoundException.
        /// </summary>
        public System.IO.Stream Open(FileStreamAccess access, System.IO.FileOptions options)
        {
            return File.Open(Path, FileMode.Open, FileAccess.Read);
        }

        #endregion

        #region Methods declarations

        /// <summary>
        /// Clears both NewAdded and Updated, whereas the folder versions clear NewAdded only.
        /// </summary>
        internal void ResetNewAdded()
        {
            this.attrs &= ~(MediaAttributes.NewAdded | MediaAttributes.Updated);
        }

        #endregion

        #region Property declarations

        public PhotoFolder Folder
        {
            get { return this.folder; }
        }

        /// <summary>
        /// Returns null when the photo has no folder; FolderId and Category, by contrast,
        /// dereference the folder directly.
        /// </summary>
        public PhotoManager PhotoManager
        {
            get
            {
                if (this.folder != null)
                    return this.folder.Owner;
                else
                    return null;
            }
        }

        object IObjectIdKeyDataItem.Id
        {
            get { return UID; }
        }

        public int IntId
        {
            get { return Record.id; }
        }

        /// <summary>
        /// Id and UID both return the Guid uid; the int id is available only as IntId.
        /// </summary>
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
			get { 
				return Record.title; 
			}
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

        public Guid FolderId
        {
            get { return Folder.Id; }
        }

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

        public MediaAttributes Attributes
        {
            get { return this.attrs; }
        }

        /// <summary>
        /// An image in a Camera folder counts as Photo, an image in any other folder as Picture,
        /// and every non-image type as Video. For an image, a null folder throws
        /// NullReferenceException.
        /// </summary>
        public MediaCategoryType Category
        {
            get
            {
                if (this.MediaType == MediaType.Image)
                {
                    if (this.folder.Category == MediaFolderCategory.Camera)
                    {
                        return MediaCategoryType.Photo;
                    }
                    else
                    {
                        return MediaCategoryType.Picture;
                    }
                }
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
        /// Artist, Album, Genre and Year hold nothing: the getters return empty or 0, and the
        /// setters discard the value.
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
        #endregion
    }
}
