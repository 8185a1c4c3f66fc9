/*
 * Holds space figures for three media: phone, card and external card. Each entry is built with a
 * fixed root name and zero sizes, and only its own Load or setters fill in the figures. The
 * container exposes the three entries through getters and reports itself as synced and as
 * supporting reads only.
 */
using System;
using MobileDevice;

namespace ZALRELIN.Device.BlackBerry
{
    internal class StorageSpaceInfos : IStorageSpaceInfos, IMobileReadSync
    {
        private BlackBerryDevice device;
        private StorageSpaceInfo memory;
        private StorageSpaceInfo card;
        private StorageSpaceInfo externalCard;
        private int syncVersion;

        public StorageSpaceInfos(BlackBerryDevice device)
        {
            this.device = device;
            this.memory = new StorageSpaceInfo(StoreMedium.Phone, "Phone");
            this.card = new StorageSpaceInfo(StoreMedium.Card, "Card");
            this.externalCard = new StorageSpaceInfo(StoreMedium.ExternalCard, "ExternalCard");
        }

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

        private void OnMousetedChanged()
        {
            // The delegate is copied to a local first, so a handler removed on another thread
            // between the null check and the call cannot cause a null reference.
            EventHandler handler = MountedChanged;
            if (handler != null) { handler(this, EventArgs.Empty); }
        }

        internal void Reset()
        {
        }

        public IAsyncTask Load(SyncCompletedHandler completed, object userState)
        {
            throw new NotImplementedException();
        }

        public SyncState SyncState
        {
            get { return SyncState.Synced; }
        }

        public MobileSyncSupports SyncSupports
        {
            get { return MobileSyncSupports.Read; }
        }

        public int SyncVersion
        {
            // Post-increment: each read returns the current value and then adds one, so the first
            // read gives 0 and the next gives 1.
            get { return syncVersion++; }
        }
    }

    internal class StorageSpaceInfo : IStorageSpaceInfo
    {
        private long total;
        private long available;
        private long used;
        private StoreMedium storeMedium;
        private string rootPath = string.Empty;

        public StorageSpaceInfo(StoreMedium storeMedium, string rootPath)
        {
            this.storeMedium = storeMedium;
            this.rootPath = rootPath;
        }

        /// <summary>
        /// Negative sizes are clamped to zero and used is derived from them. For example, total 100
        /// with available -5 gives available 0 and used 100. Available is not capped at total, so
        /// total 50 with available 80 gives used -30.
        /// </summary>
        public void Load(StoreMedium storeMedium, long total, long available, string rootPath)
        {
            this.storeMedium = storeMedium;
            this.total = Math.Max(0, total);
            this.available = Math.Max(0, available);
            this.used = this.total - this.available;
            this.rootPath = rootPath;
        }

        /// <summary>
        /// The setters store values as given, with no clamping, and do not recompute Used, so after
        /// a set the three figures can disagree.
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
            get { return false; }
        }
    }
}
