/*
 * Base classes for data item lists that load from, and optionally save to, a device on background
 * AsyncTask runs. Load marks the list Loading, then builds and starts a task around OnLoadWork,
 * which calls the subclass OnLoad and records Synced or Failure. LoadStat reuses that path to fill
 * a StatItem with the item count, and skips the load when the list is already synced. The writable
 * subclass adds Save: SaveWork runs OnSave, then reports one result per item to an optional
 * per-item handler, with the action taken from each item's ItemState.
 */
using System;

using ZALRELIN.Device;
using ZALRELIN.Device.Base;

namespace ZALRELIN.Device.Backup
{
    #region ReadSyncList
    internal abstract class ReadSyncDataItemList<T, TI> : DataItemList<T, TI>, IMobileReadSync, IMobileStatistics
        where T : class, IDataItem, TI
    {

        /// <summary>
        /// Read and written through SyncState. Load sets Loading before the task starts, and
        /// OnLoadWork replaces it with Synced or Failure when OnLoad ends or throws.
        /// </summary>
        protected SyncState syncState;

        protected abstract bool OnLoad(AsyncTask task, object userState);

        #region Statistics

        /// <summary>
        /// Filled by LoadStat and OnStatLoaded. Both set Size to 0, so only Count, the state and
        /// the dirty flag carry data.
        /// </summary>
        protected StatItem statItem = new StatItem();

        #endregion
        protected ReadSyncDataItemList()
        {
        }

        /// <summary>
        /// Hides the base GetLoadTask with new, so only calls made through this type get
        /// OnLoadWork. The task is returned unstarted with no work state, and the caller must Start
        /// it, as Load does.
        /// </summary>
        internal new AsyncTask GetLoadTask(SyncCompletedHandler completed, object userState)
        {
            // Create an AsyncCallback delegate that references the method to call
            AsyncTask writeTask =
                new AsyncTask(new AsyncTaskWorkCallback(this.OnLoadWork), null,
                completed, userState);
            return writeTask;
        }

        private bool OnLoadWork(AsyncTask task, object userState)
        {
            // The version is bumped before OnLoad runs, so it changes even when the load fails or
            // throws.
            IncVersion();
            bool result = false;
            try
            {
                result = this.OnLoad(task, userState);
            }
            catch (Exception)
            {
                // An exception still marks the list Failure before it is rethrown, so SyncState
                // does not stay at Loading after a throwing load.
                syncState = SyncState.Failure;
                throw;
            }

            if (result)
                syncState = SyncState.Synced;
            else
                syncState = SyncState.Failure;

            return result;
        }

        #region IMobileReadSync Members

        public IAsyncTask Load(SyncCompletedHandler completed, object userState)
        {
            // Set before Start, so a reader sees Loading even if the task finishes at once.
            syncState = SyncState.Loading;
            AsyncTask task = GetLoadTask(completed, userState);
            task.Start();
            return task;
        }

        public IAsyncTask LoadStat(SyncCompletedHandler completed, object userState)
        {
            // When the list is already synced, no load runs. OnStatLoaded is called directly with
            // a Success result, the count is taken from the current items, and a DummyAsyncTask
            // built with true stands in for the load.
            if (this.SyncState == SyncState.Synced)
            {
                this.OnStatLoaded(this, new SyncCompletedEventArgs(null, SyncResult.Success, 0, string.Empty));
                this.statItem.Count = this.Count;
                this.statItem.Size = 0;  // Must obtain
                this.statItem.statState = SyncState.Synced;
                this.statItem.IsDirtied = false;
                return new DummyAsyncTask(true, completed, userState);
            }

            statItem.statState = SyncState.Loading;  // Must obtain
            // Delegate combination invokes OnStatLoaded before completed, so the caller's handler
            // already sees StatItem updated. With a null completed, the combination is just
            // OnStatLoaded.
            return Load(new SyncCompletedHandler(OnStatLoaded) + completed, userState);
        }

        /// <summary>
        /// On success, copies Count into the stats and clears IsDirtied. On failure, only the stat
        /// state changes, and the previous Count is kept.
        /// </summary>
        protected virtual void OnStatLoaded(object sender, SyncCompletedEventArgs e)
        {
            if (e.IsSuccessCompleted)
            {
                this.statItem.Count = this.Count;
                this.statItem.Size = 0;  // Must obtain
                this.statItem.statState = SyncState.Synced;
                this.statItem.IsDirtied = false;
            }
            else
            {
                this.statItem.statState = SyncState.Failure;
            }
        }        

        public SyncState SyncState
        {
            get { return syncState; }
            set { syncState = value; }
        }

        #endregion

        #region IMobileSync Members

        public virtual MobileSyncSupports SyncSupports
        {
            get { return MobileSyncSupports.Read; }
        }

        #endregion

        #region IMobileStatistics Members

        public IStatItem StatItem
        {
            get { return statItem; }
        }

        public SyncState StatState
        {
            get { return statItem.statState; }
        }

        #endregion
    }
    #endregion

    #region ReadWriteSyncList

    internal abstract class ReadWriteSyncItemList<T, TI> : ReadSyncDataItemList<T, TI>, IMobileWriteSync
        where T : class, IDataItem, TI
    {
        #region Execution

        protected abstract bool OnSave(AsyncTask task, object userState);

        protected ReadWriteSyncItemList()
            :base()
        {
        }

        #region IMobileReadSync Members

        /// <summary>
        /// Hides the base Reset with new: it clears the items, returns SyncState to Unknown and
        /// bumps the version. A call through a base-typed reference does not reach this method.
        /// </summary>
        public new void Reset()
        {
            ListClear();
            syncState = SyncState.Unknown;
            IncVersion();
        }
        #endregion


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
            // The per-item handler is passed as the task's second constructor argument, which is
            // the value SaveWork later reads from its userState. The task is returned unstarted.
            AsyncTask writeTask =
                new AsyncTask(new AsyncTaskWorkCallback(this.SaveWork), itemCompleted,
                allCompleted, userState);
            return writeTask;
        }

        private bool SaveWork(AsyncTask task, object userState)
        {
            bool result = this.OnSave(task, userState);
            // True gives Success. False gives Cancel if the task was cancelled and Failure
            // otherwise, so an OnSave that stops on cancellation reports Cancel to every item.
            SyncResult syncResult = result ? SyncResult.Success : ((AsyncTask)task).IsCancelled ? SyncResult.Cancel : SyncResult.Failure;

            // Itemized Nofify
            SyncItemCompletedHandler itemCompleted = userState as SyncItemCompletedHandler;
            if (itemCompleted != null)
            {
                // Runs after OnSave for every item, whatever the result. Added, Deleted and
                // Modified map to their actions, and any other state maps to Unknown. All items
                // share the task's error code and text.
                foreach(T item in this)
                {
                    SyncItemAction action;
                    switch (item.ItemState)
                    {
                    case DataItemState.Added:
                        action = SyncItemAction.Added;
                        break;
                    case DataItemState.Deleted:
                        action = SyncItemAction.Deleted;
                        break;
                    case DataItemState.Modified:
                        action = SyncItemAction.Changed;
                        break;
                    default:
                        action = SyncItemAction.Unknown;
                        break;
                    }
                    SyncItemCompletedEventArgs e = 
                        new SyncItemCompletedEventArgs(((AsyncTask)task).AsyncState, item, syncResult, ((AsyncTask)task).ErrorCode, ((AsyncTask)task).ErrorText, action);
                    itemCompleted(task, e);
                }
            }
            return result;
        }

        #endregion


        #region IMobileSync Members

        public override MobileSyncSupports SyncSupports
        {
            // Combines the base Read flag with Write.
            get { return base.SyncSupports | MobileSyncSupports.Write; }
        }

        public virtual MobileSyncMethods SupportSyncMethods
        {
            get
            {
                // These item lists report tethered sync only, while ReadWriteSyncList reports
                // manual and automatic methods.
                return MobileSyncMethods.Tethered;
            }
        }
        #endregion
    }
    #endregion
}
