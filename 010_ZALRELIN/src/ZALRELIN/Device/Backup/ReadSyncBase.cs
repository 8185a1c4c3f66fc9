

/*
 * Two abstract bases run a subclass's load, save and clear work inside AsyncTask objects. In
 * ReadSync, OnLoadWork wraps the subclass's OnLoad, records Successed or Failed in syncState and
 * raises syncVersion after every attempt. Load marks the state Doing before it starts the task,
 * while SyncLoad starts the task with true and then reads IsSuccessCompleted. ReadWriteSync adds
 * Save, which runs OnSave and leaves state and version alone, and ClearAll, which runs OnClear.
 * PrepareSave picks one of these by purpose, and CheckSave returns no task.
 */
namespace ZALRELIN.Device.Backup
{
	using AsyncTaskWorkCallback = ZALRELIN.Device.AsyncTaskWorkCallback;
	/// <summary>
	/// 只能读同步的list
	/// </summary>
	internal abstract class ReadSync : IMobileReadSync
	{
		protected SyncState				syncState;
		protected int					syncVersion;
		public SyncState				SyncState			{ get { return this.syncState; } }
		public int						SyncVersion			{ get { return this.syncVersion; } }
		public virtual MobileSyncSupports SyncSupports		{ get { return MobileSyncSupports.Load; } }

		/// <summary>
		/// Subclasses do the actual read here; returning false leaves syncState at Failed.
		/// </summary>
		protected abstract bool OnLoad(AsyncTask task, object userState);
		internal AsyncTask GetLoadTask(SyncCompletedHandler complted, object userState)
		{
			// The second AsyncTask argument is the per-item handler, and loads pass none.
			AsyncTask task = new AsyncTask(this.OnLoadWork, null, complted, userState);
			return task;
		}

		private bool OnLoadWork(AsyncTask task, object userState)
		{
			bool ret = this.OnLoad(task, userState);
			if (ret)
			{
				this.syncState = SyncState.Successed;
			}
			else
			{
				this.syncState = SyncState.Failed;
			}
			// The version rises on failed loads too, so any load attempt changes SyncVersion.
			this.syncVersion++;
			return ret;
		}

		public bool SyncLoad()
		{
			AsyncTask task = this.GetLoadTask(null, null);
			task.Start(true);
			return task.IsSuccessCompleted;
		}
		public IAsyncTask Load(SyncCompletedHandler callback, object userState)
		{
			// State reads Doing while the task is pending; SyncLoad skips this step and goes
			// straight to the work.
			this.syncState = SyncState.Doing;
			AsyncTask task = this.GetLoadTask(callback, userState);
			task.Start();
			return task;
		}
	}




	/// <summary>
	/// 可以同步到设备的内存list
	/// </summary>
	internal abstract class ReadWriteSync : ReadSync, IMobileWriteSync
	{
		public override MobileSyncSupports SyncSupports
		{
			get
			{
				return base.SyncSupports | MobileSyncSupports.Save;
			}
		}
		public virtual MobileSyncMethods SupportSyncMethods { get { return MobileSyncMethods.AllItem; } }
		protected abstract bool OnSave(AsyncTask task, object userState);

		public bool SyncSave()
		{
			AsyncTask task = this.GetSaveTask(null, null, null);
			task.Start(true);
			return task.IsSuccessCompleted;
		}

		public IAsyncTask Save(SyncCompletedHandler allCompleted, SyncItemCompletedHandler itemCompleted, object userState)
		{
			AsyncTask task = this.GetSaveTask(allCompleted, itemCompleted, userState);
			task.Start();
			return task;
		}

		public IAsyncTask Save(SyncCompletedHandler callback, object userState)
		{
			return this.Save(callback, null, userState);
		}

		internal AsyncTask GetSaveTask(SyncCompletedHandler allCompleted, SyncItemCompletedHandler itemCompleted, object userState)
		{
			// AsyncTask takes the per-item handler before the whole-save handler, which is the
			// reverse of this method's parameter order.
			AsyncTask task  = new AsyncTask(this.SaveWork, itemCompleted, allCompleted, userState);
			return task;
		}
		/// <summary>
		/// Unlike loading, a save leaves both syncState and syncVersion unchanged.
		/// </summary>
		private bool SaveWork(AsyncTask task, object userState)
		{
			bool ret = this.OnSave(task, userState);
			return ret;
		}

		public IAsyncTask ClearAll(SyncCompletedHandler completed, object userState)
		{
			AsyncTask task = new AsyncTask(this.ClearWork, null, completed, userState);
			task.Start();
			return task;
		}
		private bool ClearWork(AsyncTask task, object userState)
		{
			bool bret = this.OnClear(task, userState);
			// A failed clear keeps whatever state the object had before.
			if (bret)
			{
				this.syncState = SyncState.Successed;
			}
			return bret;
		}
		/// <summary>
		/// Pack needs nothing; Upload first loads what the backup holds unless it is loaded;
		/// Overwrite clears it.
		/// </summary>
		public IAsyncTask PrepareSave(PurposeOfPrepareSave purpose, SyncCompletedHandler completed, object userState)
		{
			switch (purpose)
			{
				case PurposeOfPrepareSave.Pack:
					return new DummyAsyncTask(true, completed, userState);
				case PurposeOfPrepareSave.Upload:
					// In the Synced state nothing is reloaded; a DummyAsyncTask built with true is
					// returned with the caller's handler.
					if (this.SyncState == SyncState.Synced)
					{
						return new DummyAsyncTask(true, completed, userState);
					}
					return this.Load(completed, userState);
				case PurposeOfPrepareSave.Overwrite:
					return this.ClearAll(completed, userState);
				default:
					// Any value other than the three named purposes throws.
					throw new System.ArgumentOutOfRangeException("purpose");
			}
		}

		/// <summary>
		/// A backup needs no check before saving, so there is no task.
		/// </summary>
		public IAsyncTask CheckSave(PurposeOfPrepareSave purpose, SyncCompletedHandler completed, object userState)
		{
			return null;
		}

		/// <summary>
		/// The default clear does nothing and reports success, so ClearAll on a subclass that does
		/// not override it sets Successed.
		/// </summary>
		protected virtual bool OnClear(AsyncTask task, object userState)
		{
			return true;
		}
	}
}
