/*
 * Finds, downloads and installs a cloud driver for a connected USB device whose bus node or ADB
 * interface lacks a working driver. OnWork checks the device info, then calls DriverProcess. If
 * that first pass handled the bus driver and succeeded, it calls DriverProcess again so the ADB
 * interface is re-checked and installed if needed. Each pass asks GetCloudDriverListTask for
 * candidates, then tries them through CloudDriverDownloadTask and CloudDriverInstallTask. It
 * reports each download and install outcome to the cloud service through WAFHelpers. The two
 * static Need checks decide which driver, if any, a pass targets.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO.Ports;
using Microsoft.Win32;
using ZALRELIN.Common;
using ZALRELIN.Configuration;
using ZALRELIN.Device;
using ZALRELIN.Device.DriverManager;
using ZALRELIN.Device.Interop;
using ZALRELIN.Net;

namespace ZALRELIN.Device.Connection
{
    internal class CloudDriverProcessTask : AsyncTask
    {
        private DeviceConnection connection;
        private IntPtr wndOwner;

        private static readonly string UpdataDriverDownloadStatus = "http://cloud-api.example/mgcloud/front/index.php?r=site/drivedlreturn";
        private static readonly string UpdataDriverInstallStatus = "http://cloud-api.example/mgcloud/front/index.php?r=site/updatedrires";


        public CloudDriverProcessTask(DeviceConnection connection, DeviceConnectPrepareStatus prepareStatus, IntPtr wndOwner, SyncCompletedHandler completed, object userState)
            : base(completed, userState)
        {
            this.connection = connection;
            this.wndOwner = wndOwner;
        }

        /// <summary>
        /// Mirrors the check in CloudDriverInstallTask.InstallADBDriver. It is true only when a
        /// target node exists (the expected interface, or the bus node for Phone-platform devices)
        /// and the expected interface status is not Success.
        /// </summary>
        public static bool NeedInstallADBDriver(IUSBDeviceBaseInfo deviceInfo)
        {
            bool needInstall = false;
            DeviceNodeStatus expecterdStatus = deviceInfo.ExpectInterfaceStatus;
            IDeviceNodeInfo adbDeviceNode = deviceInfo.FindExpectInterface();
            if ((adbDeviceNode == null) && (deviceInfo.OSPlatform == MobilePlatformID.Phone))
            {
                adbDeviceNode = deviceInfo.DeviceNode;
            }
            if (adbDeviceNode != null)
            {
                needInstall = (expecterdStatus != DeviceNodeStatus.Success);
            }
            return needInstall;
        }

        /// <summary>
        /// True when the bus node is not Success, when the device reports no expected interface, or
        /// when that interface's status is Unknown. For example, a bus node at Success with its
        /// interface at Unknown still counts as needing the bus driver.
        /// </summary>
        public static bool NeedInstallBusDriver(IUSBDeviceBaseInfo deviceInfo)
        {
            bool needInstall = false;
            DeviceNodeStatus busExpecterdStatus = deviceInfo.DeviceNode.Status;
            needInstall = (busExpecterdStatus != DeviceNodeStatus.Success);
            return (needInstall 
                || !deviceInfo.ContainsExpertInterface() 
                || (deviceInfo.ExpectInterfaceStatus == DeviceNodeStatus.Unknown));
        }

        protected override bool OnWork(object workUserState)
        {
            IUSBDeviceBaseInfo deviceInfo = connection.DeviceInfo as IUSBDeviceBaseInfo;
            if (deviceInfo == null)
            {
                return false;
            }
            if (deviceInfo.DeviceNode == null)
            {
                return false;
            }
            base.OnStepChanging("SearchCloudDriver", TaskStep.SearchCloudDriver);
            bool bSucceed = false;
            Trace.WriteLine("Begin Process Cloud Driver!");

            bool isBusDriver = true;
            bSucceed = DriverProcess(deviceInfo, out isBusDriver);
            if (bSucceed)
            {
                // The second pass re-evaluates the device. It installs the ADB driver if one is
                // still needed, or returns true when nothing is left to do. Its isBusDriver output
                // is not examined.
                if (isBusDriver)
                {
                    bSucceed = DriverProcess(deviceInfo, out isBusDriver);
                }
            }
            return bSucceed;
        }

        /// <summary>
        /// Runs one detect, download and install cycle. It returns true when nothing needs
        /// installing, and false on cancellation or when the service lists no candidates. Otherwise
        /// it returns the install result of the last candidate it tried to install.
        /// </summary>
        private bool DriverProcess(IUSBDeviceBaseInfo usbDeviceInfo, out bool isBusDriver)
        {

            string hardwareId;
            string vid;
            string pid;
            string mi = String.Empty;
            // The OS code from OSUtils is sent as the ox value of the driver query.
            int os = OSUtils.GetCloudDriverOSInfo();
            string ox = os.ToString();
            isBusDriver = false;
            Dictionary<string, KeyValuePair<string, string>> cloudDriverList = null;
            bool downloadResult = false;
            
            // The bus driver comes first: the ADB interface is considered only when the bus node
            // needs nothing.
            if (NeedInstallBusDriver(usbDeviceInfo))
            {
                Trace.WriteLine("Begin Process Cloud Bus Driver");
                isBusDriver = true;
                hardwareId = DeviceHelper.GetOurHardwareId(usbDeviceInfo.Id);
                int tmpValue = usbDeviceInfo.DeviceNode.VID;
                // Ids are sent as four lowercase hex digits. For example, VID 0x18D1 becomes 18d1
                // and decimal 1234 becomes 04d2.
                vid = tmpValue.ToString("x4");
                tmpValue = usbDeviceInfo.DeviceNode.PID;
                pid = tmpValue.ToString("x4");
            }
            else if (NeedInstallADBDriver(usbDeviceInfo))
            {
                Trace.WriteLine("Begin Process Cloud ADB Driver");
                isBusDriver = false;
                // Hardware id, VID and PID come from the interface node rather than the bus node.
                // Only this path sends an MI value, parsed from the interface's hardware id.
                IDeviceNodeInfo adb = usbDeviceInfo.FindExpectInterface();
                hardwareId = DeviceHelper.GetOurHardwareId(adb.HardwareId);
                int tmpValue = adb.VID;
                vid = tmpValue.ToString("x4");
                tmpValue = adb.PID;
                pid = tmpValue.ToString("x4");
                mi = DeviceHelper.GetMI(adb.HardwareId);
            }
            else
            {
                Trace.WriteLine("No need install Cloud Driver");
                return true;
            }

            GetCloudDriverListTask cloudDriverListTask = new GetCloudDriverListTask(hardwareId, vid, pid, mi, ox);
            this.ExecuteTask(cloudDriverListTask);
            cloudDriverList = cloudDriverListTask.CloudDriverList;
            // Each entry's value pair carries the qid as Key and the uid as Value, and together
            // they identify one downloadable driver.
            Trace.WriteLine(String.Format("Cloud Driver Count:{0}", cloudDriverList.Count));
            if (cloudDriverList.Count <= 0)
            {
                return false;
            }

            bool installResult = false;
            // At most four candidates are tried, in the dictionary's enumeration order.
            int count = 4;
            foreach (KeyValuePair<string, KeyValuePair<string, string>> driver in cloudDriverList)
            {
                if (count <= 0)
                {
                    break;
                }
                count--;
                CloudDriverDownloadTask cloudDriverDownloadTask = new CloudDriverDownloadTask(driver.Value.Key, driver.Value.Value, null, null);
                downloadResult = this.ExecuteTask(cloudDriverDownloadTask, string.Empty, TaskStep.CloudDriverDownload, 0.6);
                if (base.IsCancelled)
                {
                    return false;
                }
                // The result flag is inverted: "0" reports success and "1" failure. The install
                // report below uses the same convention.
                WAFHelpers.SendWAFHttpRequest(UpdataDriverDownloadStatus, new KeyValuePair<string, string>[] {
                    new KeyValuePair<string, string>("qid", driver.Value.Key),
                    new KeyValuePair<string, string>("uid", driver.Value.Value),
                    new KeyValuePair<string, string>("result", !downloadResult ? "1" : "0") });
                Trace.WriteLine(String.Format("Download Driver qid:{0} vid:{1} result:{2}"
                    , driver.Value.Key
                    , driver.Value.Value
                    , downloadResult));
                // A failed download skips to the next candidate without installing, and
                // installResult keeps its earlier value.
                if (!downloadResult)
                {
                     continue;
                }
                string cloudDriverFilePath = cloudDriverDownloadTask.DriverFilePath;
                CloudDriverInstallTask cloudDriverInstallTask = new CloudDriverInstallTask(usbDeviceInfo, cloudDriverFilePath, wndOwner, isBusDriver, null, null);
                installResult = this.ExecuteTask(cloudDriverInstallTask, "InstallDriver", TaskStep.GetResource, 0.4);
                if (base.IsCancelled)
                {
                    return false;
                }
                Trace.WriteLine(String.Format("Install Cloud Driver DriverFilePath:{0} result:{1}", cloudDriverFilePath, installResult));

                // Success is rechecked against the device rather than taken from the installer. A
                // bus pass counts when NeedInstallBusDriver is now false, and an ADB pass when the
                // interface exists and reports Success.
                bool hasInstalled = false;
                if (isBusDriver)
                {
                    hasInstalled = !NeedInstallBusDriver(usbDeviceInfo);
                }
                else
                {
                    IDeviceNodeInfo adbNode = usbDeviceInfo.FindExpectInterface();
                    DeviceNodeStatus expecterdStatus = usbDeviceInfo.ExpectInterfaceStatus;
                    hasInstalled = ((adbNode != null) && (expecterdStatus == DeviceNodeStatus.Success));
                }
                WAFHelpers.SendWAFHttpRequest(UpdataDriverInstallStatus, new KeyValuePair<string, string>[] {
                    new KeyValuePair<string, string>("qid", driver.Value.Key),
                    new KeyValuePair<string, string>("result", !hasInstalled ? "1" : "0") });
                Trace.WriteLine(String.Format("Cloud Driver Install Result:{0}", hasInstalled));
                // Stops at the first candidate the device confirms. Otherwise it moves on, so the
                // returned installResult belongs to the last candidate installed and can differ
                // from the confirmed state.
                if (hasInstalled)
                {
                    break;
                }
            }
            return installResult;
        }
    }
}
