/*
 * Keeps one phone device's calendar items, lets callers add items and look them up by name or id,
 * and forwards the explicit MZH members to the public finders and the base list. The loading and
 * commit entry points Z and AB do no work and return null, and BB and CB both report zero. Each
 * lookup walks the whole list, converting every entry through HEK.I, and returns the first match
 * or null.
 */
using System.Collections.Generic;
using A;
using ZALRELIN.Device;

namespace Symbian
{
    internal class CalendarItemList : DataItemList<CalendarItem, BAI>, MZH, ILoadable, IEditable, ISyncVersioned, ICommittable, HWH
    {
        private PhoneDevice device;
        /// <summary>
        /// Taken from device.Link at construction, so it is the same link object the device holds.
        /// </summary>
        private NokiaDevice link;
        private ZGK syncState;

        internal CalendarItemList(PhoneDevice device)
        {
            this.device = device;
            link = device.Link;
        }

        public IDeviceTask Z(SyncCompletedHandler handler, object userData)
        {
            return null;
        }

        /// <summary>
        /// The item is added to the list before it is returned, so the caller gets an entry the
        /// base list already counts; I(string) does the same with the name set.
        /// </summary>
        public BAI I()
        {
            CalendarItem item = new CalendarItem(device);
            Add(item);
            return item;
        }

        public BAI I(string name)
        {
            CalendarItem item = new CalendarItem(device, name);
            Add(item);
            return item;
        }

        BAI MZH.OD(string name)
        {
            return FindByName(name);
        }

        /// <summary>
        /// Names are matched ignoring case, so "Meeting" and "meeting" find the same item; when
        /// names repeat, the first item in list order wins.
        /// </summary>
        public CalendarItem FindByName(string name)
        {
            foreach (BAI entry in (IEnumerable<BAI>)this)
            {
                CalendarItem item = HEK.I(entry);
                if (string.Compare(item.BE, name, true) == 0)
                {
                    return item;
                }
            }
            return null;
        }

        BAI MZH.OD(int id)
        {
            return FindById(id);
        }

        /// <summary>
        /// Linear scan over every entry; returns null when no item carries the id.
        /// </summary>
        public CalendarItem FindById(int id)
        {
            foreach (BAI entry in (IEnumerable<BAI>)this)
            {
                CalendarItem item = HEK.I(entry);
                if (item.TB == id)
                {
                    return item;
                }
            }
            return null;
        }

        public IDeviceTask AB(SyncCompletedHandler handler, object userData)
        {
            return AB(handler, null, userData);
        }

        public IDeviceTask AB(SyncCompletedHandler handler, SyncItemCompletedHandler itemHandler, object userData)
        {
            return null;
        }

        public DHK BB
        {
            get
            {
                return (DHK)0;
            }
        }

        public ZGK SyncState
        {
            get
            {
                return syncState;
            }
            internal set
            {
                syncState = value;
            }
        }

        public AHK CB
        {
            get
            {
                return (AHK)0;
            }
        }

        void MZH.RemoveAt(int index)
        {
            base.RemoveAt(index);
        }

        BAI MZH.this[int index]
        {
            get
            {
                return base[index];
            }
        }

        /// <summary>
        /// Reports the base list's version, whereas ContactList keeps a counter of its own.
        /// </summary>
        int ISyncVersioned.SyncVersion
        {
            get
            {
                return base.SyncVersion;
            }
        }
    }
}
