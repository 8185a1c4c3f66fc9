/*
 * Represents one photo or video on the device as a data item whose state lives in a nested
 * PhotoRecord. A record is filled either from explicit values or from an IPhotoInfo through
 * Assign, which derives the file name, extension and MIME type from the path. When a parent
 * PhotoFolder is set, it links the photo to its PhotoManager and to the device file manager, which
 * Get uses to copy the file out. The attribute flags are kept in a field outside the record.
 */
using System;
using ZALRELIN.Device.Backup;
using System.IO;
using ZALRELIN.Tasks;
using ZALRELIN.Common;
using System.Drawing;

namespace ZALRELIN.Device.BlackBerry
{
    internal class Photo : DataItem<Photo.PhotoRecord>, IPhoto, IObjectIdKeyDataItem
    {
        private PhotoFolder folder;
        private MediaAttributes attrs;

        /// <summary>
        /// Builds the record straight from explicit values, so path must not be null here. For
        /// "a/b.jpg" the file name is "b.jpg" and the extension drops its dot to give "jpg". Unlike
        /// Assign, this does not set the store medium or MIME type, which stay Unknown and empty.
        /// No parent folder is attached.
        /// </summary>
        public Photo(int id, string name, string path, DateTime createTime, MediaType mediaType)
        {
            this.Record = new PhotoRecord
            {
                id = id,
                name = name,
                filename = System.IO.Path.GetFileName(path),
                extension = System.IO.Path.GetExtension(path).TrimStart(new char[] { '.' }),
                path = path,
                addedTime = createTime,
                type = mediaType
            };
        }

        /// <summary>
        /// Fills the record through Assign, then attaches the parent. The folder may be null, as
        /// CamPhoto passes.
        /// </summary>
        public Photo(IPhotoInfo photoInfo, PhotoFolder folder)
        {
            this.Assign(photoInfo);
            this.folder = folder;
        }

        /// <summary>
        /// Copies the info into the record, and the store medium is always Device. Photo types
        /// other than Video and Photo leave the media type as it was, which is Image for a new
        /// record. A null or empty path keeps the previous path.
        /// </summary>
        internal void Assign(IPhotoInfo photoInfo)
        {
            this.Record.id = photoInfo.Id;
            this.Record.addedTime = photoInfo.CreateTime;
            // The null-coalescing keeps this from throwing when Path is null, giving an empty
            // extension; "IMG_01.JPG" yields "JPG".
            this.Record.extension = (System.IO.Path.GetExtension(photoInfo.Path) ?? string.Empty).TrimStart(new char[] { '.' });
            this.Record.name = photoInfo.Title;
            // GetFileName returns null for a null path, so the file name can become null while the
            // previous path is kept below.
            this.Record.filename = System.IO.Path.GetFileName(photoInfo.Path);
            this.Record.storeMedium = StoreMedium.Device;
            switch (photoInfo.Type)
            {
                case PhotoType.Video:
                    this.Record.type = MediaType.Video;
                    break;
                case PhotoType.Photo:
                    this.Record.type = MediaType.Image;
                    break;
            }

            if (!string.IsNullOrEmpty(photoInfo.Path))
                this.Record.path = photoInfo.Path;
            // The raw PhotoType is stored even when it mapped to no MediaType in the switch above,
            // so PhotoType and MediaType can differ.
            this.Record.photoType = photoInfo.Type;
            this.Record.filesize = photoInfo.Size;
            // Runs after the extension is set, so the lookup uses this photo's extension rather
            // than an earlier one.
            this.Record.mimetype = ZALRELIN.Common.MimeTypes.MimeTypeByExtension(this.Record.extension);

        }

        /// <summary>
        /// Replaces only the id and leaves the rest of the record as it is.
        /// </summary>
        internal void Assign(int id)
        {
            this.Record.id = id;
        }

        /// <summary>
        /// Copies the file at Path into storage through the device file manager, reached via the
        /// parent folder and its PhotoManager, so the photo needs a parent.
        /// </summary>
        public IAsyncTask Get(IFileConsumer storage, SyncCompletedHandler completed, object userState)
        {
            return this.folder.PhotoManager.Device.FileManager.GetFile(this.Path, storage, completed, userState);
        }

        public Stream Open(FileStreamAccess access, FileOptions options)
        {
            return File.OpenRead(this.Path);
        }

        /// <summary>
        /// Clears only the IsNewAdded bit and leaves any other attribute flags set.
        /// </summary>
        internal void ResetNewAdded()
        {
            this.attrs &= ~MediaAttributes.IsNewAdded;
        }

        #region IPhoto Members

        public PhotoFolder Parent
        {
            get
            {
                return this.folder;
            }
            internal set
            {
                this.folder = value;
            }
        }

        public PhotoManager PhotoManager
        {
            get
            {
                // Like FolderId, this tolerates a missing parent: it returns null.
                return this.folder == null ? null : this.folder.PhotoManager;
            }
        }

        /// <summary>
        /// Exposes the same int Id, boxed as an object, for IObjectIdKeyDataItem.
        /// </summary>
        object IObjectIdKeyDataItem.Id { get { return this.Id; } }

        public int Id
        {
            get
            {
                return this.Record.id;
            }
        }

        public string Title
        {
            get
            {
                return this.Record.name;
            }
            set
            {
                this.Record.name = value;
            }
        }

        public string FileName { get { return this.Record.filename; } }

        public string Extension { get { return this.Record.extension; } }

        public string Path
        {
            get
            {
                return this.Record.path;
            }
            set
            {
                this.Record.path = value;
            }
        }

        public long Size { get { return this.Record.filesize; } }

        public DateTime AddedTime
        {
            get
            {
                return this.Record.addedTime;
            }
        }

        public DateTime ModifiedTime { get { return this.Record.modifiedTime; } }

        public PhotoOrientation Orientation { get { return this.Record.orientation; } }

        public PhotoType PhotoType { get { return this.Record.photoType; } }

        /// <summary>
        /// 0 when Parent is not set, as with CamPhoto; folder ids start at 1.
        /// </summary>
        public int FolderId
        {
            get
            {
                return Parent == null ? 0 : Parent.Id;
            }
        }

        public StoreMedium StoreMedium { get { return this.Record.storeMedium; } }

        public MediaType MediaType { get { return this.Record.type; } }

        public string MimeType { get { return this.Record.mimetype; } }

        public MediaAttributes Attributes { get { return this.attrs; } }

        /// <summary>
        /// Derived from MediaType, so Video maps to Video and every other media type counts as
        /// Image.
        /// </summary>
        public MediaCategoryType Category
        {
            get
            {
                return this.MediaType == MediaType.Video ?
                    MediaCategoryType.Video : MediaCategoryType.Image;
            }
        }

        public IAsyncTask SetThumbnail(IFileProvider source, SyncCompletedHandler completed, object userState)
        {
            throw new NotSupportedException();
        }

        public IAsyncTask Put(IFileProvider source, SyncCompletedHandler completed, object userState)
        {
            throw new NotImplementedException();
        }

        public IAsyncTask GetThumbnail(IFileConsumer storage, Size resolution, SyncCompletedHandler completed, object userState)
        {
            throw new NotImplementedException();
        }

        public IAsyncTask Save(SyncItemCompletedHandler callback, object userState)
        {
            throw new NotImplementedException();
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
            get { return new Size(0, 0); }
        }

        #endregion

        /// <summary>
        /// Holds all of a photo's state as public fields. The defaults (MinValue modified time,
        /// Landscape, Unknown medium, Image type, empty MIME type) show until the constructor or
        /// Assign overwrite them. Neither of those ever sets modifiedTime or orientation.
        /// </summary>
        public class PhotoRecord : DataRecord
        {
            public int id;
            public string name;
            public string filename;
            public string extension;
            public string path;
            public long filesize;
            public DateTime addedTime;
            public DateTime modifiedTime = DateTime.MinValue;
            public PhotoOrientation orientation = PhotoOrientation.Landscape;
            public StoreMedium storeMedium = StoreMedium.Unknown;
            public MediaType type = MediaType.Image;
            public string mimetype = string.Empty;
            public PhotoType photoType;

            public PhotoRecord()
            {
            }
        }
    }
}
