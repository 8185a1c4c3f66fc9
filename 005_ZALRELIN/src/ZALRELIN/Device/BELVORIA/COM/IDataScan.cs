/*
 * Declares the callback that native scan code invokes with a data type, counts, progress and two
 * BSTR strings.
 */
using System.Runtime.InteropServices;
using Microsoft.Win32;
namespace ZALRELIN.Device.BELVORIA.COM
{
    public delegate int ScanCountAndProgress(
        RecoverDataType datatype,
        int counts,
        int nProgress,
        int nSize,
        [MarshalAs(UnmanagedType.BStr)]string scaninfoone,
        [MarshalAs(UnmanagedType.BStr)]string scaninfotwo);
}
