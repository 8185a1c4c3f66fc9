/*
 * Returns an object array's length as a native unsigned integer; a null array throws.
 */
using System;

namespace A {
  internal sealed class WRM {
    internal static nuint I(object[] values) {
      return (nuint)values.Length;
    }
  }
}
