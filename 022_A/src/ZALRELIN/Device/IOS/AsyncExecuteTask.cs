using System;

namespace ZALRELIN.Device.IOS
{
    /// <summary>
    /// Progress contract of the media database work: a task, a step of a task or a plain holder.
    /// SyncRoot is the lock taken when the cancel flag is read.
    /// </summary>
    internal interface IProgress : ITaskProgresser
    {
        void FireComplete();

        bool UserAbort { get; }

        object SyncRoot { get; }

        string ErrorText { get; set; }

        int ErrorCode { get; set; }

        SyncResult SyncResult { get; set; }
    }

    /// <summary>
    /// A task whose work is OnExecute, run when the task is started (by itself or by the
    /// scheduler it was queued on). The work signals the end through FireComplete, which completes
    /// the task and runs its callbacks once; a task whose work returns without it completes when
    /// the work returns.
    /// </summary>
    internal class AsyncExecuteTask : AsyncTask, IProgress, ISchedulableAsyncTask
    {
        public AsyncExecuteTask(object owner, object asyncState, SyncCompletedHandler complete)
            : base(complete, asyncState)
        {
        }

        public AsyncExecuteTask(object asyncState)
            : this(null, asyncState, null)
        {
        }

        protected override bool OnWork(object workUserState)
        {
            base.OnWork(workUserState);
            if (!IsCancelled)
            {
                OnExecuting(EventArgs.Empty);
                OnExecute();
                OnExecuted(EventArgs.Empty);
            }
            return IsSuccess;
        }

        protected virtual void OnExecuting(EventArgs e)
        {
            EventHandler handler = Executing;
            if (handler != null)
                handler(this, e);
        }

        protected virtual void OnExecuted(EventArgs e)
        {
            EventHandler handler = Executed;
            if (handler != null)
                handler(this, e);
        }

        protected virtual void OnExecute()
        {
        }

        public void FireComplete()
        {
            FireCompleted();
        }

        /// <summary>
        /// Completes the task: the callbacks run once, with the result the work has set.
        /// </summary>
        public void FireCompleted()
        {
            base.Complete();
        }

        protected virtual void SyncCompleted(SyncCompletedEventArgs e)
        {
        }

        /// <summary>
        /// The Complete event runs first, then the subclass hook, then the completion callbacks.
        /// </summary>
        protected override void OnCompleted(SyncCompletedEventArgs e)
        {
            OnComplete(e);
            SyncCompleted(e);
            base.OnCompleted(e);
        }

        protected virtual void OnComplete(EventArgs e)
        {
            EventHandler handler = Complete;
            if (handler != null)
                handler(this, e);
        }

        public string errorText
        {
            get { return base.ErrorText; }
            set { base.ErrorText = value; }
        }

        public SyncResult syncResult
        {
            get { return base.SyncResult; }
            set { base.SyncResult = value; }
        }

        public bool UserAbort
        {
            get { return base.IsCancelled; }
        }

        public int ProgressPercentage
        {
            get { return base.LastPercent; }
        }

        public event EventHandler Complete;

        public event EventHandler Executing;

        public event EventHandler Executed;
    }

    /// <summary>
    /// Plain progress holder with no parent; once complete it reports 100 whatever was passed in
    /// last.
    /// </summary>
    internal class Progress : IProgress
    {
        private static Progress empty = new Progress();
        private int progressPercentage;
        private bool isComplete;
        private object syncRoot = new object();

        public void OnProgress(int percent)
        {
            this.progressPercentage = percent;
        }

        public void FireComplete()
        {
            isComplete = true;
        }

        public int ProgressPercentage
        {
            get { return isComplete ? 100 : progressPercentage; }
        }

        public bool UserAbort
        {
            get { return false; }
        }

        public object SyncRoot
        {
            get { return syncRoot; }
        }

        public string ErrorText { get; set; }

        public SyncResult SyncResult { get; set; }

        public int ErrorCode { get; set; }

        /// <summary>
        /// One shared instance: what one caller writes to it, the next one reads.
        /// </summary>
        public static Progress Empty
        {
            get { return empty; }
        }
    }

    internal static class IProgressHelper
    {
        /// <summary>
        /// True when the task was cancelled (its result then becomes Cancelled); otherwise the
        /// percent is reported when it differs from oldPercent, which is updated.
        /// </summary>
        public static bool Async(IProgress asyncTask,
            ref SyncResult syncResult, ref int oldPercent, int currentPercent)
        {
            lock (asyncTask.SyncRoot)
            {
                if (asyncTask.UserAbort)
                {
                    syncResult = SyncResult.Cancelled;
                    return true;
                }
            }
            if (currentPercent != oldPercent)
            {
                oldPercent = currentPercent;
                asyncTask.OnProgress(oldPercent);
            }
            return false;
        }

        /// <summary>
        /// True when the progress was cancelled, after writing Cancelled into it; otherwise the
        /// percent is reported.
        /// </summary>
        public static bool Async(IProgress progress, int percent)
        {
            lock (progress.SyncRoot)
            {
                if (progress.UserAbort)
                {
                    progress.SyncResult = SyncResult.Cancelled;
                    return true;
                }
            }
            progress.OnProgress(percent);
            return false;
        }
    }

    /// <summary>
    /// Splits a parent progress into equal steps and hands the parent a value that never goes
    /// down; the parent is completed once, when the last step is performed or on FinalComplete.
    /// </summary>
    internal class StepsProgress : IProgress
    {
        private IProgress progress;
        private int stepCount;
        private int currentStep;
        private bool complete;
        private int oldPercent;
        private int progressPercentage;

        public StepsProgress(IProgress progress, int stepCount)
        {
            this.progress = progress;
            this.stepCount = stepCount;
        }

        /// <summary>
        /// For example with 2 steps, 50 % of the second step reports 50 + 25 = 75.
        /// </summary>
        public void OnProgress(int percent)
        {
            int stepPercent = 100 / stepCount;
            int currentPercent = Math.Min(100, stepPercent * currentStep + (stepPercent * percent / 100));
            if (oldPercent > currentPercent)
                currentPercent = oldPercent;
            if (oldPercent != currentPercent)
            {
                oldPercent = currentPercent;
                this.progressPercentage = currentPercent;
                progress.OnProgress(currentPercent);
            }
        }

        public bool UserAbort
        {
            get { return progress.UserAbort; }
        }

        public void FireComplete()
        {
            PerformStep();
        }

        public void FinalComplete()
        {
            if (!complete)
            {
                progress.FireComplete();
                complete = true;
            }
        }

        public void PerformStep()
        {
            currentStep++;
            OnProgress(0);
            if (currentStep >= stepCount && !complete)
            {
                progress.FireComplete();
                complete = true;
            }
        }

        public string ErrorText
        {
            get { return progress.ErrorText; }
            set { progress.ErrorText = value; }
        }

        public int ErrorCode
        {
            get { return progress.ErrorCode; }
            set { progress.ErrorCode = value; }
        }

        public SyncResult SyncResult
        {
            get { return progress.SyncResult; }
            set { progress.SyncResult = value; }
        }

        public object SyncRoot
        {
            get { return progress.SyncRoot; }
        }

        public int ProgressPercentage
        {
            get { return complete ? 100 : progressPercentage; }
        }
    }
}
