/*
 * Reports whether two native handles differ; IntPtr and nint are the same type.
 */
using System;
using System.Windows.Forms;

namespace A {
  internal sealed class CSM {
    internal static bool I(System.IntPtr left, nint right) {
      return left != right;
    }
  }
}
