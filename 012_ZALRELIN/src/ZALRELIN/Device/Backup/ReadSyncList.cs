/*
 * Plain List<T> versions of the sync lists. Loading runs a subclass OnLoad on a background
 * AsyncTask and records the outcome in SyncState and a SyncVersion counter. ReadWriteSyncList adds
 * Save, which runs OnSave and then reports the overall result for each element to an optional
 * per-item handler, without a per-item action.
 */
using System;
using System.Collections.Generic;

using ZALRELIN.Device;
using ZALRELIN.Device.Base;


namespace ZALRELIN.Device.Backup
{
    #region ReadSyncList

    internal abstract class ReadSyncList<T> : System.Collections.Generic.List<T>, IMobileReadSync
    {

        protected SyncState syncState;
        /// <summary>
        /// Incremented once for each OnLoad that returns, success or failure, so callers can
        /// compare SyncVersion values to detect a reload.
        /// </summary>
        protected int syncVersion;

        protected abstract bool OnLoad(AsyncTask task, object userState);

        protected ReadSyncList()
            : base()
        {
        }

        /// <summary>
        /// Returned unstarted with no work state. Load starts it.
        /// </summary>
        internal AsyncTask GetLoadTask(SyncCompletedHandler complted, object userState)
        {
            // Create an AsyncCallback delegate that references the method to call
            AsyncTask writeTask =
                new AsyncTask(new AsyncTaskWorkCallback(OnLoadWork), null,
                complted, userState);
            return writeTask;
        }

        private bool OnLoadWork(AsyncTask task, object userState)
        {
            // There is no catch here: if OnLoad throws, SyncState stays Loading and syncVersion is
            // not incremented.
            bool result = this.OnLoad(task, userState);

            if (result)
                syncState = SyncState.Synced;
            else
                syncState = SyncState.Failure;
            ++syncVersion;

            return result;
        }

        #region IMobileReadSync Members

        public IAsyncTask Load(SyncCompletedHandler callback, object userState)
        {
            // Set before Start, so Loading is visible while the task runs.
            syncState = SyncState.Loading;
            AsyncTask task = GetLoadTask(callback, userState);
            task.Start();
            return task;
        }

        public SyncState SyncState
        {
            get { return syncState; }
        }

        public int SyncVersion
        {
            get { return this.syncVersion; }
        }

        #endregion

        #region IMobileSync Members

        public virtual MobileSyncSupports SyncSupports
        {
            get { return MobileSyncSupports.Read; }
        }

        #endregion
    }
    #endregion

    #region ReadWriteSyncList

    internal abstract class ReadWriteSyncList<T> : ReadSyncList<T>, IMobileWriteSync where T : class
    {
        #region Execution

        protected abstract bool OnSave(AsyncTask task, object userState);

        protected ReadWriteSyncList()
            :base()
        {
        }

        #region IMobileWriteSync Members

        public IAsyncTask Save(SyncCompletedHandler allCompleted, SyncItemCompletedHandler itemCompleted, object userState)
        {
            AsyncTask writeTask = GetSaveTask(allCompleted, itemCompleted, userState);
            writeTask.Start();
            return writeTask;
        }


        public IAsyncTask Save(SyncCompletedHandler callback, object userState)
        {
            return Save(callback, null, userState);
        }
        #endregion


        internal AsyncTask GetSaveTask(SyncCompletedHandler allCompleted, SyncItemCompletedHandler itemCompleted, object userState)
        {
            // itemCompleted is passed as the task's second constructor argument, which is where
            // SaveWork looks for it in userState.
            AsyncTask writeTask =
                new AsyncTask(new AsyncTaskWorkCallback(this.SaveWork), itemCompleted,
                allCompleted, userState);
            return writeTask;
        }

        private bool SaveWork(AsyncTask task, object userState)
        {
            bool result = this.OnSave(task, userState);
            // Cancel is chosen only when OnSave returns false and the task is cancelled. A false
            // result without cancellation gives Failure.
            SyncResult syncResult = result ? SyncResult.Success : ((AsyncTask)task).IsCancelled ? SyncResult.Cancel : SyncResult.Failure;

            // Itemized Nofify
            SyncItemCompletedHandler itemCompleted = userState as SyncItemCompletedHandler;
            if (itemCompleted != null)
            {
                // Every element is reported after OnSave finishes, all with
                // SyncItemAction.Unknown, because T carries no item state here.
                foreach(T item in this)
                {
                    SyncItemCompletedEventArgs e = 
                        new SyncItemCompletedEventArgs(((AsyncTask)task).AsyncState, item, syncResult, ((AsyncTask)task).ErrorCode, ((AsyncTask)task).ErrorText, SyncItemAction.Unknown);
                    itemCompleted(task, e);
                }
            }
            return result;
        }

        #endregion

        #region IMobileSync Members

        public override MobileSyncSupports SyncSupports
        {
            get { return base.SyncSupports | MobileSyncSupports.Write; }
        }

        public virtual MobileSyncMethods SupportSyncMethods
        {
            get
            {
                // Flags are combined, so both manual and automatic sync are reported.
                return MobileSyncMethods.AllManually | MobileSyncMethods.Automatically;
            }
        }

        #endregion
    }
    #endregion
}
