/*
 * Holds one shared static MAN field, which starts at its type's default value.
 */
using System;

namespace A {
  #region Converter interfaces
  internal sealed class FTM {
    internal static MAN I;
  }
  #endregion
}
