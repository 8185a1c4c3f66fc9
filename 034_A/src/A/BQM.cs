/*
 * Declares a COM-imported class. Its GUID and ProgID attributes take their values from its two
 * constants, so creating it with new activates the registered COM component.
 */
using System;
using System.Runtime.InteropServices;

namespace A {
  #region Converter interfaces
  [Guid(I)]
  [ClassInterface(ClassInterfaceType.None)]
  [ProgId(Z)]
  [ComImport]
  public class BQM {
    #region Constants
    /// <summary>GUID of RemoteMediaConverter2 component</summary>
    public const string I = "BC563F1F-364E-42EE-A121-A3B14A849B57";

    /// <summary>Program ID of RemoteMediaConverter2 component</summary>
    public const string Z = "Syromex.Multimedia.RemoteMediaConverter2";
    #endregion
  }
  #endregion
}
