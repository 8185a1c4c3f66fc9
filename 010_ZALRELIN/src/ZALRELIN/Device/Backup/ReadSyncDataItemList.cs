

/*
 * Generic versions of the load and save bases built on DataItemList, where loading also feeds a
 * StatItem of figures. OnLoadWork raises the version before calling OnLoad. If OnLoad throws, it
 * sets Failed and rethrows; otherwise it records Successed or Failed. LoadStat either counts an
 * already Loaded list at once or puts OnStatLoaded ahead of the caller's handler on a new Load.
 * ReadWriteSyncItemList adds Save, whose work can report every item with an action derived from
 * its ItemState, and Reset, which empties the list and returns the state to Idle.
 */
namespace ZALRELIN.Device.Backup
{
	/// <summary>
	/// 只能读同步的list
	/// 支持新增加的IDataList
	/// </summary>
	internal abstract class ReadSyncDataItemList<T, TI> : DataItemList<T, TI>, IMobileReadSync
		where T : class, IDataItem, TI
	{
		protected SyncState syncState;
		public virtual MobileSyncSupports SyncSupports { get { return MobileSyncSupports.Load; } }

		/// <summary>
		/// The new modifier hides a SyncState member inherited from DataItemList; code that holds
		/// the list as its base type reads the inherited member instead.
		/// </summary>
		public new SyncState SyncState
		{
			get
			{
				return this.syncState;
			}
			set
			{
				this.syncState = value;
			}
		}

		protected abstract bool OnLoad(AsyncTask task, object userState);
		internal AsyncTask GetLoadTask(SyncCompletedHandler complted, object userState)
		{
			AsyncTask task = new AsyncTask(OnLoadWork, null, complted, userState);
			return task;
		}

		private bool OnLoadWork(AsyncTask task, object userState)
		{
			// The version rises before the load, so it changes even when OnLoad throws.
			base.IncVersion();
			bool ret = false;
			try
			{
				ret = this.OnLoad(task, userState);
			}
			catch (System.Exception)
			{
				this.syncState = SyncState.Failed;
				// Failed is set before rethrowing so the state is not left at Doing.
				throw;
			}
			if (ret)
			{
				this.syncState = SyncState.Successed;
			}
			else
			{
				this.syncState = SyncState.Failed;
			}
			return ret;
		}
		public IAsyncTask Load(SyncCompletedHandler callback, object userState)
		{
			this.syncState = SyncState.Doing;
			AsyncTask task = this.GetLoadTask(callback, userState);
			task.Start();
			return task;
		}

		protected StatItem statItem = new StatItem();

		public IStatItem StatItem
		{
			get { return this.statItem; }
		}

		public SyncState StatState
		{
			get { return this.statItem.statState; }
		}

		/// <summary>
		/// A loaded list counts at once; otherwise the list is loaded and OnStatLoaded counts it
		/// before the caller's handler runs.
		/// </summary>
		public IAsyncTask LoadStat(SyncCompletedHandler completed, object userState)
		{
			// Only the Loaded state counts as ready; for any other state, Successed included, the
			// list is loaded again.
			if (this.syncState == SyncState.Loaded)
			{
				// OnStatLoaded is called directly with a Success result, so the figures are
				// updated before the DummyAsyncTask is returned.
				this.OnStatLoaded(this, new SyncCompletedEventArgs(null, SyncResult.Success, 0, string.Empty));
				return new DummyAsyncTask(true, completed, userState);
			}
			this.statItem.statState = SyncState.Loading;
			// Delegate addition runs OnStatLoaded first and then completed; if completed is null,
			// the sum is just OnStatLoaded.
			return this.Load(new SyncCompletedHandler(this.OnStatLoaded) + completed, userState);
		}

		/// <summary>
		/// Counts the items of a successful load; a failed load keeps the earlier figures.
		/// </summary>
		protected virtual void OnStatLoaded(object sender, SyncCompletedEventArgs e)
		{
			if (e.Result == SyncResult.Success)
			{
				// Count copies the list's current item count, so a list holding 12 items gives
				// Count 12; Size is not touched here.
				this.statItem.Count = this.Count;
				this.statItem.statState = SyncState.Loaded;
				this.statItem.IsDirtied = false;
			}
			else
			{
				this.statItem.statState = SyncState.Error;
			}
		}

		/// <summary>
		/// Explicit implementation that routes IMobileReadSync.SyncVersion to the version kept by
		/// the base list.
		/// </summary>
		int IMobileReadSync.SyncVersion
		{
			get { return base.SyncVersion; }
		}
	}




	/// <summary>
	/// 可以同步到设备的内存list
	/// </summary>
	internal abstract class ReadWriteSyncItemList<T, TI> : ReadSyncDataItemList<T, TI>, IMobileWriteSync, IMobileListSync
		where T : class, IDataItem, TI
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

		public void Reset()
		{
			this.ListClear();
			// Idle and a raised version tell readers that the emptied list must be loaded again.
			base.syncState = SyncState.Idle;
			base.IncVersion();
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
			AsyncTask task = new AsyncTask(this.SaveWork, itemCompleted, allCompleted, userState);
			return task;
		}
		private bool SaveWork(AsyncTask task, object userState)
		{
			bool ret = this.OnSave(task, userState);

			// A true result gives Success; otherwise a cancelled task gives Cancel, and anything
			// else gives Failed.
			SyncResult result = ret ? SyncResult.Success : task.IsCancelled ? SyncResult.Cancel : SyncResult.Failed;
			// The per-item handler is looked up in userState; if userState is not a
			// SyncItemCompletedHandler, no item events are raised.
			SyncItemCompletedHandler handler = userState as SyncItemCompletedHandler;
			if (handler != null)
			{
				foreach (T item in this)
				{
					SyncItemAction action;
					// Item states map one-to-one onto actions; any other state, such as an
					// unchanged item, reports Default.
					switch (item.ItemState)
					{
						case DataItemState.New:
							action = SyncItemAction.New;
							break;
						case DataItemState.Deleted:
							action = SyncItemAction.Deleted;
							break;
						case DataItemState.Modified:
							action = SyncItemAction.Modified;
							break;
						default:
							action = SyncItemAction.Default;
							break;
					}
					// Every item gets the same overall result, error code and error text from the
					// task.
					SyncItemCompletedEventArgs e = new SyncItemCompletedEventArgs(task.AsyncState, item, result, task.ErrorCode, task.ErrorText, action);
					handler(task, e);
				}
			}
			return ret;
		}
	}
}
