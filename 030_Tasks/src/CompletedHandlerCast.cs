/*
 * Casts an object to the task-completed handler delegate, throwing InvalidCastException on
 * mismatch.
 */
namespace Tasks {
    using ZALRELIN.Device;

    internal sealed class CompletedHandlerCast {
        internal static IAsyncTaskCompletedEventHandler Cast(object value) =>
            (IAsyncTaskCompletedEventHandler) value;
    }
}
