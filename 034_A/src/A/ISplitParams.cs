using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace A {
  #region Converter interfaces

  /// <summary>
  /// Open files list interface. Set of input files for a converter.
  /// </summary>
  [System.Runtime.InteropServices.Guid("E5968106-FC26-4709-A73A-7A56218A3555")]
  [System.Runtime.InteropServices.InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
  [ComVisible(true)]
  public interface ISplitParams {
    /// <summary>
    /// Settable property of the file sequence.
    /// </summary>
    SplitStyle Style { get; set; }

    /// <summary>
    /// Unsigned setting of the file sequence.
    /// </summary>
    uint Limit { get; set; }

    /// <summary>Number of files in the sequence.</summary>
    int TargetCount { get; }

    /// <summary>Gets the file by it's index in the sequence.</summary>
    [IndexerName("BB")]
    string this[int index] { get; }
  }
  #endregion
}
