namespace A
{
    using System;
    using System.Collections.Generic;
    using System.Threading;

    internal class IOSScanManager : IScanManager
    {
        private NLJ device = null;
        private string backupPath;
        private SKJ eraseTask = null;
        private NKJ countTask = null;
        private List<IAppItem> entries = new List<IAppItem>();

        public IOSScanManager(NLJ device)
        {
            this.device = device;
        }

        /// <summary>
        /// The backup path is taken from the task before it starts, so DeviceBackupPath holds it even while the
        /// task is still running.
        /// </summary>
        public IDeviceTask BackupData(ZALRELIN.Device.SyncCompletedHandler handler)
        {
            GKJ task = new GKJ(this.device, handler);
            this.backupPath = task.I;
            task.IB();
            return task;
        }

        public IDeviceTask ScanPrivacyData(System.Collections.IList categories, Dictionary<RecoverDataType, int> itemCounts, System.Collections.IList options, string path, ZALRELIN.Device.SyncCompletedHandler handler)
        {
            this.eraseTask = new SKJ(this.device, categories, itemCounts, options, path, handler);
            this.eraseTask.IB();
            return this.eraseTask;
        }

        public IDeviceTask ScanAppsData(ZALRELIN.Device.SyncCompletedHandler handler)
        {
            this.countTask = new NKJ(this.device, handler);
            this.countTask.IB();
            return this.countTask;
        }

        public IDeviceTask GetApps(ZALRELIN.Device.SyncCompletedHandler handler)
        {
            EntryScanTask task = new EntryScanTask(this, this.device, handler);
            ThreadPool.QueueUserWorkItem(state => task.GD());
            return task;
        }

        public string DeviceBackupPath
        {
            get
            {
                return this.backupPath;
            }
        }

        /// <summary>
        /// Until an erase has been started this reports the default category.
        /// </summary>
        public RecoverDataType CurrDataType
        {
            get
            {
                if (this.eraseTask == null)
                {
                    return RecoverDataType.BRW;
                }
                return this.eraseTask.WF;
            }
        }

        /// <summary>
        /// Zero until a count task has been started; after that it reads that task's count, which
        /// is set when the task finishes.
        /// </summary>
        public int AppsCount
        {
            get
            {
                if (this.countTask == null)
                {
                    return 0;
                }
                return this.countTask.VF;
            }
        }

        public IList<IAppItem> Apps
        {
            get
            {
                return this.entries;
            }
        }

        private class EntryScanTask : PMJ
        {
            private IScanManager owner = null;
            private NLJ device = null;

            public EntryScanTask(IScanManager owner, NLJ device, ZALRELIN.Device.SyncCompletedHandler handler) : base(owner, null, handler)
            {
                this.owner = owner;
                this.device = device;
            }

            /// <summary>
            /// On success, entries are appended to the owner's list, which is never cleared here,
            /// so repeated scans add duplicates.
            /// </summary>
            protected override void WC()
            {
                CKJ reader = new CKJ(this.device);
                if (reader.I())
                {
                    reader.I.ForEach(new Action<DKJ>(this.AddEntry));
                    base.VF = IHK.ZB;
                }
                else
                {
                    base.VF = IHK.AW;
                }
                this.OC();
            }

            private void AddEntry(DKJ entry)
            {
                this.owner.Apps.Add(entry);
            }
        }
    }
}
