/*
 * A List<T>-based pair of load and save bases. ReadSyncList.Load sets Doing and starts a task
 * whose OnLoadWork records Successed or Failed from OnLoad and raises syncVersion after each
 * attempt. ReadWriteSyncList adds Save, which runs OnSave and, when userState is a
 * SyncItemCompletedHandler, reports each item in the list with one shared result and the Default
 * action. Unlike the item-list variant, it also declares SingleItem support.
 */
using System.Collections.Generic;



namespace ZALRELIN.Device.Backup
{
	/// <summary>
	/// 只能读同步的list
	/// </summary>
	internal abstract class ReadSyncList<T> : List<T>, IMobileReadSync
	{
		protected SyncState			syncState;
		protected int				syncVersion;
		public SyncState			SyncState				{ get { return syncState; } }
		public int					SyncVersion				{ get { return syncVersion; } }
		public virtual MobileSyncSupports SyncSupports		{ get { return MobileSyncSupports.Load; } }

		protected abstract bool OnLoad(AsyncTask task, object userState);
		internal AsyncTask GetLoadTask(SyncCompletedHandler complted, object userState)
		{
			AsyncTask task = new AsyncTask(OnLoadWork, null, complted, userState);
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
			// The version rises after a failed load as well as after a successful one.
			this.syncVersion++;
			return ret;
		}
		public IAsyncTask Load(SyncCompletedHandler callback, object userState)
		{
			this.syncState = SyncState.Doing;
			AsyncTask task = this.GetLoadTask(callback, userState);
			task.Start();
			return task;
		}
	}




	/// <summary>
	/// 可以同步到设备的内存list
	/// </summary>
	internal abstract class ReadWriteSyncList<T> : ReadSyncList<T>, IMobileWriteSync where T : class
	{
		public override MobileSyncSupports SyncSupports
		{
			get
			{
				return base.SyncSupports | MobileSyncSupports.Save;
			}
		}
		/// <summary>
		/// Both flags are set here, while the other write bases declare only AllItem.
		/// </summary>
		public virtual MobileSyncMethods SupportSyncMethods { get { return MobileSyncMethods.AllItem | MobileSyncMethods.SingleItem; } }
		protected abstract bool OnSave(AsyncTask task, object userState);
		internal AsyncTask GetSaveTask(SyncCompletedHandler allCompleted, SyncItemCompletedHandler itemCompleted, object userState)
		{
			AsyncTask task  = new AsyncTask(this.SaveWork, itemCompleted, allCompleted, userState);
			return task;
		}
		private bool SaveWork(AsyncTask task, object userState)
		{
			bool ret = this.OnSave(task, userState);
			// A true result gives Success; otherwise a cancelled task gives Cancel, and anything
			// else gives Failed.
			SyncResult result = ret ? SyncResult.Success : task.IsCancelled ? SyncResult.Cancel :  SyncResult.Failed;
			// The item handler comes from userState, not from the itemCompleted argument; any
			// other userState means no item events.
			SyncItemCompletedHandler handler = userState as SyncItemCompletedHandler;
			if (handler != null)
			{
				foreach (T item in this)
				{
					// Plain lists carry no item state, so every item is reported with Default.
					SyncItemCompletedEventArgs e = new SyncItemCompletedEventArgs(task.AsyncState, item, result, task.ErrorCode, task.ErrorText, SyncItemAction.Default);
					handler(task, e);
				}
			}
			return ret;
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
	}
}
