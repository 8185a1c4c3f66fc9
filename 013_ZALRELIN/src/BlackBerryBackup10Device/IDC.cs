/*
 * Entry in an album's item list that points at a media item by id. The item id passed in is kept
 * and returned as KL. TB is a separate random number chosen at construction. Both values live in
 * the nested IDC record.
 */
namespace BlackBerryBackup10Device
{
    using BlackBerryBackup10Device.Types;
    using BlackBerryBackupDevice;
    using BlackBerryBackupDevice.Types;
    using System;
    using ZALRELIN = Multimedia;

    internal class JDC : GTB<JDC.IDC>, OCI, IObjectIdentifiable, IDeviceItem, ISyncItem
    {
        private IPlayableMediaInfo file;

        public JDC(int itemId)
        {
            this.BT.AB = itemId;
            // Seeds Random from a fresh Guid's hash, so each instance draws its own non-negative
            // int below int.MaxValue.
            this.BT.I = new Random(Guid.NewGuid().GetHashCode()).Next();
        }

        public object KL => this.BT.AB;

        public int LL
        {
            get => this.BT.Z;
            set => this.BT.Z = value;
        }

        public bool Checked { get; set; }

        object IObjectIdentifiable.TB => this.BT.I;

        public int TB
        {
            get => this.BT.I;
            set => this.BT.I = value;
        }

        public IPlayableMediaInfo NL
        {
            get => this.file;
            set => this.file = value;
        }

        public IDeviceTask AB(ZALRELIN.Device.SyncItemCompletedHandler completed, Object state)
        {
            throw new NotSupportedException();
        }

        public class IDC : HTB
        {
            public int I;
            public int Z;
            public int AB;

            public IDC()
            {
            }
        }
    }
}
