using System;

namespace A
{
    internal sealed class POB
    {
        internal static nuint I(string[] values)
        {
            // Throws on a null array. The length is never negative, so the cast never wraps.
            return((nuint)values.Length);
        }
    }
}
