/*
 * Three structs shaped for native interop. C# structs default to sequential layout, so field order
 * here is the native memory order, and reordering or inserting a field shifts every later offset.
 * BStr fields are stored as pointers. ByValTStr fields are stored inline at a fixed size.
 */
using System;
namespace A
{
    internal struct NativeItemRecord
    {
        public uint Type;
        public uint Flags;
        public long Id;
        /// <summary>
        /// Each BStr field occupies one pointer-sized slot inside the struct.
        /// </summary>
        [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
        public string Name;
        [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
        public string Path;
        [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
        public string Extra;
    }

    internal struct NativeDeviceInfo
    {
        public uint Flags;
        public float Ratio;
        /// <summary>
        /// Inline fixed-size text of SizeConst characters, including the terminator. Longer strings
        /// are cut to 15 characters when marshaled.
        /// </summary>
        [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 16)]
        public string Code;
        [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 16)]
        public string Revision;
        [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 256)]
        public string Description;
    }

    internal struct NativeFileEntry
    {
        /// <summary>
        /// Takes 304 characters inline, so everything after it sits at an offset that depends on
        /// this size.
        /// </summary>
        [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 304)]
        public string Path;
        public int Attributes;
        public int Type;
        public ulong Size;
    }
}
