/*
 * Load step that refills the owner's call list from the backup database, read through SAC. It
 * empties the list, wraps each record in a CallItem and adds it, then marks the list loaded.
 */
using ZALRELIN;
using ZALRELIN.Device;


namespace A
{
    internal class CallLogLoadTask : ITK
    {
        private CallManager owner;

        private string backupPath;

        private VersionKind deviceType;

		public CallLogLoadTask(CallManager owner, string backupPath, VersionKind deviceType, SyncCompletedHandler handler, object state) : base(handler, state)
		{
			this.owner = owner;
			this.backupPath = backupPath;
			this.deviceType = deviceType;
		}

        protected override bool I(object state)
        {
            this.owner.GE.ListClear();
            SAC sAC = new SAC(this.deviceType, this.backupPath);
            foreach (RSB current in sAC.I())
            {
                var item = new CallItem(this.owner);
                ((GTB<RSB>)item).BT = current;
                this.owner.GE.Add(item);
                ((GTB<RSB>)item).AU();
            }
            // Set only after every record has been added. The method returns true once the loop
            // completes.
            this.owner.GE.SyncState = ZGK.AB;
            return true;
        }
    }
}
