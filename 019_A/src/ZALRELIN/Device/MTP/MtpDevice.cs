using System.Collections.Generic;

namespace ZALRELIN.Device.MTP
{
    /// <summary>
    /// A device opened through PlatformAdapter. Device is the key PlatformAdapter.GetDevice gave
    /// back; the storages and the cache of the device's folders and files are read on first use
    /// (the storages again while none is listed), so that a locked phone can be unlocked in between.
    /// </summary>
    public class MtpDevice
    {
        private List<MtpStorage> storages;

        private List<MtpObject> cacheItems;

        public MtpDevice(string deviceId, object device, string manufacturer, string serialNumber, string model, string friendlyName, string firmwareVer)
        {
            DeviceID = deviceId;
            Device = device;
            Manufacturer = manufacturer;
            SerialNumber = serialNumber;
            Model = model;
            FriendlyName = friendlyName;
            FirmwareVer = firmwareVer;
        }

        public string DeviceID { get; private set; }

        public object Device { get; private set; }

        public string Manufacturer { get; private set; }

        public string SerialNumber { get; private set; }

        public string Model { get; private set; }

        public string FriendlyName { get; private set; }

        public string FirmwareVer { get; private set; }

        public List<MtpStorage> StorageMtpObjects
        {
            get
            {
                if (storages == null || storages.Count == 0)
                {
                    storages = PlatformAdapter.GetStorageMtpObjects(PlatformAdapter.GetRootMtpObject(this));
                }
                return storages;
            }
        }

        /// <summary>
        /// Every folder and file of the first storage, listed once and then kept up to date by
        /// AddCacheItem.
        /// </summary>
        public List<MtpObject> GetCacheItems()
        {
            if (cacheItems == null)
            {
                cacheItems = PlatformAdapter.GetAllMtpItems(this) ?? new List<MtpObject>();
            }
            return cacheItems;
        }

        public void AddCacheItem(MtpObject item)
        {
            GetCacheItems().Add(item);
        }

        public bool IsLockScreen(ref bool isLock)
        {
            return PlatformAdapter.IsLockScreen(this, ref isLock);
        }

        public MtpFileObject GetMtpFolderByPath(string fullPath)
        {
            return PlatformAdapter.GetMtpFolderByPath(this, fullPath);
        }

        public MtpFileObject CreateFolder(string fullPath)
        {
            return PlatformAdapter.CreateFolder(this, fullPath);
        }
    }
}
