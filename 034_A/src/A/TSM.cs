using System;
using System.Windows.Forms;

namespace A {
  #region Converter interfaces
  internal sealed class TSM {
    internal static OAN I;
  }
  #endregion
}
