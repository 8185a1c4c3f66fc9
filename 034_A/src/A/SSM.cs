using System;

namespace A {
  #region Converter interfaces
  internal sealed class SSM {
    internal static IAN I;
  }
  #endregion
}
