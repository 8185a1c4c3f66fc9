/*
 * Declares a callback delegate that marshals its string as a COM BSTR and its receiver as a COM
 * interface, plus three small int-backed enums.
 */
using System;
using System.Runtime.InteropServices;

namespace A
{
    internal delegate void ALG(IntPtr devAcess, [MarshalAs(UnmanagedType.BStr)] string psn, [MarshalAs(UnmanagedType.Interface)] object pInOutReceiver, YKG connType);

    internal enum BLG : int
    {
        I = 1,
        Z = 2,
        AB = 3,
        BB = 5,
    }

    internal enum CLG : int
    {
        I = 0,
        Z = 1,
        AB = 2,
    }

    internal enum DLG : int
    {
        I = 0,
        Z = 1,
        AB = 2,
    }
}
