/*
 * Holds one shared static object reference, which is null until a caller assigns it.
 */
namespace A {
  internal sealed class ESM {
    internal static object I;
  }
}
