/*
 * Holds the storage figures for an iTunes backup device. StorageSpaceInfos creates three
 * StorageSpaceInfo objects (phone memory, card, external card) and exposes them through
 * IStorageSpaceInfos. Its read-sync members report a fixed Synced, non-asynchronous state instead
 * of loading anything. Each StorageSpaceInfo keeps total, available and used byte counts, and
 * these are consistent only when set through its Load method.
 */
using System;
using ZALRELIN.Device;
using SyroMex.iOS;

namespace ZALRELIN.Device.iTunesBackup
{
    class StorageSpaceInfos : IStorageSpaceInfos, IMobileReadSync
    {
        private iTunesBackupDevice device;
        private StorageSpaceInfo memory;
        private StorageSpaceInfo card;
        private StorageSpaceInfo externalCard;

        private int syncVersion = 0;

        public StorageSpaceInfos(iTunesBackupDevice device)
        {
            this.device = device;
            // The root paths start as plain label strings; StorageSpaceInfo.Load replaces them
            // with real values.
            memory = new StorageSpaceInfo(StoreMedium.Memory, "Phone");
            card = new StorageSpaceInfo(StoreMedium.Card, "Card");
            externalCard = new StorageSpaceInfo(StoreMedium.ExternalCard, "ExternalCard");
        }
        /// <summary>
        /// Raises MountedChanged with this object as sender; the null check skips the call when no
        /// handler is attached.
        /// </summary>
        void OnMousetedChanged()
        {
            if (MountedChanged != null)
            {
                MountedChanged(this, EventArgs.Empty);
            }
        }

        #region IStorageSpaceInfos 成员
        internal void Reset()
        {
        }
        #endregion

        #region IStorageSpaceInfos 成员

        public IStorageSpaceInfo Memory
        {
            get { return memory; }
        }

        public IStorageSpaceInfo Card
        {
            get { return card; }
        }

        public IStorageSpaceInfo ExternalCard
        {
            get { return externalCard; }
        }

        public event EventHandler MountedChanged;

        #endregion

        #region IMobileReadSync 成员

        public IAsyncTask Load(SyncCompletedHandler completed, object userState)
        {
            throw new NotImplementedException();
        }

        public SyncState SyncState
        {
            // Always reports Synced, since nothing here is loaded asynchronously.
            get { return SyncState.Synced; }
        }

        public MobileSyncSupports SyncSupports
        {
            get { return MobileSyncSupports.NonAsynch; }
        }

        public int SyncVersion
        {
            // Post-increments on every read, so the first read returns 0, the next 1, and so on;
            // reading the property changes it.
            get { return syncVersion++; }
        }

        #endregion
    }


    public class StorageSpaceInfo : IStorageSpaceInfo
    {
        private long total = 0;
        private long available = 0;
        private long used = 0;

        private StoreMedium storeMedium;
        private string rootPath = String.Empty;


        public StorageSpaceInfo(StoreMedium storeMedium, string rootPath)
        {
            this.storeMedium = storeMedium;
            this.rootPath = rootPath;
        }

        /// <summary>
        /// Negative inputs are clamped to 0 before used is derived. For example, total 100 and
        /// available 30 give used 70.
        /// </summary>
        public void Load(StoreMedium storeMedium, long total, long available, string rootPath)
        {
            this.storeMedium = storeMedium;
            this.total = Math.Max(0, total);
            this.available = Math.Max(0, available);
            this.used = this.total - this.available;
            this.rootPath = rootPath;
        }

        #region IStorageSpaceInfo 成员

        /// <summary>
        /// The Total, Available and Used setters write their fields directly, so after a setter
        /// call used no longer equals total minus available unless Load is called again.
        /// </summary>
        public long Total
        {
            get { return total; }
            set { total = value; }
        }

        public long Available
        {
            get { return available; }
            set { available = value; }
        }

        public long Used
        {
            get { return used; }
            set { used = value; }
        }

        public StoreMedium StoreMedium
        {
            get { return storeMedium; }
        }

        public string RootPath
        {
            get { return rootPath; }
            set { rootPath = value; }
        }

        public StorageMountState MountState
        {
            get { throw new NotImplementedException(); }
        }

        public bool CanWrite
        {
            get { throw new NotImplementedException(); }
        }


        #endregion
    }
}
