/*
 * Event arguments exposing the scheduled task the event concerns.
 */
namespace Tasks {
    public interface ITaskEventArgs {
        IScheduledTask Task { get; }
    }
}
