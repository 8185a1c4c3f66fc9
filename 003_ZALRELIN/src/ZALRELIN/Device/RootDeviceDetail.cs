/*
 * Marshalling layouts for device and root-method details passed to and from native code; as
 * structs without a StructLayout attribute they lay out fields sequentially, so field order is
 * part of the format.
 */
namespace ZALRELIN.Device
{
    using System;
    using System.Runtime.InteropServices;

    public struct RootMethodDetail
    {

        /// <summary>
        /// ByValTStr SizeConst counts characters including the terminator, so RootName keeps at
        /// most 9.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 10)]
        public string RootName;

        public int Result;
    }


    public struct RootDeviceDetail
    { 
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 50)]
        public string manufacturer;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 50)]
        public String model;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 20)]
        public String androidVersion;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 100)]
        public String buildID;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 50)]
        public String productName;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 20)]
        public String platform;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 50)]
        public String bandVersion;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 50)]
        public String linuxRelease;
        /// <summary>
        /// Always marshals exactly 100 entries, whatever number is in use.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 100)]
        public RootMethodDetail[] rootMethods;
    }
}
