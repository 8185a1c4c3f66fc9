/*
 * COM-visible task progress status values, None (0) through Failed (4).
 */
namespace Tasks {
    using System.Runtime.InteropServices;

    [ComVisible(true)]
    public enum TaskProgressStatus {
        None = 0,
        Running = 1,
        Succeeded = 2,
        Canceled = 3,
        Failed = 4,
    }
}
