/*
 * Reads the phone's storage sizes from the MTP device of a WinPhoneBackupDevice and exposes them
 * as three StorageSpaceInfo objects. Load runs OnLoadWork on an AsyncTask. The first MTP storage
 * fills Card, a second one fills ExternalCard when there are exactly two, and Memory keeps the
 * values it was constructed with. Each load also picks the root path used to build the music
 * directory, sets SyncState to Clean or Failed, and increments SyncVersion.
 */
namespace ZALRELIN.Device.WinPhone
{
    using System;

    internal class StorageSpaceInfos : IStorageSpaceInfos, IMobileReadSync
    {
        private WinPhoneBackupDevice device;
        private StorageSpaceInfo memory;
        private StorageSpaceInfo card;
        private StorageSpaceInfo externalCard;
        private int syncVersion;

        /// <summary>
        /// Keeps its default value until the first load finishes.
        /// </summary>
        protected SyncState syncState;

        /// <summary>
        /// Holds the root picked on the last load. It is empty until then, so the music path is
        /// "/Music" before any load.
        /// </summary>
        private string WINPHONE_DIRECTORY_MNT_HEAD = string.Empty;

        public StorageSpaceInfos(WinPhoneBackupDevice device)
        {
            this.device = device;
            this.memory = new StorageSpaceInfo();
            this.card = new StorageSpaceInfo();
            this.externalCard = new StorageSpaceInfo();
        }

        private void OnMousetedChanged()
        {
            // Copied to a local before the null check, so a handler removed on another thread
            // between the check and the call cannot cause a call on null.
            EventHandler mountedChanged = MountedChanged;
            if (mountedChanged != null)
            {
                mountedChanged(this, EventArgs.Empty);
            }
        }
        internal void Reset()
        {
        }

        #region IStorageSpaceInfos members
        public IStorageSpaceInfo Memory
        {
            get
            {
                return this.memory;
            }
        }

        public IStorageSpaceInfo Card
        {
            get
            {
                return this.card;
            }
        }

        public IStorageSpaceInfo ExternalCard
        {
            get
            {
                return this.externalCard;
            }
        }

        public event EventHandler MountedChanged;
        #endregion

        private bool OnLoadWork(AsyncTask task, object userState)
        {
            bool ret = false;
            // The storage list may be null or empty; then nothing is filled and the load counts as
            // failed.
            if (this.device.MTPDevice.StorageMtpObjects != null &&
                this.device.MTPDevice.StorageMtpObjects.Count > 0)
            {
                var mtpObject = this.device.MTPDevice.StorageMtpObjects[0];
                // Both MTP values are cast to long. The free space is passed as Load's available
                // argument, so Used becomes total minus free space.
                long used = (long)mtpObject.AvaiableSpace;
                long size = (long)mtpObject.TotalSpace;
                // Set before Load, which leaves CanWrite as it is.
                this.card.CanWrite = true;
                card.Load(StoreMedium.Phone, size, used, mtpObject.FullPath);
                // Only a count of exactly two fills ExternalCard; with three or more storages it
                // stays unset.
                if (this.device.MTPDevice.StorageMtpObjects.Count == 2)
                {
                    mtpObject = this.device.MTPDevice.StorageMtpObjects[1];
                    used = (long)mtpObject.AvaiableSpace;
                    size = (long)mtpObject.TotalSpace;
                    this.externalCard.CanWrite = true;
                    this.externalCard.Load(StoreMedium.SlotIndex0, size, used, mtpObject.FullPath);
                }

                ret = true;
            }

            // Runs whether or not storage was found, so the head is refreshed even on a failed
            // load.
            this.WINPHONE_DIRECTORY_MNT_HEAD = this.GetMaxAvailableStorageRootPath();

            if (ret)
            {
                this.syncState = SyncState.Clean;

            }
            else
            {
                this.syncState = SyncState.Failed;
            }

            // Incremented on every load, whether it succeeded or failed, so readers can tell a new
            // result from an earlier one.
            this.syncVersion++;

            return ret;
        }

        /// <summary>
        /// in winphone daisyed4.0(brightstar)platform and later versions,there are two ways to store data ,phone or sd card
        /// default,we select the maximum available space  directory,so the "MNT head" always changed
        /// </summary>
        public string WINPHONE_DIRECTORY_MUSIC
        {
            // Appends "/Music" to the current head; for example, head "R" gives "R/Music".
            get
            {
                return this.WINPHONE_DIRECTORY_MNT_HEAD + "/Music";
            }
        }
        #region IMobileReadSync Members

        public IAsyncTask Load(SyncCompletedHandler completed, object userState)
        {
            // The work starts immediately, so the returned task is already running.
            AsyncTask task = new AsyncTask(OnLoadWork, null, completed, userState);
            task.Start();
            return task;
        }

        #endregion

        #region IMobileResManager Members

        public SyncState SyncState
        {
            get { return this.syncState; }
        }

        public MobileSyncSupports SyncSupports
        {
            get
            {
                return MobileSyncSupports.ReadOnlySync;
            }
        }

        public int SyncVersion
        {
            get
            {
                // Reading does not change the counter; only a load increments it.
                return this.syncVersion;
            }
        }
        #endregion
    }
}
