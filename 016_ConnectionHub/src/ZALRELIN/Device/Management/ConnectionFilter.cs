/*
 * Decides which USB device nodes and mobile platforms the connection layer accepts, and corrects
 * platform guesses made from USB vendor and product ids. The node checks combine vendor and
 * product ids, the class ids of a node and of its children, the removable capability and the eject
 * status. The platform checks compare an info's OSPlatform with the platformFilter flag set, and
 * several of them rewrite OSPlatform as a side effect. Setting PlatformFilter re-registers the
 * Android wireless scan and add-connection handler, then rescans once the hub is loaded. Blacklist
 * lookups read DCList.ini files under the sections "android" and "all".
 */
using System;
using System.Collections.Generic;
using System.IO;
using ZALRELIN.Common;
using ZALRELIN.Configuration;
using ZALRELIN.Device.Android;
using ZALRELIN.Device.Connection;
using ZALRELIN.Device.Interop;
using USBVendorIds = A.USBVendorIds;


namespace ZALRELIN.Device.Management
{
    /// <summary>
    /// 手机设备连接过滤
    /// </summary>
    public static class ConnectionFilter
    {

        /// <summary>
        /// The default filter holds these five flags only, so Blackberry and any other platform
        /// fail IsSupportPlatform until the filter is changed.
        /// </summary>
        private static MobilePlatformID platformFilter = MobilePlatformID.WinPhone | MobilePlatformID.Android | MobilePlatformID.Apple | MobilePlatformID.Symbian | MobilePlatformID.WindowsCdrom;


        /// <summary>
        /// Looked up by DoAddConnection; the only entry added here is Android, by
        /// RegisterCustomScan.
        /// </summary>
        private static Dictionary<MobilePlatformID, AddWirelessConnectionHandler> addConnectionHanders = new Dictionary<MobilePlatformID, AddWirelessConnectionHandler>();


        /// <summary>
        /// 无线连接扫描事件
        /// </summary>
        public static event WirelessConnectionScanHandler WirelessConnectionScan;

        /// <summary>
        /// Created once by InitDCListConfig and then reused, while dclistConfigApp is rebuilt on
        /// every CheckAndroidBlackList call.
        /// </summary>
        private static IniConfig dclistConfig;
        static IniConfig dclistConfigApp;

        /// <summary>
        /// Guards creation and assignment of both ini objects; the reads that follow happen outside
        /// the lock.
        /// </summary>
        private static readonly object syncRoot = new object();

        /// <summary>
        /// 判断是不是一个移动设备
        /// </summary>
        /// <param name="usbInfo"></param>
        /// <returns></returns>
        internal static bool CheckIsMobileDevice(IDeviceNodeInfo usbInfo)
        {
            // A node counts as mobile only if both ids are nonzero, its own class is in the
            // include list, it is removable and it reports a speed; a removable class 255 node
            // whose speed is None gives false.
            if (usbInfo.PID != 0 && usbInfo.VID != 0 && IsIncludeUSBNode(usbInfo))
                return (usbInfo.Capacility & DeviceNodeCapacility.Removable) == DeviceNodeCapacility.Removable && usbInfo.DeviceSpeed != USBDeviceSpeed.None;
            return false;
        }
        private static bool IsIncludeUSBNode(IDeviceNodeInfo usbNode)
        {
            bool hasIncluded = false;
            // Only the listed class ids give true; every other class, including the ones
            // IsExcludeUSBNode matches, gives false.
            switch (usbNode.ClassId)
            {
                case 6:
                case 8:
                case 10:
                case 0:
                case 2:
                case 254:
                case 255:
                    hasIncluded = true;
                    break;
            }
            return hasIncluded;
        }

        private static bool IsExcludeUSBNode(IDeviceNodeInfo usbNode)
        {
            // The two class lists share no value, so a node can never be both included and
            // excluded.
            switch (usbNode.ClassId)
            {
                case 1:
                case 3:
                case 7:
                case 9:
                case 14:
                    return true;
            }
            return false;
        }


        private static bool CheckChildrenIsExclude(IDeviceNodeInfo nodeInfo)
        {
            bool hasExclude = false;
            bool hasInclude = false;
            // Because the lists are disjoint the else-if order changes nothing, and children whose
            // class is in neither list set neither flag.
            foreach (IDeviceNodeInfo child in nodeInfo.Children)
            {
                if (IsExcludeUSBNode(child))
                {
                    hasExclude = true;
                }
                else if (IsIncludeUSBNode(child))
                {
                    hasInclude = true;
                }
            }
            // Excluded only when at least one child is excluded and none is included; a node with
            // no children gives false, and children of class 3 and 255 give false.
            return hasExclude && !hasInclude;
        }


        /// <summary>
        /// 排除不是用于连接和同步的USB设备
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        internal static bool IsExcludeUSBDevice(IDeviceNodeInfo usbInfo)
        {
            // The checks run in order and the first match returns true.
            if (usbInfo.PID == 0 && usbInfo.VID == 0)
            {
                return true;
            }
            // 3599 equals 0x0e0f, so the numeric VID and the vid parsed from the Id string are
            // compared with the same value, which also catches nodes whose VID field does not hold
            // it.
            if (usbInfo.VID == 3599 || (string.Equals(DeviceHelper.GetVid(usbInfo.Id), "0e0f", StringComparison.OrdinalIgnoreCase)))
            {
                return true;
            }
            if (IsExcludeUSBNode(usbInfo))
                return true;
            if (CheckChildrenIsExclude(usbInfo))
            {
                return true;
            }
            // An Apple-VID node whose serial is shorter than 40 characters is excluded only when
            // it or a direct child is ejected; serials of 40 or more characters skip the eject
            // test.
            if (usbInfo.VID == (int)USBVendorIds.Apple && !string.IsNullOrEmpty(usbInfo.SerialNumber))
            {
                string number = usbInfo.SerialNumber;
                if (number.Length < 40)
                {
                    if (IsDeviceEjected(usbInfo))
                        return true;
                }
            }
            // This vendor and product pair is excluded only when the node's class is 8.
            if (usbInfo.VID == 0x12D1 && usbInfo.ClassId == 8 && usbInfo.PID == 5190)
            {
                return true;
            }
            return false;           
        }

        /// <summary>
        /// 判断是否Eject，当插上Device之后，会出现Driver以及Device Instance的ID出问题，状态变成47
        /// </summary>
        /// <param name="nodeInfo"></param>
        /// <returns></returns>
        internal static bool IsDeviceEjected(IDeviceNodeInfo nodeInfo)
        {
            // A null node counts as ejected, so callers treat it as excluded.
            if (nodeInfo == null)
                return true;
            if (nodeInfo.Status == DeviceNodeStatus.Eject)
                return true;
            // Only direct children are inspected, not deeper descendants.
            foreach (DeviceNodeInfo dev in nodeInfo.Children)
            {
                if (dev.Status == DeviceNodeStatus.Eject)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// 获取当前设备是否属于当前过滤器允许的设备
        /// </summary>
        /// <returns></returns>
        public static bool IsSupportPlatform(USBDeviceBaseInfo info)
        {
            // All three must hold: the platform passes the filter, the node is not excluded and
            // the serial number is non-empty.
            return IsSupportPlatform(info.OSPlatform) && !IsExcludeUSBDevice(info.DeviceNode) && !string.IsNullOrEmpty(info.DeviceNode.SerialNumber);
        }
        /// <summary>
        /// 获取当前设备是否属于当前过滤器允许的设备
        /// </summary>
        /// <returns></returns>
        public static bool IsSupportPlatform(MobilePlatformID platform)
        {
            // Every bit of platform must lie inside the filter, so with the default filter
            // Android|Blackberry fails because the Blackberry bit is missing; None always fails.
            return platform != MobilePlatformID.None && (platform & platformFilter) == platform;
        }



        /// <summary>
        /// Android 优先
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        internal static bool CheckIsAndroidPlatform(USBDeviceBaseInfo info)
        {
            // OSPlatform is set to Android only on success and left unchanged otherwise.
            if (info.DeviceNode != null && info.ContainsExpertInterface(MobilePlatformID.Android))
            {
                info.OSPlatform = MobilePlatformID.Android;
                return true;
            }
            return false;
        }


        /// <summary>
        /// UsbID优先
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        internal static bool CheckIsWindowsPhonePlatform(USBDeviceBaseInfo info)
        {
            if (info.DeviceNode != null)
            {
                bool isVIDAndNameWP = false;
                bool isVID = false;
                bool isExtendWP = false;
                // The method returns true only when all three tests pass: the VID is defined in
                // WindowsPhoneVenderIds, the info has a WinPhone expert interface, and the name
                // matches.
                isVIDAndNameWP = Enum.IsDefined(typeof(WindowsPhoneVenderIds), info.DeviceNode.VID);
                if (isVIDAndNameWP && info.ContainsExpertInterface(MobilePlatformID.WinPhone))
                {
                    info.OSPlatform = MobilePlatformID.WinPhone;
                    isExtendWP = true;
                }

                if (info.DisplayName != null)
                {
                    // Joins DisplayName, Model, Brand and Manufacturer, then lowercases the result
                    // and strips spaces, so "Windows Phone" matches "windowsphone"; when
                    // DisplayName is null, isVID stays false and the result is false.
                    string name = string.Format("{0}{1}{2}{3}", info.DisplayName, info.Model, info.Brand, info.Manufacturer);
                    name = name.ToLower().Replace(" ", string.Empty);
                    if (name.Contains("windowsphone") || name.Contains("lumia") || name.Contains("microsoft"))
                    {
                        info.OSPlatform = MobilePlatformID.WinPhone;
                        isVID = true;
                    }
                    else
                    {
                        Loger.WriteLine(string.Format("CheckIsWindowsPhonePlatform not winphone name = {0}",name), LogLevel.Error);
                    }
                }

                // OSPlatform can be set to WinPhone even when false is returned: a defined VID
                // with a WinPhone interface but the name "galaxy" sets WinPhone at the first test,
                // then fails on the name.
                return isVIDAndNameWP && isExtendWP && isVID;
            }
            return false;
        }

        internal static bool CheckIsBlackBerryPlatform(USBDeviceBaseInfo info)
        {
            // Any VID defined in BlackBerryVenderIds sets Blackberry, whatever the current filter.
            if (info.DeviceNode != null && Enum.IsDefined(typeof(BlackBerryVenderIds), info.DeviceNode.VID))
            {
                info.OSPlatform = MobilePlatformID.Blackberry;
                return true;
            }
            return false;
        }


        internal static void RegisterCustomScan()
        {
            // Unsubscribing and removing first lets repeated calls avoid double subscription and
            // keeps Add from throwing on an existing key; Remove on a missing key just returns
            // false.
            WirelessConnectionScan -= WirelessADBConnectionScan.Scan;
            addConnectionHanders.Remove(MobilePlatformID.Android);
            if (IsSupportPlatform(MobilePlatformID.Android))
            {
                WirelessConnectionScan += WirelessADBConnectionScan.Scan;
                addConnectionHanders.Add(MobilePlatformID.Android, WirelessADBConnectionScan.AddConnection);
            }
        }


        /// <summary>
        /// 自定义添加连接，如果没有安装对应的平台插件，不会添加连接
        /// </summary>
        /// <param name="osplatform"></param>
        /// <param name="address"></param>
        /// <param name="argument2"></param>
        /// <param name="completed"></param>
        /// <param name="userState"></param>
        /// <returns></returns>
        internal static IAsyncTaskControl DoAddConnection(MobilePlatformID osplatform, string address, string argument2, SyncCompletedHandler completed, object userState)
        {
            AddWirelessConnectionHandler handler;
            // Platforms without a registered handler give null, which callers have to handle.
            if (addConnectionHanders.TryGetValue(osplatform, out handler))
            {
                return handler(osplatform, address, argument2, completed, userState);
            }
            return null;
        }

        private static void OnWirelessConnectionScan(IAsyncTaskExecution task, List<IWirelessConnectionInfo> list)
        {
            // The delegate is copied to a local so that an unsubscribe between the null check and
            // the call cannot leave a null to invoke.
            var e = WirelessConnectionScan;
            if (e != null)
            {
                e(task, list);
            }
        }

        internal static List<IWirelessConnectionInfo> DoWirelessScan(IAsyncTaskExecution task)
        {
            // Every subscribed handler runs synchronously and appends to this one list; with no
            // subscribers the list comes back empty.
            List<IWirelessConnectionInfo> list = new List<IWirelessConnectionInfo>();
            OnWirelessConnectionScan(task, list);
            return list;
        }

        /// <summary>
        /// 平台过滤
        /// </summary>
        public static MobilePlatformID PlatformFilter
        {
            get { return platformFilter; }
            set
            {
                // Only a real change re-registers and rescans; assigning the current value does
                // nothing.
                if (value != platformFilter)
                {
                    platformFilter = value;
                    RegisterCustomScan();
                    if (ConnectionHub.Loaded)
                        ConnectionHub.Scan(null, null);
                }
            }
        }


        /// <summary>
        /// 修补PID
        /// </summary>
        /// <param name="pid"></param>
        /// <param name="osPlatform"></param>
        /// <returns></returns>
        private static MobilePlatformID FixAppleDevicePlatFormID(int pid, MobilePlatformID osPlatform)
        {
            // Ranges are tested in order and the first match wins; a PID outside every range keeps
            // the incoming platform. For example 0x1262 gives WindowsCdrom, 0x1294 gives Apple and
            // 0x0250 gives None.
            if (pid >= 0x1260 && pid <= 0x1267)
                return MobilePlatformID.WindowsCdrom;
            //https://www.theiphonewiki.com/wiki/USB_PIDs_and_Baseband_Firmware
            if (pid >= 0x1300 && pid <= 0x1303)
                return MobilePlatformID.WindowsCdrom;
            if (pid >= 0x1290 && pid <= 0x12FF)
                return MobilePlatformID.Apple;
            if (pid >= 0x200 && pid < 0x300)
                return MobilePlatformID.None;
            if (pid >= 0x1000 && pid < 0x1006)
                return MobilePlatformID.None;
            if (pid == 0x1500)
                return MobilePlatformID.None;
            if (pid >= 0x8200 && pid <= 0x82FF)
                return MobilePlatformID.None;
            // && binds tighter than ||, so this matches the range 0x8502 to 0x8511 or exactly
            // 0x8300.
            if (pid >= 0x8502 && pid <= 0x8511 || pid == 0x8300)
                return MobilePlatformID.None;
            return osPlatform;
        }

        /// <summary>
        /// 修补
        /// </summary> 
        /// <param name="info"></param>
        /// <param name="usbInfo"></param>
        /// <returns>是否修正了</returns>
        internal static bool FixOSPlatformID(USBDeviceBaseInfo info, DeviceNodeInfo usbInfo)
        {
            // Apple or WindowsCdrom with a non-Apple VID becomes Android and returns true; with
            // the Apple VID the PID remap may change the platform, yet false is returned, because
            // the later checks cannot match an Apple-VID result.
            if (info.OSPlatform == MobilePlatformID.Apple || info.OSPlatform == MobilePlatformID.WindowsCdrom)
            {
                if (usbInfo.VID == (int)USBVendorIds.Apple)
                {
                    info.OSPlatform = FixAppleDevicePlatFormID(usbInfo.PID, info.OSPlatform);
                }
                else
                {
                    info.OSPlatform = MobilePlatformID.Android;
                    return true;
                }
            }
            if (info.OSPlatform == MobilePlatformID.Android)
            {
                // If CheckIsWindowsPhonePlatform fails after setting WinPhone itself, the check
                // further down runs it again, sets None and returns true.
                if (usbInfo.VID == 0x045E || usbInfo.VID == 0x0421)
                {
                    if (CheckIsWindowsPhonePlatform(info))
                    {
                        info.OSPlatform = MobilePlatformID.WinPhone;
                        return true;
                    }
                }
            }

            if (info.OSPlatform == MobilePlatformID.None)
            {
                // An unknown platform is promoted to Android for these two vendor ids within the
                // given PID ranges.
                if ((usbInfo.VID == 0x04DD && usbInfo.PID >= 0x9000 && usbInfo.PID <= 0x9FFF) || (usbInfo.VID == 0x482 && usbInfo.PID >= 0x500 && usbInfo.PID <= 0xFFF))
                {
                    info.OSPlatform = MobilePlatformID.Android;
                    return true;
                }
            }

            // Any WinPhone value that the full three-part check does not confirm is downgraded to
            // None.
            if (info.OSPlatform == MobilePlatformID.WinPhone && !CheckIsWindowsPhonePlatform(info))
            {
                info.OSPlatform = MobilePlatformID.None;
                return true;
            }


            return false;
        }
        /// <summary>
        /// 加载DC列表
        /// </summary>
        private static void InitDCListConfig()
        {
            lock (syncRoot)
            {
                // The null test inside the lock means only one thread creates the app-data config.
                if (dclistConfig == null)
                {
                    dclistConfig = new IniConfig(Path.Combine(BaseConfig.MyAppDataPath, "DCList.ini"));
                }
            }
        }

        /// <summary>
        /// 检查黑名单，是则返回TRUE
        /// </summary>
        /// <returns></returns>
        public static bool CheckAndroidBlackList(int vid, int pid)
        {
            // Keys are lower-case four-digit hex, so vid 4660 with pid 171 gives "vid_1234" and
            // "vid_1234_pid_00ab"; a true value under either key blacklists the device.
            string vidstr = string.Format("vid_{0:x4}", vid);
            string vidpidstr = string.Format("vid_{0:x4}_pid_{1:x4}", vid, pid);


            InitDCListConfig();
            // The app-data file is checked first, and a hit returns without reading the
            // application-folder file.
            if (dclistConfig.ReadBool("android", vidstr, false) || dclistConfig.ReadBool("android", vidpidstr, false))
            {
                return true;
            }
            // The application-folder file is re-read on every call, so edits to it apply without a
            // restart.
            lock (syncRoot)
            {
                //每次加载
                dclistConfigApp = new IniConfig(Path.Combine(BaseConfig.AppPath, "DCList.ini"));
            }
            if (dclistConfigApp.ReadBool("android", vidstr, false) || dclistConfigApp.ReadBool("android", vidpidstr, false))
            {
                return true;
            }
            return false;
        }

         /// <summary>
        /// 检查黑名单，是则返回TRUE
        /// </summary>
        /// <returns></returns>
        public static bool CheckBlackList(int vid, int pid)
        {
            string vidstr = string.Format("vid_{0:x4}", vid);
            string vidpidstr = string.Format("vid_{0:x4}_pid_{1:x4}", vid, pid);


            InitDCListConfig();
            // Only the app-data file is read for the "all" section, unlike the Android check,
            // which also reads the application-folder file.
            if (dclistConfig.ReadBool("all", vidstr, false) || dclistConfig.ReadBool("all", vidpidstr, false))
            {
                return true;
            }
            return false;
        }
    }
}
