/*
 * Holds one shared static IMediaConvertProgress reference, which is null until assigned.
 */
using System;

namespace A {
  #region Converter interfaces
  internal sealed class KSM {
    internal static IMediaConvertProgress I;
  }
  #endregion
}
