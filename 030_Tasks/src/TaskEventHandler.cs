/*
 * Delegate for task events, hidden from COM, taking a sender and task arguments.
 */
namespace Tasks {
    using System.Runtime.InteropServices;

    [ComVisible(false)]
    public delegate void TaskEventHandler(object sender, ITaskEventArgs e);
}
