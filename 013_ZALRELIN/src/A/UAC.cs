/*
 * Task step tied to a backup file. It reports whether the file exists and, when run, queues the
 * device's SC.NHB task, recording YVD.IB in FD if queuing succeeds.
 */
using System;
using System.IO;

using ZALRELIN;
using ZALRELIN.Device;


namespace A
{
    internal class UAC : ZNB
    {
        private TZB device;

        private CZB backupFile;

        /// <summary>
        /// The base constructor reads backupFile.OS before this body runs, so a null backupFile
        /// fails here.
        /// </summary>
        public UAC(TZB device, CZB backupFile)
            : base(new SZB(backupFile.OS), XVD.FB)
        {
            this.device = device;
            this.backupFile = backupFile;
        }

        protected override bool MB(KGK tasks, BWD options, IntPtr window, MWD progress)
        {
            // FD changes only when UE reports success. Otherwise the flag is returned and FD is
            // left as it was.
            bool flag = tasks.UE(this.device.SC.NHB(null, null));
            if (flag)
            {
                base.FD = YVD.IB;
            }
            return flag;
        }

        public override CWD BB()
        {
            if (this.HasFile)
            {
                return CWD.WB;
            }
            return CWD.I;
        }

        protected override bool DB(KGK tasks, AWD options, MWD progress)
        {
            return this.HasFile;
        }

		public string GE
		{
			get
			{
				return this.backupFile.OS;
			}
		}

		internal bool HasFile
		{
			get
			{
				// A null or empty path counts as no file, without touching the file system.
				return !string.IsNullOrEmpty(this.backupFile.OS) && File.Exists(this.backupFile.OS);
			}
		}
    }
}
