/*
 * Base for schedulers that TaskManager consults in order; AddScheduler binds one through Host,
 * RemoveScheduler clears it through UnHost, and DoSchedule passes each request to OnSchedule.
 */
namespace MobileTrans
{
    public abstract class TaskScheduler
    {
        private TaskManager taskmgr;

        public TaskScheduler()
        {
        }

        public TaskManager TaskManager
        {
            get { return taskmgr; }
        }

        protected abstract void OnSchedule(TaskScheduleEventArgs e);

        internal void Host(TaskManager taskmgr)
        {
            this.taskmgr = taskmgr;
        }

        internal void UnHost()
        {
            this.taskmgr = null;
        }

        internal void DoSchedule(TaskScheduleEventArgs e)
        {
            OnSchedule(e);
        }
    }
}
