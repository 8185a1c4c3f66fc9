namespace ZALRELIN.Device {
    using System;

    /// <summary>
    /// One line of output read by a task, with the task that read it.
    /// </summary>
    public class AsyncTaskReadLineEventArgs : EventArgs {
        private AsyncTask task;
        private string result;

        public AsyncTaskReadLineEventArgs(AsyncTask task, string result) {
            this.task = task;
            this.result = result;
        }

        public AsyncTask Task {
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
