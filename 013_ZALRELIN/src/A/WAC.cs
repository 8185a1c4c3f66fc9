using System;
using System.Collections;
using System.Collections.Generic;

using ZALRELIN;
using ZALRELIN.Device;


namespace A
{
    internal class WAC : DataItemList<Contact, PZH>, LZH, ICollection<PZH>, IEnumerable<PZH>, IEnumerable, ILoadable, IEditable, ISyncVersioned, ICommittable, HWH
    {
        private VAC source;

        private TZB device;

        private ZGK syncState;

        /// <summary>
        /// Static, so all WAC instances share one id chain. It starts at 0 in each process.
        /// </summary>
        private static int lastId;

        internal WAC(VAC source, TZB device)
        {
            this.source = source;
            this.device = device;
        }

        public bool NHB()
        {
            if (this.syncState != ZGK.AB)
            {
                IDeviceTask aGK = this.Z(null, null);
                return aGK.BE(-1);
            }
            return true;
        }

        public IDeviceTask Z(SyncCompletedHandler handler, object state)
        {
            return this.Z(100, null, handler, state);
        }

        public IDeviceTask Z(int progressRange, LBI progress, SyncCompletedHandler handler, object state)
        {
            return null;
        }

        private void OnSyncCompleted(object sender, SyncCompletedEventArgs e)
        {
            // Only success changes the state. A failed result leaves it as it was.
            if (e.Result == IHK.I)
            {
                this.syncState = ZGK.AB;
            }
        }

        /// <summary>
        /// Returns the first contact in list order with any matching entry, or null when none
        /// matches.
        /// </summary>
        public PZH CG(string address)
        {
            foreach (Contact current in this)
            {
                foreach (IAI current2 in current.GH)
                {
                    if (BPK.CB(current2.WH, address, false))
                    {
                        return current;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Same search as CG, but returns the contact's SG instead of the contact.
        /// </summary>
        public string NHB(string address)
        {
            foreach (Contact current in this)
            {
                foreach (IAI current2 in current.GH)
                {
                    if (BPK.CB(current2.WH, address, false))
                    {
                        return current.SG;
                    }
                }
            }
            return null;
        }

        PZH LZH.OD(int id)
        {
            return this.OD(id);
        }

        /// <summary>
        /// Linear scan by TB, returning the first match or null.
        /// </summary>
        public Contact OD(int id)
        {
            foreach (Contact item in this)
            {
                if (item.TB == id)
                {
                    return item;
                }
            }
            return null;
        }

        public PZH I()
        {
            var aer = new Contact(this.source);
            // Each new id seeds the next Random, so the id sequence is fixed by its start. From 0,
            // the same ids follow in the same order on every run.
            Random random = new Random(WAC.lastId);
            WAC.lastId = random.Next();
            aer.TB = WAC.lastId;
            this.Add(aer);
            return aer;
        }

        /// <summary>
        /// Builds on I(), so the new contact is already in the list and has its id before the three
        /// fields are set.
        /// </summary>
        public PZH I(string first, string second, string third)
        {
            PZH result = this.I();
            result.OG = first;
            result.QG = second;
            result.RG = third;
            return result;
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

		void LZH.RemoveAt(int index)
		{
			base.RemoveAt(index);
		}

		PZH LZH.get_SN(int index)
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
