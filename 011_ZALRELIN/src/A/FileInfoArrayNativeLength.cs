/*
 * Converts a FileInfo array's element count, never negative, into a native unsigned size.
 */
using System;

namespace A
{
    internal sealed class FileInfoArrayNativeLength
    {
        internal static nuint Of(System.IO.FileInfo[] values)
        {
            return((nuint)values.Length);
        }
    }
}
