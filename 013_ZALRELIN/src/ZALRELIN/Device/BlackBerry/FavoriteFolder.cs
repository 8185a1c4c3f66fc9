/*
 * Models one favorite album. A FolderRecord holds its int id, Guid uid, parent default-folder id,
 * title, subclass and cover-photo Guid, and a FavoriteItems list holds entries that point at media
 * by id. A folder is either built from a stored record or created new, taking its int id from
 * PhotoManager.CreateNewFolderId and a fresh Guid. The attribute flags are chosen from the
 * subclass. The thumbnail comes from whichever photo the PhotoManager finds under KeyPhotoId, and
 * changes to the item list mark this folder modified through FavoriteItems.
 */
namespace ZALRELIN.Device.BlackBerry
{
    using System;
    using System.Drawing;
    using ZALRELIN.Device;

    internal class FavoriteFolder : DataItem<FavoriteFolder.FolderRecord>, IFavoriteFolder
    {
        public class FolderRecord : DataRecord
        {
            public int id;
            public Guid uid;
            public Guid defaultfolderid;
            public string title;
            public FavoriteSubClass subClass;

            public Guid keyPhotoId;
            public bool isVirtual;
            public MediaFolderCategory category;

            /// <summary>
            /// A new record starts with category Local and isVirtual true; this class reads neither
            /// field, and its Category property reports Favorite.
            /// </summary>
            public FolderRecord()
            {
                category = MediaFolderCategory.Local;
                isVirtual = true;
            }
        }

        PhotoManager owner;
        FavoriteItems items;
        /// <summary>
        /// Starting flag set: the record-based constructor may cut it down to Real alone, and the
        /// new-folder constructor adds NewAdded to it.
        /// </summary>
        MediaAttributes attrs = MediaAttributes.Modified | MediaAttributes.Storable | MediaAttributes.Deletable | MediaAttributes.Whole | MediaAttributes.Real;

        /// <summary>
        /// Wraps a loaded record. The defaultFolderId argument overwrites whatever the record held.
        /// The four editable subclasses keep the full flag set, and any other subclass is reduced
        /// to Real only.
        /// </summary>
        public FavoriteFolder(PhotoManager owner, Guid defaultFolderId, FavoriteFolder.FolderRecord albumInfo)
            : base(albumInfo)
        {
            this.owner = owner;
            this.items = new FavoriteItems(this);
            Record.defaultfolderid = defaultFolderId;

            // Captured before the switch, whose default branch replaces the flags, so a NewAdded
            // flag already present survives that reset.
            MediaAttributes oldExpendAttrs = attrs;

            switch (albumInfo.subClass)
            {
                case FavoriteSubClass.GeneralFavoriteFolder:
                case FavoriteSubClass.UserFavoriteFolder:
                case FavoriteSubClass.VideoFavorite:
                case FavoriteSubClass.AnimationFolder:
                    attrs |= MediaAttributes.Modified | MediaAttributes.Storable | MediaAttributes.Deletable | MediaAttributes.Whole | MediaAttributes.Real;
                    break;
                default:
                    attrs = MediaAttributes.Real;
                    break;
            }

            if ((oldExpendAttrs & MediaAttributes.NewAdded) == MediaAttributes.NewAdded)
            {
                attrs |= MediaAttributes.NewAdded;
            }
        }

        /// <summary>
        /// Creates a folder that does not exist yet. The int id comes from the owner, the uid is a
        /// new Guid, and NewAdded stays set until ResetNewAdded clears it. The title is stored as
        /// given, with no check for null or for duplicates.
        /// </summary>
        public FavoriteFolder(PhotoManager owner, Guid defaultFolderId, FavoriteSubClass subClass, string name)
        {
            this.owner    = owner;
            Record.id     = owner.CreateNewFolderId();
            attrs        |= MediaAttributes.NewAdded;

            Record.defaultfolderid = defaultFolderId;
            Record.uid             = Guid.NewGuid();
            Record.title           = name;
            Record.subClass        = subClass;
            items                  = new FavoriteItems(this);
        }

        private void ResetNewAdded()
        {
            attrs &= ~MediaAttributes.NewAdded;
        }

        #region Implements IMobileItemSync

        public IAsyncTask Save(SyncItemCompletedHandler callback, object userState)
        {
            return null;
        }

        #endregion

        #region Implements IPhotoFolder

        /// <summary>
        /// Delegates to the cover photo that the owner finds by KeyPhotoId. When no photo matches,
        /// a DummyAsyncTask is returned instead of null, so callers always receive a task object.
        /// </summary>
        public IAsyncTask GetThumbnail(IFileConsumer storage, Size resolution, SyncCompletedHandler completed, object userState)
        {
            Photo f = Owner.Find(KeyPhotoId);

            if (f != null)
            {
                return f.GetThumbnail(storage, resolution, completed, userState);
            }
            else
            {
                return new DummyAsyncTask(false, completed, userState);
            }
        }

        #endregion

        /// <summary>
        /// Interface identity is the boxed Guid uid, not the int IntId.
        /// </summary>
        object IObjectIdKeyDataItem.Id
        {
            get { return Record.uid; }
        }

        public int IntId
        {
            get { return Record.id; }
        }

        public Guid UID
        {
            get { return Record.uid; }
        }

        object IFavoriteFolder.DefaultFolderId
        {
            get { return Record.defaultfolderid; }
        }

        public Guid DefaultFolderId
        {
            get { return Record.defaultfolderid; }
        }

        /// <summary>
        /// The property CoverMediaId is used in IFavoriteFolder interface
        /// The property KeyPhotoId is used in local code
        /// </summary>
        object IFavoriteFolder.CoverMediaId
        {
            get { return KeyPhotoId; }
            // The value must be a boxed Guid: any other type throws InvalidCastException, and null
            // throws NullReferenceException on unboxing.
            set { KeyPhotoId = (Guid)value; }
        }

        public Guid KeyPhotoId
        {
            get { return Record.keyPhotoId; }
            set { Record.keyPhotoId = value; }
        }

        public string Title
        {
            get { return Record.title; }
            set { Record.title = value; }
        }

        public MediaFolderCategory Category
        {
            // Always Favorite, whatever category the record holds.
            get { return MediaFolderCategory.Favorite; }
        }

        public FavoriteSubClass SubClass
        {
            get { return Record.subClass; }
        }

        IFavoriteItems IFavoriteFolder.Items
        {
            get { return this.items; }
        }

        public FavoriteItems Items
        {
            get { return this.items; }
        }

        public MediaAttributes Attributes
        {
            get { return this.attrs; }
        }

        public PhotoManager Owner
        {
            get { return this.owner; }
        }
    }
}
