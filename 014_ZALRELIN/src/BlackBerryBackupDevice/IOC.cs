/*
 * Casts an object to ContactAccount; any object of another type throws InvalidCastException.
 */
using System.Runtime.InteropServices;
using ZALRELIN.Device;

namespace BlackBerryBackupDevice
{
	[StructLayout(LayoutKind.Auto)]
	internal sealed class IOC
	{
		internal static ContactAccount I(object value)
		{
			return (ContactAccount)value;
		}
	}
}
