/*
 * Declares a static COM connection point field that starts null.
 */
namespace Tasks {
    using System.Runtime.InteropServices.ComTypes;

    internal sealed class NullConnectionPoint {
        internal static IConnectionPoint m_connectionPoint;
    }
}
