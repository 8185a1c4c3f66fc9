/*
 * Returns a string array's length as a native unsigned integer; a null array throws.
 */
using System;
using System.Windows.Forms;

namespace A {
  internal sealed class HTM {
    internal static nuint I(string[] values) {
      return (nuint)values.Length;
    }
  }
}
