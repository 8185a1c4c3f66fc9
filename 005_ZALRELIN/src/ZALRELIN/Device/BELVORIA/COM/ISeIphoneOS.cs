/*
 * Defines the fixed-layout device-information record that native code fills, and the delegate and
 * event kind for connection notifications. DevInfo holds nineteen inline ANSI strings, three
 * 64-bit storage counters and a short path buffer, so its layout must match the native structure
 * exactly. A shared Empty value gives callers a default instance.
 */
using System;
using System.Runtime.InteropServices;

namespace ZALRELIN.Device.BELVORIA.COM
{
    #region Structure
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct DevInfo
    {
        /// <summary>
        /// 64*2 + 56 evaluates to 184, so each of these string fields reserves 184 ANSI bytes
        /// inline and keeps at most 183 characters.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64*2 + 56)]
        public string szDeviceName;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64*2 + 56)]
        public string szProductType;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64*2 + 56)]
        public string szDeviceClass;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64*2 + 56)]
        public string szWiFiAddress;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64*2 + 56)]
        public string szUniqueDeviceID;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64*2 + 56)]
        public string szSerialNumber;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64*2 + 56)]
        public string szSIMStatus;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64*2 + 56)]
        public string szRegionInfo;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64*2 + 56)]
        public string szProductVersion;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64*2 + 56)]
        public string szProtocolVersion;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64*2 + 56)]
        public string szFirmwareVersion;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64*2 + 56)]
        public string szBuildVersion;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64*2 + 56)]
        public string szPhoneNumber;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64*2 + 56)]
        public string szModelNumber;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64*2 + 56)]
        public string szBluetoothAddress;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64*2 + 56)]
        public string szBasebandVersion;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64*2 + 56)]
        public string szModel;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64*2 + 56)]
        public string szDeviceType;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64*2 + 56)]
        public string szDeviceIMEI;        
        public UInt64 FSFreeBytes;    
        public UInt64 FSTotalBytes;
        public UInt64 FSBlockSize;
        /// <summary>
        /// Only four bytes are reserved here, so at most three characters survive marshaling.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 4)]
        public string szPath;
        /// <summary>
        /// Because DevInfo is a struct, Empty hands out a copy in which every string is null and
        /// every counter is zero. Changing that copy does not alter the shared value.
        /// </summary>
        static DevInfo empty;
        static DevInfo()
        {
            DevInfo e = new DevInfo();
            empty = e;
        }
        public static DevInfo Empty
        {
            get { return empty; }
        }
    }

    #endregion

    /// <summary>
    /// Represents the type of connection..
    /// </summary>
    public enum emConnType
    {
        emConnection = 0,
        emDisconnect = 1 
    };

    /// <summary>
    /// Native code invokes this delegate. devAcess is a raw native handle, psn arrives as a BSTR
    /// and pInOutReceiver as a COM interface pointer. connType tells whether the device arrived or
    /// left.
    /// </summary>
    public delegate void ConnNotificationCallback(
      IntPtr devAcess,
      [MarshalAs(UnmanagedType.BStr)]String psn,
      [MarshalAs(UnmanagedType.Interface)]Object pInOutReceiver,
      emConnType connType);
}
