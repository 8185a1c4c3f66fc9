/*
 * Exposes three StorageSpaceInfo entries for the device: internal storage, SD card and backup
 * space. XQ fills them from the local drive that holds the device's b_ file, and all three receive
 * the same drive figures. Subscribers to WQ are kept in one delegate field updated with lock-free
 * compare-exchange loops, and OnStorageChanged raises it.
 */
namespace A
{
    using System;
    
    
    /// <summary>存储空间管理接口</summary>
    internal class StorageSpaceInfos : QUB, VEI, ISyncVersioned
    {
        
        private XZ device;
        
        private StorageSpaceInfo internalStorage;
        
        private StorageSpaceInfo sdCard;

        private StorageSpaceInfo backupStorage;

        private System.EventHandler storageChanged;

        /// <summary>构造</summary>
        public StorageSpaceInfos(XZ I)
        {
            device = I;
            // These names are what Util.I matches against path prefixes to choose a PXH value.
            internalStorage = new StorageSpaceInfo(PXH.Internal, "Device");
            sdCard = new StorageSpaceInfo(PXH.SD, "SD Card");
            backupStorage = new StorageSpaceInfo(PXH.EMMC, "emmc");
        }

        private void OnStorageChanged()
        {
            // The handler is copied to a local first, so a concurrent unsubscribe between the null
            // check and the call cannot leave a null delegate being invoked.
            EventHandler handler = storageChanged;
            if ((handler != null))
            {
                handler(this, EventArgs.Empty);
            }
        }

        protected override System.Boolean XQ(ITK I, System.Object Z)
        {
            Boolean result = false;
            // The drive is found from the root of the directory that holds device.b_; for example,
            // a file under "D:\data" gives the drive "D:\".
            System.IO.FileInfo file = new System.IO.FileInfo(device.b_.FullName);
            System.IO.DirectoryInfo root = file.Directory.Root;
            System.IO.DriveInfo drive = new System.IO.DriveInfo(root.Name);
            sdCard.Z = drive.AvailableFreeSpace;
            sdCard.I = drive.TotalSize;
            // Used space is derived as total minus available: with a 500 GB drive and 120 GB
            // available, all three entries get 380 GB used. AvailableFreeSpace is the space
            // available to the current user, which can be less than the drive's total free space.
            sdCard.AB = (drive.TotalSize - drive.AvailableFreeSpace);
            internalStorage.Z = drive.AvailableFreeSpace;
            internalStorage.I = drive.TotalSize;
            internalStorage.AB = (drive.TotalSize - drive.AvailableFreeSpace);
            backupStorage.Z = drive.AvailableFreeSpace;
            backupStorage.I = drive.TotalSize;
            backupStorage.AB = (drive.TotalSize - drive.AvailableFreeSpace);
            // Reports success once the figures are set; an exception from FileInfo or DriveInfo is
            // not caught here.
            result = true;
            return result;
        }
        
        /// <summary>设备内部存储空间</summary>
        public WEI DD
        {
            get
            {
                return internalStorage;
            }
        }
        
        /// <summary>SD卡(扩展存储空间，如果有的话)</summary>
        public WEI UQ
        {
            get
            {
                return sdCard;
            }
        }
        
        /// <summary>可用于备份的空间</summary>
        public WEI VQ
        {
            get
            {
                return backupStorage;
            }
        }
        
        /// <summary>存储空间改变时触发此事件</summary>
        public event System.EventHandler WQ
        {
            add
            {
                EventHandler previous;
                EventHandler current = storageChanged;
                do
                {
                    previous = current;
                    // Compare-exchange loop: the combined delegate is stored only if the field
                    // still holds the value that was read. If another thread changed it in the
                    // meantime, the loop retries with the newer value, so no subscription is lost.
                    current = System.Threading.Interlocked.CompareExchange<EventHandler>(ref storageChanged, ((System.EventHandler)(EKB.I(System.Delegate.Combine(previous, value)))), current);
                }
                while (((System.Object)(current) != (System.Object)(previous)));
            }
            remove
            {
                EventHandler previous;
                EventHandler current = storageChanged;
                do
                {
                    previous = current;
                    // Same retry loop as add, using Delegate.Remove; removing a handler that was
                    // never added leaves the list unchanged.
                    current = System.Threading.Interlocked.CompareExchange<EventHandler>(ref storageChanged, ((System.EventHandler)(EKB.I(System.Delegate.Remove(previous, value)))), current);
                }
                while (((System.Object)(current) != (System.Object)(previous)));
            }
        }
    }
}
