using System;
using ZALRELIN;
using Device = ZALRELIN.Device;

namespace A
{
	/// <summary>
	/// A syncable area with two strings, two flags and a change event. Each operation returns an
	/// AGK handle and reports completion through the handler.
	/// </summary>
	public interface EWH : VGK
	{
		string WC
		{
			get;
		}

		string ZC
		{
			get;
		}

		bool FJ
		{
			get;
		}

		bool IJ
		{
			get;
		}

		/// <summary>
		/// Raised when this area signals a change.
		/// </summary>
		event EventHandler JJ;

		AGK GJ(Device.SyncCompletedHandler I, object Z);

		AGK HJ(Device.SyncCompletedHandler I, object Z);

		AGK CJ(IDataSource I, KYH Z, Device.SyncCompletedHandler AB, object BB);

		AGK DJ(LYH I, Device.SyncCompletedHandler Z, object AB);

		AGK EJ(Device.SyncCompletedHandler I, object Z);
	}
}
