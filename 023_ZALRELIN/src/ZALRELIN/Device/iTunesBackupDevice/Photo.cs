/*
 * Represents one photo or video from a device backup, keeping all of its data in a PhotoRecord
 * held as Record. An item is built either from an explicit name, path and time, or from an
 * IPhotoInfo that Assign copies in, which maps its PhotoType to a MediaType and marks it as stored
 * on SD. Once a PhotoFolder sets Parent, the item can reach its PhotoManager and, through
 * FolderId, its IPhotoDB. File content is reached through Path: Read streams it on a background
 * delegate, Open returns a read-only stream, and Get copies it with FileManager.
 */
using System;
using System.IO;
using System.Drawing;

using ZALRELIN.Device.IOS;

namespace ZALRELIN.Device.iTunesBackupDevice
{
    /// <summary>
    /// 设备照片
    /// </summary>
    internal class Photo : DataItem<Photo.PhotoRecord>, IPhoto, IObjectIdKeyDataItem
    {
        /// <summary>
        /// Field bag behind the Photo properties; storeMedium starts as Flash and type as Image,
        /// and these stay unless a constructor or Assign overwrites them.
        /// </summary>
        public class PhotoRecord : DataRecord{
            public int id;
            public string name;     //文件名[不包含文件后缀]
            public string filename;  //文件名[包含文件后缀]
            public string extension;  //文件后缀
            public string path;
            public long filesize;
            public DateTime addedTime;
            public DateTime modifiedTime;
            public PhotoOrientation orientation;
            public string mimetype;
            public PhotoType photoType;
            public StoreMedium storeMedium = StoreMedium.Flash;
            public ZALRELIN.Device.MediaType type = ZALRELIN.Device.MediaType.Image;

        }
        /// <summary>
        /// Owning folder, null until Parent is set; while it is null, PhotoManager returns null,
        /// and FolderId and PhotoDB cannot work.
        /// </summary>
        private PhotoFolder folder;
        /// <summary>
        /// Flag set for this item: the first constructor sets it to NewAdd, the other constructors
        /// leave the enum default, and ResetNewAdded clears just that bit.
        /// </summary>
        private MediaAttributes attrs;
        private static AsyncCallback ak;

        /// <summary>
        /// The id stays 0 and attrs is set to NewAdd.
        /// </summary>
        public Photo(string name, string path, DateTime createTime, ZALRELIN.Device.MediaType mediaType)
        {
            attrs = MediaAttributes.NewAdd;
            // Both file names come from path: for "DCIM/IMG_1.JPG", filename is "IMG_1.JPG", and
            // GetExtension gives ".JPG", which is trimmed to "JPG"; name is taken as passed.
            Record = new PhotoRecord()
            {
                name = name,
                filename = System.IO.Path.GetFileName(path),
                extension = System.IO.Path.GetExtension(path).TrimStart('.'),
                path = path,
                addedTime = createTime,
                type = mediaType
            };
        }

        /// <summary>
        /// Fills the same record as the first constructor but with a known id, and it does not set
        /// attrs, so NewAdd is absent.
        /// </summary>
        public Photo(int id, string name, string path, DateTime createTime, ZALRELIN.Device.MediaType mediaType)
        {
            Record = new PhotoRecord()
            {
                id = id,
                name = name,
                filename = System.IO.Path.GetFileName(path),
                extension = System.IO.Path.GetExtension(path).TrimStart('.'),
                path = path,
                addedTime = createTime,
                type = mediaType
            };
        }

        /// <summary>
        /// All mapped values come from photoInfo through Assign, so an item built here matches one
        /// that Assign refreshes later.
        /// </summary>
        public Photo(IPhotoInfo photoInfo)
        {
            Assign(photoInfo);
        }
        #region IDataItem Members

        object IObjectIdKeyDataItem.Id
        {
            get { return Id; }
        }

        #endregion

        public PhotoFolder Parent
        {
            get { return folder; }
            internal set { folder = value; }
        }

        public PhotoManager PhotoManager
        {
            get { return (folder == null) ? null : folder.PhotoManager; }
        }
        #region IPhoto Members
        public int Id
        {
            get { return Record.id; }
        }

        public string Title
        {
            get { return Record.name; }
            set { Record.name = value; }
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
        }

        public DateTime ModifiedTime
        {
            get { return Record.modifiedTime; }
        }

        public PhotoOrientation Orientation
        {
            get { return Record.orientation; }
        }

        public PhotoType PhotoType
        {
            get { return Record.photoType; }
        }

        /// <summary>
        /// Reads Parent.Id, so Parent must be set first, or this throws NullReferenceException.
        /// </summary>
        public int FolderId
        {
            get { return Parent.Id; }
        }

        public StoreMedium StoreMedium
        {
            get { return Record.storeMedium; }
        }

        public ZALRELIN.Device.MediaType MediaType
        {
            get { return Record.type; }
        }

        public string MimeType
        {
            get { return Record.mimetype; }
        }

        #endregion

        #region IBaseMedia Members
        public MediaAttributes Attributes
        {
            get { return attrs; }
        }

        /// <summary>
        /// Video media maps to the video category; Image and any other MediaType map to the photo
        /// category.
        /// </summary>
        public MediaCategoryType Category
        {
            get
            {
                return MediaType == ZALRELIN.Device.MediaType.Video ? MediaCategoryType.IOS_PHOTOFRAME_VIDEO : MediaCategoryType.IOS_PHOTOFRAME_PHOTO;
            }
        }
        #endregion
        #region IPhoto Members

        /// <summary>
        /// Looked up again from the manager by FolderId on every access, so both Parent and its
        /// PhotoManager must be non-null.
        /// </summary>
        public IPhotoDB PhotoDB
        {
            get { return PhotoManager.GetPhotoDB(FolderId); }
        }

        public double Longitude
        {
            get { return 0; }
        }

        public double Latitude
        {
            get { return 0; }
        }

        public Size Resolution
        {
            get { return System.Drawing.Size.Empty; }
        }

        #endregion

        /// <summary>
        /// Overwrites id, time, names, path, type, size and medium from photoInfo, and sets
        /// storeMedium to ExternalMedium_SD whatever the source; modifiedTime, orientation and
        /// mimetype are left untouched.
        /// </summary>
        internal void Assign(IPhotoInfo photoInfo)
        {
            Record.id = photoInfo.Id;
            Record.addedTime = photoInfo.CreateTime;
            // GetExtension returns null for a null path, and the ?? keeps TrimStart from failing
            // on it; "clip.MOV" yields "MOV", and a name without a dot yields an empty string.
            Record.extension = (System.IO.Path.GetExtension(photoInfo.Path) ?? string.Empty).TrimStart('.');
            Record.name = photoInfo.Title;            //文件名[不包含文件后缀]
            Record.filename = System.IO.Path.GetFileName(photoInfo.Path);            //文件名[包含文件后缀]
            Record.storeMedium = StoreMedium.ExternalMedium_SD;
            // Only Video and Photo are mapped; any other PhotoType leaves type as it was, which is
            // Image for a fresh record.
            switch (photoInfo.Type)
            {
                case PhotoType.Video:
                     Record.type = ZALRELIN.Device.MediaType.Video;
                     break;
                case PhotoType.Photo:
                    Record.type = ZALRELIN.Device.MediaType.Image;
                    break;
            }
            #region
            // A null or empty path keeps the previously stored path instead of clearing it.
            if (!string.IsNullOrEmpty(photoInfo.Path))
            {
                Record.path = photoInfo.Path;
            }
            Record.photoType = photoInfo.Type;
            Record.filesize = photoInfo.Size;
            #endregion
        }

        /// <summary>
        /// Replaces only the id; every other record field and attrs stay unchanged.
        /// </summary>
        internal void Assign(int id)
        {
             Record.id = id;
        }

        #region IFileMedia Members

        /// <summary>
        /// Wraps a copy of the file at Path into destStream in a ReadStreamFileAsyncTask and runs
        /// task.Execute on a thread-pool thread through delegate BeginInvoke. The task is returned
        /// at once, before the copy finishes, and completed and userState are handed to the task.
        /// </summary>
        public IAsyncTask Read(Stream destStream, SyncCompletedHandler completed, object userState)
        {
            var task = new ReadStreamFileAsyncTask(
                Path,
                destStream,
                completed, null, userState);
            var r = new ZALRELIN.Device.IOS.VoidReturnHandler(() =>
            {
                task.Execute();
            }).BeginInvoke(ia => { }, completed);
            return task;
        }

        public IAsyncTask Read(string destPath, SyncCompletedHandler completed, object userState)
        { 
            return null;
        }

        /// <summary>
        /// The access and options arguments are ignored: the file at Path is opened read-only, and
        /// File.Open throws if the file does not exist.
        /// </summary>
        public Stream Open(FileStreamAccess access, FileOptions options)
        {
            return File.Open(Path, FileMode.Open, FileAccess.Read);
        }

        #endregion

        #region ISyncPhoto Members

        /// <summary>
        /// Clears only the NewAdd bit and keeps any other flags in attrs.
        /// </summary>
        internal void ResetNewAdded()
        {
            attrs &= ~MediaAttributes.NewAdd;
        }

        #endregion

        public IAsyncTask Write(Stream stream, SyncCompletedHandler completed, object userState)
        {
            throw new NotSupportedException();
        }

        public IAsyncTask GetThumbnail(Stream destStream, Size resolution, SyncCompletedHandler completed, object userState)
        {
            throw new NotSupportedException();
        }

        public IAsyncTask GetThumbnail(IFileConsumer storage, Size resolution, SyncCompletedHandler completed, object userState)
        {
            throw new NotSupportedException();
        }

        public IAsyncTask Get(IFileConsumer storage, SyncCompletedHandler completed, object userState)
        {
            return FileManager.CopyFile(Path, storage, completed, userState);
        }

        public IAsyncTask Put(IFileProvider source, SyncCompletedHandler completed, object userState)
        {
            throw new NotSupportedException();
        }

        public IAsyncTask SetThumbnail(IFileProvider source, SyncCompletedHandler completed, object userState)
        {
            throw new NotSupportedException();
        }

        public IAsyncTask SetThumbnail(Stream sourceStream, SyncCompletedHandler completed, object userState)
        {
            throw new NotSupportedException();
        }

        public IAsyncTask Save(SyncItemCompletedHandler callback, object userState)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Photo that also exposes IVideo; its video members return empty constants, and their setters
    /// discard the value.
    /// </summary>
    internal class CamPhoto : Photo, IVideo
    {
        public CamPhoto(IPhotoInfo photoInfo)
            : base(photoInfo)
        {
        }

        #region IVideo Members

        public new Size Resolution
        {
            get { return System.Drawing.Size.Empty; }
        }

        public double Duration
        {
            get { return 0; }
        }

        public string Artist
        {
            get { return String.Empty; }
            set { }
        }

        public string Album
        {
            get { return String.Empty; }
            set { }
        }

        public string Genre
        {
            get { return String.Empty; }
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
