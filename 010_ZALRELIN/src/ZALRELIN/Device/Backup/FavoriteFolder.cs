/*
 * Represents one favorites folder in a backup's photo data, wrapping a FavoriteFolderRecord and
 * owning a FavoriteItemList of its entries. Its properties read and write the record, unboxing
 * object ids as long. Saving a single folder writes nothing and reports success; favorites reach
 * disk when FavoriteFolderList writes the whole list. Accepting changes on the folder also accepts
 * its items.
 */
namespace ZALRELIN.Device.Backup
{
    using System.Drawing;
    using ZALRELIN.Device.Backup.Serialization;

    internal class FavoriteFolder : BaseFolder<FavoriteFolderRecord>,
        IFavoriteFolder, IMobileItemSync, IBaseFolder
    {
        #region Construction and disposing

        public FavoriteFolder(PhotoManager owner)
        {
            this.owner = owner;
            items = new FavoriteItemList(this);
        }

        public FavoriteFolder(PhotoManager owner, FavoriteFolderRecord record)
            : this(owner)
        {
            // The passed record itself is changed, so loaded folders marked Default are treated as
            // UserDefined from then on.
            if (record.SubClass == FavoriteSubClass.Default)
                record.SubClass = FavoriteSubClass.UserDefined; // For compatiable
            Record = record;
        }

        #endregion

        IFavoriteItems IFavoriteFolder.Items
        {
            get { return items; }
        }

        #region IFavoriteFolder members

        public object DefaultFolderId
        {
            get { return Record.DefaultFolderId; }
            set
            {
                // A null id is ignored and the old one kept; any other value must be a boxed long,
                // since unboxing a boxed int as long throws InvalidCastException.
                if (value != null)
                    Record.DefaultFolderId = (long)value;
            }
        }

        public FavoriteSubClass SubClass
        {
            get { return Record.SubClass; }
            set { Record.SubClass  = value; }
        }

        public object CoverMediaId
        {
            get { return Record.CoverMediaId; }
            // No null check here: the value must be a boxed long.
            set { Record.CoverMediaId = (long)value; }
        }

        public FavoriteItemList Items
        {
            get { return items; }
        }

        public IAsyncTask GetThumbnail(IFileConsumer storage, Size resolution,
            SyncCompletedHandler completed, object userState)
        {
            // No thumbnail is produced; a DummyAsyncTask built with false is handed back with the
            // caller's callback.
            return new DummyAsyncTask(false, completed, userState);
        }

        protected override bool OnSaveWork(AsyncTask task, object userState)
        {
            // Folder data is written by FavoriteFolderList.OnSave, so a per-folder save has
            // nothing to do.
            return true; // it alwasy success
        }

        #endregion

        /// <summary>
        /// Resolved through the owner on each access rather than stored.
        /// </summary>
        protected override FileManager FileManager
        {
            get { return owner.Device.FileManager; }
        }

        public override void AcceptChanges()
        {
            base.AcceptChanges();
            items.AcceptChanges(); // Require accept items
        }

#region IDataItem

        public object Id
        {
            get { return Record.Id; }
            set { Record.Id = (long)value; }
        }

    #endregion

#region IBaseFolder

        string IBaseFolder.Title
        {
            get { return Title; }
            set { Title = value; }
        }

        MediaFolderCategory IBaseFolder.Category
        {
            get { return Category; }
        }

        MediaAttributes IBaseFolder.Attributes
        {
            get { return Attributes; }
        }
#endregion

#region IMobileItemSync

        /// <summary>
        /// The interface call forwards to the Save inherited from the base folder.
        /// </summary>
        IAsyncTask IMobileItemSync.Save(SyncItemCompletedHandler completed, object userState)
        {
            return Save(completed, userState);
        }

#endregion
        private PhotoManager owner;
        private FavoriteItemList items;
    }
}
