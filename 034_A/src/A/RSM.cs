using System;

namespace A {
  #region Converter interfaces
  internal sealed class RSM {
    internal static HAN I;
  }
  #endregion
}
