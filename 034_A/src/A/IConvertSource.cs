using System;
using System.Runtime.InteropServices;

namespace A {
  #region IConvertStreamInfo
  [Guid("7989E375-2877-4f59-A52E-4287C122B8CD")]
  [InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
  [ComVisible(true)]
  public interface IConvertSource : IAudioVideoSource, IVideoStreamSource, IAudioStreamSource {
    #region Properties
    /// <summary>
    /// Input file name
    /// </summary>
    string FileName { get; }

    /// <summary>
    /// Input stream
    /// </summary>
    DecodeModel DecodeModel { get; set; }

    /// <summary>
    /// Actual title track to use
    /// </summary>
    IVideoDecodeParams VideoDecodeParams { get; }

    /// <summary>
    /// Audio and video stream for converting two multistream files
    /// </summary>
    IAudioDecodeParams AudioDecodeParams { get; }

    /// <summary>
    /// Start time in the input file to use. Use this to converting only part of the file.
    /// </summary>
    double TimeStart { get; set; }

    /// <summary>
    /// Second time value, set alongside TimeStart.
    /// </summary>
    double TimeLength { get; set; }

    MZM VideoInfo { get; }

    NZM AudioInfo { get; }

    IMediaFileInfo MediaInfo { get; }
    #endregion
  }
  #endregion
}
