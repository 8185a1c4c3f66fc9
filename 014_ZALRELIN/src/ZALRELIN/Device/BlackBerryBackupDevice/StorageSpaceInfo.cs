/*
 * Holds the size and location figures for one storage medium behind the IStorageSpaceInfo
 * contract. The constructor sets only the medium and root path, so all sizes stay zero until Load
 * is called. Load replaces every figure and derives Used from them, while the property setters
 * change one figure without updating the others.
 */
using System;

namespace ZALRELIN.Device.BlackBerryBackupDevice
{
    public class StorageSpaceInfo : IStorageSpaceInfo
    {
        #region Field
        string rootPath = String.Empty;
        long total;
        long available;
        long used;
        StoreMedium storeMedium;
        /// <summary>
        /// Nothing shown assigns this, so CanWrite reports false.
        /// </summary>
        bool canWrite;
        #endregion
        #region Constructor
        public StorageSpaceInfo(StoreMedium storeMedium,string rootPath)
        {
            this.storeMedium = storeMedium;
            this.rootPath = rootPath;
        }
        #endregion

        #region IStorageSpaceInfo implement
        public long Total
        {
            get { return this.total; }
            set { this.total = value; }
        }

        public long Available
        {
            get { return this.available; }
            set { this.available = value; }
        }

        public long Used
        {
            get { return this.used; }
            set { this.used = value; }
        }

        public StoreMedium StoreMedium
        {
            get { return this.storeMedium; }
        }

        public string RootPath
        {
            get { return rootPath; }
            set { rootPath = value; }
        }

        public StorageMountState MountState
        {
            // Any read of the mount state throws NotSupportedException.
            get { throw new System.NotSupportedException(); }
        }

        public bool CanWrite
        {
            get { return this.canWrite; }
        }

        public void Load(StoreMedium storeMedium, long total, long available, string rootPath)
        {
            this.storeMedium = storeMedium;
            // Negative sizes are clamped to zero; for example, a total of -5 becomes 0.
            this.total = (total > 0) ? total : 0;
            this.available = (available > 0) ? available : 0;
            // Used is not clamped: with a total of 100 and 150 available, Used becomes -50.
            this.used = this.total - this.available;
            this.rootPath = rootPath;
        }

        #endregion
    }
}
