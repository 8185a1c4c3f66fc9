/*
 * Data-item list that can be saved as well as loaded. Save builds and starts a task whose work
 * calls OnSave and maps the outcome to a SyncResult. When a per-item handler is available, it
 * raises one completion event per item, with an action taken from the item's ItemState. Reset
 * empties the list, returns the state to NoSync and calls IncVersion.
 */
namespace ZALRELIN.Device.Backup  
{
    internal abstract class ReadWriteSyncItemList<T, TI> : ReadSyncDataItemList<T,TI>, IMobileWriteSync where T : class, IDataItem, TI
    {

        protected ReadWriteSyncItemList()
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

        /// <summary>
        /// Clears the items, returns the state to NoSync, then calls IncVersion. The returned
        /// version is not used.
        /// </summary>
        public void Reset()
        {
            this.ListClear();
            this.syncState = SyncState.NoSync;
            int version = IncVersion();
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
            return Save(callback, null, userState);
        }

        internal AsyncTask GetSaveTask(SyncCompletedHandler allCompleted, SyncItemCompletedHandler itemCompleted, object userState)
        {
            AsyncTask task = new AsyncTask(new AsyncTaskWorkCallback(this.SaveWork), itemCompleted, allCompleted, userState);
            return task;
        }

        /// <summary>
        /// The result is OK when OnSave succeeded; otherwise it is Cancel if the task was
        /// cancelled, else FailError. Every item gets that same result, along with the task's error
        /// code and error text.
        /// </summary>
        private bool SaveWork(AsyncTask task, object userState)
        {
            //开始处理
            bool res = this.OnSave(task, userState);

            //发送每个对象完成消息
            SyncResult result = res ? SyncResult.OK : (task.IsCancelled ? SyncResult.Cancel : SyncResult.FailError);
            // The handler is taken from userState. When userState is not a
            // SyncItemCompletedHandler, no item events are raised.
            SyncItemCompletedHandler handler = userState as SyncItemCompletedHandler;
            if (handler != null)
            {
                foreach (TI item in this)
                {
                    T temp = (T)item as T;
                    SyncItemAction action = SyncItemAction.None;
                    // New maps to New, Save and SaveProperty both map to Save, Remove maps to
                    // Remove, and any other state maps to None. Example: an item in SaveProperty
                    // state is reported with SyncItemAction.Save.
                    switch (temp.ItemState)
                    {
                        case DataItemState.New:
                            action = SyncItemAction.New;
                            break;
                        case DataItemState.Save:
                        case DataItemState.SaveProperty:
                            action = SyncItemAction.Save;
                            break;
                        case DataItemState.Remove:
                            action = SyncItemAction.Remove;
                            break;
                        default:
                            action = SyncItemAction.None;
                            break;
                    }
                    SyncItemCompletedEventArgs e = new SyncItemCompletedEventArgs(task.AsyncState, temp, result, task.ErrorCode, task.ErrorText, action);
                    handler(task, e);
                }
            }

            return res;
        }

        #endregion
    }
}
