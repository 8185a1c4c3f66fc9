/*
 * Holds one shared static AudioResampler field, which starts at its type's default value.
 */
using System;
using System.Windows.Forms;

namespace A {
  #region Converter interfaces
  internal sealed class TSM {
    internal static AudioResampler I;
  }
  #endregion
}
