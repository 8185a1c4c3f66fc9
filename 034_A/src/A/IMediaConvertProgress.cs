using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace A {
  #region Converter notify interface
  /// <summary>
  /// Progress notification call-back for a converting step.
  /// </summary>
  public delegate void MQM(MediaEncodingStep step, int progress, int progressMax);

  /// <summary>
  /// Converter notifications interface. Use this via IMediaConverter2
  /// </summary>
  [Guid("A965E859-77E7-4878-AB1F-CBC8A51A1D02")]
  [InterfaceType(ComInterfaceType.InterfaceIsDual)]
  [ComVisible(true)]
  public interface IMediaConvertProgress {
    /// <summary>
    /// Returns the raw HRESULT; a failure does not throw on the managed side.
    /// </summary>
    [MethodImpl(MethodImplOptions.PreserveSig)]
    int OnProgress(MediaEncodingStep step, int progress, int progressMax);
  }
  #endregion
}
