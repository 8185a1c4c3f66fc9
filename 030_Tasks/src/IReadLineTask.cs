namespace Tasks {
    using System;
    using ZALRELIN.Device;

    /// <summary>
    /// Background task that raises ReadLine with the device library's handler type.
    /// </summary>
    public interface IReadLineTask : IBackgroundTask, IAsyncTaskEvents, ITaskNotifications, IAsyncResult, IDisposable {
        event AsyncTaskReadLineEventHandler ReadLine;

        /// <summary>Ends the task with that result (a reader that has seen the line it waits for).</summary>
        void FireCompleted(bool isSuccess);
    }
}
