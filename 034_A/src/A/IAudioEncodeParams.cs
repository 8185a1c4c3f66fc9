using System;
using System.Runtime.InteropServices;

namespace A {
  #region Converter interfaces
  /// <summary>
  /// Audio encoding interface
  /// </summary>
  [Guid("87EE9D6B-AAE5-43bd-A285-AA42DB66BA6F")]
  [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
  [ComVisible(true)]
  public interface IAudioEncodeParams {
    #region Properties
    /// <summary>
    /// Fourcc code of the target audio codec.
    /// </summary>
    uint FourCC { get; set; }

    /// <summary>
    /// Sample rate for the audio media samples
    /// </summary>
    int SampleRate { get; set; }

    /// <summary>
    /// Number of channels
    /// </summary>
    int Channels { get; set; }

    /// <summary>
    /// Output bitrate in kbps.
    /// </summary>
    int Bitrate { get; set; }

    /// <summary>
    /// Use variable bit rates.
    /// </summary>
    bool UseVBR { get; set; }

    /// <summary>
    /// Output maximum bitrate in kbps.
    /// </summary>
    int MaxBitrate { get; set; }

    /// <summary>
    /// Bits per sample.
    /// </summary>
    int BitsPerSample { get; set; }
    #endregion
  }
  #endregion
}
