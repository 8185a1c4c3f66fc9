/*
 * Holds the space figures for one storage. FB clamps the total and free figures to at least 0 and
 * derives used from them. The individual setters overwrite a single field, so used matches total
 * minus free only after FB.
 */
namespace A
{
    #region Using Directives

    using System;
    using System.Linq;

    using ZALRELIN.Device;

    #endregion

    #region Class WinPhoneStorageSpaceInfo

    internal class WinPhoneStorageSpaceInfo : WEI
    {
        private long total;
        private long free;
        private long used;
        private PXH storageType;
        private bool available;
        private string name = string.Empty;

        public WinPhoneStorageSpaceInfo()
        {
        }

        public WinPhoneStorageSpaceInfo(PXH storageType, string name)
        {
            this.storageType = storageType;
            this.name = name;
        }

        /// <summary>
        /// With total 1000 and free 300, used is 700. A total of -5 becomes 0. With total 100 and
        /// free 150, used becomes -50, because only negative inputs are clamped.
        /// </summary>
        public void FB(PXH storageType, long total, long free, string name)
        {
            this.storageType = storageType;
            this.total = Math.Max(0, total);
            this.free = Math.Max(0, free);
            used = this.total - this.free;

            this.name = name;
        }

        #region Implemented Interfaces

        #region IAvailableSpace

        public long I
        {
            get { return total; }
            set { total = value; }
        }

        public long Z
        {
            get { return free; }
            set { free = value; }
        }

        public long AB
        {
            get { return used; }
            set { used = value; }
        }

        public PXH BB
        {
            get { return storageType; }
        }

        public string CB
        {
            get { return name; }
            set { name = value; }
        }

        /// <summary>
        /// Always throws when read.
        /// </summary>
        public XEI DB
        {
            get { throw new NotImplementedException(); }
        }

        /// <summary>
        /// False until a caller sets it; LoadSpace sets it for each storage it fills.
        /// </summary>
        public bool EB
        {
            get { return available; }
            set { available = value; }
        }

        #endregion

        #endregion
    }

    #endregion

}
