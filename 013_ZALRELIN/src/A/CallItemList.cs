/*
 * Holds the call log entries as CallItem objects and exposes them through the ZYH interface. Its
 * explicit ZYH members forward to the base DataItemList. Loading goes through Z, which starts a
 * CallLogLoadTask that refills this list through its owner and marks it loaded. NHB resets the
 * state and empties the list again.
 */
using System;
using System.Collections;

using ZALRELIN;
using ZALRELIN.Device;


namespace A
{
    internal class CallItemList : DataItemList<CallItem, AZH>, ZYH, ICollection, IEnumerable, ILoadable, IEditable, ISyncVersioned, ICommittable, HWH
    {
        private CallManager owner;

        private ZGK syncState;

        public CallItemList(CallManager owner)
        {
            this.owner = owner;
        }

        internal void NHB()
        {
            // ZGK.I is the reset state. CallLogLoadTask later sets ZGK.AB once a load finishes.
            this.syncState = ZGK.I;
            base.ListClear();
        }

        public IDeviceTask Z(SyncCompletedHandler handler, object state)
        {
            // A default VersionKind yields a plain ITK and leaves the sync state unchanged.
            if (owner.PS.VC != default(VersionKind))
            {
                // Set before IB is called, so the state already shows a load in progress when the
                // task starts.
                syncState = ZGK.NHB;
                var task = new CallLogLoadTask(owner, owner.BackupPath, owner.PS.VC, handler, state);
                task.IB();
                return task;
            }
            return new ITK();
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

        public AZH I(string subject, DateTime start, TimeSpan duration, CallKind repeat)
        {
            var item = new CallItem(owner, subject, start, duration, repeat);
            this.Add(item);
            return item;
        }

        /// <summary>
        /// Linear scan by TB. Returns the first match, or null when no item has that id.
        /// </summary>
        public CallItem OD(int id)
        {
            foreach (CallItem item in this)
            {
                if (item.TB == id)
                {
                    return item;
                }
            }
            return null;
        }

        AZH ZYH.OD(int id)
        {
            return this.OD(id);
        }

        bool ZYH.QN(AZH item)
        {
            return base.Contains(item);
        }

        void ZYH.Clear()
        {
            base.Clear();
        }

        bool ZYH.RN(AZH item)
        {
            return base.Remove(item);
        }

        void ZYH.RemoveAt(int index)
        {
            base.RemoveAt(index);
        }

        AZH ZYH.get_SN(int index)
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
