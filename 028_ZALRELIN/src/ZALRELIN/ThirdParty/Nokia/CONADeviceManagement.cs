using System;
using System.Runtime.InteropServices;

namespace ZALRELIN.ThirdParty.Nokia
{
    /// <summary>
    /// One way a device is connected (USB, Bluetooth ...): pstrAddress is where it is attached.
    /// </summary>
    struct CONAPI_CONNECTION_INFO
    {
        public int iDeviceID;
        public int iMedia;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string pstrDeviceName;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string pstrAddress;
        public int iState;
    }

    /// <summary>
    /// A connected device: pItems is a native array of iNumberOfItems CONAPI_CONNECTION_INFO
    /// entries.
    /// </summary>
    struct CONAPI_DEVICE
    {
        [MarshalAs(UnmanagedType.LPWStr)]
        public string pstrSerialNumber;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string pstrFriendlyName;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string pstrModel;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string pstrManufacturer;
        public int iNumberOfItems;
        public IntPtr pItems;
    }

    /// <summary>
    /// The general information of a device (info type 0x00010000).
    /// </summary>
    struct CONAPI_DEVICE_GEN_INFO
    {
        public int iSize;
        public int iType;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string pstrTypeName;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string pstrSWVersion;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string pstrUsedLanguage;
        public int iSyncSupport;
        public int iFileSystemSupport;
    }

    /// <summary>
    /// Called by the device manager when a device comes (0x10010001) or goes (32).
    /// </summary>
    delegate int DeviceNotifyCallbackDelegate(int iStatus, [MarshalAs(UnmanagedType.LPWStr)] string pstrSerialNumber);

    /// <summary>
    /// The device management part of the connectivity library (ConnAPI): the device manager
    /// handle, the list of connected devices and their information.
    /// </summary>
    static class CONADeviceManagement
    {
        [DllImport("ConnAPI", CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true)]
        public static extern int DMAPI_Initialize(int version, int reserved);

        [DllImport("ConnAPI", CharSet = CharSet.Ansi, SetLastError = true, ExactSpelling = true)]
        public static extern int DMAPI_Terminate(int reserved);

        [DllImport("ConnAPI", CharSet = CharSet.Ansi, SetLastError = true, ExactSpelling = true)]
        public static extern int DMAPI_GetAPIVersion();

        [DllImport("ConnAPI", CharSet = CharSet.Ansi, SetLastError = true, ExactSpelling = true)]
        public static extern int CONAOpenDM(ref IntPtr dmHandle);

        [DllImport("ConnAPI", CharSet = CharSet.Ansi, SetLastError = true, ExactSpelling = true)]
        public static extern int CONACloseDM(IntPtr dmHandle);

        [DllImport("ConnAPI", CharSet = CharSet.Ansi, SetLastError = true, ExactSpelling = true)]
        public static extern int CONAGetDeviceCount(IntPtr dmHandle, out int count);

        /// <summary>
        /// count is the capacity of the devices buffer going in and the number written coming out.
        /// </summary>
        [DllImport("ConnAPI", CharSet = CharSet.Ansi, SetLastError = true, ExactSpelling = true)]
        public static extern int CONAGetDevices(IntPtr dmHandle, ref int count, IntPtr devices);

        [DllImport("ConnAPI", CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true)]
        private static extern int CONAGetDevice(IntPtr dmHandle, [MarshalAs(UnmanagedType.LPWStr)] string serialNumber, IntPtr device);

        [DllImport("ConnAPI", CharSet = CharSet.Ansi, SetLastError = true, ExactSpelling = true)]
        public static extern int CONAFreeDeviceStructure(int count, IntPtr devices);

        [DllImport("ConnAPI", CharSet = CharSet.Ansi, SetLastError = true, ExactSpelling = true)]
        public static extern int CONARefreshDeviceList(IntPtr dmHandle, int options);

        /// <summary>
        /// State 16 registers the callback, 32 removes it; the caller keeps the delegate alive in
        /// between.
        /// </summary>
        [DllImport("ConnAPI", CharSet = CharSet.Ansi, SetLastError = true, ExactSpelling = true)]
        public static extern int CONARegisterNotifyCallback(IntPtr dmHandle, int state, DeviceNotifyCallbackDelegate callback);

        [DllImport("ConnAPI", CharSet = CharSet.Ansi, SetLastError = true, ExactSpelling = true)]
        private static extern int CONAGetDeviceInfo(IntPtr dmHandle, [MarshalAs(UnmanagedType.LPWStr)] string serialNumber, int infoType, ref IntPtr info);

        [DllImport("ConnAPI", CharSet = CharSet.Ansi, SetLastError = true, ExactSpelling = true)]
        private static extern int CONAFreeDeviceInfoStructure(int infoType, IntPtr info);

        /// <summary>
        /// Looks one device up by serial number; what the library allocated inside the record is
        /// freed before returning, the strings having been copied.
        /// </summary>
        public static int CONAGetDevice(IntPtr dmHandle, string serialNumber, out CONAPI_DEVICE device)
        {
            IntPtr buffer = Marshal.AllocCoTaskMem(Marshal.SizeOf(typeof(CONAPI_DEVICE)));
            try
            {
                int result = CONAGetDevice(dmHandle, serialNumber, buffer);
                if (result >= 0)
                {
                    device = (CONAPI_DEVICE)Marshal.PtrToStructure(buffer, typeof(CONAPI_DEVICE));
                    CONAFreeDeviceStructure(1, buffer);
                }
                else
                {
                    device = default(CONAPI_DEVICE);
                }
                return result;
            }
            finally
            {
                Marshal.FreeCoTaskMem(buffer);
            }
        }

        /// <summary>
        /// Reads one kind of device information; the library allocates the record and it is freed
        /// once copied. Only a result of 0 fills info.
        /// </summary>
        public static int CONAGetDeviceInfo(IntPtr dmHandle, string serialNumber, int infoType, out CONAPI_DEVICE_GEN_INFO info)
        {
            IntPtr buffer = IntPtr.Zero;
            int result = CONAGetDeviceInfo(dmHandle, serialNumber, infoType, ref buffer);
            if (result == 0)
            {
                info = (CONAPI_DEVICE_GEN_INFO)Marshal.PtrToStructure(buffer, typeof(CONAPI_DEVICE_GEN_INFO));
                CONAFreeDeviceInfoStructure(infoType, buffer);
            }
            else
            {
                info = default(CONAPI_DEVICE_GEN_INFO);
            }
            return result;
        }
    }

    /// <summary>
    /// The common part of the connectivity library (ConnAPI), started before the others.
    /// </summary>
    static class CommonFunction
    {
        [DllImport("ConnAPI", CharSet = CharSet.Ansi, SetLastError = true, ExactSpelling = true)]
        public static extern int CFAPI_Initialize(int version, IntPtr dllInstance);

        [DllImport("ConnAPI", CharSet = CharSet.Ansi, SetLastError = true, ExactSpelling = true)]
        public static extern int CFAPI_Terminate(IntPtr reserved);
    }
}
