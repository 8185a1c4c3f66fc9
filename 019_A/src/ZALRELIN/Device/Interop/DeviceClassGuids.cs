/*
 * Holds a fixed set of GUID values as public static read-only fields that any caller can read. The
 * type initializer creates them all once, the first time any member of the class is used. Because
 * Guid is a value type, each read hands the caller its own copy.
 */
using System;

namespace ZALRELIN.Device.Interop
{
    /// <summary>
    /// These are static readonly fields rather than const because C# does not allow a Guid
    /// constant.
    /// </summary>
    public static class DeviceClassGuids
    {
        /// <summary>
        /// The numeric constructor builds the value directly from its parts, so nothing is parsed
        /// at startup.
        /// </summary>
        public static readonly Guid GUID_DEVINTERFACE_USB_DEVICE = new Guid(0xA5DCBF10, 0x6530, 0x11D2, 0x90, 0x1F, 0x00, 0xC0, 0x4F, 0xB9, 0x51, 0xED);
        public static readonly Guid GUID_DEVINTERFACE_DISK = new Guid(0x53F56307, 0xB6BF, 0x11D0, 0x94, 0xF2, 0x00, 0xA0, 0xC9, 0x1E, 0xFB, 0x8B); // all disks
        /// <summary>
        /// String forms are parsed by the type initializer; a malformed string would make it throw,
        /// and the class would become unusable.
        /// </summary>
        public static readonly Guid GUID_DEVINTERFACE_USBDISK = new Guid("4d36e967-e325-11ce-bfc1-08002be10318");
        public static readonly Guid GUID_DEVINTERFACE_VOLUME = new Guid("53f5630d-b6bf-11d0-94f2-00a0c91efb8b");
        /// <summary>
        /// Guid equality compares values, so upper- or lowercase hex here gives the same result.
        /// </summary>
        public static readonly Guid GUID_DEVINTERFACE_CDROM = new Guid("53F56308-B6BF-11D0-94F2-00A0C91EFB8B");
        public static readonly Guid GUID_DEVINTERCLASS_WPD = new Guid("eec5ad98-8080-425f-922a-dabf3de3f69a");
        public static readonly Guid GUID_DEVINTERFACE_WPD = new Guid("6AC27878-A6FA-4155-BA85-F98F491D4F33");
        public static readonly Guid GUID_DEVINTERFACE_WPD_PRIVATE = new Guid("BA0C718F-4DED-49B7-BDD3-FABE28661211");
        public static readonly Guid GUID_DEVINTERFACE_USBCDROM = new Guid("4d36e965-e325-11ce-bfc1-08002be10318");
        public static readonly Guid AndroidUSBClassId = new Guid("F72FE0D4-CBCB-407d-8814-9ED673D0DD6B");
        public static readonly Guid AndroidWinUSBClassId = new Guid("3f966bd9-fa04-4ec5-991c-d326973b5128");
        /// <summary>
        /// The parser accepts braces, so this matches the same GUID written without them.
        /// </summary>
        public static readonly Guid LibUSBClassId = new Guid("{1456202e-f1ca-4ee9-a170-c4e20810808d}");
        public static readonly Guid MotoAndroidUsbDeviceClassId = new Guid("{146BF252-9F25-4209-A6DD-C45A1180ABC4}");
        public static readonly Guid SonyAndroidUsbDeviceClassId = new Guid("{306B8322-B4EE-46E1-AE8D-523E1BA76A84}");
        public static readonly Guid UsbHubClassId = new Guid("{f18a0e88-c30c-11d0-8815-00a0c906bed8}");
        public static readonly Guid GUID_DEVINTERFACE_SYMBIAN = new Guid("4f919108-4adf-11d5-882d-00b0d02fe381");
        public static readonly Guid IOSUSBClassId = new Guid("36fc9e60-c465-11cf-8056-444553540000");
        /// <summary>
        /// The eight trailing byte arguments fill the final part of the GUID in the order given.
        /// </summary>
        public static readonly Guid IOSUSBInterfaceId = new Guid(0xF0B32BE3, 0x6678, 0x4879, 0x92, 0x30, 0xE4, 0x38, 0x45, 0xD8, 0x05, 0xEE);
    }
}
