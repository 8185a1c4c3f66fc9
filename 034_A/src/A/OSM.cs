/*
 * Holds one shared static IVideoStreamSource reference, which is null until assigned.
 */
using System;
using System.Windows.Forms;

namespace A {
  #region Converter interfaces
  internal sealed class OSM {
    internal static IVideoStreamSource I;
  }
  #endregion
}
