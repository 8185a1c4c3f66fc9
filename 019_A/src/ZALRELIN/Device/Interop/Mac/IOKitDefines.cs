using System;

namespace ZALRELIN.Device.Interop.Mac
{
    /// <summary>
    /// The IOKit names and USB class codes the interop code matches on.
    /// </summary>
    public static class IOKitDefines
    {
        public static readonly IntPtr kCFAllocatorDefault = IntPtr.Zero;

        public const string kIOServicePlane = "IOService";

        public const string kIOUSBPlane = "IOUSB";

        public const string kIOUSBDeviceClassName = "IOUSBDevice";

        public const string kIOUSBInterfaceClassName = "IOUSBInterface";

        public const string kIOMediaClass = "IOMedia";

        public const string kIOCDMediaClass = "IOCDMedia";

        public const string kIODVDMediaClass = "IODVDMedia";

        public const int kUSBHubClass = 9;

        public const int kUSBVendorSpecificClass = 255;
    }

    public static class Macros
    {
        public const uint MACH_PORT_NULL = 0;
    }

    /// <summary>
    /// Result of the Mach and IOKit calls; Timeout is IOKit's kIOReturnTimeout.
    /// </summary>
    public enum kern_return_t
    {
        SUCCESS = 0,
        Timeout = unchecked((int)0xE00002D6)
    }
}
