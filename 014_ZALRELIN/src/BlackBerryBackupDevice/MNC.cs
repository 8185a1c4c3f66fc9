/*
 * Casts an object to Photo; an object of another type throws InvalidCastException.
 */
using System.Runtime.InteropServices;
using ZALRELIN.Device;

namespace BlackBerryBackupDevice
{
	[StructLayout(LayoutKind.Auto)]
	internal sealed class MNC
	{
		internal static Photo I(object value)
		{
			return (Photo)value;
		}
	}
}
