using System.ComponentModel;
using ZALRELIN.Device;

namespace A
{
    /// <summary>
    /// ZALRELIN.Device.AsyncTask under the short names the obfuscated files use: I is the work,
    /// IB starts it, UE runs a child task, AB cancels, HB and Z are the completion and dispose
    /// hooks that subclasses override.
    /// </summary>
    public class ITK : AsyncTask
    {
        public ITK()
        {
        }

        public ITK(USK workCallback, object workUserState)
            : base(Wrap(workCallback), workUserState)
        {
        }

        public ITK(USK workCallback, object workUserState, SyncCompletedHandler completed, object completeUserState)
            : base(Wrap(workCallback), workUserState, completed, completeUserState)
        {
        }

        private static AsyncTaskWorkCallback Wrap(USK workCallback)
        {
            if (workCallback == null)
            {
                return null;
            }
            return (sender, state) => workCallback((ITK)sender, state);
        }

        /// <summary>True when a cancel was requested.</summary>
        public bool RB
        {
            get { return this.IsCancelled; }
        }

        /// <summary>True while no cancel was requested.</summary>
        public bool AE
        {
            get { return this.CanContinue; }
        }

        public string CB
        {
            get { return this.ErrorText; }
            set { this.ErrorText = value; }
        }

        public int RC
        {
            get { return this.ErrorCode; }
            set { this.ErrorCode = value; }
        }

        public event ProgressChangedEventHandler EE
        {
            add { this.ProgressChanged += value; }
            remove { this.ProgressChanged -= value; }
        }

        public bool IB()
        {
            return this.Start();
        }

        public bool IB(bool synchronous)
        {
            return this.Start(synchronous);
        }

        public bool UE(IAsyncTask task)
        {
            return this.ExecuteTask(task);
        }

        public bool BE()
        {
            return this.WaitDone();
        }

        public void JC(int percent)
        {
            this.OnProgress(percent);
        }

        public override void Cancel()
        {
            this.AB();
        }

        public virtual void AB()
        {
            base.Cancel();
        }

        protected override bool OnWork(object workUserState)
        {
            return this.I(workUserState);
        }

        protected virtual bool I(object state)
        {
            return base.OnWork(state);
        }

        protected override void OnCompleted(SyncCompletedEventArgs e)
        {
            this.HB(e);
        }

        protected virtual void HB(SyncCompletedEventArgs e)
        {
            base.OnCompleted(e);
        }

        protected override void Dispose(bool disposing)
        {
            this.Z(disposing);
        }

        protected virtual void Z(bool disposing)
        {
            base.Dispose(disposing);
        }
    }
}
