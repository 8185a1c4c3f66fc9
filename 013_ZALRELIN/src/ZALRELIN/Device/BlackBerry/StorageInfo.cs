/*
 * Holds storage-space figures for internal memory, card and external card behind
 * IStorageSpaceInfos, and reports itself as already synced. The figures are not fetched here. They
 * get in through StorageSpaceInfo.Load or the property setters. Calling Load on the collection
 * throws NotSupportedException. Reading MountState or CanWrite on an entry also throws. Each read
 * of SyncVersion bumps the counter, so reading it has a side effect.
 */
using System;
using ZALRELIN.Common;

namespace ZALRELIN.Device.BlackBerry
{
    class StorageSpaceInfos : IStorageSpaceInfos, IMobileReadSync
    {
        private BlackBerry10Device device;
        StorageSpaceInfo memory;
        StorageSpaceInfo card;
        StorageSpaceInfo externalCard;
        int syncVersion;

        public StorageSpaceInfos(BlackBerry10Device device)
        {
            this.device = device;
            // These labels are placeholder root paths until StorageSpaceInfo.Load replaces them.
            memory = new StorageSpaceInfo(StoreMedium.Internal, "Phone");
            card = new StorageSpaceInfo(StoreMedium.SDCard, "Card");
            externalCard = new StorageSpaceInfo(StoreMedium.External, "ExternalCard");
        }

        void OnMousetedChanged()
        {
            if (MountedChanged != null)
            {
                MountedChanged(this, EventArgs.Empty);
            }
        }

        internal void Reset()
        {
        }

        #region IStorageSpaceInfos Members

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

        #region IMobileReadSync Members

        /// <summary>
        /// Not supported: SyncState always reports Success and SyncSupports reports AutoSync, so
        /// nothing needs to start a load.
        /// </summary>
        public IAsyncTask Load(SyncCompletedHandler completed, object userState)
        {
            throw new NotSupportedException();
        }

        public SyncState SyncState
        {
            get { return SyncState.Success; }
        }

        public MobileSyncSupports SyncSupports
        {
            get { return MobileSyncSupports.AutoSync; }
        }

        public int SyncVersion
        {
            get
            {
                // Post-increment: the first read returns 0, the next 1, and so on. Unchecked int
                // arithmetic wraps past int.MaxValue.
                return this.syncVersion++;
            }
        }

        #endregion
    }

    class StorageSpaceInfo : IStorageSpaceInfo
    {
        long total;
        long available;
        long used;
        StoreMedium storeMedium;
        string rootPath = string.Empty;

        public StorageSpaceInfo(StoreMedium storeMedium, string rootPath)
        {
            this.storeMedium = storeMedium;
            this.rootPath = rootPath;
        }

        /// <summary>
        /// Negative total or available values are clamped to 0 before Used is derived. For example,
        /// total 100 and available -5 give available 0 and used 100. Available is not capped at
        /// total, so total 50 and available 80 give used -30.
        /// </summary>
        public void Load(StoreMedium storeMedium, long total, long available, string rootPath)
        {
            this.storeMedium = storeMedium;
            this.total = Math.Max(0, total);
            this.available = Math.Max(0, available);
            this.used = this.total - this.available;
            this.rootPath = rootPath;
        }

        #region IStorageSpaceInfo Members

        public long Total
        {
            get
            {
                return this.total;
            }
            // Unlike Load, the setters do not recompute Used.
            set
            {
                this.total = value;
            }
        }

        public long Available
        {
            get
            {
                return this.available;
            }
            set
            {
                this.available = value;
            }
        }

        public long Used
        {
            get
            {
                return this.used;
            }
            set
            {
                this.used = value;
            }
        }

        public StoreMedium StoreMedium
        {
            get { return this.storeMedium; }
        }

        public string RootPath
        {
            get
            {
                return this.rootPath;
            }
            set { this.rootPath = value; }
        }

        /// <summary>
        /// Both MountState and CanWrite throw NotSupportedException on every read.
        /// </summary>
        public StorageMountState MountState
        {
            get { throw new NotSupportedException(); }
        }

        public bool CanWrite
        {
            get { throw new NotSupportedException(); }
        }

        #endregion
    }
}
