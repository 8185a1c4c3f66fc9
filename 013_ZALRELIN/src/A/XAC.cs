using System.Collections;
using System.Collections.Generic;

using ZALRELIN;
using ZALRELIN.Device;


namespace A
{
    internal class XAC : DataItemList<ContactGroup, BAI>, MZH, ICollection<BAI>, IEnumerable<BAI>, IEnumerable, ILoadable, IEditable, ISyncVersioned, ICommittable, HWH
    {
        private VAC source;

        private TZB device;

        private ZGK syncState;

        private Dictionary<int, ContactGroup> attendeesById;

        internal XAC(VAC source)
        {
            this.source = source;
            // The device comes from the source module, which must already have it set when this
            // list is built.
            this.device = source.PS;
        }

        public IDeviceTask Z(SyncCompletedHandler handler, object state)
        {
            return null;
        }

        public ContactGroup NHB(int id)
        {
            ContactGroup result;
            this.attendeesById.TryGetValue(id, out result);
            return result;
        }

        public BAI I()
        {
            var edz = new ContactGroup(this.source);
            this.Add(edz);
            return edz;
        }

        public BAI I(string address)
        {
            var edz = new ContactGroup(this.source, address);
            this.Add(edz);
            return edz;
        }

        BAI MZH.OD(string address)
        {
            return this.OD(address);
        }

        public ContactGroup OD(string address)
        {
            foreach (ContactGroup item in this)
            {
                // Compares BE with the address ignoring case, so differently cased addresses find
                // the same group. The first match in list order wins.
                if (string.Compare(item.BE, address, true) == 0)
                {
                    return item;
                }
            }
            return null;
        }

        BAI MZH.OD(int id)
        {
            return this.OD(id);
        }

        public ContactGroup OD(int id)
        {
            foreach (ContactGroup item in this)
            {
                // Linear scan by TB. Returns null when no group has that id.
                if (item.TB == id)
                {
                    return item;
                }
            }
            return null;
        }

		public DHK BB
		{
			get
			{
				return DHK.YB;
			}
		}

		public ZGK SyncState
		{
			get
			{
				return this.syncState;
			}
			// VAC.py sets this when it resets its lists.
			internal set
			{
				this.syncState = value;
			}
		}

		public AHK CB
		{
			get
			{
				return AHK.DB;
			}
		}

		void MZH.RemoveAt(int index)
		{
			base.RemoveAt(index);
		}

		BAI MZH.get_SN(int index)
		{
			return base[index];
		}

		int ISyncVersioned.SyncVersion
		{
			get
			{
                return base.SyncVersion;
			}
		}
    }
}
