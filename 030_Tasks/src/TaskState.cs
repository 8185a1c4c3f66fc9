/*
 * COM-visible task lifecycle states, Created (0) through Failed (5).
 */
namespace Tasks {
    using System.Runtime.InteropServices;

    [ComVisible(true)]
    public enum TaskState {
        Created = 0,
        Waiting = 1,
        Running = 2,
        Completed = 3,
        Canceled = 4,
        Failed = 5,
    }
}
