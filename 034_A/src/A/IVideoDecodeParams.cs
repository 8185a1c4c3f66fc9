using System;
using System.Runtime.InteropServices;

namespace A {
  #region Converter interfaces
  /// <summary>
  /// Selects a track by program and stream ID; adds a sub-stream ID beyond the pair form.
  /// </summary>
  [Guid("A83A0987-295E-476d-ABCE-CEA4294A1A78")]
  [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
  [ComVisible(true)]
  public interface IVideoDecodeParams {
    /// <summary>
    /// Program ID of an audio track
    /// </summary>
    int ProgramID { get; set; }

    /// <summary>
    /// Stream ID of an audio track
    /// </summary>
    int StreamID { get; set; }

    /// <summary>
    /// Use direct copy.
    /// </summary>
    bool DirectCopy { get; set; }

    /// <summary>
    /// Sub stream ID
    /// </summary>
    int SubStreamID { get; set; }
  }
  #endregion
}
