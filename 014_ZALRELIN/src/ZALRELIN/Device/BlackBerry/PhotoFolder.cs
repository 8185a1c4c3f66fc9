/*
 * Represents a photo folder or album, keeping its id, title, path and category in a FolderRecod
 * and owning a PhotoList of its photos. The constructor subscribes to the list's ItemChanged
 * event, so adding, deleting or updating a photo marks an unchanged folder as modified. A new
 * folder carries IsNewAdded until ResetNewAdded clears it. Assign with album info rebinds the
 * folder as a Camera album with no attributes.
 */
using System;
using ZALRELIN.Device.Backup;
using System.IO;
using System.Drawing;

namespace ZALRELIN.Device.BlackBerry
{
    internal class PhotoFolder : DataItem<PhotoFolder.FolderRecod>, IPhotoFolder, IPhotoAlbum, IObjectIdKeyDataItem
    {
        private PhotoList photos;
        private PhotoManager owner;
        private string path = string.Empty;
        private MediaAttributes attributes;

        /// <summary>
        /// The title comes from the record, which takes the last path segment. The path is also
        /// kept in a separate field that Path returns, and IsNewAdded is always added to the given
        /// attributes.
        /// </summary>
        internal PhotoFolder(PhotoManager owner, int id, string path, MediaFolderCategory category, MediaAttributes attributes)
        {
            this.owner = owner;
            this.photos = new PhotoList(this);
            ((DataItemListInternal)this.photos).ItemChanged += new DataItemChangeEventHandler(photos_ItemChanged);
            this.Record.From(id, path, category);
            this.path = path;
            this.attributes = attributes | MediaAttributes.IsNewAdded;
        }

        /// <summary>
        /// Only Add, Delete and Update affect the folder; any other action returns early.
        /// SetModified runs only from Unchanged, so any other item state is left as it is.
        /// </summary>
        void photos_ItemChanged(object sender, DataItemChangeEventArgs e)
        {
            switch (e.Action)
            {
                case DataItemAction.Add:
                case DataItemAction.Delete:
                case DataItemAction.Update:
                    break;
                default:
                    return;
            }

            if (this.ItemState == DataItemState.Unchanged)
                this.SetModified();
        }

        /// <summary>
        /// Overwrites the id and title, forces the Camera category and clears every attribute,
        /// including IsNewAdded. Both the path field and the record path stay unchanged.
        /// </summary>
        internal void Assign(IAlbumInfo albumInfo)
        {
            this.Record.id = albumInfo.Id;
            this.Record.title = albumInfo.Title;
            this.Record.category = MediaFolderCategory.Camera;
            this.attributes = MediaAttributes.None;
        }

        internal void Assign(int id)
        {
            this.Record.id = id;
        }

        internal void ResetNewAdded()
        {
            attributes &= ~MediaAttributes.IsNewAdded;
        }

        #region IPhotoFolder Members

        public PhotoManager PhotoManager { get { return this.owner; } }

        public MediaFolderCategory Category { get { return this.Record.category; } }

        public MediaAttributes Attributes { get { return this.attributes; } }

        public PhotoList Items { get { return this.photos; } }
        IPhotoList IPhotoFolder.Items { get { return this.photos; } }

        object IObjectIdKeyDataItem.Id { get { return this.Record.id; } }

        public int Id { get { return this.Record.id; } }

        /// <summary>
        /// Writes only when the value differs, by ordinal string comparison. The write goes
        /// straight to the record field, without calling SetModified.
        /// </summary>
        public string Title
        {
            get { return this.Record.title; }
            set
            {
                if (this.Title != value)
                {
                    Record.title = value;
                }
            }
        }

        /// <summary>
        /// Returns the path given at construction, not the record's path field; neither Assign
        /// overload changes it.
        /// </summary>
        public string Path { get { return this.path; } }

        public event SyncItemCompletedHandler SyncItem
        {
            add {}
            remove {}
        }

        public IAsyncTask GetThumbnail(IFileConsumer storage, Size resolution, SyncCompletedHandler completed, object userState)
        {
            throw new NotImplementedException();
        }

        public IAsyncTask Save(SyncItemCompletedHandler callback, object userState)
        {
            throw new NotImplementedException();
        }

        #endregion

        /// <summary>
        /// Holds the folder's persisted state. From sets the id, path and category, and for a
        /// non-empty path the title from its last segment: "/store/photos/Trips" gives "Trips", and
        /// a trailing separator gives an empty title. An empty or null path leaves any earlier
        /// title.
        /// </summary>
        public class FolderRecod : DataRecord
        {
            public int id;
            public string title;
            public string path;
            public MediaFolderCategory category;

            public FolderRecod()
            {
            }

            public void From(int id, string path, MediaFolderCategory category)
            {
                this.id = id;
                this.path = path;
                this.category = category;
                if (!string.IsNullOrEmpty(path))
                    this.title = System.IO.Path.GetFileName(path);
            }
        }
    }
}
