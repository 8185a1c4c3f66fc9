/*
 * Fills the device description from the identity block of the backup file. Load marks the object
 * Syncing and starts an AsyncTask around LoadWork, which calls OnLoad. OnLoad copies the platform,
 * model, serial, MEID, IMEI, vendor, versions and phone number from FileManager.DeviceInfo into
 * the inherited fields. BlackBerryDevice.Connect waits on this load to decide whether the device
 * counts as connected.
 */
using ZALRELIN.Device.Backup;
using ZALRELIN.Device.BlackBerryBackupDevice.Serialization;

namespace ZALRELIN.Device.BlackBerryBackupDevice
{
	class DeviceInfo : DeviceInfoBase, IMobileReadSync
	{
		private BlackBerryDevice device;

		private SyncState syncState = SyncState.None;

		public DeviceInfo(BlackBerryDevice device)
		{
			this.device = device;
		}

		private int syncVersion;

		int IMobileReadSync.SyncVersion
		{
			get { return this.syncVersion; }
		}

		public override MobileSyncSupports SyncSupports
		{
			// Reports no sync support even though Load works.
			get { return MobileSyncSupports.None; }
		}

		public IAsyncTask Load(SyncCompletedHandler callback, object userState)
		{
			this.syncState = SyncState.Syncing;
			var task = GetLoadTask(callback, userState);
			task.Start();

			return task;
		}

		/// <summary>
		/// Returns an unstarted task with no per-item callback; Load starts it.
		/// </summary>
		internal AsyncTask GetLoadTask(SyncCompletedHandler complted, object userState)
		{
			AsyncTask task = new AsyncTask(this.LoadWork, null, complted, userState);
			return task;
		}

		private bool LoadWork(AsyncTask task, object userState)
		{
			return this.OnLoad(task, userState);
		}

		protected bool OnLoad(AsyncTask task, object userState)
		{
			if (device.FileManager.DeviceInfo != null)
			{
				this.deviceName = device.FileManager.DeviceInfo.OS_PlatFormName;
				// The model code fills both the type name and the model number.
				this.deviceTypeName = device.FileManager.DeviceInfo.OS_ModelCode;
				this.deviceSerialName = device.FileManager.DeviceInfo.OS_Ser;
				this.deviceMEID = device.FileManager.DeviceInfo.OS_MEID;
				this.deviceModelNumber = device.FileManager.DeviceInfo.OS_ModelCode;
				this.deviceIMEI = device.FileManager.DeviceInfo.OS_IMEI;
				this.deviceVendorName = device.FileManager.DeviceInfo.OS_Manu;
				this.deviceVersionString = device.FileManager.DeviceInfo.OS_Version;
				this.deviceHWVersionString = device.FileManager.DeviceInfo.OS_Plm;
				this.devicePhoneNumber = device.FileManager.DeviceInfo.OS_Phone;
				this.deviceFRSVersionString = device.FileManager.DeviceInfo.OS_AppVendor;
			}

			// Returns true even when the file has no device info, leaving the fields as they were.
			return true;
		}
	}
}
