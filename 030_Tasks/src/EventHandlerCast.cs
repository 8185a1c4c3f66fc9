/*
 * Casts an object to EventHandler, throwing InvalidCastException on mismatch.
 */
namespace Tasks {
    using System;

    internal sealed class EventHandlerCast {
        internal static EventHandler Cast(object value) =>
            (EventHandler) value;
    }
}
