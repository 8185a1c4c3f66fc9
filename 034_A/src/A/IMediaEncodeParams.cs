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
    /// Unsigned converter setting.
    /// </summary>
    uint I { get; set; }

    bool Z { get; set; }

    /// <summary>
    /// Read-only value reported by the converter.
    /// </summary>
    long AB { get; }

    bool BB { get; set; }

    bool CB { get; set; }

    /// <summary>
    /// Converter video settings.
    /// </summary>
    IVideoEncodeParams DB { get; }

    /// <summary>
    /// Converter audio settings.
    /// </summary>
    IAudioEncodeParams EB { get; }

    /// <summary>
    /// Tag strings written to the output.
    /// </summary>
    IMediaMetaInfo FB { get; }
    #endregion
  }
  #endregion
}
