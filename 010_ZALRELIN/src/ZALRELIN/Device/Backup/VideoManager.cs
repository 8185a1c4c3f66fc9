/*
 * Manages the videos of a backup device, keeping every folder and its videos in one plist file
 * named "Videos.list" that it reads and writes through the device's FileManager. OnLoad clears the
 * folders, reads the file, rebuilds each folder and video, accepts their changes, and raises the
 * folder id counter. OnSave gathers the folder records, attaches each folder's video records,
 * writes the file, and accepts the folder changes only if the write succeeds. LoadStat fills the
 * shared statItem with a count and total size, either at once when the manager is already loaded
 * or after a base Load finishes.
 */
using System;

using ZALRELIN.Device.Backup.Serialization;

namespace ZALRELIN.Device.Backup
{
    internal class VideoManager : ReadWriteSync, IVideoManager, IMobilePrepareSaveSync
    {
        /// <summary>
        /// The name of the single plist that holds all folder and video records.
        /// </summary>
        private const String VideoListName = "Videos.list"; 
        private BackupDevice device;
        private VideoFolderList folders;

        public VideoManager(BackupDevice device)
        {
            this.device = device;
            this.folders = new VideoFolderList(this);
        }

        /// <summary>
        /// This static array is returned by reference from SupportFileExtensions, so every instance
        /// shares the same array.
        /// </summary>
        private static string[] supportFileExtensions = { "*", "mp4", "3gp", "m4v", "mov", "m4p" };
        private StatItem statItem = new StatItem();

        #region IMobilePrepareSaveSync

        IAsyncTask IMobilePrepareSaveSync.ClearAll(SyncCompletedHandler callback, object userState)
        {
            return base.ClearAll(callback, userState);
        }

        IAsyncTask IMobilePrepareSaveSync.PrepareSave(PurposeOfPrepareSave purpose, SyncCompletedHandler completed, object userState)
        {
            return base.PrepareSave(purpose, completed, userState);
        }

        IAsyncTask IMobilePrepareSaveSync.CheckSave(PurposeOfPrepareSave purpose, SyncCompletedHandler completed, object userState)
        {
            return base.CheckSave(purpose, completed, userState);
        }

        #endregion


        #region IMobileStatistics
        public IAsyncTask LoadStat(SyncCompletedHandler completed, object userState)
        {
            // When already loaded, the stats are computed at once from synthetic Succeeded
            // arguments, and a finished DummyAsyncTask is returned without reloading.
            if (this.SyncState == SyncState.Loaded)
            {
                this.OnStatLoaded(this, new SyncCompletedEventArgs(null, SyncResult.Succeeded, 0, string.Empty));
                return new DummyAsyncTask(true, completed, userState);
            }
            // The stat state reads Loading until OnStatLoaded sets it to Loaded or LoadFailed.
            this.statItem.statState = SyncState.Loading;
            // OnStatLoaded runs before the caller's handler in the combined delegate.
            return base.Load(new SyncCompletedHandler(this.OnStatLoaded) + completed, userState);
        }

        private void OnStatLoaded(object sender, SyncCompletedEventArgs e)
        {
            // On success, the count and size come from the folders now in memory, and IsDirtied is
            // cleared. On failure, only the state changes.
            if (e.IsSuccessCompleted)
            {
                this.statItem.Count = this.folders.VideoCount;
                this.statItem.Size = this.folders.TotalSize;
                this.statItem.statState = SyncState.Loaded;
                this.statItem.IsDirtied = false;
            }
            else
            {
                this.statItem.statState = SyncState.LoadFailed;
            }
        }

        #endregion

        protected override bool OnSave(AsyncTask task, object userState)
        {
            VideoContent content = new VideoContent();
            // The folder records are gathered first. The loop then assigns each folder's video
            // records to folder.Record.Items.
            content.Folders = folders.GetRecords<VideoFolderRecord>();

            foreach (VideoFolder folder in this.Folders)
            {
                VideoFolderRecord folderRecord = folder.Record;

                // The videos' changes are accepted before the file is written, so they end up
                // accepted even if SavePList fails. The folders are accepted only after a
                // successful write.
                folder.Items.AcceptChanges();
                folderRecord.Items = folder.Items.GetRecords<VideoRecord>();
            }

            bool result = device.FileManager.SavePList(VideoManager.VideoListName, content);

            if (result)
            {
                folders.AcceptChanges();
            }

            return result;
        }

        protected override bool OnLoad(AsyncTask task, object userState)
        {
            // Clearing first makes a load replace the contents rather than add to them. If
            // LoadPList returns null, the list stays empty and the load still reports success.
            this.folders.ListClear();

            VideoContent content = device.FileManager.LoadPList<VideoContent>(VideoManager.VideoListName);

            if (content != null)
            {
                foreach (VideoFolderRecord folderRecord in content.Folders)
                {
                    VideoFolder folder = new VideoFolder(this, folderRecord);

                    this.folders.ListAdd(folder);
                    // Accepting changes right after ListAdd leaves each rebuilt folder unchanged,
                    // and that acceptance also cascades to its list.
                    folder.AcceptChanges();
                    // Raises the id counter past the loaded folder ids. For example, loaded ids 3
                    // and 7 leave maxId at 7, so the next Add gets 8.
                    this.folders.maxId = System.Math.Max(this.folders.maxId, folderRecord.Id);

                    foreach (VideoRecord record in folderRecord.Items)
                    {
                        Video video = new Video(folder, record);

                        folder.Items.ListAdd(video);
                        // Each rebuilt video is accepted after being added, so it starts
                        // unchanged.
                        video.AcceptChanges();
                    }
                }
            }
            return true;
        }

        protected override bool OnClear(AsyncTask task, object userState)
        {
            // Clears only the folders in memory. It does not touch Videos.list.
            this.folders.ListClear();
            return true;
        }

        public BackupDevice Device
        {
            get { return device; }
        }

        public IVideoFolderList Folders
        {
            get { return folders; }
        }

        #region IVideoCapacitability

        public int VideoCount
        {
            get
            {
                int value = 0;

                foreach (IVideoFolder folder in this.folders)
                {
                    value += folder.Items.Count;
                }

                return value;
            }
        }

        #endregion

        /// <summary>
        /// Always null: no favorite folders are provided.
        /// </summary>
        public IFavoriteFolders FavoriteFolders
        {
            get { return null; }
        }

        public string[] SupportFileExtensions
        {
            get { return supportFileExtensions; }
        }

        /// <summary>
        /// Built again on every access from the device's screen size, so it follows the current
        /// DeviceInfo.
        /// </summary>
        public IEncodeParams EncodeParams
        {
            get
            {
                return Conversion.EPEncodeParams.Build(Device.DeviceInfo.ScreenSize,
                    MediaType.Video, MobilePlatformID.Portable);
            }
        }

        public MediaCapacitability Capacitabilities
        {
            get
            {
                return MediaCapacitability.Import | MediaCapacitability.Export
                    | MediaCapacitability.Modify;
            }
        }

        #region IMobileResManager

        /// <summary>
        /// Always returns true.
        /// </summary>
        public bool StatFastLoad
        {
            get
            {
                return true;
            }
        }

        public IStatItem StatItem
        {
            get
            {
                return this.statItem;
            }
        }

        #endregion
    }
}
