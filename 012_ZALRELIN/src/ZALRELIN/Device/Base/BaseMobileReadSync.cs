namespace ZALRELIN.Device.Base {
	public abstract class BaseMobileReadSync : IMobileReadSync, IMobileReadSyncEx {
		protected SyncState syncState;
		protected int syncVersion;
		protected abstract bool OnLoad(AsyncTask task, object userState);

		protected BaseMobileReadSync() {

		}
		/// <summary>
		/// syncVersion advances whether the load succeeded or failed.
		/// </summary>
		private bool OnLoadWork(AsyncTask task, object userState) {
			bool f = OnLoad(task, userState);
			if (f) {
				this.syncState = SyncState.Unchanged;
			} else {
				this.syncState = SyncState.CheckingError;
			}
			++syncVersion;
			return f;
		}
		public IAsyncTask Load(SyncCompletedHandler completed, object userState) {
			// Marked Syncing before the task is created, so readers see it while loading.
			this.syncState = SyncState.Syncing;
			return Load(SyncTaskLoadState.Start, SyncLoadKind.Check, this.syncVersion, completed, userState);
		}
		public IAsyncTask Load(SyncTaskLoadState taskState, SyncLoadKind loadKind, int currVersion, SyncCompletedHandler completed, object userState) {
			var task = new AsyncTask(this.OnLoadWork, null, completed, userState);
			// Any other taskState returns an unstarted task that the caller must start.
			if (taskState == SyncTaskLoadState.Start) {
				task.Start();
			}
			return task;
		}
		public SyncState SyncState {
			get { return syncState; }
		}
		public int SyncVersion {
			get {
				return syncVersion;
			}
		}
		public virtual MobileSyncSupports SyncSupports {
			get {
				return MobileSyncSupports.ReadSync;
			}
		}
	}
}
