/*
 * Loads the phone's photos over MTP into a PhotoFolderList and reports counts and media
 * capabilities. Load starts an asynchronous task whose work runs under syncRoot. It clears the
 * folders and adds the Pictures and Camera Roll folders of the first storage. It then walks the
 * device's cached objects and files each photo under a folder for its parent path, creating that
 * folder when it is missing. SyncState and SyncVersion record the outcome. PrepareSave loads only
 * when the data is not already loaded, while ClearAll, CheckSave and both Save overloads return
 * null.
 */
using System;
using System.Collections.Generic;
using ZALRELIN.Device;
using ZALRELIN.Device.MTP;
using ZALRELIN.Conversion;

namespace ZALRELIN.Device.WinPhone
{
    class PhotoManager : IPhotoManager, IMobilePrepareSaveSync, IMobileResManager, IMobileListSync, IFavoriteManager, IMediaCapacitability
    {
        /// <summary>
        /// Extensions are stored without the dot; isPhoto adds the dot and compares without regard
        /// to case.
        /// </summary>
        static string[] supportFileExtensions = { "jpg", "jpeg", "gif", "png", "bmp","tif","tiff" };

        private WinPhoneBackupDevice device;
        private object syncRoot = new object();
        private PhotoFolderList folderList;
        /// <summary>
        /// Incremented at the end of every load, whether it succeeded or not.
        /// </summary>
        private int syncVersion;
        protected SyncState syncState;

        #region ctor
        internal PhotoManager(WinPhoneBackupDevice device)
        {
            this.device = device;
            // create data items
            folderList = new PhotoFolderList(this);
        }

        public PhotoFolderList Folders
        {
            get { return folderList; }
        }

        IPhotoFolderList IPhotoManager.Folders
        {
            get { return folderList; }
        }

        /// <summary>
        /// No favorite folders are offered, so this is always null.
        /// </summary>
        public IFavoriteFolders FavoriteFolders
        {
            get { return null; }
        }

        #endregion

        #region IDisposable 成员
        ~PhotoManager()
        {
            // The finalizer passes false. The Dispose(bool) below is empty, so nothing is released
            // on either path.
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Performs application-defined tasks associated with freeing,
        /// releasing, or resetting unmanaged resources.
        /// </summary>
        /// <param name="disposing">
        /// true 值表示显式释放（Dispose() 调用时），标识应当释放所有内部拥有的托管对象。
        /// false 值表示 Dispose 方法来自终结器。
        /// 只有非托管资源会被释放。
        /// </param>
        protected void Dispose(bool disposing)
        {
          }

        #endregion

        #region internal
        //判断是不是图片
        private bool isPhoto(string filename)
        {
            // Only the final extension is matched: "IMG.JPG" matches "jpg" and "a.jpg.txt" does
            // not. A name without an extension gives "" and never matches.
            bool result = false;
            string extension = System.IO.Path.GetExtension(filename);
            foreach (string filter in supportFileExtensions)
            {
                if (string.Compare(extension, "." + filter, true) == 0)
                {
                    result = true;
                    break;
                }
            }
            return result;
        }
        #endregion

        #region IMobileListSync 成员

        private bool OnLoadWork(AsyncTask task, object userState)
        {
            bool result = false;

            // Clearing and refilling happen under syncRoot, which SyncRoot also returns, so a
            // thread that locks SyncRoot never sees a half-built list.
            lock (syncRoot)
            {
                folderList.ListClear();
                syncState = SyncState.Loading;

                // With no storage the folder list stays empty and the load ends as LoadFailed.
                if (device.MTPDevice.StorageMtpObjects != null && device.MTPDevice.StorageMtpObjects.Count > 0)
                {
                    MtpObject p = Device.MTPDevice.StorageMtpObjects[0];
                    // Pictures gets category Custom, which makes it the LibraryFolder, and Camera
                    // Roll gets category Camera. Both are added before the scan so that Find
                    // matches photos stored directly in them.
                    PhotoFolder f = (PhotoFolder)folderList.AddSelf(p.FullPath + "/Pictures", MediaFolderCategory.Custom);
                    f.AcceptChanges();
                    PhotoFolder f1 = (PhotoFolder)folderList.AddSelf(p.FullPath + "/Pictures/Camera Roll", MediaFolderCategory.Camera);
                    f1.AcceptChanges();

                    System.Diagnostics.Trace.WriteLine(string.Format("WinPhoneBackupDevice.PhotoManager begin OnLoadWork"));
                    result = true;
                    // Only the device's cached objects are scanned, and a photo is recognised by
                    // its file name extension alone.
                    List<MtpObject> tList = Device.MTPDevice.GetCacheItems();
                    foreach (MtpObject tObj in tList)
                    {
                        if (isPhoto(tObj.Name))
                        {

                            // Find ignores case, so a photo whose parent path differs only in case
                            // joins the existing folder.
                            PhotoFolder pf = folderList.Find(tObj.Parent.FullPath);
                            MediaFolderCategory mfc;
                            if (pf==null)
                            {
                                mfc = MediaFolderCategory.None;
                                // Any other parent folder that holds a photo becomes a folder of
                                // category None.
                                pf = (PhotoFolder)folderList.AddSelf(tObj.Parent.FullPath, mfc);
                             }

                            // Only MtpFileObject entries are added as photos; for other objects
                            // the folder is still accepted, but no item is added.
                            MtpFileObject mtpfObj = tObj as MtpFileObject;
                            if (mtpfObj != null)
                                pf.Items.Add(mtpfObj, PhotoType.AllPhotos);
                            pf.Items.AcceptChanges();
                            pf.AcceptChanges();
                       }
                    }
                    System.Diagnostics.Trace.WriteLine(string.Format("WinPhoneBackupDevice.PhotoManager OnLoadWork over.."));
                }
                if(result)
                    syncState = SyncState.Loaded;
                else
                    syncState = SyncState.LoadFailed;
                // Bumped on failure too, so every completed load changes the version.
                syncVersion++;
            }

            return result;
        }

        public IAsyncTask Load(SyncCompletedHandler callback, object userState)
        {
            AsyncTask task = new AsyncTask(
                this.OnLoadWork,
                null,
                callback,
                userState
                );

            // The task runs OnLoadWork and reports to callback, and it is returned so the caller
            // can wait on it.
            task.Start();

            return task;
        }

        public IAsyncTask ClearAll(SyncCompletedHandler completed, object userState)
        {
            // Clearing is not offered; null is returned instead of a task.
            return null;
        }
        #endregion
        #region IMobilePrepareSaveSync 成员

        public IAsyncTask PrepareSave(PurposeOfPrepareSave purpose, SyncCompletedHandler completed, object userState)
        {
            switch (purpose)
            {
                // Reload and Save behave alike. When the data is already Loaded, a DummyAsyncTask
                // reports success without touching the device; otherwise a fresh load runs. Any
                // other purpose throws.
                case PurposeOfPrepareSave.Reload:
                case PurposeOfPrepareSave.Save:
                    if (SyncState == SyncState.Loaded)
                        return new DummyAsyncTask(true, completed, userState);
                    return Load(completed, userState);
                case PurposeOfPrepareSave.Clear:
                    return ClearAll(completed, userState);
                default:
                    throw new ArgumentOutOfRangeException("Purpose");
            }
        }

        public IAsyncTask CheckSave(PurposeOfPrepareSave purpose, SyncCompletedHandler completed, object userState)
        {
            return null;
        }
        #endregion
        #region IMobileListSync 成员

        public SyncState SyncState
        {
            get { return syncState; }
        }

        public int SyncVersion
        {
            get { return syncVersion; }
        }
        public MobileSyncSupports SyncSupports
        {
            get { return MobileSyncSupports.Both; }
        }

        #endregion

        #region IMobileListSync 成员

        public IAsyncTask Save(SyncCompletedHandler callback, object userState)
        {
            // This manager writes nothing, and both Save overloads return null.
            return null;
        }

        public IAsyncTask Save(SyncCompletedHandler allCompleted, SyncItemCompletedHandler itemCompleted, object userState)
        {
            return null;
        }

        /// <summary>
        /// Clearing is not offered (ClearAll returns null), so nothing is marked.
        /// </summary>
        public void MarkNeedClearAll(bool needClear)
        {
        }
        #endregion

        internal WinPhoneBackupDevice Device
        {
            get { return device; }
        }


        #region IMediaManager 成员

        public object SyncRoot
        {
            get { return syncRoot; }
        }

        #endregion

        /// <summary>
        /// Sums the items of every folder on each read and writes the total to the trace; for
        /// example, 12 photos in Pictures and 30 in Camera Roll give 42.
        /// </summary>
        public int PhotoCount
        {
            get 
            {
                int result = 0;
                foreach (PhotoFolder folder in folderList)
                {
                    result += folder.Items.Count;
                }
                System.Diagnostics.Trace.WriteLine(string.Format("PhotoCount = {0}", result));
                return result;
            }
        }

        /// <summary>
        /// Counts only the Custom folder, which is Pictures after a load, so Camera Roll and other
        /// folders are left out. The count is 0 when no such folder exists.
        /// </summary>
        public int LibraryPhotoCount
        {
            get 
            {
                int result = 0;
                PhotoFolder folder = folderList.LibraryFolder;
                if (folder != null)
                {
                    result = folder.Items.Count;
                }
                return result;
            }
        }

        #region IMobileAccessResource 成员

        public MobileSyncMethods SupportSyncMethods
        {
            get 
            {
                return ZALRELIN.Device.MobileSyncMethods.Full |
                    ZALRELIN.Device.MobileSyncMethods.Incremental |
                    ZALRELIN.Device.MobileSyncMethods.AppendOnly;
            }
        }

        #endregion

        #region IMobileMediaManager 成员

        public string[] SupportFileExtensions
        {
            // Returns the static array itself, which every PhotoManager shares, so changing an
            // element changes it for all of them.
            get { return supportFileExtensions; }
        }

        #endregion

        #region IMediaManager 成员


        public IEncodeParams EncodeParams
        {
            get 
            {
                // Built on each read from the device's screen size, for Windows Phone pictures.
                return EPEncodeParams.Build(device.DeviceInfo.ScreenSize, MediaType.Pictures, MobilePlatformID.WindowsPhone);
            }
        }

     
        #endregion

        #region IMediaCapacitability 成员

        public MediaCapacitability Capacitabilities
        {
            get { return MediaCapacitability.WrongMatch | MediaCapacitability.Nonstandard | MediaCapacitability.LoadOnAudit | MediaCapacitability.Transferable; }
        }

        #endregion
    }
}
