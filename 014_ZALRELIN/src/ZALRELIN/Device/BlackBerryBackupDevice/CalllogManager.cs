/*
 * Gives the backup device a call manager whose working parts are the call log list and ClearAll.
 * ClearAll returns an unstarted task around ClearWork. Once started, ClearWork empties the list
 * through ListClear, marks it Successed and bumps its version.
 */
using System;
using ZALRELIN.Device.Backup;

namespace ZALRELIN.Device.BlackBerryBackupDevice
{
	class CalllogManager : ICallManager, IMobileClearAll
	{
		private BlackBerryDevice device;

		private CallItemList callList;

		public CalllogManager(BlackBerryDevice device)
		{
			this.device = device;
			// One list per manager, created up front and returned by CallLog each time.
			this.callList = new CallItemList(this);
		}

		public BlackBerryDevice Device
		{
			get { return this.device; }
		}

		public ICallItemList CallLog
		{
			get { return this.callList; }
		}

		public event CallInEventHandler CallInNotification
		{
			add { }
			remove { }
		}

		public CallCapacitabilities Capacitabilities
		{
			get { return CallCapacitabilities.None; }
		}

		public IAsyncTask ClearAll(SyncCompletedHandler completed, object userState)
		{
			AsyncTask task = new AsyncTask(this.ClearWork, null, completed, userState);
			return task;
		}

		private bool ClearWork(AsyncTask task, object userState)
		{
			this.callList.ListClear();
			// Set through the list's public setter, since no load task runs here.
			this.callList.SyncState = ZALRELIN.Device.Backup.SyncState.Successed;
			callList.IncVersion();

			return true;
		}

		public IAsyncTask Hangup(SyncCompletedHandler completed)
		{
			throw new NotSupportedException();
		}
	}
}
