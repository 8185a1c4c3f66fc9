/*
 * Tracks nested restore-mode entries with a counter guarded by a lock. The first EnterRestoreMode
 * resets state and raises EnteredRestoreMode. The matching last exit, through LeaveRestoreMode or
 * GetRestoreTask, builds a task that runs the subclass RestoreWorker and raises LeavedRestoreMode.
 * Dispose only calls Reset and leaves the counter as it is.
 */
using System;

namespace ZALRELIN.Device.Base
{
    /// <summary>
    /// Implemnt the restore handlers.
    /// </summary>
    public abstract class BaseRestoreManager : IMobileRestoreManager
    {
        #region Protected Data
        /// <summary>
        /// Nesting depth. Only the moves from 0 to 1 and from 1 to 0 trigger any work.
        /// </summary>
        protected int enterCount = 0;
        #endregion

        #region ctor
        public BaseRestoreManager()
        { 
        }
        #endregion
        
        #region IDisposable
        public void Dispose()
        {
            Reset();
        }
        #endregion
        #region IMobileRestoreManager Members
        
        public bool InRestoreMode
        {
            get { return enterCount > 0; }
        }

        public virtual void Reset()
        {
        }

        private readonly object syncObject = new object();
        
        public bool EnterRestoreMode()
        {
            int count;
            lock (syncObject)
            {
                // Post-increment returns the old value, so only the caller that moves the count
                // from 0 runs Reset and the event, and both run outside the lock. The method
                // returns true in every case.
                count = enterCount++;
            }

            if (count == 0)
            {
                Reset();
                OnEnteredRestoreMode(EventArgs.Empty);
            }
            return true;
        }

        public bool LeaveRestoreMode(bool waitdone)
        {
            bool result = false;

            // Always commits and passes no completion handler. While other entries remain open the
            // task is null, and false is returned.
            IAsyncTask task = GetRestoreTask(true, null, null);

            if (task != null)
            {
                // With waitdone, the call blocks on WaitDone. Otherwise the task is only started,
                // and Start's result is returned.
                if (waitdone)
                {
                    result = task.WaitDone();
                }
                else
                {
                    IAsyncTaskControl taskControl = task as IAsyncTaskControl;
                    if (taskControl != null)
                    {
                        result = taskControl.Start();
                    }
                }
            }
            return result;
        }

        public IAsyncTask GetRestoreTask(bool commit, SyncCompletedHandler completed, object userState)
        {
            int count;
            lock (syncObject)
            {
                // Every call decrements, so each call must pair with one EnterRestoreMode. For
                // example, two entries give 2: the first call leaves 1 and returns null, and the
                // second reaches 0 and returns the task.
                count = --enterCount;
            }

            IAsyncTask restoreTask = null;
            if (count == 0)
            {
                restoreTask = AsyncTask.NewTask<bool>("RestoreTask", this.RestoreWorker, commit, completed, userState);
                // The event fires as soon as the task is created, before RestoreWorker has run.
                OnLeavedRestoreMode(EventArgs.Empty);
            }

            return restoreTask;
        }
        #endregion

        protected abstract bool RestoreWorker(AsyncTask task, bool commit);

        #region Events

        public event EventHandler EnteredRestoreMode;
        public event EventHandler LeavedRestoreMode;

        private void OnEnteredRestoreMode(EventArgs e)
        {
            if (EnteredRestoreMode != null)
                EnteredRestoreMode(this, e);
        }

        private void OnLeavedRestoreMode(EventArgs e)
        {
            if (LeavedRestoreMode != null)
                LeavedRestoreMode(this, e);
        }

        #endregion
    }
}
