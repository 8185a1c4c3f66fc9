using System;
using System.Runtime.InteropServices;

namespace A {
  #region Converter interfaces
  /// <summary>
  /// Fade-in and fade-out settings
  /// </summary>
  [Guid("78D2044E-7AB4-472C-89D3-D055C9EA6179")]
  [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
  [ComVisible(true)]
  public interface IFadeParams {
    #region Properties
    /// <summary>
    /// Fade-in length in seconds
    /// </summary>
    double FadeInLength { get; set; }

    /// <summary>
    /// Fade-out length in seconds
    /// </summary>
    double FadeOutLength { get; set; }
    #endregion
  }
  #endregion
}
