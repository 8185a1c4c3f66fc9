/*
 * Tracks device storage figures as three ARG snapshots (statistical, cache and external) that
 * start at zero. Z queues a YQG refresh task and starts it. The task reads disk data over the
 * statManager connection, replaces the statistical and cache snapshots, then updates syncState and
 * syncVersion. Readers get the current snapshot objects through DD, UQ and VQ. WQ is an event
 * whose add and remove use a compare-exchange loop, and VFB raises it.
 */
using System;
using ZALRELIN.VirtualFS;
using ZALRELIN.Device;
using System.IO;

namespace A
{
    internal class ZQG : VEI, ISyncVersioned
    {
        private DMG statManager;
        /// <summary>
        /// All three snapshots start at zero with an empty root path, so readers get an object
        /// before the first refresh.
        /// </summary>
        private ARG statisticalInfo = new ARG(0, 0, 0, string.Empty, PXH.Statistical, XEI.I);
        private ARG cacheInfo = new ARG(0, 0, 0, string.Empty, PXH.Cache, XEI.I);
        private ARG externalInfo = new ARG(0, 0, 0, string.Empty, PXH.Externel, XEI.I);
        private ZGK syncState;
        private int syncVersion;
        private HGK taskQueue = new VUK();

        public ZQG(DMG statManager)
        {
            if (statManager == null)
            {
                throw new ArgumentNullException("statMan");
            }
            this.statManager = statManager;
        }

        /// <summary>
        /// Each call creates a new task, queues it, starts it right away with IB, and returns it so
        /// the caller can follow it.
        /// </summary>
        public IDeviceTask Z(ZALRELIN.Device.SyncCompletedHandler completed, object userState)
        {
            YQG yQG = new YQG(this, completed, userState);
            taskQueue.I(yQG);
            yQG.IB();
            return yQG;
        }

        public WEI DD
        {
            get
            {
                return this.statisticalInfo;
            }
        }

        public WEI UQ
        {
            get
            {
                return this.cacheInfo;
            }
        }

        public WEI VQ
        {
            get
            {
                return this.externalInfo;
            }
        }

        public ZGK SyncState
        {
            get
            {
                return this.syncState;
            }
        }

        public int SyncVersion
        {
            get
            {
                return this.syncVersion;
            }
        }

        public AHK CB
        {
            get
            {
                return AHK.Z;
            }
        }

        /// <summary>
        /// Copies the handler to a local first, so a concurrent unsubscribe cannot make it null
        /// between the check and the call.
        /// </summary>
        protected virtual void VFB(System.EventArgs e)
        {
            System.EventHandler eventHandler = storageChanged;
            if (eventHandler != null)
            {
                eventHandler(this, e);
            }
        }
        private System.EventHandler storageChanged;

        /// <summary>
        /// Add and remove retry the compare-exchange until no other thread has replaced the handler
        /// list between the read and the swap, so concurrent subscriptions are not lost.
        /// </summary>
        public event System.EventHandler WQ
        {
            add
            {
                System.EventHandler eventHandler, eventHandler2 = this.storageChanged;
                do
                {
                    eventHandler = eventHandler2;
                    eventHandler2 = System.Threading.Interlocked.CompareExchange(ref this.storageChanged, (System.EventHandler)System.Delegate.Combine(eventHandler, value), eventHandler2);
                }
                while (eventHandler2 != eventHandler);
            }
            remove
            {
                System.EventHandler eventHandler, eventHandler2 = this.storageChanged;
                do
                {
                    eventHandler = eventHandler2;
                    eventHandler2 = System.Threading.Interlocked.CompareExchange(ref this.storageChanged, (System.EventHandler)System.Delegate.Remove(eventHandler, value), eventHandler2);
                }
                while (eventHandler2 != eventHandler);
            }
        }

        private class YQG : MKG
        {
            private ZQG owner;

            public YQG(ZQG owner, ZALRELIN.Device.SyncCompletedHandler completed, object userState)
                : base(owner, userState, completed)
            {
                if (owner == null)
                {
                    throw new ArgumentNullException("storageInformation");
                }
                this.owner = owner;
            }

            protected override void WC()
            {
                // Marks the state as syncing before any device work, so readers of SyncState see
                // the refresh in progress.
                this.owner.syncState = ZGK.Syncing;
                int retries = 0;
                IMG connection = this.owner.statManager.VC;
                TQK diskInfo;
                try
                {
                    // EB runs in finally, so the connection is released even when CB or DB throws;
                    // the exception still leaves WC.
                    connection.CB();
                    diskInfo = connection.DB("/");
                }
                finally
                {
                    connection.EB();
                }
                // A null result keeps the old snapshots and marks the task failed with IHK.I.
                if (diskInfo != null)
                {
                    long total = 0L;
                    long used = 0L;
                    long freePm = 0L;
                    long freePb = 0L;
                    string driveName = string.Empty;
                    total = TQK.I(diskInfo, "total");
                    used = TQK.I(diskInfo, "used");
                    freePm = TQK.I(diskInfo, "freePM");
                    freePb = TQK.I(diskInfo, "freePB");
                    // The first drive's name becomes the cache root path; with no drives it stays
                    // empty.
                    System.IO.DriveInfo[] drives = this.owner.statManager.SC.KBB.EC;
                    if (drives.Length > 0)
                    {
                        driveName = drives[0].Name;
                    }
                    // Arguments are used, capacity, available; available is computed as total minus
                    // used.
                    this.owner.statisticalInfo = new ARG(used, total, total - used, string.Empty, PXH.Statistical, XEI.I);
                    // Cache figures use the same argument order: freePM fills used, freePB fills
                    // capacity, and available is their difference, so 500 and 200 give 300.
                    this.owner.cacheInfo = new ARG(freePm, freePb, freePm - freePb, driveName, PXH.Cache, XEI.I);
                }
                else
                {
                    base.SC = IHK.I;
                }
                IHK status = base.SC;
                // retries starts at zero on every run. When LKG.I returns true, the task ends
                // failed with the status LKG.I left, and the version is not increased.
                if (LKG.I(this, ref status, ref retries, 80))
                {
                    base.SC = status;
                    this.owner.syncState = ZGK.SyncFailed;
                    base.OC();
                    return;
                }
                base.VF = IHK.Z;
                // syncVersion grows only on this path, so a changed value tells a reader that a
                // refresh has finished.
                this.owner.syncVersion++;
                // The final state follows the status as LKG.I left it: IHK.Z means Synced and
                // anything else means SyncFailed.
                this.owner.syncState = ((status == IHK.Z) ? ZGK.Synced : ZGK.SyncFailed);
                base.OC();
            }
        }
    }

    /// <summary>
    /// Immutable snapshot of one storage area; a refresh replaces it as a whole.
    /// </summary>
    internal class ARG : WEI
    {
        /// <summary>
        /// Example: ARG(6000, 16000, 10000, ...) reports 6000 used out of 16000, with 10000
        /// available.
        /// </summary>
        public ARG(long used, long capacity, long available, string rootPath, PXH location, XEI kind)
        {
            uf = used;
            this.ug = capacity;
            this.uh = available;
            this.ui = rootPath;
            this.uj = location;
            this.uk = kind;
        }

        public long I
        {
            get
            {
                return uf;
            }
        }

        public long Z
        {
            get
            {
                return this.ug;
            }
        }

        public long AB
        {
            get
            {
                return this.uh;
            }
        }

        public PXH BB
        {
            get
            {
                return this.uj;
            }
        }

        public string CB
        {
            get
            {
                return this.ui;
            }
        }

        public XEI DB
        {
            get
            {
                return this.uk;
            }
        }

        /// <summary>
        /// EB is not supported and throws on every read.
        /// </summary>
        public bool EB
        {
            get
            {
                throw new NotSupportedException();
            }
        }

        private long uf;
        private long ug;
        private long uh;
        private string ui;
        private PXH uj;
        private XEI uk;
    }
}
