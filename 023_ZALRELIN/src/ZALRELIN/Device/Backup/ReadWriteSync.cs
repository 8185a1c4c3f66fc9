/*
 * Adds saving and clearing to the task-based loader. SyncSupports gains SyncSave. Save and
 * SyncSave build a task whose work calls the subclass's OnSave, and ClearAll builds a task around
 * OnClear. Save passes the per-item handler into the task alongside the completion handler. Saving
 * changes neither syncState nor syncVersion.
 */
namespace ZALRELIN.Device.Backup
{
    internal abstract class ReadWriteSync : ReadSync, IMobileWriteSync
    {

        protected ReadWriteSync()
        {

        }

        public override MobileSyncSupports SyncSupports
        {
            get
            {
                return base.SyncSupports | MobileSyncSupports.SyncSave;
            }
        }

        public virtual MobileSyncMethods SupportSyncMethods
        {
            get { return MobileSyncMethods.Async; }
        }

        protected abstract bool OnSave(AsyncTask task, object userState);

        public bool SyncSave()
        {
            // Uses no completion handlers; Start gets true, and IsSuccessCompleted is read as soon
            // as Start returns.
            AsyncTask task = GetSaveTask(null, null, null);
            task.Start(true);
            return task.IsSuccessCompleted;
        }

        #region IWriteSync 成员

        public IAsyncTask Save(SyncCompletedHandler allCompleted, SyncItemCompletedHandler itemCompleted, object userState)
        {
            AsyncTask task = GetSaveTask(allCompleted, itemCompleted, userState);
            task.Start();
            return task;
        }

        public IAsyncTask Save(SyncCompletedHandler callback, object userState)
        {
            // The two-argument form is the three-argument one with no per-item handler.
            return Save(callback, null, userState);
        }

        internal AsyncTask GetSaveTask(SyncCompletedHandler allCompleted, SyncItemCompletedHandler itemCompleted, object userState)
        {
            // The per-item handler goes in the second constructor slot, which load tasks leave
            // null.
            AsyncTask task = new AsyncTask(new AsyncTaskWorkCallback(this.SaveWork), itemCompleted, allCompleted, userState);
            return task;
        }

        private bool SaveWork(AsyncTask task, object userState)
        {
            //开始处理
            return this.OnSave(task, userState);
        }

        public IAsyncTask ClearAll(SyncCompletedHandler completed, object userState)
        {
            AsyncTask task = new AsyncTask(new AsyncTaskWorkCallback(this.ClearWork), null, completed, userState);
            return task;

        }

        /// <summary>
        /// A successful clear sets the state to SyncLoadCompleted, so a cleared object reads as
        /// loaded. A failed clear leaves the state as it was.
        /// </summary>
        private bool ClearWork(AsyncTask task, object userState)
        {
            //开始处理
            bool res = this.OnClear(task, userState);

            if (res)
            {
                this.syncState = SyncState.SyncLoadCompleted;
            }

            return res;
        }

        /// <summary>
        /// The default does nothing and reports success, so the clear counts as completed.
        /// </summary>
        protected virtual bool OnClear(AsyncTask task, object userState)
        {
            return true;
        }

        #endregion
    }
}
