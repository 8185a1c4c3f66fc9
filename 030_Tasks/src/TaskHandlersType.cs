/*
 * Exposes the runtime type handle of the task handlers interface.
 */
namespace Tasks {
    using System;
    using ZALRELIN.Device;

    internal sealed class TaskHandlersType {
        internal static RuntimeTypeHandle Type =>
            typeof(IAsyncTaskHandlers).TypeHandle;
    }
}
