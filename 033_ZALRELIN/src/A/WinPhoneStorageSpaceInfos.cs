/*
 * Collects the space info for the device: total, phone and card records created empty in the
 * constructor. The LoadSpace task fills the phone record from the first storage. It fills the card
 * record from the second storage only when there are exactly two. Like the music manager, the load
 * records its outcome in `er` and increments syncVersion.
 */
namespace A
{
    #region Using Directives

    using System;

    using ZALRELIN.Device;

    #endregion

    #region Class WinPhoneStorageSpaceInfos

    internal class WinPhoneStorageSpaceInfos : VEI, ISyncVersioned
    {
        /// <summary>
        /// Load state: OD after a successful LoadSpace and HD otherwise.
        /// </summary>
        protected ZGK er;

        private string description = string.Empty;
        private WinPhoneDevice device;
        private WinPhoneStorageSpaceInfo totalSpace;
        private WinPhoneStorageSpaceInfo phoneSpace;
        private WinPhoneStorageSpaceInfo cardSpace;

        #region Constructors

        public WinPhoneStorageSpaceInfos(WinPhoneDevice device)
        {
            this.device = device;
            totalSpace = new WinPhoneStorageSpaceInfo();
            phoneSpace = new WinPhoneStorageSpaceInfo();
            cardSpace = new WinPhoneStorageSpaceInfo();
        }
        #endregion

        #region Event Handling

        #region Public Events

        /// <summary>
        /// Raised through OnSpaceChanged, with this object as sender and empty arguments.
        /// </summary>
        public event EventHandler WQ;

        #endregion

        #region Private Methods

        private void OnSpaceChanged()
        {
            if (WQ != null)
            {
                WQ(this, EventArgs.Empty);
            }
        }
        #endregion

        #region Internal Methods

        internal void OHB()
        {
        }
        #endregion

        #endregion

        #region Private Fields

        private int syncVersion;

        #endregion

        #region Implemented Interfaces

        #region ISpaceAvailable

        public WEI DD
        {
            get { return totalSpace; }
        }

        public WEI UQ
        {
            get { return phoneSpace; }
        }

        public WEI VQ
        {
            get { return cardSpace; }
        }

        #endregion
        #endregion

        #region Private Methods

        /// <summary>
        /// Storage entries are read as DZD for the byte counts and cast to BZD for the name. With
        /// no storage list, or an empty one, nothing is filled and the state becomes HD.
        /// </summary>
        private bool LoadSpace(ITK task, object state)
        {
            bool result = false;

            if (device.VC.I != null)
            {
                if (device.VC.I.Count > 0)
                {
                    DZD storage;
                    long freeBytes, totalBytes;

                    storage = device.VC.I[0];
                    freeBytes = storage.Z;
                    totalBytes = storage.I;

                    phoneSpace.EB = true;
                    phoneSpace.FB(PXH.SD, totalBytes, freeBytes, ((BZD)storage).I);

                    // With three or more storages the card record is not filled.
                    if (device.VC.I.Count == 2)
                    {
                        storage = device.VC.I[1];
                        freeBytes = storage.Z;
                        totalBytes = storage.I;

                        cardSpace.EB = true;
                        cardSpace.FB(PXH.WD, totalBytes, freeBytes, ((BZD)storage).I);
                    }

                    result = true;
                }
            }

            // The description is rebuilt by XTB.I even when the load failed.
            description = XTB.I(this);

            if (result)
            {
                er = ZGK.OD;
            }
            else
            {
                er = ZGK.HD;
            }

            // Incremented on every load, whether it succeeded or failed.
            syncVersion++;

            return result;
        }
        #endregion

        #region Implemented Interfaces

        #region ISyncCounter

        /// <summary>
        /// IB is not called here, unlike WinPhoneMusicManager.Z.
        /// </summary>
        public IDeviceTask Z(SyncCompletedHandler completed, object state)
        {
            ITK task = new ITK(LoadSpace, null, completed, state);

            return task;
        }

        #endregion

        #region IDeviceInfoExtender

        public ZGK SyncState
        {
            get { return er; }
        }

        public AHK CB
        {
            get { return AHK.DD; }
        }

        /// <summary>
        /// Reading does not change the counter; only a load increments it.
        /// </summary>
        public int SyncVersion
        {
            get { return syncVersion; }
        }

        #endregion

        #region IAdditionalAttribute

        /// <summary>
        /// Appends the text from EOL.I(2381) to the description built by the last load.
        /// </summary>
        public string NHB
        {
            get { return description + EOL.I(2381); }
        }

        #endregion

        #endregion
    }

    #endregion

}
