/*
 * Represents one photo album of a backup with its photo list, keeping the id, title, category,
 * attributes and the album's own category in a record. PhotoManager creates one per static album
 * through the IAlbumInfo constructor, sets PhotoManager on it and fills Items. The other
 * constructors make a new Library folder marked Added. Any add, update or remove raised by the
 * photo list marks an unmodified folder as modified. Saving throws, and handlers added to SyncItem
 * are discarded.
 */
namespace ZALRELIN.Device.iTunesBackupDevice
{
    using System;
    using System.IO;
    using ZALRELIN.Device.Backup;

    internal class PhotoFolder : DataItem<PhotoFolder.FolderRecoder>, IPhotoFolder, IMobileItemSync, IObjectIdKeyDataItem
    {
        private PhotoList photos;
        private PhotoManager photoManager;
        /// <summary>
        /// New folders made by title alone start with id 0.
        /// </summary>
        internal PhotoFolder(string title, MediaFolderCategory category, MediaAttributes attributes) :
            this(0, title, category, attributes)
        {
            
        }

        internal PhotoFolder(int id, string title, MediaFolderCategory category, MediaAttributes attributes)
        {
            this.photos = new PhotoList(this);
            this.photos.ItemChanged += this.photos_ItemChanged;
            // Folders created here are always recorded as Library albums, whatever category is
            // passed.
            this.Record = new FolderRecoder(id, title, category, attributes, AlbumCategory.Library);
            // Added is OR'd on after the record is built, so it is set even when the attributes
            // passed did not include it.
            Record.attributes |= MediaAttributes.Added;
        }

        internal PhotoFolder(IAlbumInfo albumInfo)
        {
            this.photos = new PhotoList(this);
            this.photos.ItemChanged += this.photos_ItemChanged;
            // Assign sets every record field from the album, and it never sets Added, so loaded
            // folders are not marked as new.
            this.Assign(albumInfo);
        }

        IPhotoList IPhotoFolder.Items
        {
            get { return this.photos; }
        }

        object IObjectIdKeyDataItem.Id
        {
            get { return Record.id; }
        }

        /// <summary>
        /// A backup's albums are read only.
        /// </summary>
        public IAsyncTask Save(SyncItemCompletedHandler callback, object userState)
        {
            throw new NotSupportedException();
        }

        public PhotoManager PhotoManager
        {
            get { return this.photoManager; }
            set { this.photoManager = value; }
        }

        public MediaFolderCategory Category
        {
            get { return Record.category; }
        }

        public MediaAttributes Attributes
        {
            get { return Record.attributes; }
        }

        public AlbumCategory AlbumType
        {
            get { return Record.albumType; }
        }

        public PhotoList Items
        {
            get { return this.photos; }
        }

        public int Id
        {
            get { return Record.id; }
        }

        public string Title
        {
            get
            {
                return Record.title;
            }
            set
            {
                // Writes only when the new title differs from the current one.
                if (Title != value)
                {
                    Record.title = value;
                }
            }
        }

        public string Path
        {
            // The id as a decimal string, e.g. id 12 gives "12"; PhotoFolderList.Find compares
            // paths against this.
            get { return this.Id.ToString(); }
        }

        public IPhotoDB PhotoDB
        {
            // PhotoManager has to be set first or this throws NullReferenceException; LoadPhoto
            // sets it right after creating the folder.
            get { return this.photoManager.GetPhotoDB(Id); }
        }

        public event SyncItemCompletedHandler SyncItem
        {
            // Handlers are dropped, so subscribers are never called.
            add { }
            remove { }
        }

        private void photos_ItemChanged(object sender, DataItemChangeEventArgs e)
        {
            switch (e.Action)
            {
                case DataItemAction.Add:
                case DataItemAction.Update:
                case DataItemAction.Remove:
                    // Only an unmodified folder moves to modified; a folder in any other state
                    // keeps that state.
                    if (this.ItemState == DataItemState.UnModified)
                    {
                        this.SetModified();
                    }
                    break;
            }
        }

        internal void Assign(IAlbumInfo albumInfo)
        {
            Record.id = albumInfo.Id;
            Record.title = albumInfo.Title;
            // Camera is the fallback: an album of any category other than Camera or Library gets
            // Camera with no attributes.
            MediaFolderCategory category = MediaFolderCategory.Camera;
            MediaAttributes attributes = MediaAttributes.None;
            switch (albumInfo.Category)
            {
                case AlbumCategory.Camera:
                    category = MediaFolderCategory.Camera;
                    attributes |= MediaAttributes.Readable;
                    break;
                case AlbumCategory.Library:
                    category = MediaFolderCategory.Library;
                    attributes |= MediaAttributes.Readable;
                    break;
            }
            // Overwrites the attributes, so any Added flag set earlier is cleared.
            Record.attributes = attributes;
            Record.category = category;
            // The album's own category is kept here even when the folder category fell back to
            // Camera.
            Record.albumType = albumInfo.Category;
        }

        internal void Assign(int id)
        {
            Record.id = id;
        }

        internal void ResetNewAdded()
        {
            Record.attributes &= ~MediaAttributes.Added;
        }

        public class FolderRecoder : DataRecord
        {
            public int id;
            public string title;
            public MediaFolderCategory category;
            public MediaAttributes attributes;
            public AlbumCategory albumType;

            public FolderRecoder()
            {

            }

            public FolderRecoder(int id, string title, MediaFolderCategory category,
                MediaAttributes attributes, AlbumCategory albumType)
            {
                this.id = id;
                this.title = title;
                this.category = category;
                this.attributes = attributes;
                this.albumType = albumType;
            }
        }
    }
}
