/*
 * Delegate called with a progress task and user state, returning a bool.
 */
namespace Tasks {
    public delegate bool ProgressTaskCallback(IProgressTask sender, object userState);
}
