/*
 * Casts an object to the progress-changed handler delegate, throwing InvalidCastException on
 * mismatch.
 */
namespace Tasks {
    using ZALRELIN.Device;

    internal sealed class ProgressChangedHandlerCast {
        internal static IProgressChangedEventHandler Cast(object value) =>
            (IProgressChangedEventHandler) value;
    }
}
