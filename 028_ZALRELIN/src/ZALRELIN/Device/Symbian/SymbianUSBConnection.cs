/*
 * USB connection for these phones, built on USBDeviceConnection and the shared PCSuitSDK session.
 * ConnectPrepareCheck combines driver-node status with whether the SDK folder holds ConnAPI.dll.
 * DriverInitialize and DoWaitReady make sure the SDK is initialized before running the base driver
 * logic or waiting. Waiting runs WaitOnlineTask, which returns at once when the device is already
 * listed and otherwise waits, counting an arrival notification whose serial matches the PSN as
 * done.
 */
using System;
using System.Diagnostics;
using System.IO;
using ZALRELIN.Device.Base;
using ZALRELIN.Device.Connection;
using ZALRELIN.ThirdParty.Nokia;
using ZALRELIN.Tasks;

namespace ZALRELIN.Device.Symbian
{
	/// <summary>
	/// USB设备连接。
	/// </summary>
	internal class SymbianUSBConnection : USBDeviceConnection
	{
		private PCSuitSDK sdk;

		/// <summary>
		/// 构造函数。
		/// </summary>
		public SymbianUSBConnection(USBDeviceBaseInfo baseInfo)
			: base(baseInfo)
		{
		}

		/// <summary>
		/// 判断是否满足连接条件。
		/// </summary>
		public override DeviceConnectPrepareStatus ConnectPrepareCheck()
		{
			// Any mode other than USB reports every condition as met.
			if (Mode == DeviceConnectionMode.USB)
			{
				DeviceConnectPrepareStatus status = DeviceConnectPrepareStatus.None;
				// When the expected interface is found, the driver counts as checked, and ready
				// use also needs both the device node and that interface to be ReadyUse.
				IDeviceNodeInfo childNode = DeviceInfo.FindExpectInterface();
				if (childNode != null)
				{
					//驱动可能已经安装。
					status |= DeviceConnectPrepareStatus.DriverCheckDone;

					//同时满足不缺驱动和接口未占用和同步服务未运行命令。
					if (DeviceInfo.DeviceNode.Status == DeviceNodeStatus.ReadyUse
						&& childNode.Status == DeviceNodeStatus.ReadyUse)
					{
						status |= DeviceConnectPrepareStatus.ReadyUse;
					}
				}
				else
				{
					if (DeviceInfo.ContainsExpertInterface())
					{
						//驱动可能已经安装。
						status |= DeviceConnectPrepareStatus.DriverCheckDone;
					}
				}

				//检查SDK。
				if (!String.IsNullOrEmpty(PCSuitSDK.SDKPath))
				{
					// ConnAPI.dll is the library the file-system imports load, so its presence is
					// the SDK test.
					if (File.Exists(Path.Combine(PCSuitSDK.SDKPath, "ConnAPI.dll")))
					{
						status |= DeviceConnectPrepareStatus.SDKExists | DeviceConnectPrepareStatus.SDKCheckDone;
					}
				}

				return status;
			}

			return DeviceConnectPrepareStatus.All;
		}

		/// <summary>
		/// 安装驱动。
		/// </summary>
		public override bool DriverInitialize(IAsyncTaskExecution parentTask, bool installSuccess)
		{
			InitPCSuitSDK();
			return base.DriverInitialize(parentTask, installSuccess);
		}

		internal bool InitPCSuitSDK()
		{
			// The instance is created lazily; its constructor already calls Init, so the second
			// call only returns early once initialization worked. Exceptions are traced and
			// reported as false.
			if (sdk == null || !PCSuitSDK.IsInitialized)
			{
				try
				{
					if (sdk == null)
					{
						sdk = new PCSuitSDK();
					}

					PCSuitSDK.Init();
				}
				catch (Exception ex)
				{
					Trace.WriteLine("Init PCSuitSDK Error: " + ex.Message);
				}
			}

			return sdk != null && PCSuitSDK.IsInitialized;
		}

		public bool FixPSN(string deviceId, ref string psn)
		{
			// sdk is null until InitPCSuitSDK has run, so an earlier call throws
			// NullReferenceException.
			return sdk.FixPSN(deviceId, ref psn);
		}
        /// <summary>
        /// 等待硬件就绪。
        /// </summary>
        protected override bool DoWaitReady(IAsyncTaskExecution task, WaitReadyState expectState, ConnectionOptions options)
        {
            //wait for driver install finished.
            WaitDriverInstallDone(task, -1);
            InitPCSuitSDK();
            string psn = ((IDeviceBaseInfo)DeviceInfo).PSN;

            // All four waiting states share the same online wait; any other state fails at once.
            switch (expectState)
            {
                //step2: 用于判断"某个设备已连上"
                case WaitReadyState.Online:
                case WaitReadyState.FullyConnected:
                case WaitReadyState.MoreReady:
                //more ready一定要保证suit ready, 不然会导致suit在Windows增加错误的com
                case WaitReadyState.SuitReady:
                    {
                        WaitOnlineTask waitOnline = new WaitOnlineTask(sdk, ((IDeviceBaseInfo)DeviceInfo).Id, ((IDeviceBaseInfo)DeviceInfo).PSN, null, null);
                        return task.ExecuteTask(waitOnline);
                    }
                default:
                    return false;
            }
        }

		protected override bool DoDisConnect(IAsyncTaskExecution task, object userState)
		{
			return sdk.DisConnect() && base.DoDisConnect(task, userState);
		}

		internal PCSuitSDK SDK
		{
			get { return sdk; }
		}

		#region WaitOnlineTask
		private class WaitOnlineTask : AsyncTask
		{
			private PCSuitSDK sdk;
			private string deviceId;
			private string psn;

			public WaitOnlineTask(PCSuitSDK sdk, string deviceId, string psn, SyncCompletedHandler completed, object userState)
				: base(completed, userState)
			{
				this.sdk = sdk;
				this.deviceId = deviceId;
				this.psn = psn;
				// Subscribed in the constructor and removed in OnWork's finally block.
				PCSuitSDK.DeviceNotify += OnDeviceNotify;
			}

			private void OnDeviceNotify(object sender, DeviceNotifyEventArgs e)
			{
				// Only arrivals whose serial equals the psn field, ignoring case, complete the
				// task.
				if (e.Arrival && string.Equals(e.DeviceSerialNumber, psn, StringComparison.OrdinalIgnoreCase))
				{
					DoComplete(true);
				}
			}

			protected override bool OnWork(object workUserState)
			{
				try
				{
					// psn is passed by ref, so a serial found by address here is also the one
					// later arrivals are compared with.
					if (sdk.CheckDeviceExists(deviceId, ref psn))
					{
						return true;
					}

					return WaitDone();
				}
				finally
				{
					PCSuitSDK.DeviceNotify -= OnDeviceNotify;
				}
			}
		}
		#endregion WaitOnlineTask
	}
}
