namespace AndroidConnection
{
    using System;
    using System.ComponentModel;
    using System.Threading;
    using Tasks;
    using ZALRELIN.Device;

    public delegate void AsyncTaskCallback(object sender, AsyncTaskCompletedEventArgs e);

    /// <summary>
    /// A request that the connection runs and its caller may wait on.
    /// </summary>
    public interface IAsyncTaskControl
    {
    }

    /// <summary>
    /// How an <see cref="AsyncTaskBase"/> ended.
    /// </summary>
    public class AsyncTaskCompletedEventArgs : EventArgs, ITaskResult
    {
        private bool succeeded;
        private bool cancelled;
        private int errorCode;
        private string errorText;
        private object userState;

        public AsyncTaskCompletedEventArgs(bool succeeded, bool cancelled, int errorCode, string errorText, object userState)
        {
            this.succeeded = succeeded;
            this.cancelled = cancelled;
            this.errorCode = errorCode;
            this.errorText = errorText;
            this.userState = userState;
        }

        public bool IsSuccessCompleted
        {
            get { return this.succeeded; }
        }

        public bool Cancelled
        {
            get { return this.cancelled; }
        }

        public int ErrorCode
        {
            get { return this.errorCode; }
        }

        public string ErrorText
        {
            get { return this.errorText; }
        }

        public object UserState
        {
            get { return this.userState; }
        }

        IBackgroundTask ITaskResult.Task
        {
            get { return null; }
        }

        TaskProgressStatus ITaskResult.Status
        {
            get
            {
                return this.succeeded ? TaskProgressStatus.Succeeded
                    : (this.cancelled ? TaskProgressStatus.Canceled : TaskProgressStatus.Failed);
            }
        }

        object ITaskResult.Result
        {
            get { return this.succeeded; }
        }

        Exception ITaskResult.Error
        {
            get { return null; }
        }
    }

    /// <summary>
    /// Base of the requests a connection runs on its own threads: it records progress, success
    /// and error, can be cancelled and waited on, and raises Completed when the subclass says so.
    /// </summary>
    public class AsyncTaskBase : IDisposable, IAsyncTask, IAsyncResult, IAsyncTaskEvents, IAsyncTaskControl
    {
        private readonly object syncRoot = new object();
        private ManualResetEvent doneEvent = new ManualResetEvent(false);
        private volatile bool completed;
        private volatile bool cancelled;
        private bool succeeded;
        private int errorCode;
        private string errorText;
        private int progress;
        private object userState;

        public event AsyncTaskCallback Completed;

        public event ProgressChangedEventHandler ProgressChanged;

        public event IProgressChangedEventHandler AsyncProgressChanged;

        public event IAsyncTaskCompletedEventHandler AsyncCompleted;

        public event EventHandler Canceling;

        public event EventHandler StateChanged;

        public event IAsyncTaskStepEventHandler StepChanged;

        public object UserState
        {
            get { return this.userState; }
            set { this.userState = value; }
        }

        public object AsyncState
        {
            get { return this.userState; }
        }

        public WaitHandle AsyncWaitHandle
        {
            get { return this.doneEvent; }
        }

        public bool CompletedSynchronously
        {
            get { return false; }
        }

        public bool IsCompleted
        {
            get { return this.completed; }
        }

        public bool IsCancelled
        {
            get { return this.cancelled; }
        }

        public bool IsSuccessCompleted
        {
            get { return this.completed && this.succeeded; }
        }

        public bool Succeeded
        {
            get { return this.succeeded; }
            set { this.succeeded = value; }
        }

        public int ErrorCode
        {
            get { return this.errorCode; }
            set { this.errorCode = value; }
        }

        public string ErrorText
        {
            get { return this.errorText; }
            set { this.errorText = value; }
        }

        public int ProgressPercentage
        {
            get { return this.progress; }
        }

        public object SyncRoot
        {
            get { return this.syncRoot; }
        }

        public void ReportProgress(int percent)
        {
            this.progress = percent;
            ProgressChangedEventHandler handler = ProgressChanged;
            if (handler != null)
            {
                handler(this, new ProgressChangedEventArgs(percent, this.userState));
            }
            IProgressChangedEventHandler asyncHandler = AsyncProgressChanged;
            if (asyncHandler != null)
            {
                asyncHandler(this, new ProgressInfo(percent, this.userState));
            }
        }

        /// <summary>
        /// Requests the cancel; the subclass finishes the task.
        /// </summary>
        public virtual void Cancel()
        {
            if (!this.cancelled && !this.completed)
            {
                this.cancelled = true;
                EventHandler handler = Canceling;
                if (handler != null)
                {
                    handler(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Marks the task finished and releases its waiters.
        /// </summary>
        protected void MarkDone()
        {
            if (!this.completed)
            {
                this.completed = true;
                ManualResetEvent done = this.doneEvent;
                if (done != null)
                {
                    done.Set();
                }
                EventHandler handler = StateChanged;
                if (handler != null)
                {
                    handler(this, EventArgs.Empty);
                }
            }
        }

        protected virtual void OnCompleted(AsyncTaskCompletedEventArgs e)
        {
            AsyncTaskCallback handler = Completed;
            if (handler != null)
            {
                handler(this, e);
            }
            IAsyncTaskCompletedEventHandler asyncHandler = AsyncCompleted;
            if (asyncHandler != null)
            {
                asyncHandler(this, e);
            }
        }

        public bool WaitDone()
        {
            return WaitDone(Timeout.Infinite);
        }

        public bool WaitDone(int millisecondsTimeout)
        {
            ManualResetEvent done = this.doneEvent;
            if (this.completed || done == null)
            {
                return this.completed;
            }
            return done.WaitOne(millisecondsTimeout, false) || this.completed;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                ManualResetEvent done = this.doneEvent;
                this.doneEvent = null;
                if (done != null)
                {
                    done.Set();
                    done.Close();
                }
            }
        }

        private class ProgressInfo : IProgressInfo
        {
            private int percent;
            private object state;

            public ProgressInfo(int percent, object state)
            {
                this.percent = percent;
                this.state = state;
            }

            public int Percent
            {
                get { return this.percent; }
            }

            public object State
            {
                get { return this.state; }
            }

            public bool Cancel
            {
                get { return false; }
            }
        }
    }
}
