/*
 * Declares an IUnknown COM interface whose members bind to native vtable slots in declaration
 * order, so reordering them shifts every later call. A failing HRESULT becomes an exception in
 * every member except AB.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace A
{
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("4db1ad10-3391-11d2-9a33-00c04fa36145")]
    [ComImport]
    public interface TAE
    {
        int I();

        void Z([In] int I);

        /// <summary>
        /// PreserveSig hands back the raw HRESULT as the int result, so callers must check it
        /// before using I.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int AB(out NAE I);

        void BB([In] int I);

        void CB(
          [In] int I,
          [In, MarshalAs(UnmanagedType.BStr)] string Z,
          [In, MarshalAs(UnmanagedType.BStr)] string AB,
          [MarshalAs(UnmanagedType.Interface)] out object BB);

        void DB(
          [In] int I,
          [In] ref Guid Z,
          [MarshalAs(UnmanagedType.Interface)] out object AB);

        TAE EB([In] int I, [In, MarshalAs(UnmanagedType.BStr)] string Z);

        TAE[] FB([In] IntPtr I, [In] int Z, [In] int AB, out int BB);

        /// <summary>
        /// LPStruct sends Z as a pointer to a GUID, matching a native REFGUID parameter.
        /// </summary>
        void GB(
          [In] int I,
          [In, MarshalAs(UnmanagedType.LPStruct)] Guid Z,
          [In, Out, MarshalAs(UnmanagedType.Interface)] ref TAE AB);

        TAE HB();

        void IB([In] int I, [MarshalAs(UnmanagedType.Interface)] out object Z);

        string JB();

        string KB();

        string LB();

        void MB([In] int I, [In] byte[] Z);
    }
}
