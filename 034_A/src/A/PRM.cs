using System;
using System.Runtime.InteropServices;
using System.Text;
using global::System.Runtime.InteropServices.ComTypes;

namespace A {
  /// <summary>
  /// Win32 imports for the message loop, module and version queries, and stream creation.
  /// </summary>
  internal sealed class PRM {
    /// <summary>
    /// These are PeekMessage remove flags: zero leaves the message queued, one removes it, two
    /// skips yielding.
    /// </summary>
    public const int dd = 0;

    public const int de = 2;

    public const int df = 1;

    /// <summary>
    /// Message id used to ask a thread's loop to quit.
    /// </summary>
    public const int BB = 18;

    [DllImport("user32.dll", EntryPoint = "IsWindowUnicode", CharSet = CharSet.Auto, ExactSpelling = true)]
    public static extern bool I(HandleRef hWnd);

    /// <summary>
    /// Auto picks the A or W entry point by platform; the explicit A and W forms below are for
    /// windows known to be ANSI or Unicode.
    /// </summary>
    [DllImport("user32.dll", EntryPoint = "GetMessage", CharSet = CharSet.Auto)]
    public static extern bool I([In,Out] ref MSG msg, HandleRef hWnd, int filterMin, int filterMax);

    [DllImport("user32.dll", EntryPoint = "GetMessageA", CharSet = CharSet.Ansi, ExactSpelling = true)]
    public static extern bool Z([In,Out] ref MSG msg, HandleRef hWnd, int filterMin, int filterMax);

    [DllImport("user32.dll", EntryPoint = "GetMessageW", CharSet = CharSet.Unicode, ExactSpelling = true)]
    public static extern bool AB([In,Out] ref MSG msg, HandleRef hWnd, int filterMin, int filterMax);

    [DllImport("user32.dll", EntryPoint = "PeekMessage", CharSet = CharSet.Auto)]
    public static extern bool I([In,Out] ref MSG msg, HandleRef hWnd, int filterMin, int filterMax, int removeFlags);

    [DllImport("user32.dll", EntryPoint = "TranslateMessage", CharSet = CharSet.Auto, ExactSpelling = true)]
    public static extern bool I([In,Out] ref MSG msg);

    [DllImport("user32.dll", EntryPoint = "WaitMessage", CharSet = CharSet.Auto, ExactSpelling = true)]
    public static extern void I();

    [DllImport("user32.dll", EntryPoint = "DispatchMessage", CharSet = CharSet.Auto)]
    public static extern nint dn([In] ref MSG msg);

    [DllImport("user32.dll", EntryPoint = "DispatchMessageA", CharSet = CharSet.Ansi, ExactSpelling = true)]
    public static extern nint Z([In] ref MSG msg);

    [DllImport("user32.dll", EntryPoint = "DispatchMessageW", CharSet = CharSet.Unicode, ExactSpelling = true)]
    public static extern nint AB([In] ref MSG msg);

    [DllImport("user32.dll", EntryPoint = "PostQuitMessage", CharSet = CharSet.Auto, ExactSpelling = true)]
    public static extern void I(int exitCode);

    [DllImport("user32.dll", EntryPoint = "PostThreadMessage", CharSet = CharSet.Auto)]
    public static extern bool I(int threadId, int message, int wParam, int lParam);

    [DllImport("kernel32.dll", EntryPoint = "GetCurrentThreadId", CharSet = CharSet.Auto, ExactSpelling = true)]
    public static extern int dp();

    [DllImport("kernel32.dll", EntryPoint = "GetModuleFileName", CharSet = CharSet.Auto)]
    public static extern int I(HandleRef module, StringBuilder fileName, int size);

    /// <summary>
    /// A nonzero return is an HRESULT failure, and the stream is then unusable.
    /// </summary>
    [DllImport("ole32.dll", EntryPoint = "CreateStreamOnHGlobal", ExactSpelling = true)]
    public static extern int I(nint hGlobal, [MarshalAs(UnmanagedType.Bool)] bool deleteOnRelease, [MarshalAs(UnmanagedType.Interface)] out IStream stream);

    [DllImport("version.dll", EntryPoint = "VerLanguageName", CharSet = CharSet.Auto)]
    public static extern int I(int language, StringBuilder name, int size);

    [DllImport("version.dll", EntryPoint = "VerQueryValue", CharSet = CharSet.Auto)]
    public static extern bool I(HandleRef block, string subBlock, [In,Out] ref nint buffer, out int length);

    [DllImport("version.dll", EntryPoint = "GetFileVersionInfo", CharSet = CharSet.Auto)]
    public static extern bool I(string fileName, int handle, int length, HandleRef data);

    /// <summary>
    /// Returns zero on failure; the last error is kept for Marshal.GetLastWin32Error.
    /// </summary>
    [DllImport("version.dll", EntryPoint = "GetFileVersionInfoSize", CharSet = CharSet.Auto, SetLastError = true)]
    public static extern int I(string fileName, out int handle);

    [DllImport("kernel32.dll", EntryPoint = "SetErrorMode")]
    public static extern int I(ORM mode);

    /// <summary>
    /// Sequential layout of thirteen ints, matching the order a native caller expects.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal class MRM {
      public int I;

      public int Z;

      public int AB;

      public int BB;

      public int CB;

      public int DB;

      public int EB;

      public int FB;

      public int GB;

      public int HB;

      public int IB;

      public int JB;

      public int KB;
    }

    /// <summary>
    /// Splits a packed 32-bit value, e.g. 0x00030002 gives high 3 and low 2.
    /// </summary>
    public static class NRM {
      public static int I(int value) {
        // The mask after the shift drops sign bits, so negative inputs still yield 0..65535.
        return value >> 16 & 0xffff;
      }

      public static int Z(int value) {
        return value & 0xffff;
      }
    }

    /// <summary>
    /// Field order and pointer-sized members must match the native MSG layout exactly.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    [Serializable]
    public struct MSG {
      public nint hwnd;
      public int message;
      public nint wParam;
      public nint lParam;
      public int time;
      public int pt_x;
      public int pt_y;
    }

    public static HandleRef dg;

    /// <summary>
    /// Flag values combined with bitwise OR and passed to SetErrorMode.
    /// </summary>
    public enum ORM {
      I = 0x00000001,
      Z = 0x00000002,
      AB = 0x00008000,
    }

    /// <summary>
    /// Starts the shared handle out empty, wrapping no object and no window.
    /// </summary>
    static PRM() {
      HandleRef handle = default;
      GTM.I(ref handle);
      dg = handle;
    }

    /// <summary>
    /// Joins the local path with the fragment, so a '#' suffix is kept; a relative string throws
    /// UriFormatException.
    /// </summary>
    public static string I(string uriString) {
      Uri uri = new Uri(uriString);
      return USM.I(uri.LocalPath, uri.Fragment);
    }
  }
}
