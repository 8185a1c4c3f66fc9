/*
 * Groups three StorageSpaceInfo objects, for phone memory, card and external card, that are
 * created once per device with fixed root path labels. Their sizes stay zero until Load is called
 * on each entry. The read-sync side reports a fixed success state and advertises Load support, yet
 * its own Load throws NotSupportedException.
 */
using System;

namespace ZALRELIN.Device.BlackBerryBackupDevice
{
    class StorageSpaceInfos : IStorageSpaceInfos, IMobileReadSync
    {
        #region Field
        BlackBerryDevice device;
        StorageSpaceInfo memory;
        StorageSpaceInfo card;
        StorageSpaceInfo externalCard;
        /// <summary>
        /// Starts at zero and is advanced only by reads of SyncVersion.
        /// </summary>
        int syncVersion;
        #endregion
        #region Constructor
        public StorageSpaceInfos(BlackBerryDevice device)
        {
            this.device = device;

            this.memory = new StorageSpaceInfo(StoreMedium.Phone ,"Phone" );
            this.card = new StorageSpaceInfo(StoreMedium.Card,"Card");
            this.externalCard = new StorageSpaceInfo(StoreMedium.ExternalCard,"ExternalCard");
        }
        #endregion
        #region IStorageSpaceInfos implement
        public IStorageSpaceInfo Memory
        {
            get { return this.memory; }
        }

        public IStorageSpaceInfo Card
        {
            get { return this.card; }
        }

        public IStorageSpaceInfo ExternalCard
        {
            get { return this.externalCard; }
        }

        public event EventHandler MountedChanged;
        #endregion
        #region IMobileReadSync implement
        public SyncState SyncState
        {
            // Reported as successful no matter what the entries hold.
            get { return SyncState.SyncedSuccess; }
        }

        public MobileSyncSupports SyncSupports
        {
            get { return MobileSyncSupports.Load; }
        }

        public int SyncVersion
        {
            // The postfix increment returns the current value and then advances it, so successive
            // reads give 0, 1, 2 and so on.
            get { return syncVersion++; }
        }

        public IAsyncTask Load(SyncCompletedHandler completed, object userState)
        {
            // Throws even though SyncSupports advertises Load.
            throw new NotSupportedException();
        }
        #endregion

        void OnMousetedChanged()
        {
            // Skipping the raise when there are no subscribers avoids invoking a null delegate.
            if (MountedChanged != null)
            {
                MountedChanged(this, EventArgs.Empty);
            }
        }

        internal void Reset()
        {
        }
    }
}
