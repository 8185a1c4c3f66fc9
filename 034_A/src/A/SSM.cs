/*
 * Holds one shared static FrameRateConverter field, which starts at its type's default value.
 */
using System;

namespace A {
  #region Converter interfaces
  internal sealed class SSM {
    internal static FrameRateConverter I;
  }
  #endregion
}
