/*
 * Declares a static memory stream field that starts null.
 */
namespace Tasks {
    using System.IO;

    internal sealed class NullMemoryStream {
        internal static MemoryStream m_decompressed;
    }
}
