/*
 * Declares an IUnknown COM interface with no PreserveSig members, so a failing HRESULT throws an
 * exception and each int result is the native out value, not a status code. Declaration order
 * fixes the vtable slots.
 */
using System;
using System.Runtime.InteropServices;

namespace A
{
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("6CBA0075-1287-407d-9B77-CF0E030435CC")]
    [ComImport]
    public interface UAE
    {
        UAE I(int I, int Z, [MarshalAs(UnmanagedType.BStr)] string AB);

        int Z(int I);

        /// <summary>
        /// I points to the identifier; IntPtr.Zero passes a null pointer rather than an empty
        /// identifier.
        /// </summary>
        int AB(IntPtr I, out OAE Z);

        UAE BB(int I, [MarshalAs(UnmanagedType.BStr)] string Z);

        [return: MarshalAs(UnmanagedType.LPStruct)]
        Guid CB();

        int DB();

        UAE[] EB(
          int I,
          IntPtr Z,
          [MarshalAs(UnmanagedType.BStr)] string AB,
          [MarshalAs(UnmanagedType.BStr)] string BB,
          out int CB,
          [MarshalAs(UnmanagedType.BStr)] out string DB);

        int FB(
          int I,
          [MarshalAs(UnmanagedType.LPStruct)] Guid Z,
          ref UAE AB);

        void GB([In] int I, [MarshalAs(UnmanagedType.Interface)] out object Z);

        /// <summary>
        /// With default marshaling, BB is a 4-byte Win32 BOOL, where any nonzero value means true.
        /// </summary>
        int HB(
          int I,
          [MarshalAs(UnmanagedType.BStr)] string Z,
          [MarshalAs(UnmanagedType.LPStruct)] Guid AB,
          out bool BB);

        /// <summary>
        /// BB comes back as a raw pointer that the marshaler does not interpret or free.
        /// </summary>
        int IB(
          int I,
          [MarshalAs(UnmanagedType.BStr)] string Z,
          [MarshalAs(UnmanagedType.LPStruct)] Guid AB,
          out IntPtr BB);

        UAE JB();

        UAE KB();

        int LB(int I, out object Z);

        int MB(
          int I,
          [MarshalAs(UnmanagedType.LPStruct)] Guid Z,
          [MarshalAs(UnmanagedType.Interface)] out object AB);

        /// <summary>
        /// Z is passed to native code unchanged; the marshaler neither copies nor frees what it
        /// points to.
        /// </summary>
        int NB(int I, IntPtr Z);
    }
}
