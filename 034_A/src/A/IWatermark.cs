using System;
using System.Runtime.InteropServices;

namespace A {
  #region Frames Converter interface
  [Guid("8BD0DA4D-1435-4e5b-BAE8-89E864BEE92B")]
  [InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
  [ComVisible(true)]
  public interface IWatermark {
    #region Properties
    /// <summary>Image layer scale mode.</summary>
    WatermarkAlign Align { get; set; }

    /// <summary>Gets the layer image.</summary>
    IManagedBitmapData Image { get; set; }

    /// <summary>Image position and size inside the video frame.</summary>
    RECTF Bounds { get; set; }

    /// <summary>Image opacity.</summary>
    int Opacity { get; set; }

    /// <summary>Layer presentation start time in 100-ns units.</summary>
    long StartTime { get; set; }

    /// <summary>Layer presentation duration in 100-ns units.</summary>
    long Duration { get; set; }
    #endregion
  }
  #endregion
}
