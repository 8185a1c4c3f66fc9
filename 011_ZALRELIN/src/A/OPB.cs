using System;

namespace A
{
    internal sealed class OPB
    {
        internal static nuint I(System.IO.FileInfo[] values)
        {
            // Throws on a null array. The length is never negative, so the cast never wraps.
            return((nuint)values.Length);
        }
    }
}
