/*
 * COM-visible dual contract for a queued task that also reports a title, a category, total and
 * completed work as 64-bit counts, a percent, a start time, and elapsed and remaining durations.
 */
namespace Tasks {
    using System;
    using System.Runtime.InteropServices;
    using ZALRELIN.Device;
    using System.ComponentModel;

    [Guid("5E676E08-F5B0-4C6A-96CA-14C547F7AF49"), InterfaceType(ComInterfaceType.InterfaceIsDual), ComVisible(true)]
    public interface IScheduledTask : IQueuedTask, IBackgroundTask, IAsyncTaskEvents, ITaskNotifications, IAsyncResult, IDisposable {
        string Title { get; }
        string Category { get; }
        long TotalWork { get; }
        long CompletedWork { get; }
        int Percent { get; }
        DateTime StartTime { get; }
        TimeSpan Elapsed { get; }
        TimeSpan Remaining { get; }
    }
}
