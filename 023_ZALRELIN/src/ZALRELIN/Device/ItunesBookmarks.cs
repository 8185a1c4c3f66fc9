using System.Linq;
using ZALRELIN.Device;
using System.Diagnostics;
using ZALRELIN.Tasks;
using ZALRELIN.Device.Bookmarks;
using ZALRELIN.Device.iTunesBackup;

namespace ZALRELIN.Device
{
    /// <summary>
    /// Bookmarks of a device backup and their sync state
    /// </summary>
    class ItunesBookmarks : YVH, IDeviceModule, IEditable, ISyncVersioned, ICommittable
    {

        #region synchronization

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        ItunesBookmarkList _Bookmarks;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        BackupDeviceMediator _Device;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        ZGK _SyncState;
        
        /// <summary>
        /// Constructor of the bookmarks of a device backup
        /// </summary>
        /// <param name="device">The device that owns the bookmarks.</param>
        public ItunesBookmarks(BackupDeviceMediator device)
        {
            Device = device;
            Bookmarks = new ItunesBookmarkList(this);
        }

        /// <summary>
        ///  gets the DataItemList that contains each Bookmark
        /// </summary>
        public ItunesBookmarkList Bookmarks
        {
            get { return _Bookmarks; }
            private set { _Bookmarks = value; }
        }

        /// <summary>
        /// The item list of this owner.
        /// </summary>
        ZVH YVH.SS
        {
            get { return Bookmarks; }
        }

        #region sync implementation

        /// <summary>
        /// Gets the device that owns the bookmarks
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
            get { return Bookmarks.SyncVersion; }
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
        /// Task_Sync casts doneArgs to bool, so doneArgs must be a boxed bool or the sync throws.
        /// </summary>
        public ITK NHB(bool multi, SyncCompletedHandler whenDone, object doneArgs)
        {
            return new ITK(Task_Sync, multi, whenDone, doneArgs);
        }
        /// <summary>
        /// Reloads the bookmarks from the backup's bookmark database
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

            // The list is emptied before loading, so a failed load leaves it empty and not stale.
            Bookmarks.ListClear();
            // The database path may be string.Empty when the backup has no such file.
            string _s = Device.VC.WHB;
            ItunesBookmarkLoadTask _t = new ItunesBookmarkLoadTask(this, _s);
            _b = whenDone.UE(_t);

            // Changes are accepted whether or not the load succeeded.
            Bookmarks.AcceptChanges();


            if (_b) { SyncState = ZGK.Success; }
            else { SyncState = ZGK.Failed; }


            return _b;
        }
        /// <summary>
        /// Export, write and the other directions are not supported and return no task. That
        /// matches BB returning None.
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
