/*
 * Models the photo tree in memory: PhotoFolderList holds PhotoFolder entries, each PhotoFolder
 * owns a PhotoList of Photo items, and AlbumInfo is a plain IAlbumInfo holder. Folders get ids
 * from a counter in the list and titles from the last segment of their path, and they start with
 * NewAdded set. Photos are filled from IPhotoInfo by Assign, which derives file name, extension,
 * media type and MIME type from the info's path and type. A folder watches its photo list and
 * marks itself modified when photos are added, removed or updated while it is Connected. CamPhoto
 * presents a Photo as IVideo with no folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Drawing;
using ZALRELIN.Common;
using ZALRELIN.Common.Parsers.Xml;
using ZALRELIN.Device.Backup;


namespace ZALRELIN.Device.BlackBerryBackupDevice
{
    internal class PhotoFolderList
        : DataItemList<PhotoFolder, IPhotoFolder>, IPhotoFolderList
    {
        private PhotoManager photoManager;
        /// <summary>
        /// Last folder id handed out. Add pre-increments it, so ids run 1, 2, 3. Nothing in this
        /// class resets it, so ids keep rising across clears and reloads.
        /// </summary>
        private int maxid = 0;
        internal PhotoFolderList(PhotoManager owner) : base()
        {
            photoManager = owner;
        }

        IPhotoFolder IPhotoFolderList.CameraFolder
        {
            get { return CameraFolder; }
        }

        /// <summary>
        /// First folder with the Camera category in list order, or null when there is none;
        /// LibraryFolder below does the same for Library.
        /// </summary>
        public PhotoFolder CameraFolder
        {
            get
            {
                foreach (PhotoFolder each in this)
                {
                    if (each.Category == MediaFolderCategory.Camera)
                        return each;
                }
                return null;
            }
        }

        public PhotoFolder LibraryFolder
        {
            get
            {
                foreach (PhotoFolder each in this)
                {
                    if (each.Category == MediaFolderCategory.Library)
                        return each;
                }
                return null;
            }
        }

        /// <summary>
        /// Creates a readable folder, assigns the next id and stores the full path for Find. The
        /// title is the path's last segment, so a path ending in /Camera gives the title Camera.
        /// Paths are not checked for duplicates, so adding the same path twice gives two folders
        /// with different ids.
        /// </summary>
        public PhotoFolder Add(string path, MediaFolderCategory category)
        {
            PhotoFolder folder = new PhotoFolder(photoManager,++maxid,Path.GetFileName(path), category, MediaAttributes.Readable);
            folder.Path = path;
            Add(folder);
            return folder;
        }

        IPhotoFolder IPhotoFolderList.Add(string path, MediaFolderCategory category)
        {
            return Add(path, category);
        }

        /// <summary>
        /// Returns the first folder whose path matches while ignoring case, using a current-culture
        /// comparison, or null if none matches. A folder added as X/camera is found by X/CAMERA.
        /// </summary>
        public PhotoFolder Find(string path)
        {
            foreach (PhotoFolder each in this)
            {
                if(string.Compare(each.Path,path,true)==0)
                    return each;
            }
            return null;
        }

        IPhotoFolder IPhotoFolderList.Find(string path)
        {
            return Find(path);
        }

        IPhotoFolder IPhotoFolderList.this[int index]
        {
            get { return this[index]; }
        }

        void IPhotoFolderList.Clear()
        {
            base.Clear();
        }

        bool IPhotoFolderList.Remove(IPhotoFolder value)
        {
            return base.Remove(value);
        }

        void IPhotoFolderList.RemoveAt(int index)
        {
            base.RemoveAt(index);
        }
    }

    /// <summary>
    /// Folder whose id, title and category are kept in its record; the photo list, owner,
    /// attributes and path are kept outside the record.
    /// </summary>
    class PhotoFolder : DataItem<PhotoFolder.FolderRecod>, IPhotoFolder
    {
        public class FolderRecod : DataRecord
        {
            public int id;
            public string title;
            public MediaFolderCategory category;

            public void From(int id, string title, MediaFolderCategory category)
            {
                this.id = id;
                this.title = title;
                this.category = category;
            }
        }

        private PhotoList photos;
        private PhotoManager owner;
        private MediaAttributes attributes;
        private string path = string.Empty;

        IPhotoList IPhotoFolder.Items
        {
            get { return photos; }
        }

        object IObjectIdKeyDataItem.Id
        {
            get { return Record.id; }
        }

        /// <summary>
        /// The photo list is created and its ItemChanged handler attached before anything else, so
        /// every later change to Items reaches photos_ItemChanged.
        /// </summary>
        internal PhotoFolder(PhotoManager owner, int id, string title, MediaFolderCategory category, MediaAttributes attributes)
        {
            this.owner = owner;
            photos = new PhotoList(this);
            photos.ItemChanged += photos_ItemChanged;
            Record.From(id, title, category);
            // The given attributes are stored with NewAdded set.
            this.attributes = attributes | MediaAttributes.NewAdded;
        }

        public PhotoManager PhotoManager
        {
            get { return owner; }
        }

        public MediaFolderCategory Category
        {
            get { return Record.category; }
        }

        public MediaAttributes Attributes
        {
            get { return attributes; }
        }

        public PhotoList Items
        {
            get { return photos; }
        }

        public int Id
        {
            get { return Record.id; }
           
        }

        /// <summary>
        /// The title is written only when it differs from the current value.
        /// </summary>
        public string Title
        {
            get { return Record.title; }
            
            set
            {
                if (this.Title != value)
                {
                    Record.title = value;
                }
            }
        }

        public string Path
        {
            get { return path; }
            internal set { path = value; }
        }

        /// <summary>
        /// Handlers are neither stored nor removed because the accessors are empty, so subscribing
        /// has no effect and nothing is raised to them.
        /// </summary>
        public event SyncItemCompletedHandler SyncItem
        {
            add
            {
            }
            remove
            {
            }
        }
        /// <summary>
        /// Add, Remove and Update on the photo list mark this folder modified, but only while its
        /// state is Connected. Any other action, or a change in any other state, leaves the folder
        /// as it is.
        /// </summary>
        void photos_ItemChanged(object sender, DataItemChangeEventArgs e)
        {
            switch (e.Action)
            {
                case DataItemAction.Add:
                case DataItemAction.Remove:
                case DataItemAction.Update:
                    if (ItemState == DataItemState.Connected)
                        SetModified();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Overwrites id and title from the album info and sets the category to Camera whatever the
        /// album's kind. Attributes become None, which also drops NewAdded.
        /// </summary>
        internal void Assign(IAlbumInfo albumInfo)
        {
            Record.id = albumInfo.Id;
            Record.title = albumInfo.Title;
            Record.category = MediaFolderCategory.Camera;
            attributes = MediaAttributes.None;
        }

        internal void Assign(int id)
        {
            Record.id = id;
        }

        /// <summary>
        /// Clears NewAdded only; a folder from PhotoFolderList.Add goes from Readable|NewAdded to
        /// Readable.
        /// </summary>
        internal void ResetNewAdded()
        {
            attributes &= ~MediaAttributes.NewAdded;
        }



        public IAsyncTask GetThumbnail(Stream destStream, Size resolution, SyncCompletedHandler completed, object userState)
        {
            throw new NotImplementedException();
        }

        public IAsyncTask Save(SyncItemCompletedHandler callback, object userState)
        {
            throw new NotImplementedException();
        }
    }


    /// <summary>
    /// Photos of one folder. They enter through the base Add, as PhotoManager.LoadPhoto does,
    /// because both file-name Add overloads throw NotSupportedException.
    /// </summary>
    class PhotoList
        : DataItemList<Photo, IPhoto>, IPhotoList
    {
        private PhotoFolder folder;

        public PhotoList(PhotoFolder folder)
        {
            this.folder = folder;
        }


        /// <summary>
        /// id must be a boxed int because of the unboxing cast; returns the first photo with that
        /// id, or null if there is none.
        /// </summary>
        public IPhoto Find(object id)
        {
            foreach (Photo each in this)
            {
                if (each.Id == (int)id)
                    return each;
            }
            return null;
        }

        public IPhoto Add(string destFileName)
        {
            throw new NotSupportedException();
        }

        public IPhoto Add(string destFileName, MediaType mediaType, DateTime createTime, DateTime modifiedTime)
        {
            throw new NotSupportedException();
        }

        IPhoto IPhotoList.this[int index]
        {
            get { return this[index]; }
        }


        void IPhotoList.Clear()
        {
            base.Clear();
        }

        bool IPhotoList.Remove(IPhoto value)
        {
            return base.Remove(value);
        }

        void IPhotoList.RemoveAt(int index)
        {
            base.RemoveAt(index);
        }
    }

    /// <summary>
    /// A photo or movie entry whose file facts live in PhotoRecord, while the parent folder and
    /// attributes are kept as fields.
    /// </summary>
    class Photo
        : DataItem<Photo.PhotoRecord>, IPhoto
    {

        /// <summary>
        /// Defaults for every new record are modifiedTime MinValue, orientation Unknown, medium
        /// Phone, type Picture and an empty MIME type. Neither constructor nor Assign sets
        /// modifiedTime or orientation, so those getters return these defaults.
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
            public PhotoOrientation orientation = PhotoOrientation.Unknown;
            public StoreMedium storeMedium = StoreMedium.Phone;
            public MediaType type = MediaType.Picture;
            public string mimetype = string.Empty;
            public PhotoType photoType;
            
        }
        private PhotoFolder folder;
        private MediaAttributes attrs;

        /// <summary>
        /// Builds the record directly from a path. A path ending in IMG_1.JPG gives filename
        /// IMG_1.JPG and extension JPG without the dot. filesize stays 0, mimetype stays empty and
        /// the folder stays null until Parent is set. path must not be null here: GetExtension
        /// would return null and TrimStart would throw, since this constructor has no ?? guard as
        /// Assign does.
        /// </summary>
        public Photo(int id, string name, string path, DateTime createTime, MediaType mediaType)
        {
            Record = new PhotoRecord { 
                id = id,
                name = name,
                filename = System.IO.Path.GetFileName(path),
                extension = System.IO.Path.GetExtension(path).TrimStart('.'),
                path = path,
                addedTime = createTime,
                type = mediaType,
            };
        }
        
        /// <summary>
        /// Fills the record from the photo info, then sets the parent folder, which may be null as
        /// it is for CamPhoto.
        /// </summary>
        public Photo(IPhotoInfo photoInfo,PhotoFolder folder)
        {
            Assign(photoInfo);
            this.folder = folder;
        }

        object IObjectIdKeyDataItem.Id
        {
            get { return Id; }
        }


        public PhotoFolder Parent
        {
            get { return folder; }
            internal set { folder = value; }
        }

        /// <summary>
        /// null when the photo has no folder; otherwise the PhotoManager that owns its folder.
        /// </summary>
        public PhotoManager PhotoManager
        {
            get { return folder == null ? null : folder.PhotoManager; }
        }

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


        public int FolderId
        {
            // 0 when the photo has no parent folder, as with CamPhoto; folder ids start at 1.
            get { return Parent == null ? 0 : Parent.Id; }
        }

        public StoreMedium StoreMedium
        {
            get { return Record.storeMedium; }
        }

        public MediaType MediaType
        {
            get { return Record.type; }
        }

        public string MimeType
        {
            get { return Record.mimetype; }
        }

        public MediaAttributes Attributes
        {
            get { return attrs; }
        }

        /// <summary>
        /// Only Movie maps to the Movie category; Picture and every other media type count as
        /// Photo.
        /// </summary>
        public MediaCategoryType Category
        {
            get
            {
                if (this.MediaType == MediaType.Movie)
                    return MediaCategoryType.Movie;
                else
                    return MediaCategoryType.Photo;
            }
        }

        /// <summary>
        /// Location and resolution are not read from the file: latitude and longitude are 0, and
        /// Resolution is an empty Size of 0 by 0.
        /// </summary>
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
            get { return new Size(); }
        }

        /// <summary>
        /// Copies id, creation time, title and size, and derives the file name and dot-less
        /// extension from the info's path; a null path gives an empty extension through the ??
        /// guard. PhotoType.Video maps to Movie and Photo maps to Picture, while any other type
        /// leaves the current media type unchanged. Path is copied only when it is non-empty, so an
        /// empty path keeps the previous one. The MIME type is looked up last, after the extension
        /// is set.
        /// </summary>
        internal void Assign(IPhotoInfo photoInfo)
        {
            Record.id = photoInfo.Id;
            Record.addedTime = photoInfo.CreateTime;
            Record.extension = (System.IO.Path.GetExtension(photoInfo.Path) ?? string.Empty).TrimStart('.');
            Record.name = photoInfo.Title;
            Record.filename = System.IO.Path.GetFileName(photoInfo.Path);
            Record.storeMedium = StoreMedium.Phone;
            switch (photoInfo.Type)
            {
                case PhotoType.Video:
                    Record.type = MediaType.Movie;
                    break;
                case PhotoType.Photo:
                     Record.type = MediaType.Picture;
                   break;
                default:
                    break;
            }
            if (!string.IsNullOrEmpty(photoInfo.Path))
            {
                Record.path = photoInfo.Path;
            }
            Record.photoType = photoInfo.Type;
            Record.filesize = photoInfo.Size;
            Record.mimetype =  MimeTypes.MimeTypeByExtension(Record.extension);
        }

        internal void Assign(int id)
        {
            Record.id = id;
        }

        #region IMedia member

        public IAsyncTask Read(Stream destStream, SyncCompletedHandler completed, object userState)
        {
            return null;
        }

        public IAsyncTask Read(string destPath, SyncCompletedHandler completed, object userState)
        {
            return null;
        }

        /// <summary>
        /// Opens the file at Path read-only through File.OpenRead whatever access and options are
        /// passed. The caller must dispose the stream, and File.OpenRead throws when the file is
        /// missing.
        /// </summary>
        public Stream Open(FileStreamAccess access, FileOptions options)
        {
            return File.OpenRead(Path);
        }

        internal void ResetNewAdded()
        {
            attrs &= ~MediaAttributes.NewAdded;
        }

        public IAsyncTask SetThumbnail(Stream sourceStream, SyncCompletedHandler completed, object userState)
        {
            throw new NotSupportedException();
        }

        public IAsyncTask Write(Stream stream, SyncCompletedHandler completed, object userState)
        {
            throw new NotImplementedException();
        }

        public IAsyncTask GetThumbnail(Stream destStream, Size resolution, SyncCompletedHandler completed, object userState)
        {
            throw new NotImplementedException();
        }

        public IAsyncTask Save(SyncItemCompletedHandler callback, object userState)
        {
            throw new NotImplementedException();
        }
        #endregion
    }

    class CamPhoto : Photo, IVideo
    {
        /// <summary>
        /// No parent folder is set, so FolderId is 0 and PhotoManager returns null for these
        /// items.
        /// </summary>
        public CamPhoto(IPhotoInfo photoInfo) : base(photoInfo,null)
        {
        }
        #region IVedio member

        /// <summary>
        /// These IVideo members hold nothing: each setter discards its value and each getter
        /// returns 0 or an empty string.
        /// </summary>
        public double Duration
        {
            set { }
            get
            {
                return 0;
            }
        }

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

    /// <summary>
    /// Holds values fixed at construction except Title. Favorite.Assign and PhotoFolder.Assign read
    /// Id and Title through IAlbumInfo.
    /// </summary>
    public class AlbumInfo : IAlbumInfo
    {
        private int id;
        private AlbumKind kind;
        private string title;
        private int photoCount;

        public AlbumInfo(int id, AlbumKind kind, string title, int photoCount)
        {
            this.id = id;
            this.title = title;
            this.photoCount = photoCount;
            this.kind = kind;
        }

        public int Id
        {
            get { return id; }
        }
        public string Title
        {
            get { return title; }
            set { title = value; }
        }
        public int PhotoCount
        {
            get { return photoCount; }
        }
        public AlbumKind Kind
        {
            get { return kind; }
        }
    }
}
