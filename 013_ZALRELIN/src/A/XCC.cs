/*
 * Describes a device whose details come from a backup file source, and runs a sync task that fills
 * them in. The constructor fills a fixed MTB table exposed as HU. Z wraps RunSync in an ITK and
 * starts it; RunSync sets alias, manufacturer, serial number and display name, then raises LU with
 * arguments built by the task. ZCC is a sync-completed argument type that also carries a backup
 * and a description.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.IO;
using System.Security;
using ZALRELIN.Device.BlackBerry;
using ZALRELIN.Device;

namespace A
{
    internal class XCC : ZALRELIN.Device.BlackBerry.DeviceInfoField, OWH, ISyncVersioned
    {

        #region Delegates and Events(3)

        // Events(3)

        public event SyncCompletedHandler LU
        {
            // Lock-free subscribe: the CompareExchange is retried until no other thread has
            // swapped the delegate between the read and the write.
            add
            {
                SyncCompletedHandler handler = syncCompleted;
                SyncCompletedHandler handler2;
                do
                {
                    handler2 = handler;
                    handler = Interlocked.CompareExchange<SyncCompletedHandler>(ref syncCompleted, RIC.I(Delegate.Combine(handler2, value)), handler);
                } while (handler != handler2);
            }
            remove
            {
                SyncCompletedHandler handler = syncCompleted;
                SyncCompletedHandler handler2;
                do
                {
                    handler2 = handler;
                    handler = Interlocked.CompareExchange<SyncCompletedHandler>(ref syncCompleted, RIC.I(Delegate.Remove(handler2, value)), handler);
                } while (handler != handler2);
            }
        }

        /// <summary>
        /// Backed by changed, which only OnChanged invokes.
        /// </summary>
        public event EventHandler MU
        {
            add
            {
                EventHandler handler = changed;
                EventHandler handler2;
                do
                {
                    handler2 = handler;
                    handler = Interlocked.CompareExchange<EventHandler>(ref changed, QIC.I(Delegate.Combine(handler2, value)), handler);
                } while (handler != handler2);
            }
            remove
            {
                EventHandler handler = changed;
                EventHandler handler2;
                do
                {
                    handler2 = handler;
                    handler = Interlocked.CompareExchange<EventHandler>(ref changed, QIC.I(Delegate.Remove(handler2, value)), handler);
                } while (handler != handler2);
            }
        }

        /// <summary>
        /// Both accessors discard the handler, so subscribers to NU are never called.
        /// </summary>
        public event SWH NU
        {
            add
            {
            }
            remove
            {
            }
        }

        #endregion Delegates and Events

        #region Constructors(1)

        /// <summary>
        /// The five MTB values are fixed; two reuse LFC.I(493) and one reuses LFC.I(14649), the
        /// same strings LoadInfo later assigns to Manufacturer and SerialNumber.
        /// </summary>
        public XCC(TZB source)
        {
            MTB mTB = new MTB();
            mTB.Add(LFC.I(14682), LFC.I(493));
            mTB.Add(LFC.I(14705), string.Empty);
            mTB.Add(LFC.I(14726), string.Empty);
            mTB.Add(LFC.I(14737), LFC.I(493));
            mTB.Add(LFC.I(14762), LFC.I(14649));
            this.jh = mTB;
            this.source = source;
            cache = new ENB();
            // Both start empty; only Manufacturer is filled later, by LoadInfo.
            Model = string.Empty;
            Manufacturer = string.Empty;
        }

        #endregion Constructors

        // Methods(8)

        public void GU(SUD info)
        {
        }

        /// <summary>
        /// Creates the task and starts it through IB, returning the task whatever IB reports.
        /// </summary>
        public IDeviceTask Z(SyncCompletedHandler handler, object state)
        {
            ITK iTK = NHB(handler, state);
            bool started = iTK.IB();
            return iTK;
        }

        /// <summary>
        /// Builds the task around RunSync without starting it; Z is the path that also starts it.
        /// </summary>
        public ITK NHB(SyncCompletedHandler handler, object state)
        {
            return new ITK(new USK(this.RunSync), null, handler, state);
        }

        /// <summary>
        /// Always returns true, after LoadInfo and the LU notification have run inside the task.
        /// </summary>
        private bool RunSync(ITK task, object state)
        {
            LoadInfo();
            // The task must be a KTK; any other ITK fails the cast with InvalidCastException.
            OnSyncCompleted(((KTK)task).VF(true));
            return true;
        }

        private void LoadInfo()
        {
            this.Alias = string.Empty;
            this.Manufacturer = LFC.I(493);
            this.SerialNumber = LFC.I(14649);
            // Takes the file name without extension from the source's VC path, so C:\b\backup.dat
            // gives "backup".
            this.DisplayName = Path.GetFileNameWithoutExtension(this.source.VC);
        }

        private void OnSyncCompleted(SyncCompletedEventArgs args)
        {
            // Copies the delegate to a local, so an unsubscribe on another thread cannot null it
            // between the check and the call.
            SyncCompletedHandler handler = syncCompleted;
            if (handler != null)
            {
                handler(this, args);
            }
        }

        private void OnChanged(EventArgs args)
        {
            EventHandler handler = changed;
            if (handler != null)
            {
                handler(this, args);
            }
        }

        /// <summary>
        /// Always returns false.
        /// </summary>
        public bool QY()
        {
            return false;
        }

        public VWH BatteryStatus
        {
            get
            {
                return batteryStatus;
            }
            private set
            {
                batteryStatus = value;
            }
        }

        public RWH HU
        {
            get
            {
                return this.jh;
            }
        }

        #region Properties(5)

        public ZGK SyncState
        {
            get
            {
                return this.syncState;
            }
            private set
            {
                this.syncState = value;
            }
        }

        public int SyncVersion
        {
            get
            {
                return this.syncVersion;
            }
            private set
            {
                this.syncVersion = value;
            }
        }

        /// <summary>
        /// Always reports HasDesktopManager; the setter discards the value.
        /// </summary>
        public TUD KU
        {
            get
            {
                return TUD.HasDesktopManager;
            }
            set
            {
            }
        }

        public AHK CB
        {
            get
            {
                return AHK.BlackBerry10;
            }
        }

        public System.Version IU
        {
            get
            {
                return new System.Version(this.OSVersionCode);
            }
            set
            {
                this.OSVersionCode = value.ToString(2);
            }
        }
        #endregion Properties

        // Fields(8)

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private VWH batteryStatus;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ZGK syncState;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int syncVersion;

        private TZB source;

        private ENB cache;

        /// <summary>
        /// Protected, so subclasses can reach the table that HU exposes as RWH.
        /// </summary>
        protected MTB jh;

        private SyncCompletedHandler syncCompleted;

        private EventHandler changed;
    }
    /// <summary>
    /// Sync-completed arguments that also carry the backup the sync concerns and a description,
    /// exposed as EB.
    /// </summary>
    public class ZCC : SyncCompletedEventArgs
    {
        #region fields(2)

        private IBBBackupFileInfo backup;
        private string description;

        #endregion fields

        #region Constructors(3)

        /// <summary>
        /// The shorter constructors pass percent 100 and tag JHC.I; this one also passes null for
        /// userState and error.
        /// </summary>
        public ZCC(IBBBackupFileInfo backup, string description, object source, IHK result, int code, string message)
            : this(backup, description, source, null, result, code, message, null, 100, JHC.I)
        {
        }

        public ZCC(IBBBackupFileInfo backup, string description, object source, object userState, IHK result, int code, string message, Exception error)
            : this(backup, description, source, userState, result, code, message, error, 100, JHC.I)
        {
        }

        public ZCC(IBBBackupFileInfo backup, string description, object source, object userState, IHK result, int code, string message, Exception error, int percent, object tag)
            : base(source, userState, result, code, message, error, percent, tag)
        {
            this.backup = backup;
            this.description = description;
        }

        #endregion Constructors

        #region Properties(2)

        public string EB
        {
            get
            {
                return this.description;
            }
        }

        private IBBBackupFileInfo Backup
        {
            get
            {
                return this.backup;
            }
        }

        #endregion Properties

    }
}
