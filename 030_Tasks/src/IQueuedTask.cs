/*
 * A task that exposes its current queue and can be put in or taken out of one.
 */
namespace Tasks {
    using System;
    using ZALRELIN.Device;

    public interface IQueuedTask : IBackgroundTask, IAsyncTaskEvents, ITaskNotifications, IAsyncResult, IDisposable {
        ITaskQueue Queue { get; }
        bool Enqueue(ITaskQueue queue);
        bool Dequeue(ITaskQueue queue, bool OnlyWaitable);
    }
}
