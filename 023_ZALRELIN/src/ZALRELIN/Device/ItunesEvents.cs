using System.Linq;
using ZALRELIN.Device;
using System.Diagnostics;
using ZALRELIN.Tasks;
using ZALRELIN.Device.Calendars;
using ZALRELIN.Device.iTunesBackup;

namespace ZALRELIN.Device
{
    /// <summary>
    /// Events and calendars of a device backup and their sync state
    /// </summary>
    class ItunesEvents : MYH, IDeviceModule, IEditable, ISyncVersioned, ICommittable
    {

        #region synchronization

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        VVG _Events;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        ItunesCalendarList _Calendars;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        BackupDeviceMediator _Device;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        ZGK _SyncState;
        
        /// <summary>
        /// Constructor of the calendars and events of a device backup
        /// </summary>
        /// <param name="device">The device that owns the calendars and events.</param>
        public ItunesEvents(BackupDeviceMediator device)
        {
            Device = device;
            Calendars = new ItunesCalendarList(this);
            Events = new VVG(this);
        }

        /// <summary>
        ///  gets the DataItemList that contains each Event
        /// </summary>
        public VVG Events
        {
            get { return _Events; }
            private set { _Events = value; }
        }
        /// <summary>
        ///  gets the DataItemList that contains each Calendar
        /// </summary>
        public ItunesCalendarList Calendars
        {
            get { return _Calendars; }
            private set { _Calendars = value; }
        }

        PYH MYH.MD
        {
            get { return Calendars; }
        }

        QYH MYH.LD
        {
            get { return Events; }
        }


        #region sync implementation

        /// <summary>
        /// Gets the device that owns the calendars and events
        /// </summary>
        public BackupDeviceMediator Device
        {
            get
            {
                return _Device;
            }
            private set
            {
                _Device = value;
            }
        }
        
        /// <summary>
        /// Syncrhonization status
        /// </summary>
        public ZGK SyncState
        {
            get
            {
                return _SyncState;
            }
            private set
            {
                _SyncState = value;
            }
        }
        /// <summary>
        /// returns a sync count that can be used for decieding whether a syncronization should be done.
        /// </summary>
        public int SyncVersion
        {
            // Changes in either list change the combined count and trigger a sync.
            get { return Events.SyncVersion + Calendars.SyncVersion; }
        }

        /// <summary>
        /// Gets the kind of device.
        /// </summary>
        public AHK CB
        {
            get { return AHK.MobileDevice; }
        }

        /// <summary>
        /// Starts the sync task and returns it without waiting for it to finish.
        /// </summary>
        public IDeviceTask Z(SyncCompletedHandler once, object when)
        {
            ITK _t = NHB(true, once, when);
            bool _b = _t.IB();
            return _t;
        }
        /// <summary>
        /// Task_Sync casts doneArgs to bool, so doneArgs must be a boxed bool.
        /// </summary>
        public ITK NHB(bool multi, SyncCompletedHandler whenDone, object doneArgs)
        {
            return new ITK(Task_Sync, multi, whenDone, doneArgs);
        }
        /// <summary>
        /// Reloads the calendars and events from the backup's calendar database
        /// </summary>
        /// <param name="whenDone">The running task</param>
        /// <param name="doneArgs">arguments of the task</param>
        /// <returns></returns>
        private bool Task_Sync(ITK whenDone, object doneArgs)
        {
            // Set first so that callers see Now while the reload runs.
            SyncState = ZGK.Now;

            bool _result = (bool)doneArgs;
            bool _b = false;

            // Both lists are emptied before loading. A failed load leaves them empty rather than
            // stale.
            Calendars.ListClear();
            Events.ListClear();
            // The calendar database path may be string.Empty when the backup lacks the file.
            CWG _t = new CWG(this, Device.VC.THB);
            _b = whenDone.UE(_t);

            // Changes are accepted even after a failed load.
            Calendars.AcceptChanges();
            Events.AcceptChanges();


            if (_b) { SyncState = ZGK.Success; }
            else { SyncState = ZGK.Failed; }


            return _b;
        }
        /// <summary>
        /// Other directions are unsupported and return no task, which is consistent with BB
        /// returning None.
        /// </summary>
        public IDeviceTask XB(SyncCompletedHandler once, object when)
        {
            return null;
        }

        public IDeviceTask YB(OBI items, SyncCompletedHandler whenDone, object doneArgs)
        {
            return null;
        }
        
        /// <summary>
        /// Device Sync capability
        /// </summary>
        public DHK BB
        {
            get
            {
                return DHK.None;
            }
        }

        public IDeviceTask AB(SyncCompletedHandler once, object when)
        {
            return null;
        }
        #endregion
        #endregion
    }

}
