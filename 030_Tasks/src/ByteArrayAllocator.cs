/*
 * Wraps creation of a new zero-filled byte array of the given size.
 */
namespace Tasks {
    internal sealed class ByteArrayAllocator {
        internal static byte[] Allocate(int size) =>
            new byte[size];
    }
}
