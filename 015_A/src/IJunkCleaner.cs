using ZALRELIN.Device;

namespace A
{
	/// <summary>
	/// Junk-cleaning operations, each starting asynchronously and finishing through the
	/// SyncCompletedHandler.
	/// </summary>
	public interface IJunkCleaner
	{
		AGK I(SyncCompletedHandler callback, object userdata);

		AGK Z(SyncCompletedHandler callback, object userdata);

		AGK AB(SyncCompletedHandler callback, object userdata);

		AGK BB(SyncCompletedHandler callback, object userdata);

		AGK CB(SyncCompletedHandler callback, object userdata);

		AGK DB(SyncCompletedHandler callback, object userdata);

		AGK EB(SyncCompletedHandler callback, object userdata);

		/// <summary>
		/// Combines an original directory and a download directory into a single path string.
		/// </summary>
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

		/// <summary>
		/// The three long properties are larger counters or byte totals; the int properties hold
		/// smaller counts.
		/// </summary>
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
