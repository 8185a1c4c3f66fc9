/*
 * Starts backup, app-data, privacy-data and app-list work as IDeviceTask instances that finish
 * through a SyncCompletedHandler. It also exposes the backup path, the current RecoverDataType,
 * and the app list with its count.
 */
using System.Collections;
using System.Collections.Generic;
using ZALRELIN.Device;

namespace A
{
	public interface IScanManager
	{
		IDeviceTask BackupData(SyncCompletedHandler callback);

		IDeviceTask ScanPrivacyData(IList addApps, Dictionary<RecoverDataType, int> fileType, IList removeApps, string path, SyncCompletedHandler callback);

		IDeviceTask ScanAppsData(SyncCompletedHandler callback);

		string DeviceBackupPath
		{
			get;
		}

		RecoverDataType CurrDataType
		{
			get;
		}

		IDeviceTask GetApps(SyncCompletedHandler callback);

		IList<IAppItem> Apps
		{
			get;
		}

		int AppsCount
		{
			get;
		}
	}
}
