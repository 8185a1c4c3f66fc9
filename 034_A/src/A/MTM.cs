/*
 * Holds one shared static byte array reference, which is null until assigned.
 */
namespace A {
  internal sealed class MTM {
    internal static byte[] I;
  }
}
