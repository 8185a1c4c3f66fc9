/*
 * Reads the videos on a Windows Phone over MTP and groups them into VideoFolder objects by parent
 * directory. Load starts OnLoadWork on an AsyncTask. Under a lock, that work clears the folders
 * and adds the Videos directory of the first storage. It then walks the device's cached MTP items,
 * keeps those with a supported extension, and files each into the folder for its parent path,
 * creating folders as needed. After loading, folders and lists are accepted, so the loaded state
 * counts as unchanged. SyncState and SyncVersion report on the last load, and PrepareSave uses
 * SyncState to decide whether a reload must come before adding.
 */
namespace ZALRELIN.Device.WinPhone
{
    using System;
    using System.IO;
    using System.Runtime.CompilerServices;

    using ZALRELIN.Conversion;
    using ZALRELIN.Device;
    using ZALRELIN.Device.MTP;
    using Trace = System.Diagnostics.Trace;

    internal partial class VideoManager
        : IVideoManager, IMobilePrepareSaveSync
    {
        private WinPhoneBackupDevice device;
        private VideoFolderList folderList;
        private int syncVersion;
        protected SyncState syncState;

        /// <summary>
        /// Stored without dots; isVido puts a "." in front of each entry when comparing.
        /// SupportFileExtensions returns this same array, so changes made through it alter the
        /// check.
        /// </summary>
        private string[] supportExtensionList = new[] { "mp4", "3gp", "3g2", "avi", "wmv", "m4v" };

        /// <summary>
        /// Guards OnLoadWork so that two loads cannot rebuild the folder list at the same time.
        /// </summary>
        private object syncRoot = new object();

        public VideoManager(WinPhoneBackupDevice device)
        {
            this.device = device;
            this.folderList = new VideoFolderList(this);
        }

        private bool isVido(string filename)
        {
            bool ret = false;
            string ex = Path.GetExtension(filename);
            foreach (string s in supportExtensionList)
            {
                // Case-insensitive. For example, "a.MP4" gives ".MP4", which matches "mp4", while
                // a name with no extension gives "" and never matches.
                if (string.Compare(ex, "." + s, true) == 0)
                {
                    ret = true;
                    break;
                }
            }

            return ret;
        }

        #region IVideoManager members
        public virtual IVideoFolderList Folders
        {
            get
            {
                return this.folderList;
            }
        }

        public virtual int VideoCount
        {
            get
            {
                int count = 0;
                foreach (VideoFolder folder in this.folderList)
                {
                    // Sums item counts over every folder on each read and writes the total to the
                    // trace.
                    count += folder.Items.Count;
                }

                System.Diagnostics.Trace.WriteLine(string.Format("VideoCount = {0}", count));
                return count;
            }
        }
        public WinPhoneBackupDevice Device
        {
            get
            {
                return this.device;
            }
        }
        public IAsyncTask ClearAll(SyncCompletedHandler completed, object userState)
        {
            return null;
        }

        public IAsyncTask PrepareSave(PurposeOfPrepareSave purpose, SyncCompletedHandler completed, object userState)
        {
            switch (purpose)
            {
                case PurposeOfPrepareSave.Add:
                case PurposeOfPrepareSave.AddOrUpdate:
                    // A reload runs for any state other than Clean, including Syncing and Failed.
                    // When the state is Clean, a DummyAsyncTask built with true is returned
                    // instead.
                    if (this.SyncState != SyncState.Clean)
                    {
                        return this.Load(completed, userState);
                    }
                    else
                    {
                        return new DummyAsyncTask(true, completed, userState);
                    }
                case PurposeOfPrepareSave.Replace:
                    // Replace returns whatever ClearAll returns.
                    return this.ClearAll(completed, userState);
                default:
                    // Any other purpose is rejected.
                    throw new ArgumentOutOfRangeException("Purpose");
            }
        }

        public IAsyncTask CheckSave(PurposeOfPrepareSave purpose, SyncCompletedHandler completed, object userState)
        {
            return null;
        }
        #endregion

        #region IMobileWriteSync Members
        public MobileSyncMethods SupportSyncMethods
        {
            // Reports support for adding and updating only.
            get { return MobileSyncMethods.Add | MobileSyncMethods.Update; }
        }

        /// <summary>
        /// Videos are saved one by one, so, as for photos, there is no list to save.
        /// </summary>
        public IAsyncTask Save(SyncCompletedHandler completed, object userState)
        {
            return null;
        }

        public IAsyncTask Save(SyncCompletedHandler allCompleted, SyncItemCompletedHandler itemCompleted, object userState)
        {
            return null;
        }
        #endregion

        #region IMobileResManager members
        public string[] SupportFileExtensions
        {
            get { return this.supportExtensionList; }
        }

        public SyncState SyncState
        {
            get { return this.syncState; }
        }

        public int SyncVersion
        {
            get { return this.syncVersion; }
        }

        public MobileSyncSupports SyncSupports
        {
            get
            {
                return MobileSyncSupports.ReadWriteSync;
            }
        }
        #endregion

        public IEncodeParams EncodeParams
        {
            get
            {
                // Built anew on each read from the device's screen size.
                return EPEncodeParams.Build(
                    device.DeviceInfo.ScreenSize,
                    MediaType.Video,
                    MobilePlatformID.WindowsPhone);
            }
        }

        public MediaCapacitability Capacitabilities
        {
            get
            {
                return MediaCapacitability.FolderCapacitability
                       | MediaCapacitability.ItemCapacitability
                       | MediaCapacitability.AddCapacitability;
            }
        }

        #region IMobileReadSync Members
        protected bool OnLoadWork(AsyncTask task, object userState)
        {
            bool ret = false;
            lock (this.syncRoot)
            {
                // The folder list is emptied first, so a reload never keeps folders from an
                // earlier load.
                this.folderList.ListClear();
                // Readers see Syncing while the load runs.
                this.syncState = SyncState.Syncing;

                #region TraversalVideos
                if (this.device.MTPDevice.StorageMtpObjects != null
                    && this.device.MTPDevice.StorageMtpObjects.Count > 0)
                {
                    MtpObject mtpObject = this.Device.MTPDevice.StorageMtpObjects[0];

                    // After a successful load this root folder is present even when no videos are
                    // found.
                    VideoFolder record = (VideoFolder)this.folderList.AddSelf(mtpObject.FullPath + "/Videos", MediaFolderCategory.VideoFolder);
                    record.AcceptChanges();
                    System.Diagnostics.Trace.WriteLine(string.Format("WinPhoneBackupDevice.VideoManager begin OnLoadWork "));

                    // Success is decided as soon as storage is found, so a device with no videos
                    // still ends Clean.
                    ret = true;
                    var cacheMtpObject = this.device.MTPDevice.GetCacheItems();

                    foreach (var wpdObject in cacheMtpObject)
                    {
                        if (this.isVido(wpdObject.Name))
                        {
                            // The parent path is the grouping key. For example, videos under the
                            // root's Videos directory join the folder added above, and each other
                            // directory gets a folder of its own.
                            string folderPath = wpdObject.Parent.FullPath;

                            // Find ignores case, so parent paths that differ only in case share
                            // one folder.
                            VideoFolder folder = (VideoFolder)this.folderList.Find(folderPath);
                            if (folder == null)
                            {
                                // Folders created here get category Else; only the root folder has
                                // VideoFolder.
                                var category = MediaFolderCategory.Else;

                                folder = (VideoFolder)this.folderList.AddSelf(folderPath, category);
                            }

                            // An object with a video extension that is not an MtpFileObject still
                            // creates or reuses a folder but adds no item.
                            MtpFileObject fileOb = (wpdObject as MtpFileObject);
                            if (fileOb != null)
                            {
                                folder.Items.Add((fileOb));
                            }

                            // Accepted after each item, so loaded videos are not reported as new.
                            folder.Items.AcceptChanges();
                            folder.AcceptChanges();
                        }
                    }

                    System.Diagnostics.Trace.WriteLine(string.Format("WinPhoneBackupDevice.VideoManager  OnLoadWork over.."));

                }
                #endregion

                if (ret)
                {
                    this.syncState = SyncState.Clean;
                }
                else
                {
                    this.syncState = SyncState.Failed;
                }

                // Incremented on every load, whether it succeeded or failed.
                this.syncVersion++;
            }

            return ret;
        }

        /// <summary>
        /// Loads the video folders asynchronously.
        /// </summary>
        /// <param name="callback">The callback.</param>
        /// <param name="userState">State of the user.</param>
        /// <returns></returns>
        public IAsyncTask Load(SyncCompletedHandler callback, object userState)
        {
            // The task is started before it is returned, so the load is already running when the
            // caller receives it.
            AsyncTask task = new AsyncTask(OnLoadWork, null, callback, userState);
            task.Start();

            return task;
        }
        #endregion
    }
}
