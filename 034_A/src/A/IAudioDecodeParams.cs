using System;
using System.Runtime.InteropServices;

namespace A {
  #region Converter interfaces
  /// <summary>
  /// Same track selection as the title track, without a sub-stream ID.
  /// </summary>
  [Guid("A7F44E11-BC90-41cc-BA5C-FD8BBBBB0A7A")]
  [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
  [ComVisible(true)]
  public interface IAudioDecodeParams {
    #region Properties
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
    #endregion
  }
  #endregion
}
