/*
 * Adds saving and clearing to the ReadSync entity. Save and SyncSave both build an AsyncTask
 * around SaveWork, which returns the subclass's OnSave. Save starts that task and returns at once,
 * while SyncSave runs it with Start(true) and returns its success flag. ClearAll hands back an
 * unstarted task around ClearWork, which marks the entity Successed when OnClear succeeds. Saving
 * changes neither syncState nor syncVersion.
 */
namespace ZALRELIN.Device.Backup
{
    /// <summary>
    /// 可读写的可同步的数据提类型供实体基类
    /// </summary>
    abstract class ReadWriteSync : ReadSync, IMobileWriteSync, IMobileListSync
    {
        /// <summary>
        /// 获取当前的支持那些可同步的功能
        /// </summary>
        /// <see cref="ZALRELIN.Device.Backup.MobileSyncSupports"/>
        public override MobileSyncSupports SyncSupports
        {
            // Keeps the Load flag from the base and adds Save.
            get { return base.SyncSupports | MobileSyncSupports.Save; }
        }

        public virtual MobileSyncMethods SupportSyncMethods
        {
            get { return MobileSyncMethods.BackEnd; }
        }

        #region IMobileWriteSync And IMobileListSync
        public bool SyncSave()
        {
	        var task = GetSaveTask(null, null, null);
	        task.Start(true);

	        return task.IsSuccessCompleted;
        }

        public IAsyncTask Save(SyncCompletedHandler allCompleted, SyncItemCompletedHandler itemCompleted, object userState)
        {
            AsyncTask task = GetSaveTask(allCompleted, itemCompleted, userState);
            task.Start();
            return task;
        }

        /// <summary>
        /// Passes no per-item callback.
        /// </summary>
        public IAsyncTask Save(SyncCompletedHandler callback, object userState)
        {
            return Save(callback, null, userState);
        }
        #endregion

        internal AsyncTask GetSaveTask(SyncCompletedHandler allCompleted,
               SyncItemCompletedHandler itemCompleted, object userState)
        {
            // The per-item callback goes in the second argument and the all-done callback in the
            // third.
            AsyncTask task = new AsyncTask(this.SaveWork, itemCompleted, allCompleted, userState);
            return task;
        }

        private bool SaveWork(AsyncTask task, object userState)
        {
	        return OnSave(task, userState);
        }

        protected abstract bool OnSave(AsyncTask task, object userState);

        #region IMobileClearAll 成员
        /// <summary>
        /// Returns the task without calling Start, so nothing is cleared until the caller starts
        /// it.
        /// </summary>
        public IAsyncTask ClearAll(SyncCompletedHandler completed, object userState)
        {
            AsyncTask task = new AsyncTask(this.ClearWork, null, completed, userState);
            return task;
        }

        private bool ClearWork(AsyncTask task, object userState)
        {
            var result = OnClear(task, userState);
            // A failed clear leaves the state as it was, and the version is not bumped either way.
            if (result)
            {
                this.syncState = SyncState.Successed;
            }
            return result;
        }

        /// <summary>
        /// The default clears nothing and reports success.
        /// </summary>
        protected virtual bool OnClear(AsyncTask task, object userState)
        {
            return true;
        }

        #endregion
    }
}
