using ZALRELIN;
using ZALRELIN.Device;


namespace A
{
    internal class TAC : ITK
    {
        private OAC calendar;

        private string backupPath;

        private DZB deviceType;

		public TAC(OAC calendar, string backupPath, DZB deviceType, SyncCompletedHandler handler, object state) : base(handler, state)
		{
			this.calendar = calendar;
			this.backupPath = backupPath;
			this.deviceType = deviceType;
		}

        /// <summary>
        /// Clears the list first so repeated syncs do not duplicate items; each item gets its row
        /// before being added, then finishes loading.
        /// </summary>
        protected override bool I(object state)
        {
            this.calendar.GE.ListClear();
            SAC sAC = new SAC(this.deviceType, this.backupPath);
            foreach (RSB current in sAC.I())
            {
                var pac = new PAC(this.calendar);
                ((GTB<RSB>)pac).BT = current;
                this.calendar.GE.Add(pac);
                ((GTB<RSB>)pac).AU();
            }
            // Marks the sync complete, which stops later callers from starting another load.
            this.calendar.GE.SyncState = ZGK.AB;
            return true;
        }
    }
}
