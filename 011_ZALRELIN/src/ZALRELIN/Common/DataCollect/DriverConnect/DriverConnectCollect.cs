/*
 * Sends connection telemetry events through DataCollectorHelper.WAFCollectData and feeds
 * ConnectDuplicateReport.Config with each device's begin time and its success or fail outcome.
 * ProgramStart must run first. It prepares the config for the running version, subscribes to its
 * duplicate-commit event and sets the static started flag that each connection method checks
 * before doing anything. During an attempt, ConnectStart clears the shared first-failure stage,
 * and the driver and daemon failure methods record the first stage that failed. ConnectFail then
 * attaches that stage to its event. ProgramExit saves and closes the config, and all state is
 * static and shared by every device.
 */
using System;
using ZALRELIN.Common;

namespace ZALRELIN.Common.DataCollect.DriverConnect
{
    /// <summary>
    /// Record device connect and total connect info.
    /// </summary>
    public class DriverConnectCollect
    {
        /// <summary>
        /// Event names below are passed to WAFCollectData as the event identifier. The two report
        /// names are chosen by Config_DuplicateCommitHandler from the commit result.
        /// </summary>
        private const string KDCProcessStart = "Connection_Process_Start";

        private const string kDCFail = "Device_Connect_Fail";
        private const string kDCSuccess = "Device_Connect_Success";
        private const string KDCDriverNotReady = "Driver_Not_Ready";
        private const string KDCDriverUncompressFail = "Driver_Uncompress_Fail";
        private const string KDCDriverInstallFail = "Driver_Install_Fail";
        private const string KDCDaemonInstallFail = "ADB_Install_APK_Fail";

        private const string KDCSucessReport = "Connection_Sucessful_Report";
        private const string KDCFailReport = "Device_Connect_Fail_Report";

        /// <summary>
        /// Windows passed to CheckCommitCollectIf for each device collect ID: one hour for
        /// failures, thirty minutes for successes.
        /// </summary>
        private static readonly TimeSpan FailInterval = new TimeSpan(1,0,0);
        private static readonly TimeSpan SuccessInterval = new TimeSpan(0,30,0);

        private static StageCode firstFailStageCode = StageCode.None;

        /// <summary>
        /// Keeps only the first stage set after a reset, because the setter ignores writes while a
        /// stage other than None is stored. For example, DriverUncompressFail followed by
        /// DriverInstallFail leaves Driver_Uncompress_Fail, which ConnectFail then reports.
        /// ConnectStart resets the backing field directly because the setter cannot clear it.
        /// </summary>
        public static StageCode FirstFailStageCode
        {
            get { return firstFailStageCode; }
            set 
            {
                if (firstFailStageCode == StageCode.None)
                {
                    firstFailStageCode = value;
                }
            }
        }

        /// <summary>
        /// Until startInited is set here, the connection methods return without recording anything.
        /// </summary>
        public static void ProgramStart(Version version)
        {
            ConnectDuplicateReport.Config.UpdateOnProgramBegin(version);
            AddReportEvent();

            startInited = true;
        }

        public static void ProgramExit()
        {
            if (!IsStartInit())
            {
                return;
            }
            // Calls Save and then UpdateOnProgramEnd; nothing happens if ProgramStart never ran.
            ConnectDuplicateReport.Config.Save();
            ConnectDuplicateReport.Config.UpdateOnProgramEnd();
        }

        public static void ConnectStart(Device.IDeviceConnection device)
        {
            if (!IsStartInit())
            {
                return;
            }
            // The stage is cleared before the device check, so even a null device or missing
            // DeviceInfo starts the next attempt with no recorded stage.
            firstFailStageCode = StageCode.None;
            if (DeviceNotAvailable(device)) 
            {
                return;
            }
            
            var deviceInfo = device.DeviceInfo;
            // The begin time is keyed by GetDeviceCollectID, the same key that ConnectSuccess and
            // ConnectFail later pass to CheckCommitCollectIf.
            ConnectDuplicateReport.Config.RecordBeginConnectTime(GetDeviceCollectID(device), deviceInfo.OSPlatform.ToString());

            ZALRELIN.UI.DataCollectUtil.DataCollectorHelper.WAFCollectData(KDCProcessStart, new ConnectStartInfo(device));
        }

        public static void ConnectSuccess(Device.IDeviceConnection device)
        {
            if (DeviceNotAvailable(device) || !IsStartInit())
            {
                return;
            }
            ConnectDuplicateReport.Config.CheckCommitCollectIf(true, GetDeviceCollectID(device), SuccessInterval);
            ZALRELIN.UI.DataCollectUtil.DataCollectorHelper.WAFCollectData(kDCSuccess, new ConnectSuccessInfo(device));
        }

        public static void ConnectFail(Device.IDeviceConnection device)
        {
            if (!IsStartInit())
            {
                return;
            }
            // Only the duplicate check needs a usable device. The fail event below is still sent
            // when the device or its info is null.
            if (!DeviceNotAvailable(device))
            {
                var usbProductId = device.DeviceInfo as Device.IUSBDeviceBaseInfo;
                if (usbProductId != null)
                {
                    // A USB device without the expert interface is recorded as
                    // ADB_Interface_Not_Found, but only if no earlier driver or daemon stage is
                    // already stored.
                    if (!usbProductId.ContainsExpertInterface())
                    {
                        FirstFailStageCode = StageCode.ADB_Interface_Not_Found;
                    }
                }
                ConnectDuplicateReport.Config.CheckCommitCollectIf(false, GetDeviceCollectID(device), FailInterval);
            }
            ZALRELIN.UI.DataCollectUtil.DataCollectorHelper.WAFCollectData(kDCFail, new ConnectFailInfo(device, FirstFailStageCode.ToString()));
        }

        /// <summary>
        /// Driver not ready, the case is left cut the usb when connect .
        /// </summary>
        /// <param name="device"></param>
        public static void DriverNotReady(Device.IDeviceConnection device)
        {
            if (DeviceNotAvailable(device) || !IsStartInit())
            {
                return;
            }
            FirstFailStageCode = StageCode.Driver_Not_Ready;
            ZALRELIN.UI.DataCollectUtil.DataCollectorHelper.WAFCollectData(KDCDriverNotReady, new DeviceNotReadyInfo(device));
        }

        public static void DriverUncompressFail(Device.IDeviceConnection device, string filePath)
        {
            if (DeviceNotAvailable(device) || !IsStartInit())
            {
                return;
            }
            FirstFailStageCode = StageCode.Driver_Uncompress_Fail;
            ZALRELIN.UI.DataCollectUtil.DataCollectorHelper.WAFCollectData(KDCDriverUncompressFail, new DriverUncompressFailInfo(device, filePath));
        }

        public static void DriverInstallFail(Device.IDeviceConnection device, string driverPath)
        {
            if (DeviceNotAvailable(device) || !IsStartInit())
            {
                return;
            }
            FirstFailStageCode = StageCode.Driver_Install_Fail;
            ZALRELIN.UI.DataCollectUtil.DataCollectorHelper.WAFCollectData(KDCDriverInstallFail, new DeviceInstallFailInfo(device, driverPath));
        }

        public static void DaemonInstallFail(Device.IDeviceConnection device, string errorCode, string errorText)
        {
            if (DeviceNotAvailable(device) || !IsStartInit())
            {
                return;
            }
            FirstFailStageCode = StageCode.Daemon_Install_Fail;
            ZALRELIN.UI.DataCollectUtil.DataCollectorHelper.WAFCollectData(KDCDaemonInstallFail, new DaemonInstallFailInfo(device, errorCode, errorText));
        }

        /// <summary>
        /// Key for duplicate tracking: PSN for non-Wifi connections, Id for Wifi. Non-USB info or
        /// an empty value yields "unknown", so all such devices share one key.
        /// </summary>
        private static string GetDeviceCollectID(Device.IDeviceConnection device)
        {
            var usbConn = device.DeviceInfo as Device.IUSBDeviceBaseInfo;
            if (usbConn == null)
            {
                return "unknown";
            }

            string collectID = device.Mode != Device.DeviceConnectionMode.Wifi ? usbConn.PSN : usbConn.Id;
            return !String.IsNullOrEmpty(collectID) ? collectID : "unknown";
        }

        private static bool DeviceNotAvailable(Device.IDeviceConnection device)
        {
            return device == null || device.DeviceInfo == null;
        }

        private static bool startInited = false;
        private static bool IsStartInit()
        {
            return (DriverConnectCollect.startInited);
        }

        /// <summary>
        /// Removing before adding keeps a single subscription when ProgramStart runs more than
        /// once.
        /// </summary>
        private static void AddReportEvent()
        {
            ConnectDuplicateReport.Config.DuplicateCommitHandler -= Config_DuplicateCommitHandler;
            ConnectDuplicateReport.Config.DuplicateCommitHandler += Config_DuplicateCommitHandler;
        }

        /// <summary>
        /// Raised by ConnectDuplicateReport.Config when it commits a summary; the Success flag
        /// picks the success or fail report event name.
        /// </summary>
        private static void Config_DuplicateCommitHandler(object sender, DuplicateCommitEventArgs e)
        {
            ZALRELIN.UI.DataCollectUtil.DataCollectorHelper.WAFCollectData(e.Success ? KDCSucessReport : KDCFailReport,
                        new ConnectReportInfo(e.Info));
        }
    }
}
