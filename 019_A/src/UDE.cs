/*
 * Keeps one BZD in an internal static field shared across the assembly.
 */
namespace A
{
    internal sealed class UDE
    {
        internal static BZD I;
    }
}
