/*
 * Declares a static byte array field with no initializer, so it starts null.
 */
namespace Tasks {
    internal sealed class NullByteArray {
        internal static byte[] Value;
    }
}
