/*
 * Reports whether two native handles are equal; IntPtr and nint are the same type.
 */
using System;
using System.Windows.Forms;

namespace A {
  internal sealed class ZSM {
    internal static bool I(System.IntPtr left, nint right) {
      return left == right;
    }
  }
}
