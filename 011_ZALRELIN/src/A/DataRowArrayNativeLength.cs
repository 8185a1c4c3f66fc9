/*
 * Gives a DataRow array's length as nuint; a null array throws.
 */
using System;

namespace A
{
    internal sealed class DataRowArrayNativeLength
    {
        internal static nuint Of(System.Data.DataRow[] values)
        {
            return((nuint)values.Length);
        }
    }
}
