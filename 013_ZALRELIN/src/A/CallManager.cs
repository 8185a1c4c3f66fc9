using ZALRELIN;
using ZALRELIN.Device;


namespace A
{
    internal class OAC : XYH, DBI
    {
        private TZB device;

        private QAC events;

        private string backupPath;

        public OAC(TZB device, string backupPath)
        {
            this.device = device;
            this.events = new QAC(this);
            this.backupPath = backupPath;
        }

        /// <summary>
        /// Resets the sync state and empties the event list so the next sync reloads it.
        /// </summary>
        internal void NHB()
        {
            this.events.NHB();
        }

        public QAC GE
		{
			get
			{
				return this.events;
			}
		}

		ZYH XYH.GE
		{
			get
			{
				return this.events;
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
