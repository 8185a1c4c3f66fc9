/*
 * Returns a byte array's element count as a native-sized unsigned integer.
 */
namespace A
{
    internal sealed class ByteArrayNativeLength
    {
        internal static nuint Of(byte[] values)
        {
            return ((nuint)values.Length);
        }
    }
}
