/*
 * Returns a byte array's length as a native unsigned integer; a null array throws.
 */
using System;

namespace A {
  internal sealed class ATM {
    internal static nuint I(byte[] bytes) {
      return (nuint)bytes.Length;
    }
  }
}
