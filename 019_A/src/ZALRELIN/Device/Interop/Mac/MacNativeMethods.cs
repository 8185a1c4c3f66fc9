using System;
using System.Runtime.InteropServices;
using System.Text;
using CoreFoundation;
using ZALRELIN.Apple.CoreFoundation;
using ZALRELIN.Serialization;

namespace ZALRELIN.Device.Interop.Mac
{
    /// <summary>
    /// The Mach and IOKit calls of the USB device code (macOS only). Registry entries, services
    /// and iterators come back as IOObjectHandle; the plug-in records are read through their
    /// function tables.
    /// </summary>
    public static class MacNativeMethods
    {
        private const string IOKit = "/System/Library/Frameworks/IOKit.framework/IOKit";

        private const string LibSystem = "/usr/lib/libSystem.dylib";

        public static readonly CFUUID kIOUSBDeviceUserClientTypeID = new CFUUID(0x9d, 0xc7, 0xb7, 0x80, 0x9e, 0xc0, 0x11, 0xD4, 0xa5, 0x4f, 0x00, 0x0a, 0x27, 0x05, 0x28, 0x61);

        public static readonly CFUUID kIOCFPlugInInterfaceID = new CFUUID(0xC2, 0x44, 0xE8, 0x58, 0x10, 0x9C, 0x11, 0xD4, 0x91, 0xD4, 0x00, 0x50, 0xE4, 0xC6, 0x42, 0x6F);

        public static readonly CFUUID kIOUSBDeviceInterfaceID = new CFUUID(0x5c, 0x81, 0x87, 0xd0, 0x9e, 0xf3, 0x11, 0xD4, 0x8b, 0x45, 0x00, 0x0a, 0x27, 0x05, 0x28, 0x61);

        [StructLayout(LayoutKind.Sequential)]
        public struct mach_timespec_t
        {
            public int tv_sec;
            public int tv_nsec;
        }

        [Flags]
        public enum IOServiceState : ulong
        {
            None = 0,
            Inactive = 1,
            Registered = 2,
            Matched = 4
        }

        public enum IORequestProbeOptions : uint
        {
            None = 0
        }

        public delegate int QueryInterfaceCallback(IntPtr thisPointer, byte[] iid, out IntPtr ppv);

        public delegate uint ReleaseCallback(IntPtr thisPointer);

        /// <summary>
        /// A plug-in instance: its first field points to its function table.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct IOCFPlugInInterfaceStruct
        {
            public IntPtr pvtbl;
        }

        /// <summary>
        /// The head of IOCFPlugInInterface's function table, up to Release.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public class IOCFPlugInInterfaceVtbl
        {
            public IntPtr reserved;
            public QueryInterfaceCallback QueryInterface;
            public IntPtr AddRef;
            public ReleaseCallback Release;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct IOUSBDeviceInterfaceStruct
        {
            public IntPtr pvtbl;
        }

        /// <summary>
        /// The head of IOUSBDeviceInterface's function table, up to Release.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public class IOUSBDeviceInterfaceVtbl
        {
            public IntPtr reserved;
            public QueryInterfaceCallback QueryInterface;
            public IntPtr AddRef;
            public ReleaseCallback Release;
        }

        [DllImport(LibSystem)]
        public static extern IntPtr mach_task_self();

        [DllImport(LibSystem)]
        public static extern kern_return_t mach_port_deallocate(IntPtr task, IntPtr name);

        [DllImport(LibSystem)]
        private static extern int stat(string path, byte[] buffer);

        /// <summary>
        /// The number of the device that holds path: st_dev, the first field of struct stat in
        /// each of its layouts.
        /// </summary>
        public static bool GetDeviceNumber(string path, out int device)
        {
            var buffer = new byte[512];
            bool found = stat(path, buffer) == 0;
            device = found ? BitConverter.ToInt32(buffer, 0) : 0;
            return found;
        }

        [DllImport(IOKit)]
        public static extern kern_return_t IOMasterPort(uint bootstrapPort, out IntPtr masterPort);

        [DllImport(IOKit)]
        public static extern kern_return_t IOObjectRetain(IntPtr obj);

        [DllImport(IOKit)]
        public static extern kern_return_t IOObjectRelease(IntPtr obj);

        [DllImport(IOKit)]
        public static extern bool IOObjectConformsTo(IOObjectHandle obj, string className);

        [DllImport(IOKit)]
        public static extern kern_return_t IOObjectGetClass(IOObjectHandle obj, StringBuilder className);

        [DllImport(IOKit)]
        public static extern IOObjectHandle IOIteratorNext(IOIteratorHandle iterator);

        [DllImport(IOKit)]
        public static extern void IOIteratorReset(IOIteratorHandle iterator);

        [DllImport(IOKit)]
        public static extern IOObjectHandle IORegistryEntryFromPath(IntPtr masterPort, string path);

        [DllImport(IOKit)]
        public static extern kern_return_t IORegistryEntryGetPath(IOObjectHandle entry, string plane, StringBuilder path);

        [DllImport(IOKit)]
        public static extern kern_return_t IORegistryEntryGetName(IOObjectHandle entry, StringBuilder name);

        [DllImport(IOKit)]
        public static extern kern_return_t IORegistryEntryGetParentEntry(IOObjectHandle entry, string plane, out IOObjectHandle parent);

        [DllImport(IOKit)]
        public static extern kern_return_t IORegistryEntryGetChildIterator(IOObjectHandle entry, string plane, out IntPtr iterator);

        [DllImport(IOKit, EntryPoint = "IORegistryEntryCreateCFProperties")]
        private static extern kern_return_t IORegistryEntryCreateCFDictionary(IOObjectHandle entry, out IntPtr properties, IntPtr allocator, uint options);

        /// <summary>
        /// Reads the entry's properties; the CoreFoundation dictionary is carried over as a binary
        /// property list and released.
        /// </summary>
        public static kern_return_t IORegistryEntryCreateCFProperties(IOObjectHandle entry, out NSDictionary properties, IntPtr allocator, uint options)
        {
            IntPtr dictionary;
            properties = null;
            kern_return_t result = IORegistryEntryCreateCFDictionary(entry, out dictionary, allocator, options);
            if (result == kern_return_t.SUCCESS)
            {
                using (new CFType(dictionary))
                using (CFType data = new CFType(CFNative.CFPropertyListCreateData(IntPtr.Zero, dictionary, (CFPropertyListFormat)NSPropertyListFormat.Binary, 0, IntPtr.Zero)))
                {
                    properties = NSDictionary.FromData(data.GetBytes(), NSPropertyListFormat.Binary);
                }
            }
            return result;
        }

        [DllImport(IOKit)]
        public static extern IntPtr IOServiceMatching(string name);

        [DllImport(IOKit)]
        public static extern kern_return_t IOServiceGetMatchingServices(IntPtr masterPort, IntPtr matching, out IOIteratorHandle iterator);

        [DllImport(IOKit)]
        public static extern kern_return_t IOServiceGetState(IOObjectHandle service, out IOServiceState state);

        [DllImport(IOKit)]
        public static extern kern_return_t IOServiceWaitQuiet(IOObjectHandle service, ref mach_timespec_t waitTime);

        [DllImport(IOKit)]
        public static extern kern_return_t IOServiceRequestProbe(IOObjectHandle service, IORequestProbeOptions options);

        [DllImport(IOKit)]
        public static extern kern_return_t IOCreatePlugInInterfaceForService(IOObjectHandle service, IntPtr pluginType, IntPtr interfaceType, out IntPtr theInterface, out int theScore);

        [DllImport(IOKit)]
        public static extern IOObjectHandle IONotificationPortCreate(IntPtr masterPort);

        [DllImport(IOKit)]
        public static extern void IONotificationPortDestroy(IOObjectHandle notifyPort);

        [DllImport(IOKit)]
        public static extern IntPtr IONotificationPortGetRunLoopSource(IOObjectHandle notifyPort);

        [DllImport(IOKit)]
        internal static extern kern_return_t IOServiceAddMatchingNotification(IOObjectHandle notifyPort, string notificationType, IntPtr matching, A.IOServiceMatchingCallback callback, IntPtr refCon, out IntPtr notification);
    }
}
