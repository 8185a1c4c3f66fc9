/*
 * Win32 interop declarations for the converter: message-loop calls from user32, thread and module
 * queries from kernel32, an OLE stream over global memory, version-resource readers, and the
 * error-mode switch. Small helpers turn a file URI into a local path and split a 32-bit value into
 * 16-bit halves. The members are independent static wrappers, and callers combine them themselves.
 * One example is pumping with GetMessage, TranslateMessage and DispatchMessage until WM_QUIT.
 * Another is sizing a buffer with GetFileVersionInfoSize before calling GetFileVersionInfo and
 * VerQueryValue.
 */
using System;
using System.Text;
using System.Security;
using System.Runtime.InteropServices;

namespace Syromex.Multimedia.Converter
{
    internal sealed class NativeMethods
    {
        /// <summary>
        /// Thirteen sequential ints that mirror the Win32 fixed-version block read from a version
        /// resource's root. Each MS/LS pair holds the high and low 32 bits of a 64-bit version or
        /// date value.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal class VS_FIXEDFILEINFO
        {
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

        public static string GetLocalPath(string fileName)
        {
            Uri uri = new Uri(fileName);
            return uri.LocalPath + uri.Fragment;
        }

        static public class Util
        {
            /// <summary>
            /// The shift brings the upper half down, and the mask drops any sign-extended bits. For
            /// example, 0x00050003 gives 5 and -1 gives 0xFFFF.
            /// </summary>
            static public int HIWORD(int n)
            {
                return (n >> 16) & 0xffff;
            }

            /// <summary>
            /// Keeps only the lower 16 bits; for example, 0x00050003 gives 3.
            /// </summary>
            static public int LOWORD(int n)
            {
                return n & 0xffff;
            }
        }

        /// <summary>
        /// Same layout as the Win32 MSG structure, with its POINT member split into pt_x and pt_y.
        /// </summary>
        [Serializable]
        public struct MSG
        {
            public IntPtr hwnd;
            public int message;
            public IntPtr wParam;
            public IntPtr lParam;
            public int time;
            public int pt_x;
            public int pt_y;
        }

        /// <summary>
        /// WM_QUIT is the message PostQuitMessage posts, which makes GetMessage return false. The
        /// PM_ values are PeekMessage options: PM_REMOVE takes the message off the queue,
        /// PM_NOREMOVE leaves it there, and PM_NOYIELD can be added to either.
        /// </summary>
        public const int
            WM_QUIT = 0x12,
            PM_REMOVE = 0x0001,
            PM_NOYIELD = 0x0002,
            PM_NOREMOVE = 0x0000;

        /// <summary>
        /// A null window handle passed as hWnd, so message calls cover every window of the calling
        /// thread as well as thread messages.
        /// </summary>
        public static HandleRef NullHandleRef = new HandleRef(null, IntPtr.Zero);

        [DllImport("user32.dll", CharSet = CharSet.Auto, ExactSpelling = true)]
        public static extern Boolean IsWindowUnicode(HandleRef hWnd);

        /// <summary>
        /// The Auto form resolves to the ANSI or wide entry point for the platform. The explicit A
        /// and W forms let a loop match a window's character set as reported by IsWindowUnicode.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern bool GetMessage(
                   [In, Out] ref MSG msg, HandleRef hWnd,
                   int uMsgFilterMin, int uMsgFilterMax);

        [DllImport("user32.dll", CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern bool GetMessageA(
                   [In, Out] ref MSG msg, HandleRef hWnd,
                   int uMsgFilterMin, int uMsgFilterMax);

        [DllImport("user32.dll", CharSet = CharSet.Unicode, ExactSpelling = true)]
        public static extern bool GetMessageW(
                   [In, Out] ref MSG msg, HandleRef hWnd,
                   int uMsgFilterMin, int uMsgFilterMax);

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern bool PeekMessage(
                    [In, Out] ref MSG msg, HandleRef hwnd, int msgMin, int msgMax, int remove);

        [DllImport("user32.dll", CharSet = CharSet.Auto, ExactSpelling = true)]
        public static extern bool TranslateMessage([In, Out] ref MSG msg);

        [DllImport("user32.dll", CharSet = CharSet.Auto, ExactSpelling = true)]
        public static extern void WaitMessage();

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern IntPtr DispatchMessage([In] ref MSG msg);

        [DllImport("user32.dll", CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern IntPtr DispatchMessageA([In] ref MSG msg);

        [DllImport("user32.dll", CharSet = CharSet.Unicode, ExactSpelling = true)]
        public static extern IntPtr DispatchMessageW([In] ref MSG msg);

        [DllImport("user32.dll", CharSet = CharSet.Auto, ExactSpelling = true)]
        public static extern void PostQuitMessage(int nExitCode);

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern bool PostThreadMessage(int idThread, int Msg, int wParam, int lParam);

        [DllImport("kernel32.dll", CharSet = CharSet.Auto, ExactSpelling = true)]
        public static extern int GetCurrentThreadId();

        [DllImport("kernel32.dll", CharSet = CharSet.Auto)]
        public static extern int GetModuleFileName(HandleRef hModule, StringBuilder buffer, int length);

        /// <summary>
        /// Returns an HRESULT. A zero hglob makes the call allocate a new global block, and
        /// fDeleteOnRelease frees that block when the stream is released.
        /// </summary>
        [DllImport("ole32.dll", ExactSpelling = true)]
        public static extern int CreateStreamOnHGlobal(
                                                    IntPtr hglob,
                                                    [MarshalAs(UnmanagedType.Bool)] bool fDeleteOnRelease,
                                                    [Out, MarshalAs(UnmanagedType.Interface)]
                                                    out System.Runtime.InteropServices.ComTypes.IStream stm);

        [DllImport("version.dll", CharSet = CharSet.Auto)]
        public static extern int VerLanguageName(int langID, StringBuilder lpBuffer, int nSize);

        [DllImport("version.dll", CharSet = CharSet.Auto)]
        public static extern bool VerQueryValue(HandleRef pBlock, string lpSubBlock, ref IntPtr lplpBuffer, out int len);

        [DllImport("version.dll", CharSet = CharSet.Auto)]
        public static extern bool GetFileVersionInfo(string lptstrFilename, int dwHandle, int dwLen, HandleRef lpData);

        /// <summary>
        /// SetLastError lets callers read the cause through Marshal.GetLastWin32Error when the
        /// returned size is 0.
        /// </summary>
        [DllImport("version.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern int GetFileVersionInfoSize(string lptstrFilename, out int handle);

        /// <summary>
        /// Returns the previous mode, so callers can restore it afterwards.
        /// </summary>
        [DllImport("kernel32.dll")]
        public static extern int SetErrorMode(SEM uMode);

        /// <summary>
        /// Flag values that are combined bitwise before being passed to SetErrorMode.
        /// </summary>
        public enum SEM
        {
            SEM_FAILCRITICALERRORS = 0x0001,
            SEM_NOGPFAULTERRORBOX = 0x0002,
            SEM_NOOPENFILEERRORBOX = 0x8000,
        }
    }
}
