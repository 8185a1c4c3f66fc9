using System;

namespace A
{
    internal sealed class XQB
    {
        internal static nuint I(System.Data.DataRow[] values)
        {
            // Throws on a null array. The length is never negative, so the cast never wraps.
            return((nuint)values.Length);
        }
    }
}
