/*
 * Holds one calendar entry's fields in a calendarData record that the base class exposes as BT.
 * The id, name, description, summary and location properties read and write that record directly,
 * while the sync version lives in a field of its own. LG makes a copy, the sync hook AB does no
 * work and returns null, and QI returns whatever IEK.I(0) yields.
 */
using System;
using A;
using ZALRELIN.Device;

namespace Symbian
{
    internal class CalendarItem : GTB<CalendarItem.calendarData>, BAI, IDeviceItem, IIntIdentifiable, GZH, ISyncItem
    {
        /// <summary>
        /// Owning device; LG passes it on to the copy.
        /// </summary>
        private PhoneDevice device;
        private int syncVersion;

        internal CalendarItem(PhoneDevice device)
        {
            this.device = device;
        }

        internal CalendarItem(PhoneDevice device, string name)
        {
            this.device = device;
            BT.name = name;
        }

        public object LG()
        {
            // The copy gets its name through the constructor and its id, sync version, summary and
            // location through setters; RI is not assigned on the copy.
            CalendarItem s = new CalendarItem(device, BE);
            s.TB = TB;
            s.SI = syncVersion;
            s.MG = MG;
            s.NG = NG;
            return s;
        }

        public IDeviceTask AB(SyncItemCompletedHandler callBack, object userData)
        {
            return null;
        }

        public PZH[] QI
        {
            get
            {
                return IEK.I(0);
            }
        }

        public int TB
        {
            get
            {
                return BT.id;
            }
            set
            {
                BT.id = value;
            }
        }

        public string BE
        {
            get
            {
                return BT.name;
            }
            set
            {
                BT.name = value;
            }
        }

        public string RI
        {
            get
            {
                return BT.description;
            }
            set
            {
                BT.description = value;
            }
        }

        public string MG
        {
            get
            {
                return BT.summary;
            }
            set
            {
                BT.summary = value;
            }
        }

        public string NG
        {
            get
            {
                return BT.location;
            }
            set
            {
                BT.location = value;
            }
        }

        /// <summary>
        /// The sync version is stored outside the record, so copying or replacing BT does not carry
        /// it along.
        /// </summary>
        public int SI
        {
            get
            {
                return syncVersion;
            }
            set
            {
                syncVersion = value;
            }
        }

        public class calendarData : HTB
        {
            public int id;

            public string update;
            public string name;
            public string description;
            public string summary;
            public string location;
            public string start;

            public int count;
            public bool allDayEvent;

            /// <summary>
            /// Each new record gets a random id from a Random seeded with a fresh Guid's hash, so
            /// records made in the same instant are unlikely to share a seed. Random.Next gives a
            /// value from 0 up to int.MaxValue minus one, and nothing checks the id against
            /// existing records.
            /// </summary>
            public calendarData()
            {
                Random random = new Random(Guid.NewGuid().GetHashCode());
                id = random.Next();
            }

            public void Initialize()
            {
            }
        }
    }
}
