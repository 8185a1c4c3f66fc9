/*
 * One entry in a favorites folder, wrapping a FavoriteItemRecord whose Id, FolderId and MediaId
 * are read and written through object properties. The setters unbox as long, so callers must pass
 * boxed long values. Order, Media and Folder live only on this object and are not part of the
 * record.
 */
namespace ZALRELIN.Device.Backup
{
    using ZALRELIN.Device.Backup.Serialization;

    internal class FavoriteItem : DeviceObject<FavoriteItemRecord>, IFavoriteItem, IMobileItemSync
    {
        public FavoriteItem(FavoriteFolder folder)
        {
            this.folder = folder;
        }

        public FavoriteItem(FavoriteFolder folder, FavoriteItemRecord record)
            : this(folder)
        {
            Record = record;
        }

#region IObjectIdKeyDataItem

        public object Id
        {
            get { return Record.Id; }
            set { Record.Id = (long)value; }
        }

#endregion

#region IFavoriteDataItem

        public object FolderId
        {
            get { return Record.FolderId; }
            set { Record.FolderId = (long)value; }
        }

        public object MediaId
        {
            get { return Record.MediaId; }
            set { Record.MediaId = (long)value; }
        }

#endregion

        public int Order
        {
            get;  set;
        }

        public IMedia Media { get; set; }
        public IMediaFolder Folder { get; set; }

#region IMobileItemSync

        /// <summary>
        /// The interface call forwards to the Save inherited from DeviceObject.
        /// </summary>
        IAsyncTask IMobileItemSync.Save(SyncItemCompletedHandler completed, object userState)
        {
            return Save(completed, userState);
        }

#endregion

        private FavoriteFolder folder;
    }
}
