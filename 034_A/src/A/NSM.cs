/*
 * Holds one shared static IDecodedStream reference, which is null until assigned.
 */
namespace A {
  internal sealed class NSM {
    internal static IDecodedStream I;
  }
}
