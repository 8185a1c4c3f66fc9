/*
 * Describes one storage area: its medium, root path, byte totals and whether it may be written.
 * The constructors set only the medium and path. Load also sets the sizes and derives Used from
 * them. The setters store each value on its own without recomputing the others.
 */
namespace ZALRELIN.Device.WinPhone
{
    using System;

    internal class StorageSpaceInfo
        : IStorageSpaceInfo
    {
        private long total;
        private long available;
        private long used;
        private StoreMedium storeMedium;
        /// <summary>
        /// False until set; Load does not touch it.
        /// </summary>
        private bool canWrite;

        /// <summary>
        /// Starts empty rather than null, so RootPath on a default instance returns "".
        /// </summary>
        private string rootPath = string.Empty;

        #region Initialize
        public StorageSpaceInfo()
        {
        }

        public StorageSpaceInfo(StoreMedium storeMedium, string rootPath)
        {
            this.storeMedium = storeMedium;
            this.rootPath = rootPath;
        }

        public void Load(StoreMedium storeMedium, long total, long available, string rootPath)
        {
            this.storeMedium = storeMedium;

            // Negative inputs are clamped to 0 before Used is derived. For example, total 100 and
            // available 30 give Used 70.
            this.total = Math.Max(0, total);
            this.available = Math.Max(0, available);
            this.used = this.total - this.available;
            this.rootPath = rootPath;
        }
        #endregion

        #region IStorageSpaceInfo members
        public long Total
        {
            get
            {
                return this.total;
            }

            set
            {
                this.total = value;
            }
        }

        public long Available
        {
            get
            {
                return this.available;
            }

            set
            {
                this.available = value;
            }
        }

        public long Used
        {
            get
            {
                return this.used;
            }
            set
            {
                this.used = value;
            }
        }

        public StoreMedium StoreMedium
        {
            get
            {
                return this.storeMedium;
            }
        }

        public string RootPath
        {
            get
            {
                return this.rootPath;
            }

            set
            {
                this.rootPath = value;
            }
        }

        public bool CanWrite
        {
            get
            {
                return this.canWrite;
            }

            set
            {
                this.canWrite = value;
            }
        }
        #endregion
    }
}
