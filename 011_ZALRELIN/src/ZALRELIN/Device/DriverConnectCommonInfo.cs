using System;
using ZALRELIN.Common.DataCollect.DriverConnect;
using ZALRELIN.Driver;
using ZALRELIN.UI.DataCollectUtil;
using ZALRELIN.Device.Connection;
using ZALRELIN.Device;
using ZALRELIN.Device.Modules;

namespace ZALRELIN.Device
{
    /// <summary>
    /// Wrapper for helping sending driver connection estatstics
    /// </summary>
    public class DriverConnectCommonInfo
    {
        /// <summary>
        /// Start and check driver setup completed or canceled, result send flag
        /// </summary>
        static bool _Started = false;

        /// <summary>
        /// One driver connect progress that succeeded on at least one stage 
        /// </summary>
        static StageCode _Progress = StageCode.None;

        /// <summary>
        /// Driver Connect Process Start Event ID
        /// </summary>
        static readonly string DriverConnectProcessStartEventId = "Step_Whole_Connect_Entry_Start";

        /// <summary>
        /// Driver Connect Process Failure Event ID
        /// </summary>
        static readonly string DriverConnectProcessFailureEventId = "Step_Whole_Connect_Entry_Fail";

        /// <summary>
        /// Driver Connect Process Success Event ID
        /// </summary>
        static readonly string DriverConnectProcessSuccessEventId = "Step_Whole_Connect_Entry_Success";

        /// <summary>
        /// Device Not Ready Event ID
        /// </summary>
        static readonly string DeviceNotReadyEventId = "Step_Device_Not_Ready";

        /// <summary>
        /// Driver Uncompression failure event id
        /// </summary>
        static readonly string DriverUncompressFailureEventId = "Step_Driver_UncompressFail";       

        /// <summary>
        /// Driver Install failure event id
        /// </summary>
        static readonly string DriverInstallFailureEventId = "Step_Driver_InstallFail"; 

        /// <summary>
        /// Daemon install failure event id
        /// </summary>
        static readonly string DaemonInstallFailureEventId = "Step_Daemon_InstallFail";

        /// <summary>
        /// Driver connect report success event id
        /// </summary>
        static readonly string DriverConnectReportSuccessEventId = "Step_Connect_Report_Success";

        /// <summary>
        /// Driver connect report failure event id
        /// </summary>
        static readonly string DriverConnectReportFailureEventId = "Step_Connect_Report_Fail";

        static readonly TimeSpan SEARCHDELAY = new TimeSpan(1, 0, 0);
        static readonly TimeSpan CLEARLOGDELAY = new TimeSpan(0, 30, 0);

        /// <summary>
        /// Init instance and register event
        /// </summary>
        /// <param name="version"></param>
        public static void Init(Version version)
        {
            CommonDriverLogInfo.Instance.Init(version);
            RegisterEvent();
            // Every event method below does nothing until Init has run and set this flag.
            _Started = true;
        }

        public static void DriverConnectUninit()
        {
            if (!CommonInfoSendFlag())
                return;

            CommonDriverLogInfo.Instance.UnInit();
            CommonDriverLogInfo.Instance.MakeConnectSendFile();
        }

        /// <summary>
        /// Driver Connect Process Start
        /// </summary>
        /// <param name="eqe">PlatformDevice info</param>
        public static void DriverConnectProcessBegin(PlatformDevice eqe)
        {
            if (!CommonInfoSendFlag())
                return;

            // The stage is cleared before the null check, so even a null device starts a fresh
            // stage record.
            _Progress = StageCode.None;
            if (PlatformDeviceIsNull(eqe))
            {
                return;
            }

            DeviceBaseInfo device = eqe.Device;
            CommonDriverLogInfo.Instance.ClearDic(GetDeviceIdentify(eqe), device.DeviceType.ToString());
            DataCollect.Upload(DriverConnectProcessStartEventId, new ConnectStartInfo(eqe));
        }

        /// <summary>
        /// Driver Connect Process Success
        /// </summary>
        /// <param name="eqe">PlatformDevice info</param>
        public static void DriverConnectProcessSuccess(PlatformDevice eqe)
        {
            if (PlatformDeviceIsNull(eqe) || !CommonInfoSendFlag())
                return;

            // On success the device log is cleared after CLEARLOGDELAY (30 minutes); on failure
            // the wait is SEARCHDELAY (one hour).
            CommonDriverLogInfo.Instance.ClearDic(true, GetDeviceIdentify(eqe), CLEARLOGDELAY);
            DataCollect.Upload(DriverConnectProcessSuccessEventId, new ConnectSuccessInfo(eqe));
        }

        
        /// <summary>
        /// Driver Connect Process Failure
        /// </summary>
        /// <param name="eqe">PlatformDevice info</param>
        public static void DriverConnectProcessFailure(PlatformDevice eqe)
        {
            if (!CommonInfoSendFlag())
                return;

            if (!PlatformDeviceIsNull(eqe))
            {
                // If driver is loss
                AndroidDeviceInfo androidInfo = eqe.Device as AndroidDeviceInfo;
                // A missing ADB interface is assumed when the Android device is not a Windows one;
                // it only sticks if no earlier stage was set.
                if (androidInfo != null && !androidInfo.IsWinAndroid())
                {
                    StageProgress = StageCode.ADB_Interface_Not_Found;
                }

                CommonDriverLogInfo.Instance.ClearDic(false, GetDeviceIdentify(eqe), SEARCHDELAY);
            }	
            // Unlike the other reporters, failure is uploaded even for a null or empty device,
            // with whatever stage was recorded.
            DataCollect.Upload(DriverConnectProcessFailureEventId, new ConnectFailInfo(eqe, StageProgress.ToString()));		
        }


        /// <summary>
        /// Device Not Ready
        /// </summary>
        /// <param name="eqe">PlatformDevice info</param>
        public static void DeviceNotReady(PlatformDevice eqe)
        {
            if (PlatformDeviceIsNull(eqe) || !CommonInfoSendFlag())
                return;

            // Set Driver not ready stage
            StageProgress = StageCode.Driver_Not_Ready;        

            DataCollect.Upload(DeviceNotReadyEventId, new DeviceNotReadyInfo(eqe));
        }

        /// <summary>
        /// Driver Uncompress Failure
        /// </summary>
        /// <param name="eqe">PlatformDevice info</param>
        /// <param name="filePath">driver file path</param>
		public static void DriverUncompressFailure(PlatformDevice eqe, string filePath)
		{
            if (PlatformDeviceIsNull(eqe) || !CommonInfoSendFlag())
                return;

			StageProgress = StageCode.Driver_Uncompress_Fail;
			DataCollect.Upload(DriverUncompressFailureEventId, new DriverUncompressFailInfo(eqe, filePath));
		}

        /// <summary>
        /// Driver Install Failure
        /// </summary>
        /// <param name="eqe">PlatformDevice info</param>
        /// <param name="failinfo">install failure reason</param>
		public static void DriverInstallFailure(PlatformDevice eqe, string failinfo)
		{
            if (PlatformDeviceIsNull(eqe) || !CommonInfoSendFlag())
                return;

			StageProgress = StageCode.Driver_Install_Fail;
			DataCollect.Upload(DriverInstallFailureEventId, new DeviceInstallFailInfo(eqe, failinfo));
		}



        /// <summary>
        /// Daemon Install Failure
        /// </summary>
        /// <param name="eqe">PlatformDevice info</param>
        /// <param name="errCode">error code</param>
        /// <param name="errMsg">error message</param>
        public static void DeamonInstallFailure(PlatformDevice eqe, string errCode, string errMsg)
        {
            if (PlatformDeviceIsNull(eqe) || !CommonInfoSendFlag())
                return;

            StageProgress = StageCode.Daemon_Install_Fail;
            DataCollect.Upload(DaemonInstallFailureEventId, new DaemonInstallFailInfo(eqe, errCode, errMsg));
        }

		/// <summary>
        /// Get PlatformDevice identify, use UDID if it is not empty, else use serial number
        /// </summary>
        /// <param name="eqe">PlatformDevice info</param>
        /// <returns>return UDID if it is not empty, else return serial number</returns>
		private static string GetDeviceIdentify(PlatformDevice eqe)
		{
			AndroidDeviceInfo info = eqe.Device as AndroidDeviceInfo;
			if (info == null)
			{
				return "UnknownDeviceId";
			}

            // Winphone not has UDID
			string udid = eqe.Platform == DevicePlatform.WP8 ? info.SerialNumber : info.UDID;
            return !string.IsNullOrEmpty(udid) ? udid : "UnknownDeviceId";
		}

		/// <summary>
		/// PlatformDevice is Null
		/// </summary>
		/// <param name="phone"></param>
		/// <returns></returns>
        static bool PlatformDeviceIsNull(PlatformDevice phone)
		{
			return phone == null || phone.Device == PlatformDeviceBase.EmptyPlatform;
		}

        /// <summary>
        /// Is Driver Connect Process Started
        /// </summary>
        /// <returns></returns>
        static bool CommonInfoSendFlag()
        {
            return _Started;
        }

        /// <summary>
        /// Register Init Event
        /// </summary>
        static void RegisterEvent()
        {
            // Removing before adding keeps a single subscription however many times Init runs.
            CommonDriverLogInfo.Instance.OnLogCompleteEvent -= RegisterEvent;
            CommonDriverLogInfo.Instance.OnLogCompleteEvent += RegisterEvent;
        }

        /// <summary>
        /// Send Driver Connect Result Data
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        static void RegisterEvent(object sender, DriverLogEventArgs e)
        {
            // Reports the final driver connect outcome when the driver log completes.
            DataCollect.Upload(e.Success == false ? DriverConnectReportFailureEventId : DriverConnectReportSuccessEventId, new ConnectReportInfo(e.Info));		
        }

        /// <summary>
        /// Driver connect process progress
        /// </summary>
        public static StageCode StageProgress
        {
            get { return _Progress; }
            set
            {
                // The first stage set after a reset wins; later values are ignored until
                // DriverConnectProcessBegin sets it back to None.
                if (_Progress == StageCode.None)
                {
                    _Progress = value;
                }
            }
        }
	}
}
