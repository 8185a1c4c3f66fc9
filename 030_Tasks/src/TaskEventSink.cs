/*
 * Bridges a COM connection point to .NET events for task notifications. The constructor finds the
 * container's connection point for IAsyncTaskHandlers and advises this object on it, keeping the
 * cookie. COM then calls the explicit interface methods, each forwarding to a protected On method
 * that raises the matching event if it has subscribers. Dispose or the finalizer later unadvises
 * with the saved cookie and releases the connection point.
 */
namespace Tasks {
    using System;
    using System.Runtime.InteropServices;
    using System.Runtime.InteropServices.ComTypes;
    using System.Threading;
    using ZALRELIN.Device;

    internal class TaskEventSink : IAsyncTaskEvents, IAsyncTaskHandlers, IDisposable {
        private int m_cookie;
        private IConnectionPoint m_connectionPoint;
        private IConnectionPointContainer m_connectionPointContainer;

        /// <summary>
        /// If the lookup yields null, the sink is never advised and Dispose finds nothing to
        /// release.
        /// </summary>
        public TaskEventSink(IConnectionPointContainer connectionPointContainer) {
            this.m_connectionPointContainer = connectionPointContainer;
            Guid riid = typeof(IAsyncTaskHandlers).GUID;
            this.m_connectionPointContainer.FindConnectionPoint(ref riid, out this.m_connectionPoint);
            if (this.m_connectionPoint != null) {
                this.m_connectionPoint.Advise(this, out this.m_cookie);
            }
        }

        /// <summary>
        /// Runs only when Dispose was not called, since Dispose suppresses finalization.
        /// </summary>
        ~TaskEventSink() {
            this.Dispose(false);
        }

        public void Dispose() {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Locking on this keeps concurrent disposals from unadvising twice, and clearing
        /// m_connectionPoint turns later calls into no-ops. If Unadvise throws, the error is
        /// swallowed before the field is cleared, so a later call tries again.
        /// </summary>
        private void Dispose(bool disposing) {
            Monitor.Enter(this);
            try {
                if (this.m_connectionPoint != null) {
                    this.m_connectionPoint.Unadvise(this.m_cookie);
                    Marshal.ReleaseComObject(this.m_connectionPoint);
                    this.m_connectionPoint = null;
                }
            }
            catch (Exception) {
            }
            finally {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Called through the connection point; each of these forwards its arguments unchanged to
        /// the On method.
        /// </summary>
        void IAsyncTaskHandlers.AsyncProgressChanged(object sender, IProgressInfo args) {
            this.OnAsyncProgressChanged(sender, args);
        }

        void IAsyncTaskHandlers.AsyncCompleted(object sender, ITaskResult args) {
            this.OnAsyncCompleted(sender, args);
        }

        void IAsyncTaskHandlers.StateChanged(object sender, EventArgs args) {
            this.OnStateChanged(sender, args);
        }

        void IAsyncTaskHandlers.Canceling(object sender, EventArgs args) {
            this.OnCanceling(sender, args);
        }

        void IAsyncTaskHandlers.StepChanged(object sender, ITaskStepResult args) {
            this.OnStepChanged(sender, args);
        }

        /// <summary>
        /// Each On method copies the delegate to a local before the null check, so an unsubscribe
        /// on another thread cannot null it between check and call.
        /// </summary>
        protected void OnAsyncProgressChanged(object sender, IProgressInfo args) {
            IProgressChangedEventHandler handler = this.AsyncProgressChanged;
            if (handler != null) {
                handler(sender, args);
            }
        }

        protected void OnAsyncCompleted(object sender, ITaskResult args) {
            IAsyncTaskCompletedEventHandler handler = this.AsyncCompleted;
            if (handler != null) {
                handler(sender, args);
            }
        }

        protected void OnStateChanged(object sender, EventArgs args) {
            EventHandler handler = this.StateChanged;
            if (handler != null) {
                handler(sender, args);
            }
        }

        protected void OnCanceling(object sender, EventArgs args) {
            EventHandler handler = this.Canceling;
            if (handler != null) {
                handler(sender, args);
            }
        }

        protected void OnStepChanged(object sender, ITaskStepResult args) {
            IAsyncTaskStepEventHandler handler = this.StepChanged;
            if (handler != null) {
                handler(sender, args);
            }
        }

        /// <summary>
        /// Raised synchronously inside the COM callback, on the thread that delivered it.
        /// </summary>
        public event IProgressChangedEventHandler AsyncProgressChanged;
        public event IAsyncTaskCompletedEventHandler AsyncCompleted;
        public event EventHandler Canceling;
        public event EventHandler StateChanged;
        public event IAsyncTaskStepEventHandler StepChanged;
    }
}
