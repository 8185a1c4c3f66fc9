/*
 * A task queue that can be started, stopped, checked for idleness, searched and waited on.
 */
namespace Tasks {
    public interface ITaskQueue {
        bool Add(IQueuedTask task);
        bool Remove(IQueuedTask task);
        void Start();
        void Stop();
        bool IsIdle();
        bool Contains(IQueuedTask task);
        bool WaitAll(bool onlyWaitable);
        void Wait(IQueuedTask task);
    }
}
