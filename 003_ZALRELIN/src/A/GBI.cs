using System;
using ZALRELIN;
using Device = ZALRELIN.Device;

namespace A
{
	/// <summary>
	/// A toggle with a synchronous setter and an asynchronous one.
	/// </summary>
	public interface GBI
	{
		bool Z
		{
			get;
		}

		bool BB();

		bool CB(bool I);

		/// <summary>
		/// The asynchronous setter returns an IDeviceTask handle and reports completion through the
		/// handler.
		/// </summary>
		IDeviceTask DB(bool I, Device.SyncCompletedHandler Z, object AB);

		event EventHandler EB;

		event EventHandler FB;
	}
}
