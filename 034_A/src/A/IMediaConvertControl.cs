/*
 * Declares the COM start, pause, resume and stop controls for a conversion; each one returns its
 * HRESULT directly.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace A {
  #region Converter interfaces
  /// <summary>
  /// Initialization interface
  /// </summary>
  [Guid("F6A1ED72-4062-4308-8657-3D23CAEFF60F")]
  [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
  [ComVisible(true)]
  public interface IMediaConvertControl {
    /// <summary>
    /// PreserveSig keeps failure codes as return values instead of turning them into exceptions, so
    /// callers must check each result.
    /// </summary>
    [MethodImpl(MethodImplOptions.PreserveSig)]
    int Start();

    [MethodImpl(MethodImplOptions.PreserveSig)]
    int Pause();

    [MethodImpl(MethodImplOptions.PreserveSig)]
    int Resume();

    [MethodImpl(MethodImplOptions.PreserveSig)]
    int Stop();
  }
  #endregion
}
