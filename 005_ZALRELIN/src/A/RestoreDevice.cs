/*
 * Declares the enums, structs, callback delegates and interfaces used to exchange data with native
 * restore code and with the task objects of namespace A. The enums fix the integer values that
 * cross that boundary, and the structs give fixed marshaling layouts. The delegates define the
 * signatures that native code calls back through. The three COM interfaces are bound by GUID to
 * unmanaged objects; their methods return raw integer status codes and receive the callback
 * delegates as function pointers.
 */
namespace A
{
  using System;
  using System.Runtime.CompilerServices;
  using System.Runtime.InteropServices;

  /// <summary>
  /// Represents the connection type used by a device object.
  /// </summary>
  public enum ASX {
	I = 0,
	Z = 1
  }


  /// <summary>
  /// The values 1, 2 and 4 occupy separate bits, so any combination of them stays distinguishable
  /// when OR-ed together.
  /// </summary>
  public enum BOX {
	I = 1,
	Z = 2,
	DL = 4
  }

  public enum BSX {
    /// <summary>
    /// The members take implicit values counting up from zero, so inserting one ahead of another
    /// shifts every later value.
    /// </summary>
    I, Z, DL, LL
  }

  public enum GOX {
    I = 0,
    Z = 1
  }

  public enum GSX {
    I = 0,
    Z = 1,
    DL = 2
  }

  public enum IBX {
    I = 0,
    Z = 1
  }

  public enum KVX {
    I = 0,
    Z = 1,
    DL = 2,
    LL = 3
  }

  public enum LOX {
    I = 1,
    Z = 2,
    DL = 3,
    LL = 4,
    WL = 5,
    QL = 6,
    BL = 7,
    VL = 8,
    OL = 9
  }

  public enum PSX {
    I = 1297101600,
    Z = 1297101856
  }

  /// <summary>
  /// The values run from zero down to -8, so zero is the only non-negative member.
  /// </summary>
  public enum TOX {
    I = 0,
    Z = -1,
    DL = -2,
    LL = -3,
    WL = -4,
    QL = -5,
    BL = -6,
    VL = -7,
    OL = -8
  }

  public enum TSX {
    I = 0,
    Z = 1,
    DL = 2,
    LL = 3,
    WL = 4,
    QL = 5,
    BL = 6,
    VL = 7
  }

  public enum UBX {
    I = 13,
    Z = 5,
    DL = 10,
    LL = 2
  }

  public enum UVX {
    I = 0,
    Z = 1
  }

  /// <summary>
  /// Some values overlap in bits, for example WL = 6 equals DL | LL, so an equality test and a
  /// bitwise test can give different answers.
  /// </summary>
  public enum VSX {
    I = 0,
    Z = 1,
    DL = 2,
    LL = 4,
    WL = 6,
    QL = 8,
    BL = 32,
    VL = 64,
    OL = 96,
    PL = 8196,
    SL = 8198,
    XL = 2105345,
    NL = 4194304,
    IL = 8388608,
    JL = 16384
  }

  public enum WOX {
    I = 0,
    Z = 1,
    DL = 2,
    LL = 3,
    WL = 5
  }

  public enum YBX {
    I = 0,
    Z = 1
  }

  public enum YSX {
    I = 0,
    Z = 1,
    DL = 2
  }

  public enum ZOX {
    I = 0,
    Z = 1,
    DL = 2
  }

  public enum ZSX {
    I = 1,
    Z = 2,
    DL = 3,
    LL = 5
  }

  public struct JSX
  {
    /// <summary>
    /// ByValTStr embeds a fixed inline buffer of 304 characters; a longer string is truncated to
    /// leave room for the terminating null, and field order fixes the native layout.
    /// </summary>
    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 304)]
    public string I;
    public int jw;
    public int Z;
    public ulong jx;
  }

  public struct MSX
  {
    public uint I;
    public float ju;
    /// <summary>
    /// The two 16-character buffers and the 256-character buffer are inline, so the native size of
    /// MSX stays the same whatever the string lengths.
    /// </summary>
    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
    public string jv;
    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
    public string Z;
    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
    public string DL;
  }

  public struct RSX
  {
    public uint I;
    public uint Z;
    public long jr;
    /// <summary>
    /// BStr fields marshal as pointers to separately allocated, length-prefixed strings rather than
    /// as inline buffers.
    /// </summary>
    [MarshalAs(UnmanagedType.BStr)]
    public string js;
    [MarshalAs(UnmanagedType.BStr)]
    public string jt;
    [MarshalAs(UnmanagedType.BStr)]
    public string DL;
  }

  public delegate void DSX();

  public delegate void HSX(IntPtr devAcess, [MarshalAs(UnmanagedType.BStr)] string psn, [MarshalAs(UnmanagedType.Interface)] object pInOutReceiver, ASX connType);

  /// <summary>
  /// Native code receives delegates of these types as bare function pointers, so the delegate
  /// object must stay referenced for as long as native code may call it, or the garbage collector
  /// can reclaim it.
  /// </summary>
  public delegate int OBX(UMW datatype, int counts, int nProgress, int nSize, [MarshalAs(UnmanagedType.BStr)] string scaninfoone, [MarshalAs(UnmanagedType.BStr)] string scaninfotwo);

  /// <summary>
  /// The progress callback type used by SBX methods; its int return value goes back to the native
  /// caller.
  /// </summary>
  public delegate int PBX(int nProgress);

  public delegate int PVX(UMW datatype, IntPtr pData, int progress);

  public delegate void YPX(object sender, EPX args);

  public interface CPX
  {
    void KW();
  }

  internal interface DPX
  {
    void IW(int value);
    int RW { get; }
  }

  /// <summary>
  /// LPX extends DPX, so any implementation must also supply IW and RW.
  /// </summary>
  internal interface LPX : DPX
  {
    void MW();
    bool JW { get; }
    object AW { get; }
    string WL { get; set; }
    int TW { get; set; }
    PRN ZW { get; set; }
  }

  /// <summary>
  /// Combines the task-facing interfaces with IAsyncResult and IDisposable and adds three events;
  /// DPX is listed directly and also through LPX, and C# merges these into one requirement.
  /// </summary>
  internal interface BPX : XJN, CPX, LPX, IAsyncResult, ZALRELIN.Device.IAsyncTaskEvents, NJN, IDisposable, DPX
  {
    event EventHandler PW;
    event EventHandler YW;
    event EventHandler EW;
  }

  /// <summary>
  /// ComImport with InterfaceIsIUnknown binds NBX to the unmanaged interface with this GUID. Calls
  /// go through the vtable in declaration order, so methods must not be reordered, inserted or
  /// removed.
  /// </summary>
  [ComImport]
  [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
  [Guid("29F6781E-99D8-46d6-9BD8-8161B6E2344B")]
  public interface NBX
  {
    /// <summary>
    /// PreserveSig returns the native status code as the int result instead of turning a failure
    /// into an exception, so callers must check the value.
    /// </summary>
    [MethodImpl(MethodImplOptions.PreserveSig)]
    int I(UMW dataType, [MarshalAs(UnmanagedType.BStr)] string value, [MarshalAs(UnmanagedType.FunctionPtr)] OBX callback);
    [MethodImpl(MethodImplOptions.PreserveSig)]
    int Z();
    [MethodImpl(MethodImplOptions.PreserveSig)]
    int DL([MarshalAs(UnmanagedType.BStr)] string value, UMW dataType);
  }

  [ComImport]
  [Guid("0DDCE7C5-2268-48c3-B93A-331A83072AAB")]
  [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
  public interface SBX
  {
    /// <summary>
    /// LPStr sends the first argument as an ANSI string with one byte per character, while the
    /// other strings go as BSTRs.
    /// </summary>
    [MethodImpl(MethodImplOptions.PreserveSig)]
    int I([MarshalAs(UnmanagedType.LPStr)] string first, [MarshalAs(UnmanagedType.BStr)] string second, [MarshalAs(UnmanagedType.FunctionPtr)] PBX callback);
    [MethodImpl(MethodImplOptions.PreserveSig)]
    int Z([MarshalAs(UnmanagedType.LPStr)] string first, [MarshalAs(UnmanagedType.BStr)] string second, [MarshalAs(UnmanagedType.BStr)] string third, [MarshalAs(UnmanagedType.FunctionPtr)] PBX callback);
    [MethodImpl(MethodImplOptions.PreserveSig)]
    int DL([MarshalAs(UnmanagedType.LPStr)] string first, [MarshalAs(UnmanagedType.BStr)] string second, [MarshalAs(UnmanagedType.BStr)] string third);
    [MethodImpl(MethodImplOptions.PreserveSig)]
    int LL([MarshalAs(UnmanagedType.LPStr)] string first, [MarshalAs(UnmanagedType.BStr)] string second);
    [MethodImpl(MethodImplOptions.PreserveSig)]
    int WL([MarshalAs(UnmanagedType.LPStr)] string first, [MarshalAs(UnmanagedType.BStr)] string second);
    [MethodImpl(MethodImplOptions.PreserveSig)]
    int QL([MarshalAs(UnmanagedType.BStr)] string first);
    [MethodImpl(MethodImplOptions.PreserveSig)]
    int BL([MarshalAs(UnmanagedType.BStr)] string first, [MarshalAs(UnmanagedType.BStr)] string second, [MarshalAs(UnmanagedType.BStr)] string third);
  }

  /// <summary>
  /// The same binding rules as NBX apply: declaration order is vtable order, and every method
  /// returns its status code directly.
  /// </summary>
  [ComImport]
  [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
  [Guid("739B3E1B-B482-40b2-BE6A-FC9452076EEE")]
  public interface XBX
  {
    [MethodImpl(MethodImplOptions.PreserveSig)]
    int I([MarshalAs(UnmanagedType.BStr)] string first);
    [MethodImpl(MethodImplOptions.PreserveSig)]
    int Z([MarshalAs(UnmanagedType.BStr)] string first, [MarshalAs(UnmanagedType.BStr)] string second);
    [MethodImpl(MethodImplOptions.PreserveSig)]
    int DL([MarshalAs(UnmanagedType.BStr)] string first, [MarshalAs(UnmanagedType.BStr)] string second);
  }
}
