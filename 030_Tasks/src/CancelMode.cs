/*
 * Four cancellation modes, numbered 0 (None) to 3 (Abort).
 */
namespace Tasks {
    public enum CancelMode {
        None = 0,
        Soft = 1,
        Hard = 2,
        Abort = 3,
    }
}
