/*
 * Holds one shared static MemoryStream reference, which is null until a caller assigns it.
 */
using System.IO;

namespace A {
  internal sealed class KTM {
    internal static MemoryStream I;
  }
}
