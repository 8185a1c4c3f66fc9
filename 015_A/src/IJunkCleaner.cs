/*
 * Contract whose seven task methods each take a SyncCompletedHandler and user data and return an
 * IDeviceTask. One more method maps two directory strings to a string, and the properties expose
 * int, long and string-list values.
 */
using ZALRELIN.Device;

namespace A
{
	public interface IJunkCleaner
	{
		IDeviceTask I(SyncCompletedHandler callback, object userdata);

		IDeviceTask Z(SyncCompletedHandler callback, object userdata);

		IDeviceTask AB(SyncCompletedHandler callback, object userdata);

		IDeviceTask BB(SyncCompletedHandler callback, object userdata);

		IDeviceTask CB(SyncCompletedHandler callback, object userdata);

		IDeviceTask DB(SyncCompletedHandler callback, object userdata);

		IDeviceTask EB(SyncCompletedHandler callback, object userdata);

		string FB(string originalDir, string downloadDir);

		int GB
		{
			get;
		}

		int HB
		{
			get;
		}

		int IB
		{
			get;
		}

		long JB
		{
			get;
		}

		long KB
		{
			get;
		}

		System.Collections.Generic.List<string> LB
		{
			get;
		}

		long MB
		{
			get;
		}
	}
}
