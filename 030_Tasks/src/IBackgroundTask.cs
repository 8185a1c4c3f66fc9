/*
 * COM-visible dual contract for an asynchronous task, joining async-result, event and disposal
 * interfaces with state queries, cancellation, and waits with or without a timeout. WaitForResult
 * waits up to a timeout and returns an ITaskResult.
 */
namespace Tasks {
    using System;
    using System.Runtime.InteropServices;
    using System.ComponentModel;
    using ZALRELIN.Device;

    [ComVisible(true), Guid("94D4A8CF-B806-4FBD-89F6-DADCC1D92D4C"), InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IBackgroundTask : IAsyncTaskEvents, ITaskNotifications, IAsyncResult, IDisposable {
        string Description { get; }
        TaskState State { get; }
        bool IsRunning { get; }
        bool IsCanceled { get; }
        bool IsFailed { get; }
        void Cancel();
        bool Wait();
        bool Wait(int timeout);
        ITaskResult WaitForResult(int timeout);
        bool CanCancel { get; }
    }
}
