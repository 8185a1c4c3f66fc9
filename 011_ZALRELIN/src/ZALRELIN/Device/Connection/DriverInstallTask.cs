/*
 * Installs a resolved driver package on a USB device connection. OnWork first checks the
 * connection's prepare status. Only when not all of IgnoreModification, OfflineFixed and
 * RepluggedIn are set does it do the install: it marks the device Installing, suppresses
 * connection events, rescans drivers, and runs each DriverSetupStep as a child
 * DriverInstallerTask. Each step picks a target node (the bus node or the expected interface node)
 * and may be skipped if already satisfied; bus steps then wait for the child interface to appear.
 * A fix-offline task runs if a node ends up corrupt or offline, and event suppression is always
 * ended in finally.
 */
using System;
using ZALRELIN.Tasks;
using ZALRELIN.Device.Interop;
using ZALRELIN.Common;
using Syromex;

namespace ZALRELIN.Device.Connection
{
    class DriverInstallTask : AsyncTask
    {
        private USBDriverInfo driverInfo;
        private USBDeviceConnection connection;
        /// <summary>
        /// Owner window handle passed unchanged to each DriverInstallerTask.
        /// </summary>
        private IntPtr wndOwner;

        public DriverInstallTask(USBDeviceConnection connection, USBDriverInfo driverInfo, 
                    IntPtr wndOwner, SyncCompletedHandler completed, object userState)
            : base(completed, userState)
        {
            this.wndOwner =wndOwner;
            this.connection = connection;
            this.driverInfo = driverInfo;
        }

        protected override bool OnWork(object workUserState)
        {
            IUSBDeviceBaseInfo info = connection.DeviceInfo;
            // Masks the prepare status to the three flags. result is true only when all three are
            // present, and then the install is skipped and OnWork returns true. For example,
            // IgnoreModification|OfflineFixed alone gives false and the install runs.
            bool result = (connection.ConnectPrepareCheck() & 
                    (DeviceConnectPrepareStatus.IgnoreModification | 
                    DeviceConnectPrepareStatus.OfflineFixed | 
                    DeviceConnectPrepareStatus.RepluggedIn)) == 
                            (DeviceConnectPrepareStatus.IgnoreModification
                            | DeviceConnectPrepareStatus.OfflineFixed
                            | DeviceConnectPrepareStatus.RepluggedIn);

            if (!result)
            {
                // Holds the outcome of the last step that ran. The finally block uses it to choose
                // Succeeded or Failed for DriverInstallState.
                bool success = false;
                info.DriverInstallState = DeviceDriverInstallState.Installing;
                // Device events are held back for the whole install. EndPreventEvents(true) in
                // finally pairs with this even if a step throws.
                connection.BeginPreventEvents(PreventingEvents.Register | PreventingEvents.Unregister |
                        PreventingEvents.Enum | PreventingEvents.CfgManager | PreventingEvents.Helper);

                try
                {
                    string deviceid = info.DeviceNode.Id;
                    double basePercent = 1;

                    // The rescan takes 0.1 of the progress, leaving 0.9 to share among the setup
                    // steps.
                    ExecuteTask(DriverInstallerUtils.RescanDrivers(deviceid), string.Empty,
                                0, 0.1);
                    basePercent-=0.1;

                    // For example, 3 steps give 0.9 / 3 = 0.3 each. With 0 steps the double
                    // division yields Infinity, but the loop body never runs.
                    double weight = basePercent / driverInfo.SetupSteps.Length;
                    for (int i = 0; i < driverInfo.SetupSteps.Length && !IsCancelled; i++)
                    {
                        DriverSetupStep step = driverInfo.SetupSteps[i];
                        success = InstallStep(info, step, weight);

                        if (success)
                        {
                            // result becomes true if any step succeeds. Failed steps are only
                            // logged through ConnectionDataCollector.
                            result = true;
                        }
                        else
                        {
                            ConnectionDataCollector.GetInstance(info.DeviceNode)
                                 .LogError(string.Format("Install Driver Fail : {0}", step.DriverFileName));
                        }
                    }

                    IDeviceNodeInfo busDevice = connection.DeviceInfo.DeviceNode;
                    IDeviceNodeInfo childDevice = connection.DeviceInfo.FindExpectInterface();
                    
                    // Checks the bus node and, if present, the expected interface node. The
                    // fix-offline task's result replaces result.
                    if (busDevice.Status == DeviceNodeStatus.Corrupt || 
                                busDevice.Status == DeviceNodeStatus.Offline ||
                                (childDevice != null &&
                                    (childDevice.Status == DeviceNodeStatus.Corrupt ||
                                    childDevice.Status == DeviceNodeStatus.Offline)))
                    {
                        result = ExecuteTask(connection.GetFixOfflineTask(false));
                    }
                }
                finally
                {
                    info.DriverInstallState = success ? DeviceDriverInstallState.Succeeded : DeviceDriverInstallState.Failed;
                    connection.EndPreventEvents(true);

                    // Raised from finally, so listeners see the step end whether the install
                    // succeeded, failed or threw.
                    OnStepChanging("DriverInstallFinished", TaskStep.Unknown);
                }
            }

            return result;
        }

        /// <summary>
        /// Chooses the target device id and whether to install. Non-INF steps always run with an
        /// empty id. Bus INF steps target the device's own Id. Other INF steps target the expected
        /// interface node; for iOS they fall back to the bus node, and with no node at all they
        /// install with an empty id.
        /// </summary>
        private bool InstallStep(IUSBDeviceBaseInfo deviceInfo, DriverSetupStep step, double stepWeight)
        {
            bool success = false;
            bool needInstall = false;
            DeviceNodeStatus busStatus = deviceInfo.DeviceNode.Status;
            DeviceNodeStatus childStatus = deviceInfo.ExpectInterfaceStatus;
            string platformId = string.Empty;
            if (!step.IsInfDriver)
            {
                needInstall = true;
                success = InstallStep(deviceInfo, step, stepWeight, platformId, needInstall);
            }
            else if (step.IsBusDriver)
            {
                // Skipped only when all three hold: NotNeed is set, the bus node is Desired, and
                // the expected interface exists. For example, NotNeed with the bus node Desired
                // but no interface found still installs.
                needInstall = !(step.NotNeed && busStatus == DeviceNodeStatus.Desired &&
                            deviceInfo.FindExpectInterface() != null);

                platformId = deviceInfo.Id;
                success = InstallStep(deviceInfo, step, stepWeight, platformId, needInstall);
            }
            else
            {
                IDeviceNodeInfo childNode = deviceInfo.FindExpectInterface();

                if (childNode == null && deviceInfo.OSPlatform == MobilePlatformID.iOS)
                {
                    childNode = deviceInfo.DeviceNode;
                }

                if (childNode != null)
                {
                    // A child step is skipped when NotNeed is set and the expected interface
                    // already reports Desired.
                    needInstall = !(step.NotNeed && childStatus == DeviceNodeStatus.Desired);

                    platformId = childNode.Id;

                    if (deviceInfo.DeviceNode == childNode &&
                            childNode.Status == DeviceNodeStatus.Desired)
                    {
                        // When the target is the bus node itself and it is already Desired,
                        // ForceInstall is set; DriverInstallerTask passes this flag to the INF
                        // install.
                        step.ForceInstall = true;
                    }
                    success = InstallStep(deviceInfo, step, stepWeight, childNode.Id, needInstall);
                }
                else
                {
                    success = InstallStep(deviceInfo, step, stepWeight, string.Empty, true);
                }
            }
            return success;
        }

        /// <summary>
        /// Runs one step as a weighted child task. A skipped step still advances progress by its
        /// weight, so totals stay consistent.
        /// </summary>
        private bool InstallStep(IUSBDeviceBaseInfo deviceInfo, DriverSetupStep step,
                        double stepWeight, string deviceId, bool needInstall)
        {
            bool success;
            if (needInstall)
            {
                success = ExecuteTask(new DriverInstallerTask(
                                driverInfo, step, wndOwner, deviceId, deviceInfo.OSPlatform),
                                string.Empty, TaskStep.Unknown, stepWeight);
                //等待总线安装结束，子设备出现
                if (success && step.IsBusDriver)
                {
                    // After a successful bus driver step, polls every 500 ms for up to 20000 ms
                    // (or until cancelled) while the expected interface status is Unknown. Each
                    // poll re-runs FindExpectInterface.
                    int startTick = Environment.TickCount;
                    while (!IsCancelled && Environment.TickCount - startTick < 20000 
                        && deviceInfo.ExpectInterfaceStatus == DeviceNodeStatus.Unknown)
                    {
                        Sleep(500);
                    }
                }
            }
            else
            {
                OnStepChanged(stepWeight);
                success = true;
            }
            return success;
        }

    }
}
