/*
 * Casts an object to the step-event handler delegate, throwing InvalidCastException on mismatch.
 */
namespace Tasks {
    using ZALRELIN.Device;

    internal sealed class StepChangedHandlerCast {
        internal static IAsyncTaskStepEventHandler Cast(object value) =>
            (IAsyncTaskStepEventHandler) value;
    }
}
