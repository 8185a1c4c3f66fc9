using System;
using System.Runtime.InteropServices;

namespace A {
  #region Converter interfaces
  /// <summary>
  /// Converter video settings
  /// </summary>
  [Guid("17600BAD-2996-41c1-B9AC-A9CF406460CE")]
  [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
  [ComVisible(true)]
  public interface IVideoEncodeParams {
    #region Properties
    /// <summary>
    /// Fourcc code of the target video codec.
    /// </summary>
    uint FourCC { get; set; }

    /// <summary>
    /// Video width in pixels.
    /// </summary>
    int Width { get; set; }

    /// <summary>
    /// Video height in pixels.
    /// </summary>
    int Height { get; set; }

    /// <summary>
    /// Frame rate in frames per second.
    /// </summary>
    double FrameRate { get; set; }

    /// <summary>
    /// The output average video bit rate in kbps.
    /// </summary>
    int Bitrate { get; set; }

    /// <summary>
    /// The maximum output video bit rate in kbps.
    /// </summary>
    int MaxBitrate { get; set; }

    /// <summary>
    /// Use variable bit rates.
    /// </summary>
    bool UseVBR { get; set; }

    /// <summary>
    /// Zoom mode for source and destination images with different sizes.
    /// </summary>
    VideoZoomMode ZoomMode { get; set; }

    /// <summary>
    /// Use this to change overall quality or speed of the frame resizing.
    /// </summary>
    VideoInterpolationMode InterpolationMode { get; set; }

    /// <summary>
    /// Video codec compression parameter.
    /// </summary>
    uint Compression { get; set; }

    /// <summary>
    /// Video frame bits depth.
    /// </summary>
    int BitsDepth { get; set; }

    /// <summary>MPEG file video format specification.</summary>
    MPEGFormat MpegFormat { get; set; }

    /// <summary>Norm for output video.</summary>
    TVNorm Norm { get; set; }

    /// <summary>Aspect Ratio for the output video.</summary>
    AspectRatio Aspect { get; set; }

    /// <summary>Field encoding. Users can set it to enable interlaced encoding.</summary>
    bool FieldEnc { get; set; }
    #endregion
  }
  #endregion
}
