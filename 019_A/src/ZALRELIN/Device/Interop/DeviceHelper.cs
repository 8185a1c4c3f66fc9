/*
 * Answers USB device queries on macOS through IOKit's registry, where devices are named by
 * registry path, alongside a shared table of devices that the program's USB watcher fills in. Most
 * lookups first ask IsReported: ids the watcher reported, and every id when not on macOS, are
 * answered from allDeviceInfoDic, converted by Reported into an NSDictionary and from there into
 * USB_DEVICE_NODE_INFO and USBInterfaceDescInfo. Other ids are resolved with
 * IORegistryEntryFromPath and walked through the USB or service plane. Many property getters go
 * through MacUsbNotifier.GetDeviceInfo instead and return an empty value when it yields null. The
 * registry lookups take a master port and hand it back with mach_port_deallocate, and callers
 * close the handles that GetDeviceNodeInst returns.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.ServiceProcess;
using System.Text;
using System.Threading;
using A;
using MediaTagLib;
using ZALRELIN.Apple.CoreFoundation;
using ZALRELIN.Device.Interop.Mac;
using ZALRELIN.Extensions;
using ZALRELIN.Serialization;

namespace ZALRELIN.Device.Interop
{
    /// <summary>
    /// Static, so allDeviceInfoDic is one table shared by every caller in the process, and every
    /// method reads the same set of reported devices.
    /// </summary>
    public static class DeviceHelper
    {
        /// <summary>
        /// The USB devices the program's USB watcher reported plugged in, by location ID: each
        /// device's properties (name, serial number, vendor and product IDs, its interfaces) as text.
        /// </summary>
        public static Dictionary<string, Dictionary<string, object>> allDeviceInfoDic = new Dictionary<string, Dictionary<string, object>>();

        /// <summary>
        /// Returns false without starting anything when not on macOS; on macOS the result is
        /// whatever MacUsbNotifier.StartMonitor returns, with notif as its callback.
        /// </summary>
        public static bool RegisterDevicesNotify(HandleRef hRecipient,
            DeviceHelper.DeviceNotification notif, EventHandler changed)
        {
            // The watcher is IOKit's: elsewhere its thread would end the process.
            return IsMacOSX && MacUsbNotifier.StartMonitor(notif);
        }

        /// <summary>
        /// Stops the monitor that RegisterDevicesNotify or Scan started.
        /// </summary>
        public static void StopDevicesNotify()
        {
            MacUsbNotifier.StopMonitor();
        }

        public static void WmDeviceChange(int Msg, IntPtr WParam, IntPtr LParam)
        {
        }

        /// <summary>
        /// On macOS it starts the monitor with no callback, then returns a copy of the current
        /// keys, so a device reported after this call is not in the list and later changes to the
        /// table do not alter it.
        /// </summary>
        public static List<string> Scan()
        {
            if (IsMacOSX)
                MacUsbNotifier.StartMonitor(null);
            // The devices found are those the program's USB watcher reported.
            return new List<string>(allDeviceInfoDic.Keys);
        }

        /// <summary>
        /// Whether the id's node is answered from what the program's USB watcher reported: for an
        /// id it reported, and off macOS, where there is no IOKit, for every id (gone once unplugged).
        /// </summary>
        internal static bool IsReported(string id)
        {
            // Off macOS an id missing from the table still counts as reported, so IsDeviceExists
            // answers false for it without touching IOKit. On macOS a null id is never reported.
            return !IsMacOSX || (id != null && allDeviceInfoDic.ContainsKey(id));
        }

        /// <summary>
        /// The node of a device the program's USB watcher reported, with its interfaces, read from
        /// what it reported; null once it is unplugged.
        /// </summary>
        internal static USB_DEVICE_NODE_INFO GetReportedDeviceInfo(string id)
        {
            Dictionary<string, object> reported;
            // A null id, or one the watcher no longer lists, yields null before any conversion
            // happens.
            if (id == null || !allDeviceInfoDic.TryGetValue(id, out reported))
                return null;
            NSDictionary properties = Reported(reported);
            // The node has no IOKit handle, its Id is the watcher's key, and its Name is the
            // reported "USB Product Name".
            USB_DEVICE_NODE_INFO info = new USB_DEVICE_NODE_INFO(null, id, properties.TryGetString("USB Product Name"), properties);
            object interfaces;
            // The "DeviceInterface" entry is cast to a list of dictionaries, so a value of another
            // type throws InvalidCastException. Each entry becomes one USBInterfaceDescInfo, and
            // its ClassGuid is what SetupEnumDeviceInterfaces filters on.
            if (reported.TryGetValue("DeviceInterface", out interfaces))
                foreach (Dictionary<string, object> entry in (List<Dictionary<string, object>>)interfaces)
                    info.Interfaces.Add(new USBInterfaceDescInfo(Reported(entry)));
            return info;
        }

        /// <summary>
        /// The watcher's properties as the node reads them: it keeps each number as its text, and
        /// a text that is a number's own form is read as that number again.
        /// </summary>
        static NSDictionary Reported(Dictionary<string, object> reported)
        {
            // Builds a new NSDictionary, so the reported dictionary itself is left unchanged.
            NSDictionary properties = new NSDictionary();
            foreach (KeyValuePair<string, object> p in reported)
            {
                string text = p.Value as string;
                long number;
                // A text becomes a long only if parsing it and printing it back gives the same
                // text: "1452" becomes 1452, while "007", "+5" and " 3" stay text because they
                // print back as "7", "5" and "3". Values that are not strings are copied as they
                // are.
                properties[p.Key] = text != null && long.TryParse(text, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out number)
                    && number.ToString(CultureInfo.InvariantCulture) == text ? (object)number : p.Value;
            }
            return properties;
        }

        /// <summary>Mono reports a Mac as Unix; the Mac is told by its system version file.</summary>
        static bool IsMacOSX
        {
            get
            {
                // Evaluated on each access, so every IsReported call checks for the file again.
                return Environment.OSVersion.Platform == PlatformID.MacOSX
                    || (Environment.OSVersion.Platform == PlatformID.Unix && File.Exists("/System/Library/CoreServices/SystemVersion.plist"));
            }
        }

        /// <summary>
        /// True only when the wait timed out. An empty id, a path with no node, or a failed wait
        /// gives Failed, which counts as not pending.
        /// </summary>
        public static bool IsPendingInstallEvents(string deviceId, int dwTimeout)
        {
            return WaitNoPendingInstallEvents(deviceId, dwTimeout) == WaitResult.Timeout;
        }

        /// <summary>
        /// Waits until the node's IOKit service is quiet and maps the kernel result onto
        /// WaitResult.
        /// </summary>
        public static WaitResult WaitNoPendingInstallEvents(string deviceId, int dwTimeout)
        {
            // Stays Failed when the id is empty or its registry entry is not valid.
            var waitRes = WaitResult.Failed;
            if (!string.IsNullOrEmpty(deviceId))
            {
                using (var handle = GetDeviceNodeInst(deviceId))
                {
                    if (handle.IsValid())
                    {
                        MacNativeMethods.mach_timespec_t timeSpec = default(MacNativeMethods.mach_timespec_t);
                        // The timeout is in milliseconds and is split into seconds and
                        // nanoseconds: 2500 gives tv_sec 2 and tv_nsec 500 * 1000 * 1000 =
                        // 500000000.
                        timeSpec.tv_sec = dwTimeout / 1000; ;
                        timeSpec.tv_nsec = dwTimeout % 1000 * 1000 * 1000; ;
                        var res = MacNativeMethods.IOServiceWaitQuiet(handle, ref timeSpec);
                        // Only Timeout and SUCCESS are mapped to their own results; every other
                        // kernel code becomes Failed.
                        switch (res)
                        {
                            case kern_return_t.Timeout:
                                waitRes = WaitResult.Timeout;
                                break;

                            case kern_return_t.SUCCESS:
                                waitRes = WaitResult.Object0;
                                break;

                            default:
                                {
                                    waitRes = WaitResult.Failed;
                                    break;
                                }
                        }
                    }
                }
            }
            return waitRes;
        }

        public static bool IsInterfaceLocked(string interface_name)
        {
            return false;
        }

        public static string GetVendorName(int vid)
        {
            try
            {
                // Enum.GetName returns null for a number with no named member, so the caller gets
                // null rather than the empty string in that case; the empty string comes only when
                // GetName throws.
                return Enum.GetName(typeof(AndroidVenderIds), vid);
            }
            catch
            {
                return string.Empty;
            }
        }

        public static string GetPid(string deviceInstanceId)
        {
            var nodeInfo = MacUsbNotifier.GetDeviceInfo(deviceInstanceId);
            if (nodeInfo != null)
            {
                // Prints in uppercase hex with no padding and no prefix: an idProduct of 4776
                // gives "12A8".
                return nodeInfo.idProduct.ToString("X", System.Globalization.CultureInfo.InvariantCulture);
            }
            return string.Empty;
        }

        public static string GetVid(string deviceInstanceId)
        {
            var nodeInfo = MacUsbNotifier.GetDeviceInfo(deviceInstanceId);
            if (nodeInfo != null)
            {
                // Same format as GetPid: an idVendor of 4776 gives "12A8".
                return nodeInfo.idVendor.ToString("X", System.Globalization.CultureInfo.InvariantCulture);
            }
            return string.Empty;
        }

        public static string GetMI(string deviceInstanceId)
        {
            return string.Empty;
        }

        public static string GetOurHardwareId(string hardId)
        {
            return hardId;
        }

        public static Dictionary<string, string> GetBusDeviceMatchIdMap(string busInstanceId)
        {
            return new Dictionary<string, string>();
        }

        public static string GetRevId(string deviceHardwareId)
        {
            var nodeInfo = MacUsbNotifier.GetDeviceInfo(deviceHardwareId);
            if (nodeInfo != null)
            {
                // bcdDevice is printed the same way, so 0x0100 gives "100".
                return nodeInfo.bcdDevice.ToString("X", System.Globalization.CultureInfo.InvariantCulture);
            }
            return string.Empty;
        }

        public static string GetSerialNumber(string deviceInstanceId)
        {
            // Returns the node's SerialNumber, which may be null if the properties had no "USB
            // Serial Number"; the empty string comes only when there is no node.
            var nodeInfo = MacUsbNotifier.GetDeviceInfo(deviceInstanceId);
            if (nodeInfo != null)
            {
                return nodeInfo.SerialNumber;
            }
            return string.Empty;
        }

        public static string ParseHardwareId(string deviceInstanceId)
        {
            return deviceInstanceId;
        }

        public static bool IsDeviceIDValid(string deviceId)
        {
            return true;
        }

        /// <summary>
        /// Collects deviceId and its children in the USB plane. With skipSucceed set, only nodes
        /// whose status is not OK are kept. Ids are unique in the list, and a reported id has no
        /// children here because EnumChildNode returns nothing for it.
        /// </summary>
        public static List<string> GetChildrenIds(string deviceId, bool includeSelf, bool skipSucceed)
        {
            var devList = new List<string>();
            if (!string.IsNullOrEmpty(deviceId))
            {
                if (includeSelf)
                {
                    if (skipSucceed)
                    {
                        // With includeSelf and skipSucceed both set, the device itself is added
                        // only when its status is not OK.
                        if (GetDeviceNodeStatus(deviceId) != DevNodeStatus.OK)
                        {
                            devList.Add(deviceId);
                        }
                    }
                    else
                    {
                        devList.Add(deviceId);
                    }
                }
                // Children are named by their service-plane path through GetDeviceNodeId, even
                // though they are found in the USB plane.
                foreach (IOObjectHandle handle in DeviceHelper.EnumChildNode(deviceId))
                {
                    if (skipSucceed)
                    {
                        if (GetDeviceNodeStatus(handle) != DevNodeStatus.OK)
                        {
                            var id = GetDeviceNodeId(handle);
                            if (!devList.Contains(id))
                                devList.Add(id);
                        }
                    }
                    else
                    {
                        var id = GetDeviceNodeId(handle);
                        if (!devList.Contains(id))
                            devList.Add(id);
                    }
                }
                // When nothing was collected and includeSelf was off, the device itself is added
                // if its status is not OK; with includeSelf on, an empty list stays empty.
                if (devList.Count == 0)
                {
                    if (!includeSelf)
                    {
                        if (GetDeviceNodeStatus(deviceId) != DevNodeStatus.OK)
                        {
                            devList.Add(deviceId);
                        }
                    }
                }
            }
            return devList;
        }

        /// <summary>
        /// Reported ids are answered from the watcher's table; any other id exists if its registry
        /// path resolves to a valid entry.
        /// </summary>
        public static bool IsDeviceExists(string deviceId)
        {
            if (IsReported(deviceId))
                return GetReportedDeviceInfo(deviceId) != null;
            IntPtr port;
            // The entry is looked up with the master port, closed again if it is valid, and then
            // the port is deallocated, so nothing stays open after the answer.
            MacNativeMethods.IOMasterPort(0, out port);
            var handle =MacNativeMethods.IORegistryEntryFromPath(port, deviceId);
            bool res = handle.IsValid();
            if (res)
                handle.SafeClose();
            MacNativeMethods.mach_port_deallocate(MacNativeMethods.mach_task_self(), port);
            return res;
        }

        /// <summary>
        /// Walks upward from deviceId through USB-plane parents until it reaches a node whose
        /// device class is the hub class, then returns the id of the last node below that hub that
        /// had node info. Example: interface, then device, then hub gives the device's id. If the
        /// chain ends with no hub, the result is empty.
        /// </summary>
        public static string FindHubChildren(string deviceId, bool isNewDev)
        {
            var handle = GetDeviceNodeInst(deviceId);
            USB_DEVICE_NODE_INFO nodeInfo;
            string ret = deviceId;
            // GetParent returns null at the top of the plane or on failure, which ends the loop;
            // each handle is closed before moving to its parent.
            while (handle != null)
            {
                if (GetDeviceNodeInfo(handle, out nodeInfo))
                {
                    // Reaching a hub returns ret, which still holds deviceId itself when no node
                    // below the hub had info.
                    if (nodeInfo.bDeviceClass == IOKitDefines.kUSBHubClass)
                    {
                        handle.Close();
                        return ret;
                    }
                    else
                    {
                        // Only nodes that have info move ret upward; nodes without info are passed
                        // over but still walked through.
                        ret = nodeInfo.Id;
                    }
                }
                var parent = GetParent(handle);
                handle.Close();
                handle = parent;
            }
            return string.Empty;
        }

        /// <summary>
        /// The returned handle belongs to the caller, who has to close it. The port is released as
        /// soon as the lookup is done because the entry does not need it afterwards.
        /// </summary>
        internal static IOObjectHandle GetDeviceNodeInst(string deviceId)
        {
            IntPtr port;
            MacNativeMethods.IOMasterPort(0, out port);
            var entry = MacNativeMethods.IORegistryEntryFromPath(port, deviceId);
            MacNativeMethods.mach_port_deallocate(MacNativeMethods.mach_task_self(), port);
            return entry;
        }

        public static string GetDeviceNodeId(SafeHandle hdev)
        {
            // The path is read into a 512-character buffer in the service plane, and that text is
            // the id used across this class.
            var str = new StringBuilder(512);
            MacNativeMethods.IORegistryEntryGetPath((IOObjectHandle)hdev, IOKitDefines.kIOServicePlane, str);
            return str.ToString();
        }

        /// <summary>
        /// Reported ids get the empty string because the watcher reports no hub. Otherwise the
        /// result is the service-plane path of the entry's parent in the USB plane, or empty when
        /// the path does not resolve or has no parent.
        /// </summary>
        public static string GetParentId(string deviceId)
        {
            // The watcher reports no hub.
            if (IsReported(deviceId))
                return string.Empty;
            IntPtr port;
            MacNativeMethods.IOMasterPort(0, out port);
            var ret = string.Empty;
            var handle = MacNativeMethods.IORegistryEntryFromPath(port, deviceId);
            if (handle.IsValid())
            {
                IOObjectHandle childHandle;
                // childHandle receives the parent entry; it is closed once its path has been read.
                kern_return_t result = MacNativeMethods.IORegistryEntryGetParentEntry(handle, IOKitDefines.kIOUSBPlane, out childHandle);
                if (result == kern_return_t.SUCCESS)
                {
                    ret = DeviceHelper.GetDeviceNodeId(childHandle);
                    childHandle.SafeClose();
                }
                handle.SafeClose();
            }
            MacNativeMethods.mach_port_deallocate(MacNativeMethods.mach_task_self(), port);
            return ret;
        }

        /// <summary>
        /// Returns the USB-plane parent, or null when the handle is not valid or IOKit has no
        /// parent for it. The caller owns and closes the returned handle.
        /// </summary>
        static IOObjectHandle GetParent(IOObjectHandle handle)
        {
            if (handle.IsValid())
            {
                IOObjectHandle parent;
                kern_return_t result = MacNativeMethods.IORegistryEntryGetParentEntry(handle, IOKitDefines.kIOUSBPlane, out parent);
                if (result == kern_return_t.SUCCESS)
                {
                    return parent;
                }
            }
            return null;
        }

        public static bool IsPendingInstallEvents(int dwTimeout)
        {
            return false;
        }

        public static Guid GetDeviceNodeClassGuid(string deviceId)
        {
            // The GUID comes from the node info's ClassGuid; with no node info the result is
            // Guid.Empty.
            var nodeInfo = MacUsbNotifier.GetDeviceInfo(deviceId);
            if (nodeInfo != null)
            {
                return nodeInfo.ClassGuid;
            }
            return Guid.Empty;
        }

        /// <summary>
        /// Gives Guid.Empty for any node that is not a USB interface, because
        /// GetDeviceNodeInterfaceInfo returns null then.
        /// </summary>
        internal static Guid GetDeviceNodeInterfaceGuid(IOObjectHandle handle)
        {
            var interfaceInfo = GetDeviceNodeInterfaceInfo(handle);
            if (interfaceInfo != null)
            {
                return interfaceInfo.ClassGuid;
            }
            return Guid.Empty;
        }



        /// <summary>
        /// One enumerated node: its id, an optional handle, the GUID it was matched by, and its
        /// status.
        /// </summary>
        public class EnumDevNodeInfo
        {
            /// <summary>
            /// Delegates to the full constructor with Reserved set to IntPtr.Zero.
            /// </summary>
            public EnumDevNodeInfo(SafeHandle handle, string id, Guid classGuid, DevNodeStatus status) :
                this(handle, id, classGuid, status, IntPtr.Zero)
            { }

            public EnumDevNodeInfo(SafeHandle handle, string id, Guid classGuid, DevNodeStatus status, IntPtr reserved)
            {
                InstanceId = id;
                Handle = handle;
                ClassGuid = classGuid;
                Status = status;
                Reserved = reserved;
            }

            public string InstanceId;
            public SafeHandle Handle;
            public Guid ClassGuid;
            public DevNodeStatus Status;
            public IntPtr Reserved;
        }

        public class EnumDevInterfaceInfo : EnumDevNodeInfo
        {
            /// <summary>
            /// The interface GUID is stored in the inherited ClassGuid field, so code that reads
            /// ClassGuid gets the interface GUID for these entries.
            /// </summary>
            public EnumDevInterfaceInfo(SafeHandle handle, string id, Guid interfaceGuid, DevNodeStatus status, string deviceName,int flags)
                : base(handle, id, interfaceGuid, status)
            {
                DeviceName = deviceName;
                Flags = flags;
            }
            public string DeviceName;
            public int Flags;
        }

        public class USBInterfaceDescInfo
        {
            /// <summary>
            /// A null dictionary leaves every field at its default: zeros, null names and
            /// Guid.Empty from ClassGuid.
            /// </summary>
            public USBInterfaceDescInfo(NSDictionary properties)
            {
                if(properties!=null)
                {
                    ClientClass = properties.TryGetString("IOUserClientClass", string.Empty);
                    InterfaceName = properties.TryGetString("USB Interface Name", string.Empty);
                    // The byte fields are cast from the int that TryGetValue returns, with 0 when
                    // the key is missing.
                    iInterface = (byte)properties.TryGetValue("iInterface", 0);
                    bAlternateSetting = (byte)properties.TryGetValue("bAlternateSetting", 0);
                    bInterfaceNumber = (byte)properties.TryGetValue("bInterfaceNumber", 0);
                    bInterfaceClass = (byte)properties.TryGetValue("bInterfaceClass", 0);
                    bInterfaceSubClass = (byte)properties.TryGetValue("bInterfaceSubClass", 0);
                    bInterfaceProtocol = (byte)properties.TryGetValue("bInterfaceProtocol", 0);
                    bNumEndpoints = (byte)properties.TryGetValue("bNumEndpoints", 0);
                    LocationID = properties.TryGetValue("locationID", 0);
                }
            }

            public byte bDescriptorType;
            public byte bInterfaceNumber;
            public byte bAlternateSetting;
            public byte bNumEndpoints;
            public byte bInterfaceClass;
            public byte bInterfaceSubClass;
            public byte bInterfaceProtocol;
            public byte iInterface;
            public string InterfaceName;
            public string ClientClass;

            public int LocationID;

            /// <summary>
            /// Derived on each read from bInterfaceClass, bInterfaceSubClass, bInterfaceProtocol
            /// and bNumEndpoints. Any combination not listed below gives Guid.Empty.
            /// </summary>
            public Guid ClassGuid
            {
                get
                {
                    Guid guid = Guid.Empty;
                    switch (bInterfaceClass)
                    {
                        // Class 6 maps to the WPD class only with subclass 1 and protocol 1.
                        case 6:
                            {
                                if (bInterfaceSubClass == 1 && bInterfaceProtocol == 1)
                                {
                                    guid = DeviceClassGuids.GUID_DEVINTERCLASS_WPD;
                                }
                                break;
                            }
                        case IOKitDefines.kUSBHubClass:
                            {
                                guid = DeviceClassGuids.UsbHubClassId;
                                break;
                            }
                        case IOKitDefines.kUSBVendorSpecificClass:
                            {
                                // Within the vendor-specific class, subclass 0x42 with protocol 1
                                // and exactly 2 endpoints gives AndroidUSBClassId, so the same
                                // triple with 3 endpoints gives Guid.Empty. Subclass 0xFE with
                                // protocol 2 also needs 2 endpoints, while subclass 0xFF with
                                // protocol 0 gives WPD with any endpoint count.
                                if (bInterfaceSubClass == 0x42 && bInterfaceProtocol == 1)
                                {
                                    if (bNumEndpoints == 2)
                                    {
                                        guid = DeviceClassGuids.AndroidUSBClassId;
                                    }
                                }
                                else if (bInterfaceSubClass == 0xFE && bInterfaceProtocol == 2)
                                {
                                    if (bNumEndpoints == 2)
                                    {
                                        guid = DeviceClassGuids.IOSUSBInterfaceId;
                                    }
                                }
                                else if (bInterfaceSubClass == 0xFF && bInterfaceProtocol == 0)
                                {
                                    guid = DeviceClassGuids.GUID_DEVINTERCLASS_WPD;
                                }
                                break;
                            }
                    }
                    return guid;
                }
            }
        }
        public class USB_ENDPOINT_DESCRIPTOR
        {
            public byte bLength;
            public byte bDescriptorType;
            public byte bEndpointAddress;
            public byte bmAttributes;
            public ushort wMaxPacketSize;
            public byte bInterval;
        }
        /// <summary>
        /// Device-level properties of one USB node, filled from an IOKit or reported property
        /// dictionary, with the node's interfaces listed in Interfaces.
        /// </summary>
        public class USB_DEVICE_NODE_INFO
        {
            public SafeHandle handle;
            public string Id;
            public string Name;
            public string ClassName;
            public string Manufacturer;
            public string Product;
            public string SerialNumber;
            public ushort bcdUSB;
            public byte bDeviceClass;
            public byte bDeviceSubClass;
            public byte bDeviceProtocol;
            public byte bMaxPacketSize0;
            public int idVendor;
            public int idProduct;
            public int bcdDevice;
            public byte iManufacturer;
            public byte iProduct;
            public byte iSerialNumber;
            public byte bNumConfigurations;

            //extra
            public int LocationID;
            public int Address;
            public int PortNum;
            public bool DeviceIsHub;
            public int NumberOfOpenPipes;
            public string ClientClass;
            public Guid ClassGuid;
            public USB_CONNECTION_STATUS ConnectionStatus;
            public NSDictionary PlugInTypes;
            public USB_DEVICE_SPEED Speed;
            public bool SupportsIPhoneOS;
            public bool BuiltIn;
            public bool NonRemovable;

            public List<USBInterfaceDescInfo> Interfaces = new List<USBInterfaceDescInfo>();

            public USB_DEVICE_NODE_INFO() { }

            /// <summary>
            /// The name argument is not stored; Name stays null, and Product holds the reported
            /// "USB Product Name".
            /// </summary>
            public USB_DEVICE_NODE_INFO(SafeHandle handle, string path, string name, NSDictionary properties)
            {
                this.handle = handle;
                Id = path;
                if (properties != null)
                {
                    LocationID = properties.TryGetValue("locationID", 0);
                    Manufacturer = properties.TryGetString("USB Vendor Name");
                    Product = properties.TryGetString("USB Product Name");
                    SerialNumber = properties.TryGetString("USB Serial Number");
                    iManufacturer = (byte)properties.TryGetValue("iManufacturer", 0);
                    iProduct = (byte)properties.TryGetValue("iProduct", 0);
                    iSerialNumber = (byte)properties.TryGetValue("iSerialNumber", 0);
                    idProduct = properties.TryGetValue("idProduct", 0);
                    idVendor = properties.TryGetValue("idVendor", 0);
                    bDeviceClass = (byte)properties.TryGetValue("bDeviceClass", 0);
                    bDeviceSubClass = (byte)properties.TryGetValue("bDeviceSubClass", 0);
                    bDeviceProtocol = (byte)properties.TryGetValue("bDeviceProtocol", 0);
                    // PortNum falls back to the "USB Address" when "PortNum" is missing: no
                    // PortNum and address 3 gives PortNum 3, and with neither key both stay -1.
                    PortNum = properties.TryGetValue("PortNum", -1);
                    Address = properties.TryGetValue("USB Address", -1);
                    if (PortNum < 0)
                    {
                        PortNum = Address;
                    }
                    ClientClass = properties.TryGetValue("IOUserClientClass", string.Empty);
                    // A missing "Device Speed" gives 0, which is UsbLowSpeed.
                    Speed = (USB_DEVICE_SPEED)properties.TryGetValue("Device Speed", 0);
                    bcdDevice = properties.TryGetValue("bcdDevice", 0);
                    // bcdUSB is a 16-bit BCD value, so it is cast to ushort. For 0x0200 this stores
                    // 0x0200.
                    bcdUSB = (ushort)properties.TryGetValue("bcdUSB", 0);
                    bMaxPacketSize0 = (byte)properties.TryGetValue("bMaxPacketSize0", 0);
                    bNumConfigurations = (byte)properties.TryGetValue("bNumConfigurations", 0);
                    PlugInTypes = properties.TryGetValue("IOCFPlugInTypes", (NSDictionary)null);
                    SupportsIPhoneOS = properties.TryGetValue("SupportsIPhoneOS", false);
                    BuiltIn = properties.TryGetValue("Built-In", false);
                    // NonRemovable is true only when the "non-removable" text equals "yes" in any
                    // case, so "YES" counts and "true" does not.
                    NonRemovable = string.Equals(properties.TryGetValue("non-removable", string.Empty), "yes", System.StringComparison.OrdinalIgnoreCase);
                }
            }
        }
        /// <summary>
        /// Opens a device-level IOKit user client for one registry path through the CFPlugIn
        /// interface. usbInst and usbVtbl hold the open interface between Open and Close.
        /// </summary>
        private class USBIOService : IUSBIOInterface
        {
            private string path;

            public USBIOService(string path)
            {
                this.path = path;
            }

            IntPtr usbInst;
            MacNativeMethods.IOUSBDeviceInterfaceVtbl usbVtbl;
            public bool Open()
            {
                // A path that does not resolve still returns a handle object; the plug-in call
                // below is what reports the failure.
                var handle = DeviceHelper.GetDeviceNodeInst(path);
                if (handle != null)
                {
                    int ret;
                    IntPtr ptr;
                    // A nonzero kernel result leaves usbInst untouched, so Open then returns false
                    // unless an earlier Open had already succeeded.
                    kern_return_t kret = MacNativeMethods.IOCreatePlugInInterfaceForService(handle, MacNativeMethods.kIOUSBDeviceUserClientTypeID.Handle,
                        MacNativeMethods.kIOCFPlugInInterfaceID.Handle, out ptr, out ret);
                    if (kret == 0)
                    {
                        // The plug-in pointer points at a struct whose first field is its function
                        // table, and the table is read into a managed struct so its members can be
                        // called.
                        var pluginInst = (MacNativeMethods.IOCFPlugInInterfaceStruct)Marshal.PtrToStructure(ptr, typeof(MacNativeMethods.IOCFPlugInInterfaceStruct));
                        var pluginVtbl = (MacNativeMethods.IOCFPlugInInterfaceVtbl)Marshal.PtrToStructure(pluginInst.pvtbl, typeof(MacNativeMethods.IOCFPlugInInterfaceVtbl));
                        var uuid = MacNativeMethods.kIOUSBDeviceInterfaceID.GetBytes();
                        // QueryInterface with the device interface's UUID fills usbInst; the
                        // device function table is read only when it returns 0.
                        int index = pluginVtbl.QueryInterface(ptr, uuid, out this.usbInst);
                        if (index == 0)//WinFileSystemHelper.S_OK
                        {
                            var iinst = (MacNativeMethods.IOUSBDeviceInterfaceStruct)Marshal.PtrToStructure(this.usbInst, typeof(MacNativeMethods.IOUSBDeviceInterfaceStruct));
                            this.usbVtbl = (MacNativeMethods.IOUSBDeviceInterfaceVtbl)Marshal.PtrToStructure(iinst.pvtbl, typeof(MacNativeMethods.IOUSBDeviceInterfaceVtbl));
                        }
                        // The plug-in is released whether or not the query succeeded. The device
                        // interface keeps its own reference until Close.
                        pluginVtbl.Release(ptr);
                    }
                    handle.SafeClose();
                }
                // Success is judged by usbInst alone.
                return this.usbInst != IntPtr.Zero;
            }

            /// <summary>
            /// Releases the device interface once and zeroes usbInst, so a second Close does
            /// nothing.
            /// </summary>
            public void Close()
            {
                IntPtr inst = this.usbInst;
                if (inst != IntPtr.Zero)
                {
                    this.usbVtbl.Release(inst);
                    this.usbInst = IntPtr.Zero;
                    this.usbVtbl = null;
                }
            }
        }
        internal static USBInterfaceDescInfo GetDeviceNodeInterfaceInfo(IOObjectHandle handle)
        {
            NSDictionary dict;
            // The properties are read before the class check, so usbVtbl is not involved and a
            // failed read returns null even for an interface node.
            kern_return_t kret = MacNativeMethods.IORegistryEntryCreateCFProperties(handle, out dict, IOKitDefines.kCFAllocatorDefault, 0);
            if (kret == kern_return_t.SUCCESS)
            {
                // Only nodes that conform to the USB interface class are turned into interface
                // info; device nodes give null.
                if (MacNativeMethods.IOObjectConformsTo(handle, IOKitDefines.kIOUSBInterfaceClassName))
                {
                    USBInterfaceDescInfo intf = new USBInterfaceDescInfo(dict);
                    return intf;
                }
            }
            return null;
        }

        /// <summary>
        /// Uses the USB plane.
        /// </summary>
        public static IEnumerable<SafeHandle> EnumChildNode(string id)
        {
            return EnumChildNode(id, false);
        }
        /// <summary>
        /// Reported ids yield an empty array, because their interfaces are read from the watcher's
        /// data in GetReportedDeviceInfo instead.
        /// </summary>
        public static IEnumerable<SafeHandle> EnumChildNode(string id, bool isServicePlane)
        {
            // A reported device's interfaces are in its node's Interfaces.
            if (IsReported(id))
                return new SafeHandle[0];
            // The iterator stays IntPtr.Zero when the path does not resolve, and that zero
            // iterator is still wrapped and returned.
            IntPtr iterator = IntPtr.Zero;

            IntPtr port;
            MacNativeMethods.IOMasterPort(Macros.MACH_PORT_NULL, out port);
            var handle = MacNativeMethods.IORegistryEntryFromPath(port, id);
            if (handle.IsValid())
            {
                string plane;
                if (isServicePlane)
                {
                    plane = IOKitDefines.kIOServicePlane;
                }
                else
                {
                    plane = IOKitDefines.kIOUSBPlane;
                }
                // The service plane reaches media and volumes below a device, while the USB plane
                // holds the USB hierarchy of hubs, devices and interfaces.
                MacNativeMethods.IORegistryEntryGetChildIterator(handle, plane, out iterator);
            }
            MacNativeMethods.mach_port_deallocate(MacNativeMethods.mach_task_self(), port);
            return new IOIteratorEnumerable(iterator, true);
        }

        #region registry
        /// <summary>
        /// Property ids for GetDeviceNodeInfo; the names after SERVICE are aliases of earlier
        /// members, so either spelling hits the same case there.
        /// </summary>
        public enum DevPropId
        {
            ADDRESS = 0x1D,
            CAPABILITIES = 0x10,
            CLASS = 8,
            CLASSGUID = 9,
            COMPATIBLEIDS = 3,
            DEVICEDESC = 1,
            DRIVER = 10,
            FRIENDLYNAME = 13,
            HARDWAREID = 2,
            LOWERFILTERS = 0x13,
            LOCATION_INFORMATION = 14,
            MFG = 12,
            PHYSICAL_DEVICE_OBJECT_NAME = 15,
            SERVICE = 5,
            ClassGuid = CLASSGUID,
            LowerFilter = LOWERFILTERS,
            Service = SERVICE,
        }
        #endregion
        #region PnPWatcherEx
        /// <summary>
        /// Callback type passed to RegisterDevicesNotify: the node that arrived or left, with
        /// isArrival telling which.
        /// </summary>
        public delegate void DeviceNotification(EnumDevNodeInfo deviceInfo, bool isArrival);

        /// <summary>
        /// Flag bits that GetDeviceNodeCapacility combines; WillBeRemoved is assigned on its own
        /// when the service is inactive or its state cannot be read.
        /// </summary>
        [Flags]
        public enum DevNodeCapacility
        {
            None = 0x00,
            DriverLoaded = 0x2,
            Started = 0x8,
            NeedToEnum = 0x20,
            NeedRestart = 0x100,
            HasProblem = 0x400,
            Disableable = 0x2000,
            Removable = 0x4000,
            WillBeRemoved = 0x4_0000
        }
        public enum DevNodeStatus
        {
            Unknown = -1,
            OK = 0x0,
            NotConfigured = 0x1,
            NeedRestart = 0xE,
            WillBeRemoved = 0x15,
            Disabled = 22,
            DeviceNotThere = 0x18,
            FailedInstall = 0x1C,
            DriverFailedPriorUnload = 0x26,
            DriverFailedLoad = 0x27,
            HeldForEject = 0x2F,
            FailedStart = 10
        }
        #endregion

        public enum WaitResult
        {
            Object0 = 0,
            Timeout = 258,
            Failed = -1
        }

        /// <summary>
        /// Matches every IOKit service of the USB device class and wraps the iterator in
        /// DevNodeInfoEnumerable.
        /// </summary>
        public static IEnumerable<EnumDevNodeInfo> SetupEnumClassDevs(Guid guid, string enumerator, bool exclude_not_present)
        {
            IOIteratorHandle iterator;
            IntPtr port;
            MacNativeMethods.IOMasterPort(Macros.MACH_PORT_NULL, out port);
            var res = MacNativeMethods.IOServiceGetMatchingServices(port, MacNativeMethods.IOServiceMatching(IOKitDefines.kIOUSBDeviceClassName), out iterator);
            MacNativeMethods.mach_port_deallocate(MacNativeMethods.mach_task_self(), port);
            return new DevNodeInfoEnumerable(iterator);
        }

        public static IEnumerable<EnumDevNodeInfo> SetupEnumDeviceInterfaces(Guid guid, string enumerator, bool exclude_not_present, bool exclude_removed, bool active_only)
        {
            // The reported devices with an interface of the class, each by its own id; then, on
            // macOS, IOKit's interfaces.
            var reported = new List<EnumDevNodeInfo>();
            // The keys are copied first because changing a Dictionary while its Keys are being
            // enumerated throws InvalidOperationException.
            foreach (string id in new List<string>(allDeviceInfoDic.Keys))
            {
                USB_DEVICE_NODE_INFO info = GetReportedDeviceInfo(id);
                // A reported device is listed once, under its own id, if any of its interfaces
                // maps to the requested GUID; a device with no interfaces is never listed.
                if (info != null && info.Interfaces.Exists(i => i.ClassGuid == guid))
                    reported.Add(new EnumDevNodeInfo(null, id, guid, DevNodeStatus.OK));
            }
            // Off macOS only the reported devices are returned, so IOKit is not touched there.
            if (!IsMacOSX)
                return reported;
            IOIteratorHandle iterator;
            IntPtr port;
            MacNativeMethods.IOMasterPort(Macros.MACH_PORT_NULL, out port);
            var res = MacNativeMethods.IOServiceGetMatchingServices(port, MacNativeMethods.IOServiceMatching(IOKitDefines.kIOUSBInterfaceClassName), out iterator);
            MacNativeMethods.mach_port_deallocate(MacNativeMethods.mach_task_self(), port);
            // Reported entries come first, then IOKit's interface services filtered by the GUID; a
            // device seen by both sources can appear once in each.
            return System.Linq.Enumerable.Concat(reported, new DevNodeInfoEnumerable(iterator, guid));
        }

        public static string GetDeviceNodePath(string deviceId)
        {
            var nodeInfo = MacUsbNotifier.GetDeviceInfo(deviceId);
            if (nodeInfo != null)
            {
                return nodeInfo.Id;
            }
            return string.Empty;
        }

        public static string[] GetDeviceNodeCompatibleds(string deviceId)
        {
            var list = new List<string>();
            var nodeInfo = MacUsbNotifier.GetDeviceInfo(deviceId);
            if (nodeInfo != null)
            {
                // Class, subclass and protocol are printed as two lowercase hex digits: class
                // 0xFF, subclass 0x42, protocol 1 gives "USB\Class_ff&SubClass_42&Prot_01"
                // followed by "USB\Class_ff&SubClass_42".
                list.Add(string.Format(@"USB\Class_{0:x2}&SubClass_{1:x2}&Prot_{2:x2}", nodeInfo.bDeviceClass, nodeInfo.bDeviceSubClass, nodeInfo.bDeviceProtocol));
                list.Add(string.Format(@"USB\Class_{0:x2}&SubClass_{1:x2}", nodeInfo.bDeviceClass, nodeInfo.bDeviceSubClass));
            }
            // With no node info the array is empty.
            return list.ToArray();
        }

        public static bool GetDeviceNodeCompatibleds(string deviceId, out int classId, out int subClassId, out int protId)
        {
            var nodeInfo = MacUsbNotifier.GetDeviceInfo(deviceId);
            if (nodeInfo != null)
            {
                classId = nodeInfo.bDeviceClass;
                subClassId = nodeInfo.bDeviceSubClass;
                protId = nodeInfo.bDeviceProtocol;
                return true;
            }
            // With no node info all three outputs are -1, which is outside the byte range the
            // found case can return.
            classId = -1;
            subClassId = -1;
            protId = -1;
            return false;
        }

        public static int GetDeviceNodePortNum(string deviceId)
        {
            var nodeInfo = MacUsbNotifier.GetDeviceInfo(deviceId);
            if (nodeInfo != null)
            {
                return nodeInfo.PortNum;
            }
            // With no node info the result is 0, while the node's own PortNum uses -1 when both
            // port keys are missing.
            return 0;
        }


        public static string GetDeviceNodeDriverKey(string deviceId)
        {
            return string.Empty;
        }

        public static string GetDeviceNodeFriendlyName(string deviceId)
        {
            var nodeInfo = MacUsbNotifier.GetDeviceInfo(deviceId);
            if (nodeInfo != null)
            {
                // Friendly name and description both return the node's Name.
                return nodeInfo.Name;
            }
            return string.Empty;
        }

        public static string GetDeviceNodeDescription(string deviceId)
        {
            var nodeInfo = MacUsbNotifier.GetDeviceInfo(deviceId);
            if (nodeInfo != null)
            {
                return nodeInfo.Name;
            }
            return string.Empty;
        }

        public static string GetDeviceNodeHardwareId(string deviceId)
        {
            return deviceId;
        }

        public static string GetDeviceNodeClass(string deviceId)
        {
            var nodeInfo = MacUsbNotifier.GetDeviceInfo(deviceId);
            if (nodeInfo != null)
            {
                return nodeInfo.ClientClass;
            }
            return string.Empty;
        }

        /// <summary>
        /// With an id, only that node is probed. With a null or empty id, every USB device service
        /// from SetupEnumClassDevs is probed and the result is true if any probe succeeded.
        /// </summary>
        public static bool RescanDrivers(string deviceId)
        {
            bool reval = false;
            if (!string.IsNullOrEmpty(deviceId))
            {
                using (var nodeHandle = GetDeviceNodeInst(deviceId))
                {
                    if (nodeHandle.IsValid())
                    {
                        reval = MacNativeMethods.IOServiceRequestProbe(nodeHandle, MacNativeMethods.IORequestProbeOptions.None) == kern_return_t.SUCCESS;
                    }
                }
            }
            else
            {
                foreach (var info in DeviceHelper.SetupEnumClassDevs(Guid.Empty, "USB", true))
                {
                    var res = MacNativeMethods.IOServiceRequestProbe((IOObjectHandle)info.Handle, MacNativeMethods.IORequestProbeOptions.None);
                    if (res == kern_return_t.SUCCESS)
                    {
                        reval = true;
                    }
                }
            }
            return reval;
        }

        public static DevNodeStatus GetDeviceNodeStatus(string deviceId)
        {
            // A reported id gets OK while the watcher still lists it and DeviceNotThere once it is
            // gone.
            if (IsReported(deviceId))
                return IsDeviceExists(deviceId) ? DevNodeStatus.OK : DevNodeStatus.DeviceNotThere;
            DevNodeStatus reval = DevNodeStatus.Unknown;
            // An unreported id is checked by the IOKit service state of its registry entry.
            var nodeHandle = GetDeviceNodeInst(deviceId);
            if (nodeHandle != null)
            {
                reval = GetDeviceNodeStatus(nodeHandle);
                nodeHandle.SafeClose();
            }
            return reval;
        }
        /// <summary>
        /// Builds capability flags from the IOKit service state and the node info of deviceId.
        /// </summary>
        public static DevNodeCapacility GetDeviceNodeCapacility(string deviceId)
        {
            var flags = DevNodeCapacility.None;
            var handle = GetDeviceNodeInst(deviceId);
            if (handle != null)
            {
                MacNativeMethods.IOServiceState state;
                var res = MacNativeMethods.IOServiceGetState(handle, out state);
                // A failed state read or an inactive service sets WillBeRemoved alone; Removable
                // can still be added below because the node info is read separately.
                if (res != kern_return_t.SUCCESS || (state & MacNativeMethods.IOServiceState.Inactive) == MacNativeMethods.IOServiceState.Inactive)
                {
                    flags = DevNodeCapacility.WillBeRemoved;
                }
                else
                {
                    // Registered maps to DriverLoaded and Matched maps to Started, and both can be
                    // set together.
                    if ((state & MacNativeMethods.IOServiceState.Registered) == MacNativeMethods.IOServiceState.Registered)
                    {
                        flags |= DevNodeCapacility.DriverLoaded;
                    }
                    if ((state & MacNativeMethods.IOServiceState.Matched) == MacNativeMethods.IOServiceState.Matched)
                    {
                        flags |= DevNodeCapacility.Started;
                    }
                }
                USB_DEVICE_NODE_INFO nodeInfo;
                if (GetDeviceNodeInfo(deviceId, out nodeInfo))
                {
                    // The Removable bit is set when the device is not marked non-removable and is
                    // not built in.
                    if (!nodeInfo.NonRemovable && !nodeInfo.BuiltIn)
                    {
                        flags |= DevNodeCapacility.Removable;
                    }
                }
                handle.SafeClose();
            }
            return flags;
        }
        /// <summary>
        /// A failed state read or an inactive service gives DeviceNotThere. A state of None gives
        /// Unknown, and any other state gives OK.
        /// </summary>
        private static DevNodeStatus GetDeviceNodeStatus(IOObjectHandle handle)
        {
            DevNodeStatus reval = DevNodeStatus.Unknown;
            if (handle != null)
            {
                MacNativeMethods.IOServiceState state;
                var res = MacNativeMethods.IOServiceGetState(handle, out state);
                if (res != kern_return_t.SUCCESS || (state & MacNativeMethods.IOServiceState.Inactive) == MacNativeMethods.IOServiceState.Inactive)
                {
                    reval = DevNodeStatus.DeviceNotThere;
                }
                else
                {
                    if (state != MacNativeMethods.IOServiceState.None)
                    {
                        reval = DevNodeStatus.OK;
                    }
                }
            }
            return reval;
        }
        /// <summary>
        /// Uses the same state tests as GetDeviceNodeStatus: a failed read or an inactive service
        /// means no device, a state of None also means no device, and any other state means
        /// connected.
        /// </summary>
        public static USB_CONNECTION_STATUS GetDeviceNodeConnectionStatus(string deviceId)
        {
            var connetionStatus = USB_CONNECTION_STATUS.NoDeviceConnected;
            var handle = GetDeviceNodeInst(deviceId);
            if (handle != null)
            {
                MacNativeMethods.IOServiceState state;
                var res = MacNativeMethods.IOServiceGetState(handle, out state);
                if (res != kern_return_t.SUCCESS || (state & MacNativeMethods.IOServiceState.Inactive) == MacNativeMethods.IOServiceState.Inactive)
                {
                    connetionStatus = USB_CONNECTION_STATUS.NoDeviceConnected;
                }
                else
                {
                    if (state != MacNativeMethods.IOServiceState.None)
                    {
                        connetionStatus = USB_CONNECTION_STATUS.DeviceConnected;
                    }
                }
                handle.SafeClose();
            }
            return connetionStatus;
        }

        public static bool EjectDevice(string deviceId, bool silent)
        {
            return false;
        }

        /// <summary>
        /// Only ADDRESS, CLASS, CLASSGUID, SERVICE, LOWERFILTERS and PHYSICAL_DEVICE_OBJECT_NAME,
        /// or their aliases, are answered; FRIENDLYNAME, for example, throws NotSupportedException.
        /// </summary>
        public static string GetDeviceNodeInfo(string deviceId, DevPropId CM_DRP)
        {
            switch (CM_DRP)
            {
                // The port number is printed in the invariant culture, so port 3 gives "3".
                case DevPropId.ADDRESS: return GetDeviceNodePortNum(deviceId).ToString(System.Globalization.CultureInfo.InvariantCulture);
                case DevPropId.CLASS: return GetDeviceNodeClass(deviceId);
                // With no node info this prints Guid.Empty as all zeros rather than an empty
                // string.
                case DevPropId.CLASSGUID: return GetDeviceNodeClassGuid(deviceId).ToString();
                case DevPropId.SERVICE: return string.Empty;
                case DevPropId.LOWERFILTERS: return string.Empty;
                case DevPropId.PHYSICAL_DEVICE_OBJECT_NAME: return GetDeviceNodePath(deviceId);
                default:
                    throw new NotSupportedException();
            }
        }
        /// <summary>
        /// The name the node is opened by: on IOKit its registry path.
        /// </summary>
        public static string GetPhysicalDeviceObjectName(string deviceId)
        {
            return GetDeviceNodeInfo(deviceId, DevPropId.PHYSICAL_DEVICE_OBJECT_NAME);
        }

        public static DriveInfo[] GetChildDiskVolumes(string deviceId)
        {
            return GetChildVolumes(deviceId, false);
        }

        public static DriveInfo[] GetChildCDRomVolumes(string deviceId)
        {
            return GetChildVolumes(deviceId, true);
        }

        /// <summary>
        /// The mounted volumes of the media under deviceId in the service plane: CD and DVD media
        /// when cdRom is set, other media otherwise. A volume is matched by the number of the
        /// device it is mounted from, the media's BSD major and minor.
        /// </summary>
        static DriveInfo[] GetChildVolumes(string deviceId, bool cdRom)
        {
            // Device numbers of the matching media found anywhere below deviceId.
            var devices = new List<int>();
            AddChildMediaDevices(deviceId, cdRom, devices);
            var drives = new List<DriveInfo>();
            // With no media found, the drive list is never read and the result is an empty array.
            if (devices.Count > 0)
            {
                foreach (var drive in DriveInfo.GetDrives())
                {
                    int device;
                    // A drive whose device number cannot be read is left out.
                    if (MacNativeMethods.GetDeviceNumber(drive.RootDirectory.FullName, out device) && devices.Contains(device))
                        drives.Add(drive);
                }
            }
            return drives.ToArray();
        }

        /// <summary>
        /// Recurses through the whole service-plane subtree below id, and every child is searched
        /// whether or not it is media.
        /// </summary>
        static void AddChildMediaDevices(string id, bool cdRom, List<int> devices)
        {
            foreach (IOObjectHandle handle in EnumChildNode(id, true))
            {
                // The cdRom flag picks the kind: a CD or DVD media node passes only when cdRom is
                // true, and any other media only when it is false.
                if (MacNativeMethods.IOObjectConformsTo(handle, IOKitDefines.kIOMediaClass)
                    && cdRom == (MacNativeMethods.IOObjectConformsTo(handle, IOKitDefines.kIOCDMediaClass) || MacNativeMethods.IOObjectConformsTo(handle, IOKitDefines.kIODVDMediaClass)))
                {
                    NSDictionary properties;
                    // -1 serves as the missing-key value, so a node with no "BSD Major" is
                    // skipped, while major 0 is accepted.
                    if (MacNativeMethods.IORegistryEntryCreateCFProperties(handle, out properties, IOKitDefines.kCFAllocatorDefault, 0) == kern_return_t.SUCCESS
                        && properties != null && properties.TryGetValue("BSD Major", -1) >= 0)
                    {
                        // A device number holds the major in its high byte and the minor below.
                        devices.Add(properties.TryGetValue("BSD Major", 0) << 24 | properties.TryGetValue("BSD Minor", 0));
                    }
                }
                AddChildMediaDevices(GetDeviceNodeId(handle), cdRom, devices);
            }
        }

        public static bool GetDeviceNodeInfo(string id, out USB_DEVICE_NODE_INFO nodeInfo)
        {
            nodeInfo = MacUsbNotifier.GetDeviceInfo(id);
            return nodeInfo != null;
        }

        public static bool GetDeviceNodeInfo(IOObjectHandle handle, out USB_DEVICE_NODE_INFO nodeInfo)
        {
            nodeInfo = MacUsbNotifier.GetDeviceInfo(handle);
            return nodeInfo != null;
        }
        /// <summary>
        /// Looks among the hub's USB-plane children for the first one whose PortNum equals portNum.
        /// A negative portNum, or a child whose PortNum is -1, never matches.
        /// </summary>
        public static bool GetDeviceNodeInfo(string hubId, int portNum, out USB_DEVICE_NODE_INFO nodeInfo)
        {
            foreach (IOObjectHandle handle in EnumChildNode(hubId))
            {
                USB_DEVICE_NODE_INFO nodeInfo1;
                if (GetDeviceNodeInfo(handle, out nodeInfo1))
                {
                    if (nodeInfo1.PortNum >= 0 && portNum >= 0 && nodeInfo1.PortNum == portNum)
                    {
                        nodeInfo = nodeInfo1;
                        return true;
                    }
                }
            }
            nodeInfo = null;
            return false;
        }

        /// <summary>
        /// Returns an unopened wrapper; the caller calls Open before using it and Close afterwards.
        /// </summary>
        public static IUSBIOInterface GetIOInterface(string path)
        {
            return new USBIOService(path);
        }
        /// <summary>
        /// Stored from the "Device Speed" property by casting its number, so 2 gives UsbHighSpeed.
        /// </summary>
        public enum USB_DEVICE_SPEED
        {
            UsbLowSpeed,
            UsbFullSpeed,
            UsbHighSpeed,
            UsbSuperSpeed
        }
        public enum StateChangeCode
        {
            Enable = 1,
            Disable,
            PropChange,
            Start,
            Stop
        }
        #region HUB
        /// <summary>
        /// Starts at NoDeviceConnected = 0, which is what GetDeviceNodeConnectionStatus returns
        /// when the path does not resolve.
        /// </summary>
        public enum USB_CONNECTION_STATUS
        {
            NoDeviceConnected,
            DeviceConnected,
            DeviceFailedEnumeration,
            DeviceGeneralFailure,
            DeviceCausedOvercurrent,
            DeviceNotEnoughPower,
            DeviceNotEnoughBandwidth,
            DeviceHubNestedTooDeeply,
            DeviceInLegacyHub,
            DeviceEnumerating,
            DeviceReset
        }
        #endregion
    }
}
