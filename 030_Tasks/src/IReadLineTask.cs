/*
 * A background task that also raises a ReadLine event.
 */
namespace Tasks {
    using System;
    using ZALRELIN.Device;

    public interface IReadLineTask : IBackgroundTask, IAsyncTaskEvents, ITaskNotifications, IAsyncResult, IDisposable {
        event AsyncTaskReadLineEventHandler ReadLine;
    }
}
