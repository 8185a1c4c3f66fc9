/*
 * Owns the single call log list of a backup device and gives it access to the device. ClearAll
 * wraps ClearWork in an AsyncTask and hands that task back; the work empties the list, marks it
 * modified and bumps its version. Hang-up and PrepareSave throw NotSupportedException, the call-in
 * event takes handlers and drops them, and no call capabilities are reported.
 */
using System;

namespace ZALRELIN.Device.BlackBerry
{
    class CalllogManager : ICallManager
    {
        BlackBerryDevice device;
        CallItemList callList;
        public CalllogManager(BlackBerryDevice device)
        {
            this.device = device;
            callList = new CallItemList(this);
        }
        #region ICallManager 成员

        public IAsyncTask ClearAll(SyncCompletedHandler completed, object userState)
        {
            AsyncTask task = new AsyncTask(new AsyncTaskWorkCallback(ClearWork), null, completed, userState);
            return task;
        }
        bool ClearWork(AsyncTask task, object userState)
        {
            // The state and version are set after the clear, so the emptied list is marked as
            // modified rather than as freshly loaded.
            this.callList.ListClear();
            this.callList.SyncState = SyncState.IsModified;
            this.callList.IncVersion();
            return true;
        }

        public IAsyncTask PrepareSave(PurposeOfPrepareSave purpose, SyncCompletedHandler completed, object userState)
        {
            throw new NotSupportedException();
        }

        #endregion
        #region IMobileResManager 成员

        public BlackBerryDevice Device
        {
            get { return this.device; }
        }

        #endregion

        #region ICallManager 成员


        public ICallItemList CallLog
        {
            get { return callList; }
        }

        public IAsyncTask Hangup(SyncCompletedHandler completed)
        {
            throw new NotSupportedException();
        }

        public event CallInEventHandler CallInNotification
        {
            // Handlers are neither stored nor called.
            add { }
            remove { }
        }

        #endregion

        #region ICallManager 成员


        public CallCapacitabilities Capacitabilities
        {
            get {
                return CallCapacitabilities.None;
            }
        }

        #endregion



    }
}
