/*
 * Handles the photo part of a backup: loads and saves all folders and their photos as one property
 * list through the device's file manager, keeps the favorite folders and reports photo count and
 * size statistics. Loading rebuilds every folder and photo from saved records, marks them
 * unchanged and raises both id counters past the loaded ids. Saving gathers the records back and
 * accepts changes only when the write succeeds. LoadStat wraps Load so the statistics are
 * refreshed once loading completes.
 */
using System.IO;

using ZALRELIN.Device;
using ZALRELIN.Device.Backup.Serialization;

using NativeFS = System.IO;

namespace ZALRELIN.Device.Backup {
    using Path = System.IO.UnixPath;

    internal class PhotoManager : ReadWriteSync, IPhotoManager, IMobileListSync, IMobileStatistics, IMobilePrepareSaveSync {
        /// <summary>
        /// The one list file that holds every folder and photo record.
        /// </summary>
        private const string PhotoListName = "Photos.list";
        /// <summary>
        /// SupportFileExtensions returns this array itself, so callers share it.
        /// </summary>
        private static string[] supportFileExtensions
            = new string[] { "*", "jpg", "jpeg", "gif", "png" };

        private BackupDevice device;
        private PhotoFolderList folders;
        private FavoriteFolderList favorites;

        /// <summary>
        /// Filled by OnStatLoaded, which also clears IsDirtied when it refreshes the figures.
        /// </summary>
        private StatItem statItem = new StatItem();

        /// <summary>
        /// Photo ids are counted here, not per folder, and loading raises the count past the loaded
        /// photos' ids, so ids stay unique across all folders.
        /// </summary>
        internal long maxId;

        /// <summary>
        /// Both lists get this manager as owner, which is how folders and photos reach the device
        /// and maxId.
        /// </summary>
        public PhotoManager(BackupDevice device) {
            this.device = device;
            this.folders = new PhotoFolderList(this);
            this.favorites = new FavoriteFolderList(this);
        }

        /// <summary>
        /// When already loaded, the stats are recomputed from memory at once and a DummyAsyncTask
        /// is returned instead of loading again; otherwise the stat state stays Loading until
        /// OnStatLoaded runs.
        /// </summary>
        public IAsyncTask LoadStat(SyncCompletedHandler completed, object userState) {
            if (this.SyncState == SyncState.Loaded) {
                this.OnStatLoaded(this, new SyncCompletedEventArgs(null, SyncResult.Ok, 0, string.Empty));
                return new DummyAsyncTask(true, completed, userState);
            }
            statItem.statState = SyncState.Loading;
            // OnStatLoaded is chained before the caller's handler, so the stats get updated on
            // every load started here.
            return this.Load(new SyncCompletedHandler(this.OnStatLoaded) + completed, userState);
        }

        /// <summary>
        /// On success the count and size are recomputed by walking all folders; on failure only the
        /// state becomes Error, so the previous figures remain.
        /// </summary>
        private void OnStatLoaded(object sender, SyncCompletedEventArgs e) {
            if (e.IsSuccessCompleted) {
                statItem.Count = this.folders.PhotoCount;
                statItem.Size = this.folders.TotalSize;
                statItem.statState = SyncState.Loaded;
                statItem.IsDirtied = false;
            }
            else
                statItem.statState = SyncState.Error;
        }

        /// <summary>
        /// Both lists are emptied first, so loading twice does not duplicate folders; when
        /// LoadPList returns null they stay empty and loading still succeeds. Each folder and photo
        /// is added with ListAdd and then accepted, so loaded data does not count as changed.
        /// Example: folder ids 2 and 5 with photo ids up to 40 leave folders.maxId at least 5 and
        /// maxId at least 40.
        /// </summary>
        protected override bool OnLoad(AsyncTask task, object userState) {
            this.folders.ListClear();
            this.favorites.ListClear();
            PhotoContent plist = this.device.FileManager.LoadPList<PhotoContent>(PhotoListName);
            if (plist != null) {
                foreach (PhotoFolderRecord folderRecord in plist.Folders) {
                    PhotoFolder folder = new PhotoFolder(this, folderRecord);
                    this.folders.ListAdd(folder);
                    this.folders.maxId = System.Math.Max(this.folders.maxId, folderRecord.Id);
                    folder.AcceptChanges();
                    foreach (PhotoRecord photoRecord in folderRecord.Items) {
                        Photo photo = new Photo(folder, photoRecord);
                        folder.Items.ListAdd(photo);
                        photo.AcceptChanges();
                        this.maxId = System.Math.Max(this.maxId, photoRecord.Id);
                    }
                }
            }
            // Favorites are loaded through the same task after the folders, with no handler or
            // state of their own.
            task.ExecuteTask(this.favorites.GetLoadTask(null, null));
            return true;
        }

        /// <summary>
        /// Each folder's photo list is accepted before its records are taken and attached to the
        /// folder record. folders.AcceptChanges runs only when SavePList returns true, so a failed
        /// write leaves the folders marked changed.
        /// </summary>
        protected override bool OnSave(AsyncTask task, object userState) {
            PhotoContent plist = new PhotoContent();
            plist.Folders = this.folders.GetRecords<PhotoFolderRecord>();
            foreach (PhotoFolder folder in this.Folders) {
                PhotoFolderRecord folderRecord = folder.Record;
                folder.Items.AcceptChanges();
                folderRecord.Items = folder.Items.GetRecords<PhotoRecord>();
            }
            bool retval = this.device.FileManager.SavePList(PhotoListName, plist);
            if (retval)
                this.folders.AcceptChanges();
            return retval;
        }

        #region IPhotoManager members
        /// <summary>
        /// Photos are written one by one and their list all at once, which the program asks of a
        /// photo destination before it saves the list.
        /// </summary>
        public override MobileSyncMethods SupportSyncMethods {
            get { return MobileSyncMethods.AllItem | MobileSyncMethods.SingleItem; }
        }

        public BackupDevice Device {
            get { return this.device; }
        }

        public IPhotoFolderList Folders {
            get { return this.folders; }
        }

        public int PhotoCount {
            get {
                int count = 0;
                foreach (IPhotoFolder folder in this.folders) {
                    count += folder.Items.Count;
                }
                return count;
            }
        }

        public IFavoriteFolders FavoriteFolders {
            get { return this.favorites; }
        }

        public string[] SupportFileExtensions {
            get { return supportFileExtensions; }
        }

        public ZALRELIN.Device.IEncodeParams EncodeParams {
            get {
                // Rebuilt on each read from the device screen size, for images, with the Win32
                // platform id.
                return Conversion.EPEncodeParams.Build(this.device.DeviceInfo.ScreenSize, ZALRELIN.Device.MediaType.Image, MobilePlatformID.Win32);
            }
        }

        public MediaCapacitability Capacitabilities {
            get {
                return MediaCapacitability.Readable |
                    MediaCapacitability.ReadableList |
                    MediaCapacitability.WritableList |
                    MediaCapacitability.Writable |
                    MediaCapacitability.FavoriteList;
            }
        }
        #endregion

        /// <summary>
        /// A backup is written as a new archive, so there is nothing in it to clear first.
        /// </summary>
        public void MarkNeedClearAll(bool needClear) {
        }

        public IStatItem StatItem {
            get { return statItem; }
        }

        #region IMobilePrepareSaveSync implementations
        /// <summary>
        /// The three prepare-save members only forward to the inherited ReadWriteSync
        /// implementations.
        /// </summary>
        IAsyncTask IMobilePrepareSaveSync.ClearAll(SyncCompletedHandler callback, object userState) {
            return base.ClearAll(callback, userState);
        }

        IAsyncTask IMobilePrepareSaveSync.PrepareSave(PurposeOfPrepareSave purpose, SyncCompletedHandler completed, object userState) {
            return base.PrepareSave(purpose, completed, userState);
        }

        IAsyncTask IMobilePrepareSaveSync.CheckSave(PurposeOfPrepareSave purpose, SyncCompletedHandler completed, object userState) {
            return base.CheckSave(purpose, completed, userState);
        }
        #endregion
    }
}
