using System.Collections;
using System.Collections.Generic;
using ZALRELIN.Device;

namespace A
{
	/// <summary>
	/// Backup operations taking app lists, per-type counts and a target path.
	/// </summary>
	public interface IScanManager
	{
		AGK BackupData(SyncCompletedHandler callback);

		/// <summary>
		/// The fileType dictionary maps each data category to an integer value.
		/// </summary>
		AGK ScanPrivacyData(IList addApps, Dictionary<RecoverDataType, int> fileType, IList removeApps, string path, SyncCompletedHandler callback);

		AGK ScanAppsData(SyncCompletedHandler callback);

		string DeviceBackupPath
		{
			get;
		}

		RecoverDataType CurrDataType
		{
			get;
		}

		AGK GetApps(SyncCompletedHandler callback);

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
