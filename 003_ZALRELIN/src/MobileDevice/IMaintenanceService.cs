/*
 * Device maintenance actions; each takes a BKK callback and a state object and returns an MMK.
 */
using A;

namespace MobileDevice
{
	public interface IMaintenanceService
	{
		MMK Run(ZJH options, BKK callback, object state);

		MMK Restart(BKK callback, object state);

		MMK Shutdown(BKK callback, object state);

		MMK Sleep(BKK callback, object state);
	}
}
