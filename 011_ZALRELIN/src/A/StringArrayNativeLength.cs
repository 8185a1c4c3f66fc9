/*
 * Returns a string array's length as nuint; a non-negative int length always fits.
 */
using System;

namespace A
{
    internal sealed class StringArrayNativeLength
    {
        internal static nuint Of(string[] values)
        {
            return((nuint)values.Length);
        }
    }
}
