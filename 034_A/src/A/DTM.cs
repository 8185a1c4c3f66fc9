/*
 * Holds one shared static ManagedBitmapData reference, which is null until a caller assigns it.
 */
namespace A {
  internal sealed class DTM {
    internal static ManagedBitmapData I;
  }
}
