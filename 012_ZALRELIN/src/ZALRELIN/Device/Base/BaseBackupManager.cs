using System;

namespace ZALRELIN.Device.Base {
	public abstract class BaseBackupManager : IMobileBackupManager {
		protected int enterCount;
		protected readonly object syncObject = new object();
		private AsyncTask waitTask;
		protected abstract IAsyncTask GetBackupTask(SyncCompletedHandler completed, object userState);

		public BaseBackupManager() {

		}
		public void Dispose() {
			this.Reset();
		}
		public void Reset() {

		}
		public void BeginUpdate() {
			EnterBackupMode();
		}
		public void EndUpdate() {
			LeaveBackupMode(false);
		}
		public event EventHandler EnteredBackupMode;
		public event EventHandler LeavedBackupMode;
		public bool InBackupMode {
			get {
				return enterCount > 0;
			}
		}
		/// <summary>
		/// Calls nest. Only the first entry, when the count goes from 0 to 1, resets and raises
		/// EnteredBackupMode. The event is raised outside the lock.
		/// </summary>
		public bool EnterBackupMode() {
			int cnt;
			lock (this.syncObject) {
				cnt = enterCount++;
			}
			if (cnt == 0) {
				this.Reset();
				this.OnEnteredBackupMode(EventArgs.Empty);
			}
			return true;
		}
		/// <summary>
		/// With waitdone false, the task is started only if it implements IAsyncTaskControl;
		/// otherwise this returns false.
		/// </summary>
		public bool LeaveBackupMode(bool waitdone) {
			bool r = false;
			var task = GetBackupTask(true, null, null);
			if (task != null) {
				if (waitdone) {
					r = task.WaitDone();
				} else {
					IAsyncTaskControl taskControl = task as IAsyncTaskControl;
					if (taskControl != null) {
						r = taskControl.Start();
					}
				}
			}
			return r;
		}
		/// <summary>
		/// Each call undoes one EnterBackupMode. For example, two entries give a count of 2. The
		/// first leave gets the shared waitTask. The second reaches 0 and gets the real backup
		/// task.
		/// </summary>
		public IAsyncTask GetBackupTask(bool commit, SyncCompletedHandler completed, object userState) {
			int cnt;
			lock (this.syncObject) {
				cnt = --enterCount;
			}
			IAsyncTask task = null;
			if (cnt == 0) {
				if (commit) {
					// Delegate combining with a null completed leaves OnCompleted alone, so
					// waitTask is still started.
					task = GetBackupTask(OnCompleted + completed, userState);
				} else {
					// commit false skips the subclass backup task.
					task = new DummyAsyncTask(true, OnCompleted + (SyncCompletedHandler)completed, userState);
				}
				OnLeavedBackupMode(EventArgs.Empty);
			} else {
				// Created once and shared by every inner leave; each inner caller's handler is
				// called with its own state.
				if (waitTask == null) {
					waitTask = new AsyncTask(completed, userState);
					waitTask.AutoStart = false;
				} else {
					waitTask.AddCompleteEvent(completed, userState);
				}
				task = waitTask;
			}
			return task;
		}
		private void OnCompleted(object sender, SyncCompletedEventArgs e) {
			AsyncTask task = this.waitTask;
			if (task != null) {
				task.Start(true);
			}
		}
		protected void OnEnteredBackupMode(EventArgs e) {
			var h = this.EnteredBackupMode;
			if (h != null) {
				h(this, e);
			}
		}
		protected void OnLeavedBackupMode(EventArgs e) {
			var h = this.LeavedBackupMode;
			if (h != null) {
				h(this, e);
			}
		}
	}
}
