/*
 * Presents a BlackBerry backup device as a read-only device-info source. Load starts an AsyncTask
 * whose work fills the inherited identity fields with fixed strings, copies them into the
 * dictionary behind DeviceInfoDict, and then raises Loaded with a success result. Most other
 * interface members return constants or do nothing, so interface lookup, interface compatibility
 * and battery notification all report nothing. The dictionary and the identity fields hold loaded
 * values only after a load has run.
 */
using System;

namespace ZALRELIN.Device.BlackBerryBackupDevice
{
	class DeviceInfo : DeviceInfoField,
		IDeviceInfo, IMobileReadSync
	{
		private BlackBerryDevice device;
		private DeviceNodeInfo deviceNode;

		/// <summary>
		/// Filled during each load and returned as-is by DeviceInfoDict, so every caller shares
		/// this one instance.
		/// </summary>
		protected DeviceInfoDictionary dict = new DeviceInfoDictionary();

		public DeviceInfo(BlackBerryDevice device)
		{
			this.device = device;
			this.deviceNode = new DeviceNodeInfo();
			this.Model = string.Empty;
			this.Manufacturer = string.Empty;
		}

		public DeviceNodeStatus ExpectInterfaceStatus
		{
			get { return DeviceNodeStatus.Unknown; }
		}

		#region IDeviceInfo 成员

		public IDeviceNodeInfo DeviceNode
		{
			get { return deviceNode; }
		}

		private BatteryStatus batteryStatus;
		public BatteryStatus BatteryStatus
		{
			get { return batteryStatus; }
			private set { batteryStatus = value; }
		}

		private bool isUnknown;
		public bool IsUnknown
		{
			get { return isUnknown; }
			private set { isUnknown = value; }
		}

		private DeviceDriverInstallState driverInstallState;
		/// <summary>
		/// 获取或设置驱动是否已安装
		/// </summary>
		public DeviceDriverInstallState DriverInstallState
		{
			get { return driverInstallState; }
			set { driverInstallState = value; }
		}

		public IDeviceInfoDictionary DeviceInfoDict
		{
			get { return dict; }
		}

		/// <summary>
		/// Not stored: every read returns the current clock time.
		/// </summary>
		public DateTime ModifiedTime
		{
			get { return DateTime.Now; }
		}

		private SyncState syncState;
		public SyncState SyncState
		{
			get { return syncState; }
			private set { syncState = value; }
		}

		private int syncVersion;
		public int SyncVersion
		{
			get { return syncVersion; }
			private set { syncVersion = value; }
		}

		public event SyncCompletedHandler Loaded;

		public event EventHandler Changed;

		/// <summary>
		/// Handlers are dropped on add, so subscribers receive no battery notifications.
		/// </summary>
		public event BatteryNotifyEventHandler BatteryNotification
		{
			add { }
			remove { }
		}

		public new Version OSVersionCode
		{
			// The base stores the code as a string, so each read parses a new Version; an unset
			// code reads as an empty Version, and a malformed stored string makes this getter throw.
			get { return string.IsNullOrEmpty(base.OSVersionCode) ? new Version() : new Version(base.OSVersionCode); }
			set { base.OSVersionCode = value.ToString(2); }
		}

		public void LoadBaseInfo(DeviceBaseInfo baseInfo)
		{
		}

		public bool GetExpectInterfaceCompat(out Guid classGuid, out int classId, out int subClassId, out int protId)
		{
			classGuid = Guid.Empty;
			classId = subClassId = protId = 0;
			return false;
		}

		public IDeviceNodeInfo FindExpectInterface()
		{
			return null;
		}

		/// <summary>
		/// Hides the base OSPlatform: reads through this type give Device and writes are ignored,
		/// leaving the base field unchanged.
		/// </summary>
		public MobilePlatformID OSPlatform
		{
			get { return MobilePlatformID.Device; }
			set { }
		}

		public MobileSyncSupports SyncSupports
		{
			get { return MobileSyncSupports.ReadOnly; }
		}

		public IAsyncTask Load(SyncCompletedHandler callback, object userState)
		{
			AsyncTask task = GetLoadTask(callback, userState);
			bool ret = task.Start();
			return task;
		}

		public AsyncTask GetLoadTask(SyncCompletedHandler callback, object userState)
		{
			return new AsyncTask(OnLoadWork, null, callback, userState);
		}

		/// <summary>
		/// Fills the fields before raising Loaded, so handlers already see the loaded values.
		/// </summary>
		private bool OnLoadWork(AsyncTask task, object userState)
		{
			InitDeviceInfo();
			OnLoad(task.GetCompltedEventArgs(true));
			return true;
		}
		
		private void InitDeviceInfo()
		{
			this.Id = @"USB\VID_04E8&PID_6860\4df166bc66178f7d";
			this.PSN = "4df166bc66178f7d";
			this.DisplayName = "BlackBerry";
			this.CustomName =  string.Empty;
			this.Alias = "";
			this.Manufacturer = "BlackBerry";
			this.SerialNumber = "4df166bc66178f7d";
			
			// Only these seven fields are mirrored; Model, Brand and the other inherited fields
			// are not added here.
			dict.Add("ID", this.Id);
			dict.Add("PSN", this.PSN);
			dict.Add("DisplayName", this.DisplayName);
			dict.Add("CustomName", this.CustomName);
			dict.Add("Alias", this.Alias);
			dict.Add("Manufacturer", this.Manufacturer);
			dict.Add("SerialNumber", this.SerialNumber);
		}

		private void OnLoad(SyncCompletedEventArgs e)
		{
			// Copying the delegate first stops a handler removed on another thread, between the
			// check and the call, from causing a null invocation.
			SyncCompletedHandler loaded = Loaded;
			if (loaded != null)
			{
				loaded(this, e);
			}
		}

		private void OnChanged(EventArgs e)
		{
			EventHandler changed = Changed;
			if (changed != null)
			{
				changed(this, e);
			}
		}

		#endregion


	}
}
