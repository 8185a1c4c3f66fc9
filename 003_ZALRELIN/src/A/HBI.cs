/*
 * Same shape as GBI: a flag, two bool methods, a task-returning BB and two events.
 */
using System;
using ZALRELIN;
using Device = ZALRELIN.Device;

namespace A
{
	public interface HBI
	{
		bool I
		{
			get;
		}

		bool Z();

		bool AB(bool I);

		IDeviceTask BB(bool I, Device.SyncCompletedHandler Z, object AB);

		event EventHandler CB;

		event EventHandler DB;
	}
}
