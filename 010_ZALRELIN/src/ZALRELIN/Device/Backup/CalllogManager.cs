/*
 * Exposes a backup's call log through one CallItemList, which reaches the device through this
 * manager for file access. Before a save it does nothing, loads the list if it is not yet synced,
 * or clears it, depending on the purpose. Live-call features are absent: Hangup throws, call-in
 * handlers are ignored and capabilities are None.
 */
namespace ZALRELIN.Device.Backup {
	using System;
	using ZALRELIN.Device;

	internal class CalllogManager : ICallManager, IMobilePrepareSaveSync, IMobileResManager {

		private BackupDevice device;
		private CallItemList callList;
		
		public CalllogManager(BackupDevice device) {
			this.device = device;
			this.callList = new CallItemList(this);
		}
		public IAsyncTask ClearAll(SyncCompletedHandler completed, object userState) {
			AsyncTask task = new AsyncTask(new AsyncTaskWorkCallback(ClearWork), null, completed, userState);
			task.Start();
			return task;
		}

		/// <summary>
		/// Empties the list without touching the file and marks it Synced. It also bumps the list
		/// version so a change is visible.
		/// </summary>
		private bool ClearWork(AsyncTask task, object userState) {
			this.callList.ListClear();
			this.callList.SyncState = SyncState.Synced;
			this.callList.IncVersion();
			return true;
		}

		public IAsyncTask PrepareSave(PurposeOfPrepareSave purpose, SyncCompletedHandler completed, object userState) {
			switch (purpose) {
				case PurposeOfPrepareSave.Pack:
					return new DummyAsyncTask(true, completed, userState);
				case PurposeOfPrepareSave.Upload:
					// Skips reloading when the list already matches the backup.
					if (this.callList.SyncState == SyncState.Synced) {
						return new DummyAsyncTask(true, completed, userState);
					}
					return this.callList.Load(completed, userState);
				case PurposeOfPrepareSave.Overwrite:
					return this.ClearAll(completed, userState);
				default:
					throw new ArgumentOutOfRangeException("Purpose");
			}
		}

		/// <summary>
		/// Returns null because there is no check step for call logs.
		/// </summary>
		public IAsyncTask CheckSave(PurposeOfPrepareSave purpose, SyncCompletedHandler completed, object userState) {
			return null;
		}


		public BackupDevice Device {
			get { return this.device; }
		}

		public ICallItemList CallLog {
			get { return this.callList; }
		}

		public IAsyncTask Hangup(SyncCompletedHandler completed) {
			throw new NotSupportedException();
		}

		public event CallInEventHandler CallInNotification {
			add { }
			remove { }
		}

		public CallCapacitabilities Capacitabilities {
			get { return CallCapacitabilities.None; }
		}
	}
}
