/*
 * One entry of a favorite folder. An ItemRecord links a media Guid to a folder Guid with a sort
 * order, and the object also keeps references to the resolved IMedia and IMediaFolder, which are
 * not part of the record. Items are either rebuilt from a stored record or created new with a
 * fresh Guid and a new-added flag.
 */
namespace ZALRELIN.Device.BlackBerry
{
    using System;
    using WUL.Common;
    using System.Drawing.Drawing2D;
    using System.Xml.Serialization;
    using ZALRELIN.Device;

    internal class FavoriteItem : DataItem<FavoriteItem.ItemRecord>, IFavoriteItem, IMobileItemSync
    {
        #region Nested type -- ItemRecord class

        public class ItemRecord : DataRecord
        {
            /// <summary>
            /// The entry's own Guid, separate from mediaId; FavoriteItems.FindById and RemoveById
            /// match on this one.
            /// </summary>
            public Guid id;
            public Guid mediaId;
            public Guid folderid;
            public int order;
            public MediaFolderCategory category;

            public ItemRecord()
            {
            }
        }

        #endregion

        private FavoriteFolder parent;
        private IMediaFolder folder;
        private IMedia media;
        private bool isNewAdded;

        /// <summary>
        /// Rebuilds an item from a stored record. The folderId argument replaces the record's
        /// folderid, and isNewAdded stays false.
        /// </summary>
        public FavoriteItem(FavoriteFolder parent, Guid folderId, ItemRecord record)
            : base(record)
        {
            this.parent = parent;
            Record.folderid = folderId;
        }

        /// <summary>
        /// Creates a new entry with a fresh Guid. The parent folder and the isNewAdded flag live
        /// only in this object, not in the record.
        /// </summary>
        public FavoriteItem(FavoriteFolder parent, Guid folderId, Guid photoId, int order, bool isNewAdded)
        {
            this.parent = parent;
            this.isNewAdded = isNewAdded;

            Record.id = Guid.NewGuid();
            Record.folderid = folderId;
            Record.mediaId = photoId;
            Record.order = order;
        }

        /// <summary>
        /// Same as the five-argument constructor with order 0. FavoriteItems.Add uses it, so items
        /// added there all share order 0 until Order is set.
        /// </summary>
        public FavoriteItem(FavoriteFolder parent, Guid forderId, Guid photoId, bool isNewAdded)
            : this(parent, forderId, photoId, 0, isNewAdded)
        {
        }

        private void ResetNewAdded()
        {
            isNewAdded = false;
        }

        #region Implements IMobileItemSync

        public IAsyncTask Save(SyncItemCompletedHandler callback, object userState)
        {
            return null;
        }

        #endregion

        public Guid Id
        {
            get { return Record.id; }
        }

        public Guid MediaId
        {
            get { return Record.mediaId; }
        }

        object IObjectIdKeyDataItem.Id
        {
            get { return Record.id; }
        }

        object IFavoriteItem.FolderId
        {
            get { return Record.folderid; }
        }

        public Guid FolderId
        {
            get { return Record.folderid; }
        }

        object IFavoriteItem.MediaId
        {
            get { return Record.mediaId; }
        }

        public int Order
        {
            get { return Record.order; }
            set { Record.order = value; }
        }

        /// <summary>
        /// Media and Folder are plain references set by callers. They are not stored in the record,
        /// so an item rebuilt from a record has both null until they are assigned.
        /// </summary>
        public IMedia Media
        {
            get { return this.media; }
            set { this.media = value; }
        }

        public IMediaFolder Folder
        {
            get { return this.folder; }
            set { this.folder = value; }
        }
    }
}
