/*
 * Plain list that can be saved. Save builds and starts a task whose work calls OnSave and derives
 * one SyncResult from it. When a per-item handler is available, it raises a completion event for
 * each element with SyncItemAction.None. SupportSyncMethods reports ItemEvent alongside Async.
 */
namespace ZALRELIN.Device.Backup  
{
    internal abstract class ReadWriteSyncList<T> : ReadSyncList<T>, IMobileWriteSync where T : class
    {

        protected ReadWriteSyncList()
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
            get { return MobileSyncMethods.Async | MobileSyncMethods.ItemEvent; }
        }

        protected abstract bool OnSave(AsyncTask task, object userState);

        #region IWriteSync 成员

        public IAsyncTask Save(SyncCompletedHandler allCompleted, SyncItemCompletedHandler itemCompleted, object userState)
        {
            AsyncTask task = GetSaveTask(allCompleted, itemCompleted, userState);
            task.Start();
            return task;
        }

        public IAsyncTask Save(SyncCompletedHandler callback, object userState)
        {
            return Save(callback, null, userState);
        }

        internal AsyncTask GetSaveTask(SyncCompletedHandler allCompleted, SyncItemCompletedHandler itemCompleted, object userState)
        {
            AsyncTask task = new AsyncTask(new AsyncTaskWorkCallback(this.SaveWork), itemCompleted, allCompleted, userState);
            return task;
        }

        private bool SaveWork(AsyncTask task, object userState)
        {
            //开始处理
            bool res = this.OnSave(task, userState);

            // OK on success; on failure, Cancel when the task was cancelled, else FailError.
            // Example: OnSave returns false and IsCancelled is true, so every item event carries
            // Cancel.
            SyncResult result = res ? SyncResult.OK : (task.IsCancelled ? SyncResult.Cancel : SyncResult.FailError);

            // Events fire only when userState is a SyncItemCompletedHandler.
            SyncItemCompletedHandler handler = userState as SyncItemCompletedHandler;
            if (handler != null)
            {
                foreach (T item in this)
                {

                    // Plain elements carry no item state, so the action is always None.
                    SyncItemCompletedEventArgs e = new SyncItemCompletedEventArgs(task.AsyncState, item, result, task.ErrorCode, task.ErrorText, SyncItemAction.None);
                    handler(task, e);
                }
            }

            return res;
        }

        #endregion
    }
}
