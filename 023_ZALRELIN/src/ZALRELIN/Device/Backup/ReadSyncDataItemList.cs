/*
 * Applies the task-based load pattern to a list of data items. Load sets SyncLoading and starts a
 * task whose work calls OnLoad, and the result becomes SyncLoadCompleted or SyncLoadError. The
 * version belongs to the base list: IncVersion is called before each load, and the interface's
 * SyncVersion reads base.SyncVersion.
 */
using System;

namespace ZALRELIN.Device.Backup  
{
    internal abstract class ReadSyncDataItemList<T, TI> : DataItemList<T,TI>,IMobileReadSync where T : class, IDataItem, TI
    {
        protected SyncState syncState;

        protected ReadSyncDataItemList()
        {

        }

        #region IReadSync 成员

        public SyncState SyncState
        {
            get { return this.syncState; }
            // The public setter lets callers overwrite the state directly, outside any load task.
            set
            {
                this.syncState = value;
            }
        }

        public virtual MobileSyncSupports SyncSupports
        {
            get { return MobileSyncSupports.SyncLoad; }
        }


        protected abstract bool OnLoad(AsyncTask task, object userState);

        internal AsyncTask GetLoadTask(SyncCompletedHandler complted, object userState)
        {
            AsyncTask task = new AsyncTask(new AsyncTaskWorkCallback(this.OnLoadWork), null, complted, userState);
            return task;
        }

        /// <summary>
        /// IncVersion runs before OnLoad, so the version moves even when the load then fails or
        /// throws. If OnLoad throws, the state becomes SyncLoadError and the exception is rethrown
        /// to the task.
        /// </summary>
        private bool OnLoadWork(AsyncTask task, object userState)
        {
            //开始处理
            int version = IncVersion();
            bool res = false;
            try
            {
                res = this.OnLoad(task, userState);
            }
            catch (Exception)
            {
                this.syncState = SyncState.SyncLoadError;
                throw;
            }

            if (res)
            {
                syncState = SyncState.SyncLoadCompleted;
            }
            else
            {
                this.syncState = SyncState.SyncLoadError;
            }

            return res;
        }


        public IAsyncTask Load(SyncCompletedHandler callback, object userState)
        {
            this.syncState = SyncState.SyncLoading;
            AsyncTask task = GetLoadTask(callback, userState);
            task.Start();
            return task;
        }



        int IMobileReadSync.SyncVersion
        {
            get { return base.SyncVersion; }
        }

        #endregion
    }
}
