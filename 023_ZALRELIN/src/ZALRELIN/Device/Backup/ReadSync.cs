/*
 * Base for objects that are loaded through an asynchronous task. Load and SyncLoad build a task
 * whose work runs the subclass's OnLoad, then records the outcome in syncState and increments
 * syncVersion. Load sets SyncLoading before it starts the task. SyncLoad calls Start with true and
 * reads IsSuccessCompleted as soon as Start returns.
 */
namespace ZALRELIN.Device.Backup
{
    internal abstract class ReadSync : IMobileReadSync
    {
        protected SyncState syncState;
        /// <summary>
        /// Counts finished load attempts, successful or not, starting from zero.
        /// </summary>
        protected int syncVersion = 0;

        protected ReadSync()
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


        protected abstract bool OnLoad(AsyncTask task, object userState);

        internal AsyncTask GetLoadTask(SyncCompletedHandler complted, object userState)
        {
            AsyncTask task = new AsyncTask(new AsyncTaskWorkCallback(this.OnLoadWork), null, complted, userState);
            return task;
        }

        /// <summary>
        /// Sets SyncLoadCompleted or SyncLoadError from OnLoad's result. If OnLoad throws, neither
        /// the state nor the version changes, because these lines are never reached.
        /// </summary>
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

        /// <summary>
        /// Unlike Load, this does not set SyncLoading before the task starts, and it passes no
        /// completion handler.
        /// </summary>
        public bool SyncLoad()
        {
            AsyncTask task = GetLoadTask(null, null);
            task.Start(true);
            return task.IsSuccessCompleted;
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
