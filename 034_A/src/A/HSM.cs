/*
 * Holds one shared static VYM field, which starts at its type's default value.
 */
using System;

namespace A {
  #region Converter interfaces
  internal sealed class HSM {
    internal static VYM I;
  }
  #endregion
}
