/*
 * Gives sync sources a shared, task-based way to load, save and clear. ReadSync wraps the
 * subclass's OnLoad in an AsyncTask. Load starts that task in the background, and SyncLoad runs it
 * inline. Either way the outcome is recorded in syncState and in a syncVersion counter that rises
 * after every load attempt. ReadWriteSync adds the same two routes for OnSave, plus a ClearAll
 * task that marks the source Syncing when OnClear succeeds. Its PrepareSave returns an
 * already-finished dummy task, a load or a clear, depending on the purpose. Subclasses supply
 * OnLoad and OnSave, and may override OnClear.
 */
using System;
using ZALRELIN.Device.Backup;

namespace ZALRELIN.Device.Backup
{
    internal abstract class ReadSync : IMobileReadSync
    {
        /// <summary>
        /// Goes from NotSync to InSync when Load starts an asynchronous load, then to Syncing or
        /// SyncFail once OnLoadWork finishes; SyncLoad never passes through InSync.
        /// </summary>
        protected SyncState syncState = SyncState.NotSync;
        /// <summary>
        /// Counts finished load attempts, successful or not; two readings that differ show that a
        /// load completed in between, e.g. 2 before and 3 after one Load.
        /// </summary>
        protected int syncVersion = 0;

        protected ReadSync(){}

        /// <summary>
        /// Subclass hook that does the actual reading; its bool result alone decides whether
        /// syncState becomes Syncing or SyncFail.
        /// </summary>
        protected abstract bool OnLoad(AsyncTask task, object userState);

        /// <summary>
        /// Builds the task without starting it and with no per-item callback; both SyncLoad and
        /// Load come through here, so both get the state update in OnLoadWork.
        /// </summary>
        internal AsyncTask GetLoadTask(SyncCompletedHandler completed,
                                       object userState)
        {
            AsyncTask loadTask = new AsyncTask(OnLoadWork, null,
                                               completed, userState);
            return loadTask;
        }

        /// <summary>
        /// Runs inside the task; e.g. a failing OnLoad leaves syncState at SyncFail and still moves
        /// syncVersion from 3 to 4.
        /// </summary>
        bool OnLoadWork(AsyncTask task, object userState)
        {
            bool bSucc = OnLoad(task, userState);
            if (bSucc)
            {
                syncState = SyncState.Syncing;
            }
            else
            {
                syncState = SyncState.SyncFail;
            }
            syncVersion++;

            return bSucc;
        }
        
        /// <summary>
        /// Blocking load with no callbacks: a parent task runs the new task through ExecuteTask,
        /// otherwise Run executes it directly, and whatever that call reports is returned.
        /// </summary>
        public bool SyncLoad(AsyncTask parentTask)
        {
            AsyncTask loadTask = GetLoadTask(null, null);
            if (parentTask != null)
            {
                return parentTask.ExecuteTask(loadTask);
            }
            else
            {
                return loadTask.Run();
            }
        }
        
        /// <summary>
        /// InSync is set before the task starts, so readers see InSync until OnLoadWork overwrites
        /// it; the task is returned already started.
        /// </summary>
        public IAsyncTask Load(SyncCompletedHandler callback, object userState)
        {
            syncState = SyncState.InSync;
            
            AsyncTask loadTask = GetLoadTask(callback, userState);
            loadTask.Start();

            return loadTask;
        }
        
        public SyncState SyncState
        {
            get { return syncState;}
        }

        public int SyncVersion
        {
            get { return syncVersion; }
        }
        
        /// <summary>
        /// Reading only; ReadWriteSync ORs WriteSupported onto this value.
        /// </summary>
        public virtual MobileSyncSupports SyncSupports
        {
            get {return  MobileSyncSupports.ReadSupported; }
        }
    }

    internal abstract class ReadWriteSync : ReadSync, IMobileWriteSync
    {
        protected ReadWriteSync(){}

        #region Save
        /// <summary>
        /// Subclass hook that writes; unlike OnLoad, its result changes neither syncState nor
        /// syncVersion.
        /// </summary>
        protected abstract bool OnSave(AsyncTask task, object userState);
        
        /// <summary>
        /// Blocking counterpart of Save with no callbacks, choosing between the parent's
        /// ExecuteTask and Run in the same way as SyncLoad.
        /// </summary>
        public bool SyncSave(AsyncTask parentTask)
        {
            AsyncTask saveTask = GetSaveTask(null, null, null);
            if (parentTask != null)
            {
                return parentTask.ExecuteTask(saveTask);
            }
            else
            {
                return saveTask.Run();
            }
        }

        public IAsyncTask Save(SyncCompletedHandler allCompleted,
                               SyncItemCompletedHandler itemCompleted,
                               object userState)
        {
            AsyncTask saveTask = GetSaveTask(allCompleted, itemCompleted, userState);
            saveTask.Start();
            return saveTask;
        }

        /// <summary>
        /// Same as the three-argument Save with no per-item callback.
        /// </summary>
        public IAsyncTask Save(SyncCompletedHandler callback, object userState)
        {
            return Save(callback, null, userState);
        }
        
        /// <summary>
        /// The item callback fills the slot that GetLoadTask leaves null, so per-item completion
        /// reporting exists only for saves.
        /// </summary>
        internal AsyncTask GetSaveTask(SyncCompletedHandler allCompleted,
                                       SyncItemCompletedHandler itemCompleted,
                                       object userState)
        {
            AsyncTask saveTask = new AsyncTask(SaveWork, itemCompleted, allCompleted, userState);
            return saveTask;
        }

        bool SaveWork(AsyncTask task, object userState)
        {
            return OnSave(task, userState);
        }
        #endregion

        #region Clear

        /// <summary>
        /// The task is started before it is returned, like the ones from Load and Save.
        /// </summary>
        public IAsyncTask ClearAll(SyncCompletedHandler completed, object userState)
        {
            AsyncTask clearTask = new AsyncTask(ClearWork, null, completed, userState);
            clearTask.Start();
            return clearTask;
        }

        /// <summary>
        /// Only a successful clear sets Syncing; on failure syncState keeps its previous value, and
        /// syncVersion is never touched here.
        /// </summary>
        bool ClearWork(AsyncTask task, object userState)
        {
            bool bSucc = OnClear(task, userState);
            if (bSucc)
            {
                syncState = SyncState.Syncing;
            }
            return bSucc;
        }

        /// <summary>
        /// The default clear does nothing and reports success, so a subclass that does not override
        /// it moves straight to Syncing.
        /// </summary>
        protected virtual bool OnClear(AsyncTask task, object userState)
        {
            return true;
        }
        
        #endregion

        #region PrepareSave and CheckSave Methods
        /// <summary>
        /// PreProcessing always gets a dummy task built with true, and so does FirstTimeWriteBase
        /// when the source is already Syncing. FirstTimeWriteBase otherwise loads first, passing
        /// through InSync to Syncing or SyncFail. TryClearThenWrite runs ClearAll, and any other
        /// value throws.
        /// </summary>
        public IAsyncTask PrepareSave(PurposeOfPrepareSave purpose,
                                      SyncCompletedHandler completed, object userState)
        {
            switch (purpose)
            {
                case PurposeOfPrepareSave.PreProcessing:
                    return new DummyAsyncTask(true, completed, userState);
                case PurposeOfPrepareSave.FirstTimeWriteBase:
                    if (SyncState == SyncState.Syncing)
                    {
                        return new DummyAsyncTask(true, completed, userState);
                    }
                    else
                    {
                        return Load(completed, userState);
                    }
                case PurposeOfPrepareSave.TryClearThenWrite:
                    return ClearAll(completed, userState);
                default:
                    throw new ArgumentOutOfRangeException("Purpose");
            }
            
        }
        public IAsyncTask CheckSave(PurposeOfPrepareSave purpose,
                                    SyncCompletedHandler completed, object userState)
        {
            return null;
        }
        #endregion

        public override MobileSyncSupports SyncSupports
        {
            get { return base.SyncSupports | MobileSyncSupports.WriteSupported; }
        }

        /// <summary>
        /// Replace is the only method offered unless a subclass overrides this.
        /// </summary>
        public virtual MobileSyncMethods SupportSyncMethods
        {
            get { return MobileSyncMethods.Replace; }
        }
    }
}
