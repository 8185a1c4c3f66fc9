/*
 * Contract with two methods that take app-icon callbacks, a SyncCompletedHandler and caller state
 * and return an IDeviceTask; one also takes an app list and an UninstallAppCallback.
 */
using System.Collections.Generic;
using ZALRELIN.Device;

namespace A
{
	public interface IAppListManager
	{
		IDeviceTask I(int count, UpdateAppIconCallback fastUpdateAppIconCallback, UpdateAppIconCallback updateAppIconCallback, SyncCompletedHandler callback, object state);

		IDeviceTask Z(List<IAppItem> appList, UpdateAppIconCallback fastUpdateAppIconCallback, UninstallAppCallback unInstallAppCallback, SyncCompletedHandler callback, object state);

		List<IAppItem> AB
		{
			get;
		}

		int BB
		{
			get;
		}

		List<IAppItem> CB
		{
			get;
		}
	}
}
