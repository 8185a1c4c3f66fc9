using System;
using System.Runtime.InteropServices;

namespace A {
  #region Converter interfaces
  /// <summary>
  /// Converter image converting interface
  /// </summary>
  [Guid("996473DA-D5BB-4996-98E4-DE99B84A5199")]
  [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
  [ComVisible(true)]
  public interface ISubPicParams {
    #region Properties
    /// <summary>
    /// Subpic/Text image file name
    /// </summary>
    string SubPicFileName { get; set; }

    /// <summary>
    /// Description of the timeline text layer settings
    /// </summary>
    ISubPicStyle SubPic { get; }

    /// <summary>
    /// Source image opacity
    /// </summary>
    int Opacity { get; set; }
    #endregion
  }
  #endregion
}
