/*
 * Exposes the static ConnectionHub's device list, current connection and events through an
 * instance derived from MarshalByRefObject, so a caller in another application domain can reach
 * them through a proxy. Every member forwards straight to ConnectionHub, so all instances share
 * the same state and the same subscribers. ConnectionScanTask runs a device scan as an AsyncTask:
 * OnWork can first rescan drivers, then stores the ids from DeviceHelper.Scan, which Result and
 * DeviceIds return.
 */
using System;
using System.Collections.Generic;
using ZALRELIN.Common;
using ZALRELIN.Device;
using ZALRELIN.Device.Connection;
using ZALRELIN.Device.Interop;

namespace ZALRELIN.Device.Management
{
	public class ConnectionHubService : MarshalByRefObject, IDeviceConnectionHub, IDeviceConnectionHubEvents
	{
		public ConnectionHubService()
		{
		}

		
		public IDeviceConnectionCollect Connections
		{
			get { return ConnectionHub.Devices; }
		}

		public IDeviceConnection CurrentConnection
		{
			get { return ConnectionHub.CurrentConnection; }
			set { ConnectionHub.CurrentConnection = value; }
		}
#region 连接事件
		
		/// <summary>
		/// Handlers are attached to ConnectionHub's event itself, so removal must pass the same
		/// delegate, and a handler added through one instance can be removed through another.
		/// </summary>
		public event EventHandler CurrentConnectionChanged
		{
			add
			{
				ConnectionHub.CurrentConnectionChanged += value;
			}
			remove
			{
				ConnectionHub.CurrentConnectionChanged -= value;
			}
		}
		
		public event DeviceConnectionChangedEventHandler ConnectionInserted
		{
			add
			{
				ConnectionHub.ConnectionInserted += value;
			}
			remove
			{
				ConnectionHub.ConnectionInserted -= value;
			}
		}

		public event DeviceConnectionChangedEventHandler ConnectionRemoved
		{
			add
			{
				ConnectionHub.ConnectionRemoved += value;
			}
			remove
			{
				ConnectionHub.ConnectionRemoved -= value;
			}
		}

		public event DeviceConnectionChangedEventHandler ConnectionDisposed
		{
			add
			{
				ConnectionHub.ConnectionDisposed += value;
			}
			remove
			{
				ConnectionHub.ConnectionDisposed -= value;
			}
		}
		
#endregion
#region 不支持设备事件
		public event UnsupportDeviceEventHandler UnsupportDeviceInserted
		{
			add
			{
				ConnectionHub.UnsupportDeviceInserted += value;
			}
			remove
			{
				ConnectionHub.UnsupportDeviceInserted -= value;
			}
		}

		public event UnsupportDeviceEventHandler UnsupportDeviceRemoved
		{
			add
			{
				ConnectionHub.UnsupportDeviceRemoved += value;
			}
			remove
			{
				ConnectionHub.UnsupportDeviceRemoved -= value;
			}
		} 
#endregion
	}
	/// <summary>
	/// 执行扫描设备任务
	/// </summary>
	internal class ConnectionScanTask : AsyncTask
	{
		private bool rescan;
		private List<string> ids;

		public ConnectionScanTask(bool rescan, SyncCompletedHandler completed, object userState)
			: base(completed, userState)
		{
			this.rescan = rescan;
		}

		/// <summary>
		/// When rescan is set, the driver rescan runs through ExecuteTask before the device scan
		/// starts, and only after both is ids replaced.
		/// </summary>
		protected override bool OnWork(object workUserState)
		{
			bool rlt = false;
			if (rescan)
			{
				ExecuteTask(DriverInstallerUtils.RescanDrivers(string.Empty));
			}

			Loger.WriteLine("ConnectionHub.ScanDevices", LogLevel.Trace);


			//刷新设备
			ids = DeviceHelper.Scan();

			return rlt;
		}

		/// <summary>
		/// Result and DeviceIds hand out the same list; both are null until OnWork has run.
		/// </summary>
		public override object Result
		{
			get
			{
				return ids;
			}
		}

		public List<string> DeviceIds
		{
			get
			{
				return ids;
			}
		}

		public static readonly IAsyncTaskScheduler scheduler = new SingleAsyncTaskScheduler();
	}
}
