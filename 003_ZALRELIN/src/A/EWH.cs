using System;
using ZALRELIN;
using Device = ZALRELIN.Device;

namespace A
{
	/// <summary>
	/// A syncable area with two strings, two flags and a change event. Each operation returns an
	/// IDeviceTask handle and reports completion through the handler.
	/// </summary>
	public interface EWH : ISyncVersioned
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

		IDeviceTask GJ(Device.SyncCompletedHandler I, object Z);

		IDeviceTask HJ(Device.SyncCompletedHandler I, object Z);

		IDeviceTask CJ(IDataSource I, KYH Z, Device.SyncCompletedHandler AB, object BB);

		IDeviceTask DJ(LYH I, Device.SyncCompletedHandler Z, object AB);

		IDeviceTask EJ(Device.SyncCompletedHandler I, object Z);
	}
}
