/*
 * List-derived base that fills itself through an asynchronous task. Load sets SyncLoading, and the
 * task's work calls the subclass's OnLoad, then sets SyncLoadCompleted or SyncLoadError and
 * increments syncVersion. Only the asynchronous Load entry point is offered here.
 */
using System.Collections.Generic;

namespace ZALRELIN.Device.Backup  
{
    internal abstract class ReadSyncList<T>:List<T>, IMobileReadSync{
        protected SyncState syncState;
        /// <summary>
        /// Incremented once for each finished load, successful or failed. An exception thrown by
        /// OnLoad skips the increment.
        /// </summary>
        protected int syncVersion = 0;

        protected ReadSyncList()
        {

        }

        #region IReadSync 成员

        public SyncState SyncState
        {
            get { return this.syncState; }
        }

        public int SyncVersion
        {
            get { return this.syncVersion; }
        }

        public virtual MobileSyncSupports SyncSupports
        {
            get { return MobileSyncSupports.SyncLoad; }
        }

        /// <summary>
        /// Runs inside the task's work callback. Returning false marks the list SyncLoadError.
        /// </summary>
        protected abstract bool OnLoad(AsyncTask task, object userState);

        internal AsyncTask GetLoadTask(SyncCompletedHandler complted, object userState)
        {
            AsyncTask task = new AsyncTask(new AsyncTaskWorkCallback(this.OnLoadWork), null, complted, userState);
            return task;
        }

        private bool OnLoadWork(AsyncTask task, object userState)
        {
            //开始处理
            bool res = this.OnLoad(task, userState);

            if (res)
            {
                syncState = SyncState.SyncLoadCompleted;
            }
            else
            {
                this.syncState = SyncState.SyncLoadError;
            }
            syncVersion++;

            return res;
        }


        public IAsyncTask Load(SyncCompletedHandler callback, object userState)
        {
            this.syncState = SyncState.SyncLoading;
            AsyncTask task = GetLoadTask(callback, userState);
            task.Start();
            return task;
        }

        #endregion
    }
}
