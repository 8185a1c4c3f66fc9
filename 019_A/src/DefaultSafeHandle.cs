/*
 * Keeps one SafeHandle in an internal static field that starts null.
 */
using System.Runtime.InteropServices;

namespace A
{
    internal sealed class DefaultSafeHandle
    {
        internal static SafeHandle Value;
    }
}
