/*
 * Holds one shared static CZM field, which starts at its type's default value.
 */
using System;
using System.Windows.Forms;

namespace A {
  #region Converter interfaces
  internal sealed class QSM {
    internal static CZM I;
  }
  #endregion
}
