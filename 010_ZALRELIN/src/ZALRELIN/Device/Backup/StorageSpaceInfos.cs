/*
 * Reports storage space for the backup device by reading the drive that holds its archive file.
 * Three StorageSpaceInfo objects stand for phone memory, card and external card. On load, all
 * three receive the same total, free and used figures from that one drive. Reset marks the data as
 * unloaded and bumps the sync version so that the next load reads the drive again.
 * StorageSpaceInfo is a plain holder whose mount state is always Mounted and which always reports
 * that it can be written.
 */
using System;
using System.IO;
using MobileDevice;

namespace ZALRELIN.Device.Backup
{
    internal class StorageSpaceInfos : ReadSync, IStorageSpaceInfos
    {
        private BackupDevice device;
        private StorageSpaceInfo memory;
        private StorageSpaceInfo card;
        private StorageSpaceInfo externalCard;

        public StorageSpaceInfos(BackupDevice device)
        {
            this.device = device;
            // These root path strings are the prefixes that Util.GetStoreMedium matches against
            // file paths.
            memory = new StorageSpaceInfo( StoreMedium.Phone, "Phone");
            card = new StorageSpaceInfo( StoreMedium.ExternalCard,"Card");
            externalCard = new StorageSpaceInfo( StoreMedium.Card, "ExternalCard");
        }

        /// <summary>
        /// Copying the delegate to a local first means a handler that unsubscribes between the null
        /// check and the call cannot cause a null invocation.
        /// </summary>
        private void OnMousetedChanged()
        {
            EventHandler handler = MountedChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Setting the state to Unload and raising the version makes the ReadSync base treat the
        /// cached figures as stale.
        /// </summary>
        internal void Reset()
        {
            this.syncState = SyncState.Unload;
            this.syncVersion++;
        }

        protected override bool OnLoad(AsyncTask task, object userState)
        {
            bool result = false;
            // Directory.Root turns the archive path into its drive root, for example
            // "D:\Backups\a.bak" becomes "D:\", and DriveInfo needs that root name.
            var fileInfo = new FileInfo(device.Archive.FullName);

            var dircInfo = fileInfo.Directory.Root;

            var drvInfo = new System.IO.DriveInfo(dircInfo.Name);
            // Used is derived as TotalSize minus AvailableFreeSpace. For example, a 500 GB drive
            // with 120 GB available gives 380 GB used. AvailableFreeSpace counts only space open
            // to the current user, so space held back by quotas is counted as used.
            card.Available = drvInfo.AvailableFreeSpace;
            card.Total = drvInfo.TotalSize;
            card.Used = drvInfo.TotalSize - drvInfo.AvailableFreeSpace;

            memory.Available = drvInfo.AvailableFreeSpace;
            memory.Total = drvInfo.TotalSize;
            memory.Used = drvInfo.TotalSize - drvInfo.AvailableFreeSpace;

            externalCard.Available = drvInfo.AvailableFreeSpace;
            externalCard.Total = drvInfo.TotalSize;
            externalCard.Used = drvInfo.TotalSize - drvInfo.AvailableFreeSpace;

            result = true;
            return result;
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
    }

    /// <summary>
    /// Holds the space figures for one storage medium. Total, Available and Used are set
    /// independently, so nothing here keeps them consistent with each other. The medium is fixed at
    /// construction, and the mount state stays at the Mounted value set in the constructor.
    /// </summary>
    public class StorageSpaceInfo : IStorageSpaceInfo
    {
        private long total;
        private long available;
        private long used;
        private string rootPath = string.Empty;
        private StoreMedium storeMedium;
        private StorageMountState mountState;

        public StorageSpaceInfo(StoreMedium storeMedium, string rootPath)
        {
            this.storeMedium = storeMedium;
            this.rootPath = rootPath;
            mountState = StorageMountState.Mounted;
        }
        
        public long Total
        {
            get { return total; }
            set { this.total = value; }
        }

        public long Available
        {
            get { return available; }
            set { this.available = value; }
        }

        public long Used
        {
            get { return used; }
            set { this.used = value; }
        }

        public StoreMedium StoreMedium
        {
            get { return storeMedium; }
        }

        public string RootPath
        {
            get { return rootPath; }
            set { this.rootPath = value; }
        }
        
        public StorageMountState MountState
        {
            get { return mountState; }
        }

        public bool CanWrite
        {
            get { return true; }
        }
    }
}
