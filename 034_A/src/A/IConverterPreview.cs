using System;
using System.Runtime.InteropServices;

namespace A {
  #region Converter interfaces
  /// <summary>
  /// Gamma func interface
  /// </summary>
  [Guid("BF3137F9-F0FA-48ee-9D81-E7C281F593FC")]
  [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
  [ComVisible(true)]
  public interface IConverterPreview {
    /// <summary>
    /// Calculates Gamma for the current image pixel
    /// </summary>
    IManagedBitmapData GetImage(int x, int y);
  }
  #endregion
}
