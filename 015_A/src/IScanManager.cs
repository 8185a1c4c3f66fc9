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
		AGK I(SyncCompletedHandler callback);

		/// <summary>
		/// The fileType dictionary maps each data category to an integer value.
		/// </summary>
		AGK Z(IList addApps, Dictionary<RecoverDataType, int> fileType, IList removeApps, string path, SyncCompletedHandler callback);

		AGK AB(SyncCompletedHandler callback);

		string BB
		{
			get;
		}

		RecoverDataType CB
		{
			get;
		}

		AGK DB(SyncCompletedHandler callback);

		IList<IAppItem> EB
		{
			get;
		}

		int FB
		{
			get;
		}
	}
}
