/*
 * Holds one shared static IAudioStreamSource reference, which is null until assigned.
 */
using System;
using System.Windows.Forms;

namespace A {
  #region Converter interfaces
  internal sealed class PSM {
    internal static IAudioStreamSource I;
  }
  #endregion
}
