/*
 * A task that can start itself, attach to a given or default parent, detach, and cancel one of its
 * children with a numeric cancel kind.
 */
namespace Tasks {
    using System;
    using ZALRELIN.Device;

    public interface INestedTask : IBackgroundTask, IAsyncTaskEvents, ITaskNotifications, IAsyncResult, IDisposable {
        IBackgroundTask Parent { get; }
        bool Start();
        bool Attach();
        bool Attach(IBackgroundTask parent);
        bool CancelChild(IBackgroundTask child, int howCancel);
        void Detach();
    }
}
