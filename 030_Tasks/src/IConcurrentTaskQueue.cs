/*
 * Extends the task queue contract with a settable maximum concurrency.
 */
namespace Tasks {
    public interface IConcurrentTaskQueue : ITaskQueue {
        int MaxConcurrency { get; set; }
    }
}
