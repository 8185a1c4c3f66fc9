/*
 * Holds one shared static VideoResizeFilter field, which starts at its type's default value.
 */
using System;

namespace A {
  #region Converter interfaces
  internal sealed class RSM {
    internal static VideoResizeFilter I;
  }
  #endregion
}
