/*
 * Installs a downloaded cloud driver for a USB device, either on the bus device itself or on its
 * expected ADB interface. OnWork marks the device as Installing, runs a driver rescan, then takes
 * one of the two install paths. A finally block sets DriverInstallState to succeeded or failed, so
 * the state is settled even when an exception escapes. Each path wraps the local INF in a
 * single-step USBDriverInfo and runs a DriverInstallerTask. It then waits up to 20 seconds for the
 * expected interface status to leave Unknown.
 */
using System;
using System.IO;
using System.IO.Ports;
using Microsoft.Win32;
using ZALRELIN.Common;
using ZALRELIN.Configuration;
using ZALRELIN.Device;
using ZALRELIN.Device.Interop;

namespace ZALRELIN.Device.Connection
{
    internal class CloudDriverInstallTask : AsyncTask
    {
        private IUSBDeviceBaseInfo deviceInfo;
        private IntPtr wndOwner;
        private string driverFilePath;
        /// <summary>
        /// Set by the caller: true installs against the bus device's Id, false against the ADB
        /// interface node.
        /// </summary>
        private bool isBusDriver;

        public CloudDriverInstallTask(IUSBDeviceBaseInfo deviceInfo, string driverFilePath, IntPtr wndOwner, bool isBusDriver, SyncCompletedHandler completed, object userState)
            : base(completed, userState)
        {
            this.deviceInfo = deviceInfo;
            this.wndOwner = wndOwner;
            this.driverFilePath = driverFilePath;
            this.isBusDriver = isBusDriver;
        }

        protected override bool OnWork(object workUserState)
        {
            deviceInfo.DriverInstallState = DeviceDriverInstallState.Installing;
            bool bSucceed = false;
            try
            {
                // The rescan's result is not checked, so a failed rescan does not stop the
                // install.
                this.ExecuteTask(DriverInstallerUtils.RescanDrivers(deviceInfo.Id), string.Empty, 0, 0.1);
                if (this.isBusDriver)
                {
                    bSucceed = InstallBusDriver();
                }
                else
                {
                    bSucceed = InstallADBDriver();
                }
            }
            finally
            {
                // bSucceed is still false if either install path throws, so an exception records
                // InstallFailed.
                deviceInfo.DriverInstallState = bSucceed ? DeviceDriverInstallState.InstallSucceed : DeviceDriverInstallState.InstallFailed;
            }
            return bSucceed;
        }

        private bool InstallADBDriver()
        {
            DeviceNodeStatus expecterdStatus = deviceInfo.ExpectInterfaceStatus;
            IDeviceNodeInfo adbDeviceNode = deviceInfo.FindExpectInterface();
            bool needInstall = false;
            bool startDriverService = false;
            // A Phone-platform device with no separate interface node falls back to the bus node
            // as the install target.
            if ((adbDeviceNode == null) && (deviceInfo.OSPlatform == MobilePlatformID.Phone))
            {
                adbDeviceNode = deviceInfo.DeviceNode;
            }
            if (adbDeviceNode != null)
            {
                // needInstall can only become true when a target node exists. With no node it
                // stays false, and the method returns true at the next check without installing
                // anything.
                needInstall = (expecterdStatus != DeviceNodeStatus.Success);
                // The driver service is started only when the target is the bus node itself and
                // that node already reports Success.
                if ((deviceInfo.DeviceNode == adbDeviceNode) &&
                    (adbDeviceNode.Status == DeviceNodeStatus.Success))
                {
                    startDriverService = true;
                }
            }
            
            if (!needInstall)
            {
                return true;
            }

            if (adbDeviceNode == null)
            {
                return false;
            }

            string driverName = Path.GetFileName(driverFilePath);
            // One setup step, named after the INF's file name, carries the startDriverService
            // choice into the installer.
            DriverSetupStep installStep = new DriverSetupStep(0, 0, driverName, string.Empty, false, false, startDriverService, false);
            USBDriverInfo driverInfo = new USBDriverInfo(0, deviceInfo.DeviceNode.VID, deviceInfo.DeviceNode.PID, driverName, driverFilePath, DriverLocation.Local, 0, 0, new DriverSetupStep[] { installStep });
            // The install targets the interface node's Id, not the bus device's Id.
            bool result = this.ExecuteTask(new DriverInstallerTask(driverInfo, installStep, wndOwner, adbDeviceNode.Id, deviceInfo.OSPlatform), string.Empty, TaskStep.InstallBus, 0.1);

            if (base.IsCancelled)
            {
                return false;
            }

            if (result)
            {
                // Polls every 500 ms for up to 20000 ms, about 40 checks, while the interface
                // status is Unknown. In the default unchecked context, subtracting TickCount
                // values still gives the correct elapsed time after the counter wraps.
                int ticket = Environment.TickCount;
                while ((Environment.TickCount - ticket) < 20000 && (deviceInfo.ExpectInterfaceStatus == DeviceNodeStatus.Unknown))
                {
                    if (base.IsCancelled)
                    {
                        return false;
                    }
                    Sleep(500);
                }
            }
            // Success is judged by the interface status after the wait, not by the installer's
            // result. An install that succeeds but leaves the interface Unknown after 20 seconds
            // therefore returns false.
            expecterdStatus = deviceInfo.ExpectInterfaceStatus;
            return expecterdStatus == DeviceNodeStatus.Success;
        }

        /// <summary>
        /// Unlike the ADB path, this returns the installer's own result. The wait only delays the
        /// return until the interface status is known or 20 seconds have passed.
        /// </summary>
        private bool InstallBusDriver()
        {
            string driverName = Path.GetFileName(driverFilePath);
            DriverSetupStep installStep = new DriverSetupStep(0, 0, driverName, string.Empty, false);
            USBDriverInfo driverInfo = new USBDriverInfo(0, deviceInfo.DeviceNode.VID, deviceInfo.DeviceNode.PID, driverName, driverFilePath, DriverLocation.Local, 0, 0, new DriverSetupStep[] { installStep });
            // Targets the bus device's own Id.
            bool result = this.ExecuteTask(new DriverInstallerTask(driverInfo, installStep, wndOwner, deviceInfo.Id, deviceInfo.OSPlatform), string.Empty, TaskStep.InstallBus, 0.1);

            if (base.IsCancelled)
            {
                return false;
            }

            if (result)
            {
                int ticket = Environment.TickCount;
                while ((Environment.TickCount - ticket) < 20000 && (deviceInfo.ExpectInterfaceStatus == DeviceNodeStatus.Unknown))
                {
                    if (base.IsCancelled)
                    {
                        return false;
                    }
                    Sleep(500);
                }
            }
            return result;
        }
    }
}
