/*
 * One media folder owned by a PhotoManager. A FolderRecord holds the int id, Guid uid, title,
 * category and virtual flag, and a PhotoList holds the photos in the folder. Both constructors
 * subscribe to the photo list's ItemChanged event, so adding, removing or modifying a photo marks
 * this folder modified once it is committed. A folder created in code gets the full editable flag
 * set, while a loaded one gets flags by category. Path is the title, and that is what
 * PhotoFolderList.Find compares.
 */
namespace ZALRELIN.Device.BlackBerry
{
    using System;
    using System.IO;
    using System.Drawing;
    using System.Drawing.Imaging;
    using WUL.Common;
    using System.Drawing.Drawing2D;
    using System.Xml.Serialization;
    using ZALRELIN.Device;

    internal class PhotoFolder : DataItem<PhotoFolder.FolderRecord>, IPhotoFolder
    {
        #region Nested type -- FolderRecord class

        public class FolderRecord : DataRecord
        {
            public int id;
            public Guid uid;
            public string title;
            public MediaFolderCategory category;
            public bool isVirtual;

            public FolderRecord()
            {
            }

            public FolderRecord(int id, Guid uid, string title, MediaFolderCategory category, bool isVirtual)
            {
                this.id = id;
                this.uid = uid;
                this.title = title;
                this.category = category;
                this.isVirtual = isVirtual;
            }
        }

        #endregion

        #region Fields

        PhotoManager owner;
        PhotoList photos;
        MediaAttributes attrs = MediaAttributes.Modified | MediaAttributes.Storable | MediaAttributes.Deletable | MediaAttributes.Whole | MediaAttributes.Real;

        #endregion

        /// <summary>
        /// Creates a folder in code with the full flag set and isVirtual false. The record's uid is
        /// generated here with Guid.NewGuid().
        /// </summary>
        internal PhotoFolder(PhotoManager owner, int id, Guid uid, string title, MediaFolderCategory category)
        {
            this.owner = owner;
            this.photos = new PhotoList(this);
            this.attrs = MediaAttributes.Modified | MediaAttributes.Storable | MediaAttributes.Deletable | MediaAttributes.Whole | MediaAttributes.Real;
            ((DataItemListInternal)this.photos).ItemChanged += new DataItemChangeEventHandler(photos_ItemChanged);
            this.Record = new FolderRecord(id, Guid.NewGuid(), title, category, false);
        }

        /// <summary>
        /// Wraps a loaded record. The flags start at 0: Camera adds Whole, Local adds Whole and
        /// Modified, and any other category keeps no flags.
        /// </summary>
        internal PhotoFolder(PhotoManager owner, FolderRecord albumInfo)
            : base(albumInfo)
        {
            this.owner = owner;
            this.photos = new PhotoList(this);
            ((DataItemListInternal)this.photos).ItemChanged += new DataItemChangeEventHandler(photos_ItemChanged);
            this.attrs = 0;

            switch (albumInfo.category)
            {
                case MediaFolderCategory.Camera:
                    this.attrs |= MediaAttributes.Whole;
                    break;
                case MediaFolderCategory.Local:
                    this.attrs |= MediaAttributes.Whole | MediaAttributes.Modified;
                    break;
            }
        }

        /// <summary>
        /// Photo list changes mark the folder modified only while its state is Committed, so a
        /// folder in another state keeps that state.
        /// </summary>
        private void photos_ItemChanged(object sender, DataItemChangeEventArgs e)
        {
            switch (e.Action)
            {
                case DataItemAction.Add:
                case DataItemAction.Remove:
                case DataItemAction.Modify:
                    if (ItemState == DataItemState.Committed)
                    {
                        SetModified();
                    }
                    break;
            }
        }

        /// <summary>
        /// Replaces only the int id; the uid and the rest of the record are kept.
        /// </summary>
        internal void Assign(int id)
        {
            Record.id = id;
        }

        #region Implements IMobileItemSync

        public IAsyncTask Save(SyncItemCompletedHandler callback, object userState)
        {
            return null;
        }

        #endregion

        #region Implements IPhotoFolder

        /// <summary>
        /// Folder thumbnails are not supported, and every call throws NotSupportedException.
        /// </summary>
        public IAsyncTask GetThumbnail(IFileConsumer storage, Size resolution, SyncCompletedHandler completed, object userState)
        {
            throw new NotSupportedException();
        }

        #endregion

        #region Methods declarations

        /// <summary>
        /// Clears only NewAdded and leaves the other flags as they are.
        /// </summary>
        internal void ResetNewAdded()
        {
            this.attrs &= ~MediaAttributes.NewAdded;
        }

        #endregion

        #region Property declarations

        public PhotoManager Owner
        {
            get { return this.owner; }
        }

        public MediaFolderCategory Category
        {
            get { return Record.category; }
        }

        public MediaAttributes Attributes
        {
            get { return this.attrs; }
        }

        public bool IsVirtual
        {
            get { return Record.isVirtual; }
        }

        public PhotoList Items
        {
            get { return this.photos; }
        }

        IPhotoList IPhotoFolder.Items
        {
            get { return this.photos; }
        }

        object IObjectIdKeyDataItem.Id
        {
            get { return Record.uid; }
        }

        public int IntId
        {
            get { return Record.id; }
        }

        public Guid Id
        {
            get { return this.UID; }
        }

        public Guid UID
        {
            get { return Record.uid; }
        }

        public string Title
        {
            get { return Record.title; }
            // Assigns only when the new value differs by string equality.
            set
            {
                if (Title != value)
                {
                    Record.title = value;
                }
            }
        }

        /// <summary>
        /// The path is the title, so renaming the folder also changes what PhotoFolderList.Find
        /// matches.
        /// </summary>
        public string Path
        {
            get { return Title; }
        }

        /// <summary>
        /// Always Guid.Empty; no cover photo is tracked for these folders.
        /// </summary>
        public Guid KeyPhotoId
        {
            get { return Guid.Empty; }
        }

        #endregion
    }
}
