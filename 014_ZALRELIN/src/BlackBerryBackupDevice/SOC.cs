/*
 * Casts an object to ZALRELIN.Device.SyncCompletedHandler; an object of any other type throws
 * InvalidCastException.
 */
using System.Runtime.InteropServices;
using ZALRELIN.Device;

namespace BlackBerryBackupDevice
{
	[StructLayout(LayoutKind.Auto)]
	internal sealed class SOC
	{
		internal static ZALRELIN.Device.SyncCompletedHandler I(object value)
		{
			return (ZALRELIN.Device.SyncCompletedHandler)value;
		}
	}
}
