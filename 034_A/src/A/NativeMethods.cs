/*
 * Gathers Win32 imports for a manual message loop, thread messaging, module and file-version
 * queries, HGLOBAL-backed COM streams and error-mode control, along with the struct layouts and
 * word helpers they need. The static constructor sets NullHandleRef once through GTM.I, so it
 * holds a zero handle with no wrapper object. GetLocalPath turns a URI string into a local path
 * and keeps its fragment.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using global::System.Runtime.InteropServices.ComTypes;

namespace A {
  internal sealed class NativeMethods {
    /// <summary>
    /// Remove flags for PeekMessage: NOREMOVE leaves the message queued, REMOVE takes it off the
    /// queue, and NOYIELD can be added to either.
    /// </summary>
    public const int PM_NOREMOVE = 0;

    public const int PM_NOYIELD = 2;

    public const int PM_REMOVE = 1;

    /// <summary>
    /// Message id that ends a GetMessage loop; PostQuitMessage posts it.
    /// </summary>
    public const int WM_QUIT = 18;

    /// <summary>
    /// Lets a loop pick the A or W message functions to match the window's character set.
    /// </summary>
    [DllImport("user32.dll", EntryPoint = "IsWindowUnicode", CharSet = CharSet.Auto, ExactSpelling = true)]
    public static extern bool IsWindowUnicode(HandleRef hWnd);

    /// <summary>
    /// Returns false once WM_QUIT is retrieved; a filterMin and filterMax of zero accept every
    /// message.
    /// </summary>
    [DllImport("user32.dll", EntryPoint = "GetMessage", CharSet = CharSet.Auto)]
    public static extern bool GetMessage([In,Out] ref MSG msg, HandleRef hWnd, int filterMin, int filterMax);

    [DllImport("user32.dll", EntryPoint = "GetMessageA", CharSet = CharSet.Ansi, ExactSpelling = true)]
    public static extern bool GetMessageA([In,Out] ref MSG msg, HandleRef hWnd, int filterMin, int filterMax);

    [DllImport("user32.dll", EntryPoint = "GetMessageW", CharSet = CharSet.Unicode, ExactSpelling = true)]
    public static extern bool GetMessageW([In,Out] ref MSG msg, HandleRef hWnd, int filterMin, int filterMax);

    [DllImport("user32.dll", EntryPoint = "PeekMessage", CharSet = CharSet.Auto)]
    public static extern bool PeekMessage([In,Out] ref MSG msg, HandleRef hWnd, int filterMin, int filterMax, int removeFlags);

    [DllImport("user32.dll", EntryPoint = "TranslateMessage", CharSet = CharSet.Auto, ExactSpelling = true)]
    public static extern bool TranslateMessage([In,Out] ref MSG msg);

    [DllImport("user32.dll", EntryPoint = "WaitMessage", CharSet = CharSet.Auto, ExactSpelling = true)]
    public static extern void WaitMessage();

    [DllImport("user32.dll", EntryPoint = "DispatchMessage", CharSet = CharSet.Auto)]
    public static extern nint DispatchMessage([In] ref MSG msg);

    [DllImport("user32.dll", EntryPoint = "DispatchMessageA", CharSet = CharSet.Ansi, ExactSpelling = true)]
    public static extern nint DispatchMessageA([In] ref MSG msg);

    [DllImport("user32.dll", EntryPoint = "DispatchMessageW", CharSet = CharSet.Unicode, ExactSpelling = true)]
    public static extern nint DispatchMessageW([In] ref MSG msg);

    [DllImport("user32.dll", EntryPoint = "PostQuitMessage", CharSet = CharSet.Auto, ExactSpelling = true)]
    public static extern void PostQuitMessage(int exitCode);

    [DllImport("user32.dll", EntryPoint = "PostThreadMessage", CharSet = CharSet.Auto)]
    public static extern bool PostThreadMessage(int threadId, int message, int wParam, int lParam);

    [DllImport("kernel32.dll", EntryPoint = "GetCurrentThreadId", CharSet = CharSet.Auto, ExactSpelling = true)]
    public static extern int GetCurrentThreadId();

    [DllImport("kernel32.dll", EntryPoint = "GetModuleFileName", CharSet = CharSet.Auto)]
    public static extern int GetModuleFileName(HandleRef module, StringBuilder fileName, int size);

    /// <summary>
    /// Returns an HRESULT. Passing zero for hGlobal makes the call allocate the memory itself, and
    /// deleteOnRelease frees that memory when the stream is released.
    /// </summary>
    [DllImport("ole32.dll", EntryPoint = "CreateStreamOnHGlobal", ExactSpelling = true)]
    public static extern int CreateStreamOnHGlobal(nint hGlobal, [MarshalAs(UnmanagedType.Bool)] bool deleteOnRelease, [MarshalAs(UnmanagedType.Interface)] out IStream stream);

    [DllImport("version.dll", EntryPoint = "VerLanguageName", CharSet = CharSet.Auto)]
    public static extern int VerLanguageName(int language, StringBuilder name, int size);

    [DllImport("version.dll", EntryPoint = "VerQueryValue", CharSet = CharSet.Auto)]
    public static extern bool VerQueryValue(HandleRef block, string subBlock, [In,Out] ref nint buffer, out int length);

    [DllImport("version.dll", EntryPoint = "GetFileVersionInfo", CharSet = CharSet.Auto)]
    public static extern bool GetFileVersionInfo(string fileName, int handle, int length, HandleRef data);

    /// <summary>
    /// SetLastError lets Marshal.GetLastWin32Error explain a result of zero.
    /// </summary>
    [DllImport("version.dll", EntryPoint = "GetFileVersionInfoSize", CharSet = CharSet.Auto, SetLastError = true)]
    public static extern int GetFileVersionInfoSize(string fileName, out int handle);

    [DllImport("kernel32.dll", EntryPoint = "SetErrorMode")]
    public static extern int SetErrorMode(SEM mode);

    /// <summary>
    /// Field order and 32-bit widths mirror the native fixed file info block, so the data can be
    /// marshalled directly. Each version value splits into two words, which are read with Util.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal class VS_FIXEDFILEINFO {
      public int dwSignature;

      public int dwStructVersion;

      public int dwFileVersionMS;

      public int dwFileVersionLS;

      public int dwProductVersionMS;

      public int dwProductVersionLS;

      public int dwFileFlagsMask;

      public int dwFileFlags;

      public int dwFileOS;

      public int dwFileType;

      public int dwFileSubtype;

      public int dwFileDateMS;

      public int dwFileDateLS;
    }

    public static class Util {
      /// <summary>
      /// Takes the upper 16 bits, and the mask drops the sign bits left by the arithmetic shift.
      /// For example, 0x00050002 gives 5 here and 2 from LOWORD.
      /// </summary>
      public static int HIWORD(int value) {
        return value >> 16 & 0xffff;
      }

      public static int LOWORD(int value) {
        return value & 0xffff;
      }
    }

    /// <summary>
    /// Mirrors the native MSG layout, with the POINT field split into pt_x and pt_y.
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

    public static HandleRef NullHandleRef;

    /// <summary>
    /// These flags can be combined with bitwise OR before calling SetErrorMode.
    /// </summary>
    public enum SEM {
      SEM_FAILCRITICALERRORS = 0x00000001,
      SEM_NOGPFAULTERRORBOX = 0x00000002,
      SEM_NOOPENFILEERRORBOX = 0x00008000,
    }

    static NativeMethods() {
      HandleRef handle = default;
      GTM.I(ref handle);
      NullHandleRef = handle;
    }

    public static string GetLocalPath(string uriString) {
      Uri uri = new Uri(uriString);
      return USM.I(uri.LocalPath, uri.Fragment);
    }
  }
}
