/*
 * Adds saving to a plain syncable List<T>. Save builds an AsyncTask around SaveWork and starts it.
 * SaveWork runs the subclass's OnSave and turns its bool and the task's cancelled flag into one
 * SyncResult. When userState itself is a SyncItemCompletedHandler, it reports that result for each
 * element, and because plain elements carry no state each report uses SyncItemAction.None.
 */
namespace ZALRELIN.Device.Backup
{
    /// <summary>
    /// 可读写的可同步的列表
    /// </summary>
    /// <typeparam name="T"></typeparam>
    abstract class ReadWriteSyncList<T> : ReadSyncList<T>, IMobileWriteSync, IMobileListSync
        where T : class
    {
        /// <summary>
        /// 获取当前的支持那些可同步的功能
        /// </summary>
        /// <see cref="ZALRELIN.Device.Backup.MobileSyncSupports"/>
        public override MobileSyncSupports SyncSupports
        {
            get { return base.SyncSupports | MobileSyncSupports.Save; }
        }

        /// <summary>
        /// Unlike the other writable bases here, which report only BackEnd, this also offers
        /// SingleLine.
        /// </summary>
        public virtual MobileSyncMethods SupportSyncMethods
        {
            get { return MobileSyncMethods.SingleLine | MobileSyncMethods.BackEnd; }
        }

        #region IMobileWriteSync 成员

        public IAsyncTask Save(SyncCompletedHandler allCompleted, SyncItemCompletedHandler itemCompleted, object userState)
        {
            AsyncTask task = this.GetSaveTask(allCompleted, itemCompleted, userState);
            task.Start();
            return task;
        }

        /// <summary>
        /// Shorthand with no per-item callback.
        /// </summary>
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
            var result = OnSave(task, userState);
            SyncResult syncResult;
            if (result)
            {
                syncResult = SyncResult.Successed;
            }
            else if (task.IsCancelled)
            {
                syncResult = SyncResult.Canceled;
            }
            else
            {
                syncResult = SyncResult.Failed;
            }

            // The handler is taken from userState, not from the itemCompleted argument given to
            // Save.
            SyncItemCompletedHandler callback = userState as SyncItemCompletedHandler;
            if (callback != null)
            {
                foreach (T item in this)
                {
                    // Every element gets the same result, error code and error text, with no
                    // action because plain elements have no item state.
                    var itemArgs = new SyncItemCompletedEventArgs(task.AsyncState, item, syncResult, task.ErrorCode, task.ErrorText, SyncItemAction.None);
                    callback(task, itemArgs);
                }
            }

            return result;
        }

        protected abstract bool OnSave(AsyncTask task, object userState);
    }
}
