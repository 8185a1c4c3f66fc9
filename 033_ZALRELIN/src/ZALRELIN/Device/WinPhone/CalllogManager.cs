/*
 * Owns the call-log list of a backup device and can clear it; calling, hanging up and
 * incoming-call notices are not supported.
 */
using System;

using ZALRELIN.Device;

namespace ZALRELIN.Device.WinPhone
{
    class CalllogManager : ICallManager, IMobileResManager
    {
        WinPhoneBackupDevice device;
        CallItemList callList;

        public CalllogManager(WinPhoneBackupDevice device)
        {
            this.device = device;
            callList = new CallItemList(this);
        }

        public IAsyncTask ClearAll(SyncCompletedHandler completed, object userState)
        {
            // Returns an AsyncTask that will run ClearWork with the given callback and user state.
            AsyncTask task = new AsyncTask(ClearWork, null, completed, userState);
            return task;
        }

        bool ClearWork(AsyncTask task, object userState)
        {
            // Empties the list, marks it clean and raises its version, in that order, and reports
            // success.
            callList.ListClear();
            callList.SyncState = SyncState.IsClean;
            callList.IncVersion();
            return true;
        }

        public IAsyncTask PrepareSave(PurposeOfPrepareSave purpose, SyncCompletedHandler completed, object userState)
        {
            throw new NotImplementedException();
        }

        public WinPhoneBackupDevice Device
        {
            get { return device; }
        }

        public ICallItemList CallLog
        {
            get { return callList; }
        }

        public IAsyncTask Hangup(SyncCompletedHandler completed)
        {
            // Hangup always throws NotSupportedException.
            throw new NotSupportedException();
        }

        public event CallInEventHandler CallInNotification
        {
            // Handlers are discarded, so subscribing never delivers events.
            add { }
            remove { }
        }

        #region IMobileResManager Members

        public CallCapacitabilities Capacitabilities
        {
            // No call capabilities are reported.
            get { return CallCapacitabilities.None; }
        }

        #endregion
    }
}
