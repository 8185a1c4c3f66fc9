/*
 * Holds the data entries of one app item and meets the mobile read-sync contract without any
 * device I/O. Add builds an entry bound to the owning app and appends it, and Clear empties the
 * list in memory. Load and both Save overloads do no work; each only returns a DummyAsyncTask
 * built with true and the caller's callback and state.
 */
namespace ZALRELIN.Device.Backup
{
    internal class AppDataItemList : DataItemList<AppDataItem, IAppDataItem>, IAppDataItemList, IMobileReadSync
    {
        private AppItem owner;
        private SyncState syncState;

        /// <summary>
        /// Initializes a new instance of the AppDataItemList class.
        /// </summary>
        public AppDataItemList(AppItem owner)
        {
            this.owner = owner;
        }

        public IAppDataItem Add(string directory, string fullName, StoreMedium storeMedium)
        {
            // The entry keeps the owning app given to this list, so it shares that app's device
            // context.
            AppDataItem data = new AppDataItem(this.owner, directory, fullName, storeMedium);
            this.Add(data);
            return data;
        }

        /// <summary>
        /// clear all
        /// </summary>
        public IAsyncTask Clear(SyncCompletedHandler completed, object userState)
        {
            // Only the in-memory entries are dropped; nothing on the device is touched before the
            // task is returned.
            base.Clear();
            return new DummyAsyncTask(true, completed, userState);
        }

        public IAsyncTask Load(SyncCompletedHandler completed, object userState)
        {
            return new DummyAsyncTask(true, completed, userState);
        }
        public IAsyncTask Save(SyncCompletedHandler allCompleted, SyncItemCompletedHandler itemCompleted, object userState)
        {
            return new DummyAsyncTask(true, allCompleted, userState);
        }

        public IAsyncTask Save(SyncCompletedHandler completed, object userState)
        {
            return new DummyAsyncTask(true, completed, userState);
        }

        public SyncState SyncState
        {
            get
            {
                return this.syncState ;
            }
        }
        public MobileSyncSupports SyncSupports
        {
            get
            {
                // Full and changed sync are both declared, while SupportSyncMethods limits the
                // operations to Clear and Save.
                return MobileSyncSupports.Full | MobileSyncSupports.Changed;
            }
        }
        public MobileSyncMethods SupportSyncMethods
        {
            get
            {
                return MobileSyncMethods.Clear | MobileSyncMethods.Save;
            }
        }
        /// <summary>
        /// The explicit interface member forwards to the SyncVersion inherited from the base list.
        /// </summary>
        int IMobileReadSync.SyncVersion
        {
            get
            {
                return SyncVersion;
            }
        }
    }
}
