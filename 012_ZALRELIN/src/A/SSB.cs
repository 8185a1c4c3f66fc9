/*
 * Provides the generic base for call-log items whose data lives in an RSB-derived state object
 * held in base.BT. Each property reads or writes one field of that object, so a copy of the state,
 * such as the snapshot CallRow receives, carries the same values. Both call-log stores read TB,
 * OP, WT and UP from these items and write the assigned key back through TB after an insert.
 * Derived types supply the device task through AB.
 */
namespace A
{
    using System;
    using ZALRELIN.Device;

    public abstract class SSB<I> : GTB<I>, AZH, IDeviceItem, IWritableIntIdentifiable, ISyncItem where I : RSB, new()
    {
        public SSB()
        {
        }

        public SSB(I info) : base(info)
        {
        }

        /// <summary>
        /// The row key used by the call-log stores. It is set after an insert and read when a row
        /// is deleted.
        /// </summary>
        public int TB
        {
            get
            {
                return base.BT.I;
            }
            set
            {
                base.BT.I = value;
            }
        }

        public string JP
        {
            get
            {
                return base.BT.bp;
            }
            set
            {
                base.BT.bp = value;
            }
        }

        /// <summary>
        /// Read by both CallRow types to build the stored date of the call.
        /// </summary>
        public DateTime OP
        {
            get
            {
                return base.BT.bq;
            }
            set
            {
                base.BT.bq = value;
            }
        }

        public TimeSpan PM
        {
            get
            {
                return base.BT.br;
            }
            set
            {
                base.BT.br = value;
            }
        }

        public CallKind WT
        {
            get
            {
                return base.BT.bs;
            }
            set
            {
                base.BT.bs = value;
            }
        }

        public int RP
        {
            get
            {
                return base.BT.Z;
            }
            set
            {
                base.BT.Z = value;
            }
        }

        public virtual string JE
        {
            get
            {
                return base.BT.bt;
            }
            set
            {
                base.BT.bt = value;
            }
        }

        public string XT
        {
            get
            {
                return base.BT.AB;
            }
            set
            {
                base.BT.AB = value;
            }
        }

        /// <summary>
        /// Becomes the read column: 1 when true and 0 when false.
        /// </summary>
        public virtual bool UP
        {
            get
            {
                return base.BT.bu;
            }
            set
            {
                base.BT.bu = value;
            }
        }

        /// <summary>
        /// Derived types build the device task, and the caller passes handler and state.
        /// </summary>
        public abstract IDeviceTask AB(SyncItemCompletedHandler handler, object state);
    }
}
