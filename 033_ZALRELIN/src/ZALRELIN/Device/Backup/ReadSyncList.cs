using System.Collections.Generic;

namespace ZALRELIN.Device.Backup
{
    /// <summary>
    /// Plain list filled by a load task; the subclass reads its entries in OnLoad.
    /// </summary>
    internal abstract class ReadSyncList<T> : List<T>, IMobileReadSync
    {
        protected SyncState syncState;
        protected int syncVersion;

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
            get { return MobileSyncSupports.Load; }
        }

        protected abstract bool OnLoad(AsyncTask task, object userState);

        internal AsyncTask GetLoadTask(SyncCompletedHandler completed, object userState)
        {
            return new AsyncTask(this.OnLoadWork, null, completed, userState);
        }

        /// <summary>
        /// The version is raised after every attempt, so readers can tell the list was reloaded.
        /// </summary>
        private bool OnLoadWork(AsyncTask task, object userState)
        {
            bool result = this.OnLoad(task, userState);
            this.syncState = result ? SyncState.Successed : SyncState.Failed;
            this.syncVersion++;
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
    /// Plain list that can also be saved; the subclass writes its entries in OnSave.
    /// </summary>
    internal abstract class ReadWriteSyncList<T> : ReadSyncList<T>, IMobileWriteSync, IMobileListSync
        where T : class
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
            AsyncTask task = new AsyncTask(this.OnSave, itemCompleted, allCompleted, userState);
            task.Start();
            return task;
        }

        public IAsyncTask Save(SyncCompletedHandler callback, object userState)
        {
            return this.Save(callback, null, userState);
        }
    }
}
