/*
 * Prepares a USB iPod connection, which needs a driver but no mobile-device service. The prepare
 * check reports the driver as ready only when the root node and the expected interface are both
 * Normal. Waiting for readiness first repairs a child node whose install failed and that matches
 * the fixed class triple: it closes iPodService and uninstalls that driver. It then polls until
 * the root node becomes Normal or no install events remain pending.
 */
namespace ZALRELIN.Device.IOS
{
	#region Using Directives


	using ZALRELIN.Common;
	using ZALRELIN.Device;
	using ZALRELIN.Device.Connection;
	using ZALRELIN.Device.Interop;
	using ZALRELIN.Tasks;

	#endregion

	internal class iPodConnection :
		USBDeviceConnection
	{
		public iPodConnection(USBDeviceBaseInfo usbBaseInfo) : base(usbBaseInfo)
		{
		}

		public override DeviceConnectPrepareStatus ConnectPrepareCheck()
		{
			if (Mode == DeviceConnectionMode.Interface)
			{
				DeviceConnectPrepareStatus ret = DeviceConnectPrepareStatus.None;

				IDeviceNodeInfo expectNode = this.DeviceInfo.FindExpectInterface();
				if (expectNode != null)
				{
					ret |= DeviceConnectPrepareStatus.CheckDriverCount;
					// CheckDriver is added only if an expected interface exists; the service flags
					// are always set.
					if (DeviceInfo.DeviceNode.Status == DeviceNodeStatus.Normal && expectNode.Status == DeviceNodeStatus.Normal)
					{
						ret |= DeviceConnectPrepareStatus.CheckDriver;
					}
				}

				// iPod no service
				ret |= DeviceConnectPrepareStatus.CheckServiceCount | DeviceConnectPrepareStatus.CheckService;

				return ret;
			}
			return DeviceConnectPrepareStatus.Ok;
		}


		public bool IsStoreDevice(IDeviceNodeInfo node)
		{
			// Matches only this class, subclass and protocol combination.
			return (node.ClassId == 0x08) && (node.SubClassId == 0x06) && (node.ProtocolId == 0x50);
		}

		public void CloseProcessByName(string processname)
		{
			// Scan for process 
			Loger.WriteLine("Start Scan process: " + processname, LogLevel.Important);       //扫描指定进程并关闭进程

            System.Diagnostics.Process[] p_recovery = System.Diagnostics.Process.GetProcessesByName(processname);
			foreach (System.Diagnostics.Process item in p_recovery)
			{
				Loger.WriteLine("Kill process: " + item.ProcessName, LogLevel.Important);
				// Every process with the given name is ended, not just the first one.
				DriverInstallerUtils.KillProcess(item.Id);
			}
		}

		protected override bool DoWaitReady(IAsyncTaskExecution task, WaitReadyState expectState, ConnectionOptions options)
		{
			// 等待设备节点刷新完毕，以下操作会导致设备状态变化
			IDeviceNodeInfo deviceNode = this.DeviceInfo.DeviceNode;

		    foreach (IDeviceNodeInfo eachNode in deviceNode.Children)
		    {
                // Only the first failed matching child is repaired; after uninstalling, it waits
                // one second and refreshes the node tree so the polling below sees current status.
                if (eachNode.Status == DeviceNodeStatus.FailInstall && IsStoreDevice(eachNode))
                {
					CloseProcessByName("iPodService");
                    DriverInstallerUtils.UninstallDriver(eachNode.Id);
                    task.Sleep(1000);
                    deviceNode.Refresh(true);
                    break;
                }
		    }

            // Polls every 10 ms while the node is not Normal and install events remain pending.
            // The result is true only if the node ends up Normal.
            while (deviceNode.Status != DeviceNodeStatus.Normal && DeviceHelper.IsPendingInstallEvents(this.DeviceInfo.Id, 500))
            {
                task.Sleep(10);
            }

            return deviceNode.Status == DeviceNodeStatus.Normal;
		}
	}
}
