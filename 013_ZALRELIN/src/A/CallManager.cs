/*
 * Call log module for one device. It owns the single CallItemList, the device reference and the
 * backup path. The list and its load task read the device and path back through PS and BackupPath.
 */
using ZALRELIN;
using ZALRELIN.Device;


namespace A
{
    internal class CallManager : ICallLogModule, IDeviceModule
    {
        private TZB device;

        private CallItemList callLog;

        private string backupPath;

        public CallManager(TZB device, string backupPath)
        {
            this.device = device;
            // The list gets this manager as its owner, so it can reach PS and BackupPath from its
            // first call.
            this.callLog = new CallItemList(this);
            this.backupPath = backupPath;
        }

        /// <summary>
        /// Resets the sync state and empties the call list so the next sync reloads it.
        /// </summary>
        internal void NHB()
        {
            this.callLog.NHB();
        }

        public CallItemList GE
		{
			get
			{
				return this.callLog;
			}
		}

		/// <summary>
		/// The interface view returns the same list object as the public GE property.
		/// </summary>
		ZYH ICallLogModule.GE
		{
			get
			{
				return this.callLog;
			}
		}

		public YYH IC
		{
			get
			{
				return YYH.I;
			}
		} 

		public event CZH IE;
		
		public TZB PS
		{
			get
			{
				return this.device;
			}
		}

		public string BackupPath
		{
			get
			{
				return this.backupPath;
			}
		}
    }
}
