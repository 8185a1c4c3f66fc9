/*
 * Declares a static exception field that starts null.
 */
namespace Tasks {
    using System;

    internal sealed class NullError {
        internal static Exception Error;
    }
}
