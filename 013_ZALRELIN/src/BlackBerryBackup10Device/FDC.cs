/*
 * Fixed id and title pair for an EDC entry; the int TB returns the id, while the long TB seen
 * through UBI throws NotSupportedException.
 */
namespace BlackBerryBackup10Device
{
    using BlackBerryBackupDevice;
    using BlackBerryBackupDevice.DataTypes;
    using System;

    internal class FDC : KDI, IRecordTitle, UBI
    {
        private int id;
        private String title;

        public FDC(int id, String title)
        {
            this.id = id;
            this.title = title;
        }

        public String Title => this.title;

        public int TB => this.id;

        long UBI.TB
        {
            get
            {
                throw new NotSupportedException();
            }
        }
    }
}
