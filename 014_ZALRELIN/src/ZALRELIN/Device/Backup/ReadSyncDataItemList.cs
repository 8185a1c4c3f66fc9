/*
 * Gives a DataItemList the read-sync contract. Load marks the list Syncing and starts an AsyncTask
 * that runs OnLoadWork, which bumps the inherited version first and then calls the subclass's
 * OnLoad. The bool result becomes Successed or Failed, and an exception also leaves the list
 * Failed before it is rethrown. The version reported through IMobileReadSync comes from the base
 * list's SyncVersion.
 */
using System;

namespace ZALRELIN.Device.Backup
{
    /// <summary>
    /// 只读的可同步数据项列表
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <typeparam name="TI"></typeparam>
    abstract class ReadSyncDataItemList<T, TI> : DataItemList<T, TI>, IMobileReadSync where T : class, IDataItem, TI
    {
        #region IMobileReadSync 成员

        protected SyncState syncState;

        #region IMobileReadSync 成员

        /// <summary>
        /// 获取当前的状态
        /// </summary>
        public SyncState SyncState
        {
            get { return this.syncState; }
            // The public setter lets an owner, such as the call log manager, mark the list after
            // clearing it outside a load.
            set { this.syncState = value; }
        }
        /// <summary>
        /// 获取当前需要同步的数据类型所支持的同步选项
        /// </summary>
        /// <see cref="ZALRELIN.Device.Backup.MobileSyncSupports"/>
        public virtual MobileSyncSupports SyncSupports
        {
            get { return MobileSyncSupports.Load; }
        }
        #endregion

        internal AsyncTask GetLoadTask(SyncCompletedHandler complted, object userState)
		{
			AsyncTask task = new AsyncTask(this.OnLoadWork, null, complted, userState);
			return task;
		}

		private bool OnLoadWork(AsyncTask task, object userState)
		{
			// Versioned before the load runs, unlike ReadSync, which bumps afterwards; the
			// returned value is not used.
			int verion = this.IncVersion();
			bool result = false;
			try
			{
				result = OnLoad(task, userState);
			}
			catch (Exception)
			{
				this.syncState = SyncState.Failed;
				throw;
			}

			if (result)
			{
				this.syncState = SyncState.Successed;
			}
			else
			{
				this.syncState = SyncState.Failed;
			}

			return result;
		}

		#region IMobileReadSync 成员

		public IAsyncTask Load(SyncCompletedHandler callback, object userState)
		{
			this.syncState = SyncState.Syncing;
			var task = this.GetLoadTask(callback, userState);
			task.Start();
			return task;
		}

		#endregion

		protected abstract bool OnLoad(AsyncTask task, object userState);
		#endregion

		#region IMobileReadSync 成员

		int IMobileReadSync.SyncVersion
		{
			get { return base.SyncVersion; }
		}

		#endregion
	}
}
