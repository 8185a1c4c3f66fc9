/*
 * Declares the COM-visible output settings: the container code, the two-pass and stream switches,
 * and the nested video, audio and tag settings.
 */
using System;
using System.Runtime.InteropServices;

namespace A {
  #region Converter interfaces
  /// <summary>
  /// Converter main interface
  /// </summary>
  [Guid("42BEA95B-8A88-4b34-A88D-9975A0F372B4")]
  [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
  [ComVisible(true)]
  public interface IMediaEncodeParams {
    #region Properties
    /// <summary>
    /// Container format as a four-character code packed into a 32-bit value.
    /// </summary>
    uint FileFourCC { get; set; }

    bool UseTwoPass { get; set; }

    /// <summary>
    /// This property is read-only, so callers can query the disk space estimate but never set it.
    /// </summary>
    long EstimateDiskSpace { get; }

    bool DisableVideo { get; set; }

    bool DisableAudio { get; set; }

    /// <summary>
    /// Converter video settings.
    /// </summary>
    IVideoEncodeParams VideoEncodeParams { get; }

    /// <summary>
    /// Converter audio settings.
    /// </summary>
    IAudioEncodeParams AudioEncodeParams { get; }

    IMediaMetaInfo MetaInfo { get; }
    #endregion
  }
  #endregion
}
