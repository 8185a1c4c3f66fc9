/*
 * Call-log types that expose a device's call history through ICallManager and ICallItem without
 * supporting changes. CallManager holds the device, the database path it was given and one
 * CallItemList. Clear, hang up, prepare save and item save all throw NotSupportedException, and
 * the reported capabilities are None.
 */
using System;
using ZALRELIN.Device.Base;

namespace ZALRELIN.Device.BlackBerry
{
    class CallManager : ZALRELIN.Device.ICallManager, ZALRELIN.Device.IMobileResManager
    {
        #region constructor

        /// <summary>
        /// Reported through Capacitabilities so callers can see that no call operations are
        /// offered.
        /// </summary>
        private const CallCapacitabilities capacitabilities = CallCapacitabilities.None;

        private BlackBerry10Device device;
        private CallItemList list;
        private string dbPath = null;

        /// <summary>
        /// The list is created with this manager as its owner; dbPath is only stored and returned
        /// as UnzipPath.
        /// </summary>
        public CallManager(BlackBerry10Device device, string dbPath)
        {
            this.device = device;
            this.list = new CallItemList(this);
            this.dbPath = dbPath;
        }

        /// <summary>
        /// Delegates to the list's Reset; the device and path stay as they were.
        /// </summary>
        internal void Reset()
        {
            this.list.Reset();
        }

        #endregion

        #region ISyncManager Members

        public IAsyncTask ClearAll(SyncCompletedHandler completed, object userState)
        {
            throw new NotSupportedException();
        }

        #endregion

        #region ICallManager Members

        public CallItemList CallLog
        {
            get { return this.list; }
        }

        /// <summary>
        /// The explicit interface form returns the same list, typed as ICallItemList.
        /// </summary>
        ICallItemList ICallManager.CallLog
        {
            get { return this.list; }
        }

        public CallCapacitabilities Capacitabilities
        {
            get { return capacitabilities; }
        }

        public IAsyncTask Hangup(SyncCompletedHandler completed)
        {
            throw new NotSupportedException();
        }

        public IAsyncTask PrepareSave(PurposeOfPrepareSave purpose, SyncCompletedHandler completed, object userState)
        {
            throw new NotSupportedException();
        }

        public event CallInEventHandler CallInNotification;

        #endregion

        #region IMobileResManager Members

        public BlackBerry10Device Device
        {
            get { return this.device; }
        }

        public string UnzipPath
        {
            get { return this.dbPath; }
        }

        #endregion
    }

    class CallItem : BaseCalllog<BaseCalllogRecord>, ICallItem
    {
        private CallManager owner;

        public CallItem(CallManager owner)
            : base()
        {
            this.owner = owner;
        }

        /// <summary>
        /// Builds the record from the given values with a random non-negative id, seeded from a
        /// Guid hash, and marks the entry as read.
        /// </summary>
        public CallItem(CallManager owner, string number, DateTime time, TimeSpan duration, CallType calltype)
            : base()
        {
            this.owner = owner;
            this.Record.number = number;
            this.Record.time = time;
            this.Record.duration = duration;
            this.Record.calltype = calltype;
            this.Record.id = new Random(Guid.NewGuid().GetHashCode()).Next();
            this.Record.read = true;
        }

        #region IMobileItemSync Members

        /// <summary>
        /// Call entries can't be saved back; this always throws.
        /// </summary>
        public override IAsyncTask Save(SyncItemCompletedHandler completed, object userState)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
