using System;

namespace ZALRELIN.Device
{
    /// <summary>
    /// How a task step ended.
    /// </summary>
    public enum TaskCompletedStatus
    {
        Success = 0,
    }

    /// <summary>
    /// A step a task's work reached: its name, its value (a TaskStep or a ConnectionStep) and
    /// the value's name; a handler may set Cancel to stop the task.
    /// </summary>
    public interface IAsyncTaskStepEventArgs
    {
        IAsyncTask Task { get; }

        string Name { get; }

        object Value { get; }

        string ValueName { get; }

        TaskCompletedStatus Status { get; }

        bool Cancel { get; set; }
    }

    public class AsyncTaskStepEventArgs : EventArgs, IAsyncTaskStepEventArgs
    {
        private IAsyncTask task;
        private string name;
        private object value;
        private string valueName;
        private TaskCompletedStatus status;

        public AsyncTaskStepEventArgs(IAsyncTask task, string name, object value, string valueName, TaskCompletedStatus status)
        {
            this.task = task;
            this.name = name;
            this.value = value;
            this.valueName = valueName;
            this.status = status;
        }

        public IAsyncTask Task { get { return this.task; } }

        public string Name { get { return this.name; } }

        public object Value { get { return this.value; } }

        public string ValueName { get { return this.valueName; } }

        public TaskCompletedStatus Status { get { return this.status; } }

        public bool Cancel { get; set; }
    }

    public delegate void AsyncTaskStepEventHandler(object sender, IAsyncTaskStepEventArgs e);
}
