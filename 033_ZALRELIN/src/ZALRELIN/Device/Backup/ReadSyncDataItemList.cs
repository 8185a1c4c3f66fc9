using System;

namespace ZALRELIN.Device.Backup
{
    /// <summary>
    /// Data item list filled by a load task; the subclass reads its items in OnLoad.
    /// </summary>
    internal abstract class ReadSyncDataItemList<T, TI> : DataItemList<T, TI>, IMobileReadSync
        where T : class, IDataItem, TI
    {
        protected SyncState syncState;

        public SyncState SyncState
        {
            get { return this.syncState; }
            set { this.syncState = value; }
        }

        public virtual MobileSyncSupports SyncSupports
        {
            get { return MobileSyncSupports.Load; }
        }

        int IMobileReadSync.SyncVersion
        {
            get { return base.SyncVersion; }
        }

        protected abstract bool OnLoad(AsyncTask task, object userState);

        internal AsyncTask GetLoadTask(SyncCompletedHandler completed, object userState)
        {
            return new AsyncTask(this.OnLoadWork, null, completed, userState);
        }

        /// <summary>
        /// The version is raised before loading, so it changes even when OnLoad throws; a throw
        /// leaves the state Failed.
        /// </summary>
        private bool OnLoadWork(AsyncTask task, object userState)
        {
            base.IncVersion();
            bool result;
            try
            {
                result = this.OnLoad(task, userState);
            }
            catch (Exception)
            {
                this.syncState = SyncState.Failed;
                throw;
            }
            this.syncState = result ? SyncState.Successed : SyncState.Failed;
            return result;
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
    /// Data item list that can also be saved; the subclass writes its items in OnSave.
    /// </summary>
    internal abstract class ReadWriteSyncItemList<T, TI> : ReadSyncDataItemList<T, TI>, IMobileWriteSync, IMobileListSync
        where T : class, IDataItem, TI
    {
        public override MobileSyncSupports SyncSupports
        {
            get { return base.SyncSupports | MobileSyncSupports.Save; }
        }

        public virtual MobileSyncMethods SupportSyncMethods
        {
            get { return MobileSyncMethods.AllItem; }
        }

        protected abstract bool OnSave(AsyncTask task, object userState);

        public IAsyncTask Save(SyncCompletedHandler allCompleted, SyncItemCompletedHandler itemCompleted, object userState)
        {
            AsyncTask task = new AsyncTask(this.SaveWork, itemCompleted, allCompleted, userState);
            task.Start();
            return task;
        }

        /// <summary>
        /// After OnSave each item is reported to the item handler with the overall result and the
        /// action its state asks for.
        /// </summary>
        private bool SaveWork(AsyncTask task, object userState)
        {
            bool result = this.OnSave(task, userState);
            SyncItemCompletedHandler itemCompleted = userState as SyncItemCompletedHandler;
            if (itemCompleted != null)
            {
                SyncResult syncResult = result ? SyncResult.Success : task.IsCancelled ? SyncResult.Cancel : SyncResult.Failed;
                foreach (T item in this)
                {
                    SyncItemAction action;
                    switch (item.ItemState)
                    {
                        case DataItemState.Added:
                            action = SyncItemAction.Add;
                            break;
                        case DataItemState.Deleted:
                            action = SyncItemAction.Delete;
                            break;
                        case DataItemState.Modified:
                            action = SyncItemAction.Change;
                            break;
                        default:
                            action = SyncItemAction.None;
                            break;
                    }
                    itemCompleted(task, new SyncItemCompletedEventArgs(task.AsyncState, item, syncResult, task.ErrorCode, task.ErrorText, action));
                }
            }
            return result;
        }

        public IAsyncTask Save(SyncCompletedHandler callback, object userState)
        {
            return this.Save(callback, null, userState);
        }
    }
}
