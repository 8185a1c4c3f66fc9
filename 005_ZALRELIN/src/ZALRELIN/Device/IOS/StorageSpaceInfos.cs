using ZALRELIN.Device.Backup;
using ZALRELIN.Serialization;

namespace ZALRELIN.Device.IOS
{
    /// <summary>
    /// The iPhone's storage as its disk usage values give it: the data partition (the user's
    /// storage, whose files the file service reaches from "/") is the card, the system partition
    /// the memory; a phone has no external card.
    /// </summary>
    internal class StorageSpaceInfos : IStorageSpaceInfos
    {
        private readonly IDevice baseDevice;
        private readonly StorageSpaceInfo card = new StorageSpaceInfo(StoreMedium.Card, "/");
        private readonly StorageSpaceInfo memory = new StorageSpaceInfo(StoreMedium.Memory, string.Empty);
        private readonly StorageSpaceInfo externalCard = new StorageSpaceInfo(StoreMedium.ExternalCard, string.Empty);
        private SyncState syncState;

        public StorageSpaceInfos(IDevice baseDevice)
        {
            this.baseDevice = baseDevice;
        }

        public IStorageSpaceInfo Card
        {
            get { return card; }
        }

        public IStorageSpaceInfo ExternalCard
        {
            get { return externalCard; }
        }

        public IStorageSpaceInfo Memory
        {
            get { return memory; }
        }

        public SyncState SyncState
        {
            get { return syncState; }
        }

        public IAsyncTask Load(SyncCompletedHandler completed, object userState)
        {
            syncState = SyncState.Loading;
            AsyncTask task = AsyncTask.NewTask("LoadStorage", t =>
            {
                NSDictionary usage = baseDevice.CopyValue("com.apple.disk_usage");
                if (usage == null)
                {
                    syncState = SyncState.Error;
                    return false;
                }
                card.Total = usage.TryGetValue("TotalDataCapacity", 0L);
                card.Available = usage.TryGetValue("TotalDataAvailable", 0L);
                card.Used = card.Total - card.Available;
                memory.Total = usage.TryGetValue("TotalSystemCapacity", 0L);
                memory.Available = usage.TryGetValue("TotalSystemAvailable", 0L);
                memory.Used = memory.Total - memory.Available;
                syncState = SyncState.Loaded;
                return true;
            }, completed, userState);
            task.Start();
            return task;
        }
    }
}
