using System;
using System.Runtime.InteropServices;

namespace A {
  #region Converter interfaces
  /// <summary>
  /// Subtitle text style; the int flags are integer booleans where zero means off and nonzero means
  /// on.
  /// </summary>
  [Guid("C1F9B26F-24E2-4C43-8D45-E5285456B0B1")]
  [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
  [ComVisible(true)]
  public interface ISubPicStyle {
    #region Properties
    /// <summary>
    /// Use the default subtitle style
    /// </summary>
    int bUseDefaultStype { get; set; }

    /// <summary>
    /// Font name
    /// </summary>
    string szFontName { get; set; }

    /// <summary>
    /// Font size
    /// </summary>
    int nFountSize { get; set; }

    /// <summary>
    /// Style bitfield (Bold, Italic or Underline)
    /// </summary>
    uint uStyle { get; set; }

    /// <summary>
    /// Color
    /// </summary>
    int Color { get; set; }

    /// <summary>
    /// Enable shadow
    /// </summary>
    int bShadow { get; set; }

    /// <summary>
    /// Shadow attributes
    /// </summary>
    SHADOWPARAM paramShadow { get; set; }

    /// <summary>
    /// Enable halation
    /// </summary>
    int nHalation { get; set; }

    /// <summary>
    /// Halation color
    /// </summary>
    int crHalation { get; set; }

    /// <summary>
    /// Enable outline
    /// </summary>
    int bIsUseOutline { get; set; }

    /// <summary>
    /// Outline line width
    /// </summary>
    int nOutLineWidth { get; set; }

    /// <summary>
    /// Outline color
    /// </summary>
    int crOutLineColor { get; set; }

    /// <summary>
    /// Angle
    /// </summary>
    int nAngle { get; set; }

    /// <summary>
    /// Leftup X
    /// </summary>
    int nLeftTopX { get; set; }

    /// <summary>
    /// Leftup Y
    /// </summary>
    int nLeftTopY { get; set; }

    /// <summary>
    /// Distance relative to the underside of the screen
    /// </summary>
    int nToVideoPicDis { get; set; }

    /// <summary>
    /// Subpic Distance Mode
    /// </summary>
    OBN eSubpicDistanceMode { get; set; }
    #endregion
  }
  #endregion
}
