using System;
using System.Runtime.InteropServices;

namespace A {
  #region Converter interfaces
  /// <summary>
  /// Media Converter interface
  /// </summary>
  [Guid("2FD501FB-E2BB-487E-8260-C6450BEA51F2")]
  [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
  [ComVisible(true)]
  public interface IRemoteMediaConverter : IMediaConvertControl {
    #region Properties
    /// <summary>
    /// Output file name.
    /// </summary>
    string OutputFile { get; set; }

    /// <summary>
    /// Core converter settings, including the video, audio and tag sub-objects.
    /// </summary>
    IMediaEncodeParams EncodeParams { get; }

    /// <summary>
    /// Settable sub-object exposed by the converter.
    /// </summary>
    EncodeClipTime ClipTime { get; set; }

    /// <summary>
    /// Input file list; read only, so it is changed through its own members.
    /// </summary>
    ISplitParams SplitParams { get; }

    /// <summary>
    /// Clip Info collections. Use this to specify trimming input file to converies.
    /// </summary>
    IConvertSourceList Sources { get; }

    /// <summary>
    /// Converting notifications.
    /// </summary>
    IMediaConvertProgress Progress { get; set; }

    /// <summary>
    /// Image layer placed over the video frames.
    /// </summary>
    IWatermark Watermark { get; }

    /// <summary>
    /// GemaFunc for this converter
    /// </summary>
    IConverterPreview Preview { get; }

    /// <summary>
    /// Input stream. Specify an input stream instead of an input file for converting
    /// </summary>
    IEngineDirectoryConsumer OutputStorage { get; set; }

    /// <summary>
    /// Use this to convert a still image into the converted video
    /// </summary>
    ISubPicParams SubPicParams { get; }

    /// <summary>
    /// Fade settings; lengths in seconds, where zero disables the fade.
    /// </summary>
    IFadeParams FadeParams { get; }
    #endregion
  }
  #endregion
}
