/*
 * Declares COM-visible text tags for the output file, all exposed as strings.
 */
using System;
using System.Runtime.InteropServices;

namespace A {
  #region Converter interfaces
  /// <summary>
  /// string tag values
  /// </summary>
  [Guid("07615CCD-F2D6-40af-8501-52B6C345EDE0")]
  [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
  [ComVisible(true)]
  public interface IMediaMetaInfo {
    #region Properties
    string Artist { get; set; }

    string Title { get; set; }

    /// <summary>
    /// Track number
    /// </summary>
    string TrackNumber { get; set; }

    string Album { get; set; }

    /// <summary>
    /// Year is a string, so this interface enforces no numeric format or range.
    /// </summary>
    string Year { get; set; }

    string Genre { get; set; }

    string Publisher { get; set; }
    #endregion
  }
  #endregion
}
