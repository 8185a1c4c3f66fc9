/*
 * Describes one USB-attached mobile device built around its bus DeviceNodeInfo. Refresh reads the
 * node and its USB interface descriptors to fill the serial number and to detect the OS platform
 * and MTP debug mode from vendor-specific interface triples. InitNames then fills manufacturer,
 * model, friendly name and OS version from the node's strings and from the WPD device until a WPD
 * name is found. A per-platform table of expected interfaces (class GUID plus
 * class/subclass/protocol) drives FindExpectInterface, which finds the node that driver
 * installation targets. Equality and hashing follow the bus node.
 */
using System;
using System.Runtime.InteropServices;
using System.Reflection;
using System.Windows.WPD;
using ZALRELIN.Common;
using ZALRELIN.Device.Interop;
using ZALRELIN.Device.MTP;

namespace ZALRELIN.Device
{
    public class USBDeviceBaseInfo : DeviceBaseInfo, IUSBDeviceBaseInfo
    {
        /// <summary>
        /// The bus node. It is assigned only in the constructors; ChangeId alters its id but not
        /// the reference.
        /// </summary>
        private DeviceNodeInfo deviceNode;

        //设备驱动安装状态
        private DeviceDriverInstallState driverInstallState;
        /// <summary>
        /// Set once WPD has supplied a model or a friendly name that differs from the model; from
        /// then on InitNames no longer queries WPD.
        /// </summary>
        private bool hasWpdName;
        /// <summary>
        /// Latched after the first serial number is accepted, so later refreshes do not overwrite
        /// PSN.
        /// </summary>
        private bool hasSN;
        private ulong ecid;

        #region  IUSBDeviceBaseInformationPool Members

        public USBDeviceBaseInfo(string id,
            string alias,
            string manufacturer,
            string brand,
            string model,
            MobilePlatformID osplatform,
            string smallIcon, string largeIcon, bool isUnknown)
            : base(id, string.Empty, alias, manufacturer, brand, model, osplatform, smallIcon, largeIcon, isUnknown)
        {
            // Builds the node from the id. PSN is taken from any non-empty serial, even one
            // containing '&', which Refresh would reject.
            deviceNode = new DeviceNodeInfo(id);

            if (!string.IsNullOrEmpty(deviceNode.SerialNumber))
            {
                PSN = deviceNode.SerialNumber;
            }
            Refresh();
        }

        /// <summary>
        /// deviceNode must not be null, because its Id and SerialNumber are read while calling the
        /// base constructor.
        /// </summary>
        public USBDeviceBaseInfo(DeviceNodeInfo deviceNode,
            string alias,
            string manufacturer,
            string brand,
            string model,
            MobilePlatformID osplatform,
            string smallIcon, string largeIcon, bool isUnknown)

            : base(deviceNode.Id, deviceNode.SerialNumber, alias, manufacturer, brand, model, osplatform, smallIcon, largeIcon, isUnknown)
        {
            this.deviceNode = deviceNode;
            Refresh();
        }

        public override void Refresh()
        {
            // Every property change made during the refresh sits between BeginUpdate and
            // EndUpdate. The finally keeps the two paired even if a descriptor read throws.
            BeginUpdate();
            try
            {
                base.Refresh();

                DeviceNodeInfo busNode = deviceNode;
                if (busNode != null)
                {
                    busNode.Refresh(false);

                    string sn = deviceNode.SerialNumber;
                    // A serial containing '&' is never adopted here. The first acceptable serial
                    // wins and sets hasSN.
                    if (!hasSN && !string.IsNullOrEmpty(sn) && !sn.Contains("&"))
                    {
                        hasSN = true;
                        PSN = sn;
                    }

                    // Descriptors are read through the parent hub and port number first, then by
                    // the node's own id. The scan runs only when one read succeeds and returns a
                    // non-null interface list.
                    DeviceHelper.USB_DEVICE_NODE_INFO usbNode;

                    //调用一次DeviceHelper.GetDeviceNodeInfo初始化InterfaceDescInfo
                    if ((DeviceHelper.GetDeviceNodeInfo(busNode.ParentId, busNode.PortNum, out usbNode) || DeviceHelper.GetDeviceNodeInfo(busNode.Id, out usbNode)) &&
                        usbNode.Interfaces != null)
                    {
                        // The device's VID must equal a value defined in the vendor enums for the
                        // interface checks below to apply.
                        bool isAndroidDevice = Enum.IsDefined(typeof(AndroidVenderIds), busNode.VID);
                        bool isWp7Device = Enum.IsDefined(typeof(WindowsPhoneVenderIds), busNode.VID);

                        foreach (DeviceHelper.USBInterfaceDescInfo info in usbNode.Interfaces)
                        {

                            // The first matching interface decides and the loop stops. If the
                            // platform is already known, a 0xFF/0x42/0x01 interface matches
                            // nothing and the scan goes on; a 0xFF/0x42/0x03 interface still sets
                            // USBDebugModeWithMTP.
                            if (isAndroidDevice && OSPlatform == MobilePlatformID.UNKNOWN && 
                                    info.bInterfaceClass == 0xFF && 
                                    info.bInterfaceSubClass == 0x42 && 
                                    info.bInterfaceProtocol == 0x01)
                            {
                                OSPlatform = MobilePlatformID.Android;
                                break;
                            }
                            else if (isAndroidDevice &&
                                info.bInterfaceClass == 0xFF &&
                                info.bInterfaceSubClass == 0x42 &&
                                info.bInterfaceProtocol == 0x03)
                            {
                                if (OSPlatform == MobilePlatformID.UNKNOWN)
                                {
                                    OSPlatform = MobilePlatformID.Android;
                                }
                                WorkingMode = DeviceWorkingMode.USBDebugModeWithMTP;
                                break;
                            }
                            else if (isWp7Device && OSPlatform == MobilePlatformID.UNKNOWN && 
                                    info.bInterfaceClass == 0xFF && 
                                    info.bInterfaceSubClass == 0xFF && 
                                    info.bInterfaceProtocol == 0xFF)
                            {
                                OSPlatform = MobilePlatformID.WindowsPhone;
                                break;
                            }
                        }
                    }

                    // Runs on every Refresh while a bus node exists, after any platform change
                    // above.
                    InitNames();
                }
            }
            finally
            {
                EndUpdate();
            }
        }

        /// <summary>
        /// After the base names, takes manufacturer and model from the bus node's strings unless
        /// the device is in USBDebugModeWithMTP. It then tries WPD until a WPD name has been found.
        /// </summary>
        protected override void InitNames()
        {
            base.InitNames();

            DeviceNodeInfo busNode = deviceNode;

            if (busNode != null)
            {
                BeginUpdate();
                try
                {
                    if (WorkingMode != DeviceWorkingMode.USBDebugModeWithMTP)
                    {
                        // Generic values are ignored: "Android" or "unknown" as manufacturer (any
                        // case), and a product starting with "Fastboot", starting or ending with
                        // "Android", or equal to "unknown". Manufacturer and model already marked
                        // detected are kept.
                        if (!string.IsNullOrEmpty(busNode.Manufacturer) && !ManufacturerDetected &&
                            !string.Equals(busNode.Manufacturer, "Android", StringComparison.InvariantCultureIgnoreCase) &&
                            !string.Equals(busNode.Manufacturer, "unknown", StringComparison.InvariantCultureIgnoreCase))
                        {
                            Manufacturer = busNode.Manufacturer;
                        }

                        if (!string.IsNullOrEmpty(busNode.Product) && !ModelDetected &&
                            !busNode.Product.StartsWith("Fastboot", StringComparison.OrdinalIgnoreCase) &&
                            !busNode.Product.StartsWith("Android", StringComparison.OrdinalIgnoreCase) &&
                            !busNode.Product.EndsWith("Android", StringComparison.OrdinalIgnoreCase) &&
                            !string.Equals(busNode.Product, "unknown", StringComparison.OrdinalIgnoreCase))
                        {
                            Model = busNode.Product;
                        }
                    }

                    if (!hasWpdName)
                    {
                        InitNamesByWpd(busNode);
                    }
                }
                finally
                {
                    EndUpdate();
                }
            }
        }

        /// <summary>
        /// Runs the worker directly on the calling thread, and only when OSUtils reports Windows.
        /// </summary>
        private void InitNamesByWpd(IDeviceNodeInfo usbNode)
        {
            if (OSUtils.IsWindows)
            {
                InitNamesByWpdWorker(usbNode);
            }
        }

        private void InitNamesByWpdWorker(object state)
        {
            IDeviceNodeInfo usbNode = (IDeviceNodeInfo)state;

            string manufacturer = string.Empty;
            string model = string.Empty;
            string frName = string.Empty;
            string ver = string.Empty;

            // Without a WPD node all four strings stay empty, and nothing below changes.
            IDeviceNodeInfo wpdNode = usbNode.WpdNode;
            if (wpdNode != null)
            {
                if (OSUtils.IsWindows)
                {
                    WpdObject device = PortableDeviceHelper.CreateDevice(wpdNode.Id, usbNode.SerialNumber);
                    if (device != null)
                    {
                        manufacturer = device.Device.Manufacturer;
                        model = device.Device.Model;
                        frName = device.Device.FriendlyName;
                        ver = device.Device.FirmwareVersion;
                    }
                }
                else
                {
                    MtpDevice device = MtpDeviceHelper.CreateDevice(wpdNode.Id, usbNode.SerialNumber);
                    if (device != null)
                    {
                        manufacturer = device.Manufacturer;
                        model = device.Model;
                        frName = device.FriendlyName;
                        ver = device.FirmwareVer;
                    }
                }
            }

            BeginUpdate();
            try
            {
                // The manufacturer respects ManufacturerDetected, but a non-empty WPD model
                // replaces Model unconditionally.
                if (!string.IsNullOrEmpty(manufacturer) && !ManufacturerDetected)
                {
                    Manufacturer = manufacturer;
                }

                // A friendly name equal to the model (ignoring case) is dropped, so the same text
                // is not shown twice.
                if (!string.IsNullOrEmpty(frName) && !string.Equals(frName, model, StringComparison.CurrentCultureIgnoreCase))
                {
                    FriendlyName = frName;
                    hasWpdName = true;
                }

                if (!string.IsNullOrEmpty(model))
                {
                    Model = model;
                    hasWpdName = true;
                }

                // Parsed only when the firmware string starts with a digit and no OS version with
                // a non-zero major is set. "4.2.2" becomes Version 4.2.2; "4.2.2-b1" makes the
                // Version constructor throw, and the exception is logged.
                if (!StringUtils.IsNullOrWhiteSpace(ver) && char.IsDigit(ver,0)) 
                {
                    if (OSVersion == null || OSVersion.Major == 0)
                    {
                        try
                        {
                            OSVersion = new Version(ver);
                        }
                        catch (Exception e)
                        {
                            Loger.WriteLine("Parse MTP Firmware Version Error: ", e);
                        }
                    }
                }
            }
            finally
            {
                EndUpdate();
            }
        }

        #endregion

        /// <summary>
        /// Any IUSBDeviceBaseInfo is compared by its device node. Other objects fall back to the
        /// base comparison.
        /// </summary>
        public override bool Equals(object obj)
        {
            IUSBDeviceBaseInfo other = obj as IUSBDeviceBaseInfo;

            if (other != null)
            {
                return this.deviceNode.Equals(other.DeviceNode);
            }

            return base.Equals(obj);
        }

        /// <summary>
        /// Hashes the node so that objects equal through Equals get matching hash codes.
        /// </summary>
        public override int GetHashCode()
        {
            if (deviceNode != null)
            {
                return deviceNode.GetHashCode();
            }

            return base.GetHashCode();
        }

        /// <summary>
        /// Keeps the node's id and this object's Id in step.
        /// </summary>
        public void ChangeId(string newId)
        {
            deviceNode.ChangeId(newId);
            Id = newId;
        }

        public bool GetExpectInterfaceClassGuid(out Guid classGuid)
        {
            int classId, subClassId, protId;

            return GetExpectInterfaceCompat(out classGuid, out classId, out subClassId, out protId);
        }

        /// <summary>
        /// Virtual, so derived classes can change the expected interface. This version reads the
        /// table for the current OSPlatform.
        /// </summary>
        public virtual bool GetExpectInterfaceCompat(out Guid classGuid, out int classId, out int subClassId, out int protId)
        {
            return GetExpectInterfaceCompat(OSPlatform, out classGuid, out classId, out subClassId, out protId);
        }

        /// <summary>
        /// Static lookup of the expected interface per platform. Platforms not listed return false
        /// with zeros and Guid.Empty. PTPCamera and WindowsPhone return true but with Guid.Empty,
        /// so GUID-based searches skip them.
        /// </summary>
        public static bool GetExpectInterfaceCompat(MobilePlatformID platform,
                            out Guid classGuid, out int classId, out int subClassId, out int protId)
        {
            switch (platform)
            {
                case MobilePlatformID.Android:
                    classGuid = DeviceClassGuids.AndroidUSBClassId;             
                    // 255/66/1 is 0xFF/0x42/0x01, the same triple Refresh uses to detect this
                    // platform.
                    classId = 255;
                    subClassId = 66;
                    protId = 1;

                    return true;

                case MobilePlatformID.iOS:
                    classGuid = DeviceClassGuids.IOSUSBInterfaceId;
                    classId = 0x06;
                    subClassId = 0x01;
                    protId = 0x01;

                    return true;

                case MobilePlatformID.iPhoneDFU:
                    classGuid =  DeviceClassGuids.IOSUSBClassId;
                    classId = 0x08;
                    subClassId = 0x06;
                    protId = 0x50; //80

                    return true;


                case MobilePlatformID.PTPCamera:
                    classId = 0x02;
                    subClassId = 0x0B;
                    protId = 0x01;

                    classGuid = Guid.Empty;
                    return true;

                case MobilePlatformID.WindowsPhone:
                    classId = 0xFF;
                    subClassId = 0xFF;
                    protId = 0xFF;

                    classGuid = Guid.Empty;
                    return true;

                default:
                    classId = 0;
                    subClassId = 0;
                    protId = 0;
                    classGuid = Guid.Empty;
                    return false;
            }
        }

        /// <summary>
        /// Virtual hook used only by the iOS branch of FindExpectInterface, which matches by GUID
        /// and triple together.
        /// </summary>
        public virtual bool IsCompatible(IDeviceNodeInfo node, Guid gclass, int classId, int subClassId, int protId)
        {
            return node.IsCompatible(gclass, classId, subClassId, protId);
        }

        /// <summary>
        /// Checks the node's own class, subclass and protocol against 0xFF/0x43/0x01.
        /// </summary>
        public virtual bool IsXiaoMiCompatible(IDeviceNodeInfo node)
        {
            return (node.ClassId == 0xFF) &&
                    (node.SubClassId == 0x43) &&
                    (0x01 == node.ProtocolId);
        }

        public IDeviceNodeInfo FindXiaoMiInterface()
        {
            IDeviceNodeInfo deviceNode = null;

            // The bus node is checked first. Otherwise the children are refreshed, then searched
            // recursively with Guid.Empty and the 0xFF/0x43/0x01 triple.
            if (IsXiaoMiCompatible(this.deviceNode))
            {
                return this.deviceNode;
            }

            //先找子设备的期望接口
            this.deviceNode.Children.Update();
            deviceNode = this.deviceNode.Children.Find(Guid.Empty, 0xFF, 0x43, 0x01, true);

            return deviceNode;
        }

        /// <summary>
        /// Search order: the bus node itself, then the refreshed children, then (outside iOS) an
        /// expected interface listed in the bus node's own descriptors. If all of these fail, a
        /// 0xFF/0x43/0x01 interface gives null; otherwise a class-GUID search of the children is
        /// tried. Platforms with no table entry go straight to the fallbacks.
        /// </summary>
        public IDeviceNodeInfo FindExpectInterface()
        {
            IDeviceNodeInfo deviceNode = null;

            Guid classGuid;
            int classId, subClassId, protId;
            if (this.GetExpectInterfaceCompat(out classGuid, out classId, out subClassId, out protId))
            {
                // For iOS with a non-empty GUID, both the bus node and the children are matched by
                // GUID plus triple through IsCompatible.
                if (OSPlatform == MobilePlatformID.iOS && classGuid.CompareTo(Guid.Empty) != 0)
                {
                    //检查苹果设备的设备自身是否符合
                    if (IsCompatible(this.deviceNode, classGuid, classId, subClassId, protId))
                    {
                        return this.deviceNode;
                    }

                    //先找子设备的期望接口
                    this.deviceNode.Children.Update();
                    deviceNode = this.deviceNode.Children.Find(classGuid, classId, subClassId, protId, true);

                }
                else
                {
                    // All other platforms match on the class/subclass/protocol triple only.
                    if (this.deviceNode.IsCompatible(classId, subClassId, protId))
                    {
                        return this.deviceNode;
                    }

                    //先找子设备的期望接口
                    this.deviceNode.Children.Update();
                    // A device that the USB watcher reported holds its interfaces in its own node.
                    deviceNode = this.deviceNode.Children.Find(classId, subClassId, protId, true) ?? (ContainsExpertInterface() ? this.deviceNode : null);
                }
            }

            // Reached when nothing matched. A found 0xFF/0x43/0x01 interface ends the search with
            // null instead of trying the GUID search.
            if (deviceNode == null)
            {
                if (FindXiaoMiInterface() != null)
                {
                    //是小米设备，无需再检查是否有ADB组合设备
                    return null;
                }
                deviceNode = FindExpectInterfaceByClass();
            }

            return deviceNode;
        }

        public bool ContainsExpertInterface()
        {
            return ContainsExpertInterface(OSPlatform);
        }

        /// <summary>
        /// Reads descriptors by this device's Id and returns true if any interface carries the
        /// expected triple. It returns false for platforms without an expectation, without a node,
        /// or when the read fails.
        /// </summary>
        public bool ContainsExpertInterface(MobilePlatformID platform)
        {
            Guid classGuid;
            int classId, subClassId, protId;
            DeviceHelper.USB_DEVICE_NODE_INFO usbNode;

            if (GetExpectInterfaceCompat(platform, out classGuid, out classId, out subClassId, out protId)
                 && deviceNode != null
                && DeviceHelper.GetDeviceNodeInfo(Id, out usbNode) && usbNode.Interfaces!=null)
            {
                foreach (DeviceHelper.USBInterfaceDescInfo iface in usbNode.Interfaces)
                {
                    if (iface.bInterfaceClass == classId
                        && iface.bInterfaceSubClass == subClassId
                        && iface.bInterfaceProtocol == protId)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Searches the children by the expected class GUID without refreshing them; it relies on
        /// FindExpectInterface's earlier Update. Android retries with the WinUSB class GUID.
        /// </summary>
        public IDeviceNodeInfo FindExpectInterfaceByClass()
        {
            Guid classGuid;
            IDeviceNodeInfo deviceNode = null;
            if (GetExpectInterfaceClassGuid(out classGuid))
            {
                if (classGuid != Guid.Empty)
                {
                    deviceNode = this.deviceNode.Children.Find(classGuid, true);
                    if (deviceNode == null && OSPlatform == MobilePlatformID.Android)
                    {
                        deviceNode = this.deviceNode.Children.Find(DeviceClassGuids.AndroidWinUSBClassId, true);
                    }
                }
            }
            return deviceNode;
        }

        #region IUSBDeviceBaseInformationPool Members



        /// <summary>
        /// Returns the expected interface's status when found. Otherwise it returns Unknown for
        /// platforms that expect an interface, and the bus node's status for platforms that do not.
        /// Each read runs FindExpectInterface and so re-enumerates the children.
        /// </summary>
        public DeviceNodeStatus ExpectInterfaceStatus
        {
            get
            {
                IDeviceNodeInfo childNode = FindExpectInterface();
                if (childNode!=null)
                {
                    return childNode.Status;
                }
                else
                {
                    Guid classGuid;
                    int classId, subClassId, protId;
                    if (this.GetExpectInterfaceCompat(out classGuid, out classId, out subClassId, out protId))
                    {
                        return DeviceNodeStatus.Unknown;
                    }
                    else
                    {
                        return deviceNode.Status;
                    }
                }
            }
        }

        public bool HasWpdName
        {
            get { return hasWpdName; }
        }

        #endregion

        #region IUSBDeviceBaseInfo Members

        /// <summary>
        /// The explicit interface member returns the same object as the typed DeviceNode property.
        /// </summary>
        IDeviceNodeInfo IDeviceBaseInfo.DeviceNode
        {
            get { return deviceNode; }
        }

        public DeviceNodeInfo DeviceNode
        {
            get { return deviceNode; }
        }

        public ulong ECID
        {
            get
            {
                return ecid;
            }
            set
            {
                ecid = value;
            }
        }

        /// <summary>
        /// Plain storage. DriverInstallTask sets Installing before its steps and Succeeded or
        /// Failed afterwards.
        /// </summary>
        public DeviceDriverInstallState DriverInstallState
        {
            get
            {
                return driverInstallState;
            }
            set
            {
                driverInstallState = value;
            }
        }

        #endregion
    }
}
