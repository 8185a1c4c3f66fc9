/*
 * Holds one shared static IProbedMedia reference, which is null until assigned.
 */
using System;

namespace A {
  #region Converter interfaces
  internal sealed class XSM {
    internal static IProbedMedia I;
  }
  #endregion
}
