/*
 * Represents one photo folder of the backup, holding its PhotoFolderRecord, its own PhotoList of
 * photos and the store medium resolved from its path. Folders are made either from a loaded record
 * or from a new id, path and category, and both routes build the photo list and resolve the medium
 * the same way. Accepting changes on a folder also accepts them on its photo list, while the list
 * marks the folder modified when a photo changes.
 */
using System.IO;
using System.Drawing;

using ZALRELIN.Device;
using ZALRELIN.Device.Backup.Serialization;

namespace ZALRELIN.Device.Backup {
    using Path = System.IO.UnixPath;

    internal class PhotoFolder : MediaFolder<PhotoFolderRecord>, IPhotoFolder, IPhotoAlbum, IMediaFolder, IBaseFolder, IMobileItemSync {
        /// <summary>
        /// Owning manager; photos reach the device and the shared photo id counter through it.
        /// </summary>
        private PhotoManager owner;
        private PhotoList list;
        /// <summary>
        /// Resolved once in the constructors from the device's storage infos and the folder path;
        /// PhotoList copies it onto each new photo.
        /// </summary>
        private StoreMedium storeMedium;

        /// <summary>
        /// New folder: base(path, category) sets path and category, and the id comes from
        /// PhotoFolderList's counter.
        /// </summary>
        public PhotoFolder(PhotoManager owner, long id, string path, MediaFolderCategory category)
            : base(path, category) {
            this.owner = owner;
            this.list = new PhotoList(this);
            this.Record.Id = id;
            this.storeMedium = Util.GetStoreMedium(owner.Device.StorageInfos, this.Path);
        }

        /// <summary>
        /// Loaded folder: the record is assigned before the medium lookup, which reads Path. Its
        /// photos are added afterwards by PhotoManager.OnLoad.
        /// </summary>
        public PhotoFolder(PhotoManager owner, PhotoFolderRecord record) {
            this.owner = owner;
            this.list = new PhotoList(this);
            this.Record = record;
            this.storeMedium = Util.GetStoreMedium(owner.Device.StorageInfos, this.Path);
        }

        #region PodObjectCollection members
        /// <summary>
        /// The folder's own state is accepted first, then its photo list's, so after a save or load
        /// neither reports changes.
        /// </summary>
        public override void AcceptChanges() {
            base.AcceptChanges();
            this.list.AcceptChanges();
        }
        #endregion

        #region Properties
        public PhotoManager Owner {
            get { return this.owner; }
        }

        protected override FileManager FileManager {
            get { return this.owner.Device.FileManager; }
        }

        #region IPhotoFolder members
        IPhotoList IPhotoFolder.Items {
            get { return this.list; }
        }

        public PhotoList Items {
            get { return this.list; }
        }
        #endregion
        #endregion

        #region IObjectKeyDataItem members
        public object Id {
            get { return this.Record.Id; }
        }
        #endregion

        #region IPhotoFolder members
        public IAsyncTask GetThumbnail(ZALRELIN.Device.IFileConsumer storage, System.Drawing.Size resolution, SyncCompletedHandler completed, object userState) {
            return new DummyAsyncTask(false, completed, userState);
        }
        #endregion
        internal StoreMedium StoreMedium {
            get {
                return this.storeMedium;
            }
        }
        #region IMediaFolder implemenations
        string IMediaFolder.Path {
            get { return Path; }
        }
        #endregion

        #region IBaseFolder implementations
        string IBaseFolder.Title {
            get { return this.Title; }
            set { this.Title = value; }
        }

        MediaFolderCategory IBaseFolder.Category {
            get { return this.Category; }
        }

        MediaAttributes IBaseFolder.Attributes {
            get { return this.Attributes; }
        }
        #endregion

        #region IMobileItemSync implementations
        IAsyncTask IMobileItemSync.Save(SyncItemCompletedHandler completed, object userState) {
            return this.Save(completed, userState);
        }
        #endregion
    }
}
