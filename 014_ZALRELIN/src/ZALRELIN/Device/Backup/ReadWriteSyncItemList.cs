/*
 * Adds saving and resetting to a syncable data-item list. Save starts an AsyncTask around
 * SaveWork, which runs the subclass's OnSave. When userState itself is a SyncItemCompletedHandler,
 * SaveWork then reports every item in the list to it, with the overall result and an action taken
 * from that item's state. Reset empties the list, drops the state back to None and bumps the
 * version.
 */
namespace ZALRELIN.Device.Backup
{
    /// <summary>
    /// 可读写的可同步数据项列表
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <typeparam name="TI"></typeparam>
    abstract class ReadWriteSyncItemList<T, TI> : ReadSyncDataItemList<T, TI>, IMobileWriteSync, IMobileListSync
		where T : class, IDataItem, TI
	{
        #region IMobileReadSync

        /// <summary>
        /// 获取当前的支持那些可同步的功能
        /// </summary>
        /// <see cref="ZALRELIN.Device.Backup.MobileSyncSupports"/>
        public override MobileSyncSupports SyncSupports
        {
            get { return base.SyncSupports | MobileSyncSupports.Save; }
        }

        #endregion

        public virtual MobileSyncMethods SupportSyncMethods
        {
            get { return MobileSyncMethods.BackEnd; }
        }

		/// <summary>
		/// Uses ListClear rather than the public list methods, and no task is involved.
		/// </summary>
		public void Reset()
		{
			this.ListClear();
			this.syncState = SyncState.None;
			this.IncVersion();
		}

		#region IMobileWriteSync 成员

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

		#endregion

		internal AsyncTask GetSaveTask(SyncCompletedHandler allCompleted,
				SyncItemCompletedHandler itemCompleted, object userState)
		{
			AsyncTask task = new AsyncTask(this.SaveWork, itemCompleted, allCompleted, userState);
			return task;
		}

		private bool SaveWork(AsyncTask task, object userState)
		{
			// A false result counts as Canceled only when the task was cancelled, otherwise as
			// Failed. Example: OnSave returns false after Cancel, so every item is reported as
			// Canceled.
			var result = OnSave(task, userState);
			SyncResult syncResult;
			if (result)
			{
				syncResult = SyncResult.Successed;
			}
			else
			{
				if (task.IsCancelled)
				{
					syncResult = SyncResult.Canceled;
				}
				else
				{
					syncResult = SyncResult.Failed;
				}
			}

			// The callback is taken from userState, not from the itemCompleted argument given to
			// Save; when userState is anything else, no per-item reports are made.
			SyncItemCompletedHandler callback = userState as SyncItemCompletedHandler;
			if (callback != null)
			{
				foreach (T item in this)
				{
					SyncItemAction itemState;

					// ItemState is read after OnSave returns, so each item reports whatever state
					// OnSave left it in.
					switch (item.ItemState)
					{
						case DataItemState.Added:
							itemState = SyncItemAction.Add;
							break;
						case DataItemState.Modifyied:
							itemState = SyncItemAction.Update;
							break;
						case DataItemState.Deleted:
							itemState = SyncItemAction.Delete;
							break;
						default:
							itemState = SyncItemAction.None;
							break;
					}

					// Every item gets the same result, error code and error text from the task,
					// including items that were not changed.
					var itemArgs = new SyncItemCompletedEventArgs(task.AsyncState, item, syncResult, task.ErrorCode, task.ErrorText, itemState);
					callback(task, itemArgs);
				}
			}

			return result;
		}

		protected abstract bool OnSave(AsyncTask task, object userState);
	}
}
