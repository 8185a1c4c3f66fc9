/*
 * Allocates a zeroed char array of the given length; a negative length throws.
 */
namespace A {
  internal sealed class ITM {
    internal static char[] I(int length) {
      return new char[length];
    }
  }
}
