/*
 * Manages a collection of scheduled tasks, a running limit, and add/remove events.
 */
namespace Tasks {
    public interface ITaskManager {
        IScheduledTaskCollection Tasks { get; }
        int MaxRunning { get; set; }
        event TaskEventHandler TaskAdded;
        event TaskEventHandler TaskRemoved;
    }
}
