/*
 * A task collection together with counts of running and completed tasks.
 */
namespace Tasks {
    using System.Collections.Generic;

    public interface ITaskList {
        ICollection<IBackgroundTask> Tasks { get; }
        int RunningCount { get; }
        int CompletedCount { get; }
    }
}
