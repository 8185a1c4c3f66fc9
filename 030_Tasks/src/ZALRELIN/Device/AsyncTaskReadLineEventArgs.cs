namespace ZALRELIN.Device {
    using System;
    using Tasks;

    /// <summary>
    /// One line of output read by a task, with the task that read it.
    /// </summary>
    public class AsyncTaskReadLineEventArgs : EventArgs {
        private IReadLineTask task;
        private string result;

        public AsyncTaskReadLineEventArgs(IReadLineTask task, string result) {
            this.task = task;
            this.result = result;
        }

        public IReadLineTask Task {
            get {
                return task;
            }
        }

        public string Result {
            get {
                return result;
            }
        }
    }
}
