/*
 * Returns a byte array's length as an unsigned pointer-sized integer.
 */
namespace Tasks {
    using System;

    internal sealed class ByteArraySize {
        internal static UIntPtr SizeOf(byte[] array) =>
            (UIntPtr) array.Length;
    }
}
