/*
 * Allocates a zeroed byte array of the given length; a negative length throws.
 */
namespace A {
  internal sealed class LTM {
    internal static byte[] I(int length) {
      return new byte[length];
    }
  }
}
