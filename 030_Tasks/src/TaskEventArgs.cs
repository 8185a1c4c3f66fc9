/*
 * Event arguments holding the scheduled task given at construction, returned unchanged by Task.
 */
namespace Tasks {
    public class TaskEventArgs : ITaskEventArgs {
        private IScheduledTask m_Task;

        public TaskEventArgs(IScheduledTask task) {
            this.m_Task = task;
        }

        public IScheduledTask Task =>
            this.m_Task;
    }
}
