/*
 * Photo album record whose id and title live in the nested GDC record held in BT. It always
 * reports the Photos category and None for kind, UI and origin, and its items come from a KDC
 * field. Most timestamp, flag and thumbnail members throw NotSupportedException, so callers may
 * read only the id, title, kind values, items and QHB.
 */
namespace BlackBerryBackup10Device
{
    using BlackBerryBackup10Device.Types;
    using BlackBerryBackupDevice;
    using BlackBerryBackupDevice.DataTypes;
    using BlackBerryBackupDevice.Types;
    using Multimedia;
    using Multimedia.Device.MTP.DataTypes;
    using Multimedia.Device.MTP.Types;
    using System;
    using System.Drawing;
    using ZALRELIN = Multimedia;

    internal class HDC : GTB<HDC.GDC>, LCI, AYH, IEditableTitle, IRecordTitle, ITimestampedItem, IObjectIdentifiable, IDeviceItem, ISyncItem
    {
        private KDC items;

        public HDC()
        {
        }

        /// <summary>
        /// Writes straight into BT, so this relies on BT already holding a record.
        /// </summary>
        public HDC(int id, String title)
        {
            this.BT.I = id;
            this.BT.ke = title;
        }

        /// <summary>
        /// Boxed form of the int TB, used for identity comparisons.
        /// </summary>
        object IObjectIdentifiable.TB => this.BT.I;

        public int TB
        {
            get => this.BT.I;
            set => this.BT.I = value;
        }

        public String Title
        {
            get => this.BT.ke;
            set => this.BT.ke = value;
        }

        public BYH Kind => BYH.None;

        public MCI UI => MCI.None;

        public QXH OB => QXH.None;

        public EYH Category => EYH.Photos;

        /// <summary>
        /// The interface view and the public view return the same KDC field.
        /// </summary>
        PCI LCI.HBB => this.items;

        public KDC HBB => this.items;

        public IDeviceTask HB(IDataTarget target, Size size, ZALRELIN.Device.SyncCompletedHandler completed, Object state)
        {
            throw new NotSupportedException();
        }

        public IDeviceTask AB(ZALRELIN.Device.SyncItemCompletedHandler completed, Object state)
        {
            throw new NotSupportedException();
        }

        public bool IL => throw new NotSupportedException();

        public bool NHB => throw new NotSupportedException();

        public bool OHB => throw new NotSupportedException();

        public bool PHB => throw new NotSupportedException();

        public Object TS => throw new NotSupportedException();

        public int JL => throw new NotSupportedException();

        public DateTime RB => throw new NotSupportedException();

        public DateTime SB => throw new NotSupportedException();

        public byte[] GL => throw new NotSupportedException();

        public byte[] HL => throw new NotSupportedException();

        /// <summary>
        /// The only flag that answers without throwing; it is always false.
        /// </summary>
        public bool QHB => false;

        public class GDC : HTB
        {
            public int I;
            public String ke;

            public GDC()
            {
            }
        }
    }
}
