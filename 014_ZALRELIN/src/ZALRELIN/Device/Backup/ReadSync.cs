/*
 * Runs the load of a read-only sync entity as an AsyncTask and records the outcome in syncState
 * and syncVersion. Load marks the entity Syncing, builds a task around OnLoadWork and starts it.
 * OnLoadWork calls the subclass's OnLoad, maps its bool to Successed or Failed, then bumps the
 * version. SyncLoad runs the same task through Start(true) and returns the task's success flag.
 */
namespace ZALRELIN.Device.Backup
{
    /// <summary>
    /// 只读可同步的数据类型实体基类
    /// </summary>
    abstract class ReadSync : IMobileReadSync
    {
        /// <summary>
        /// 是否已经加载
        /// </summary>
        protected SyncState syncState;

        #region IMobileReadSync 成员
        /// <summary>
        /// 获取当前的状态
        /// </summary>
        public SyncState SyncState
        {
            get { return this.syncState; }
        }

        /// <summary>
        /// 获取当前的版本号
        /// 当这个属性改变的时候，这个值将会递增加1
        /// </summary>
        public int SyncVersion
        {
            get { return this.syncVersion; }
        }

        /// <summary>
        /// Incremented once per finished load, whether it succeeded or failed, so comparing two
        /// readings shows whether a load ran in between.
        /// </summary>
        protected int syncVersion;

        /// <summary>
        /// 获取当前的支持那些可同步的功能
        /// </summary>
        /// <see cref="ZALRELIN.Device.Backup.MobileSyncSupports"/>
        public virtual MobileSyncSupports SyncSupports
        {
            get { return MobileSyncSupports.Load; }
        }
        #endregion

        /// <summary>
        /// Only builds the task and leaves starting it to the caller; the null second argument
        /// means no per-item callback.
        /// </summary>
        internal AsyncTask GetLoadTask(SyncCompletedHandler complted, object userState)
        {
            AsyncTask task = new AsyncTask(this.OnLoadWork, null, complted, userState);
            return task;
        }

        private bool OnLoadWork(AsyncTask task, object userState)
        {
            var result = OnLoad(task, userState);

            if (result)
            {
                this.syncState = SyncState.Successed;
            }
            else
            {
                this.syncState = SyncState.Failed;
            }
            // Bumped on both success and failure; if OnLoad throws, neither the state nor the
            // version changes here.
            this.syncVersion++;

            return result;
        }

        /// <summary>
        /// Unlike Load, this does not set the state to Syncing before running.
        /// </summary>
        public bool SyncLoad()
        {
            var task = this.GetLoadTask(null, null);
            task.Start(true);

            return task.IsSuccessCompleted;
        }

        #region IMobileReadSync 成员

        public IAsyncTask Load(SyncCompletedHandler callback, object userState)
        {
            this.syncState = SyncState.Syncing;
            var task = this.GetLoadTask(callback, userState);
            task.Start();
            return task;
        }

        #endregion

        /// <summary>
        /// Subclasses fill their data here and return false to have the entity marked Failed.
        /// </summary>
        protected abstract bool OnLoad(AsyncTask task, object userState);
    }
}
