/*
 * Casts an object to Contact; an object of an unrelated type throws InvalidCastException.
 */
using System.Runtime.InteropServices;
using ZALRELIN.Device;

namespace BlackBerryBackupDevice
{
	[StructLayout(LayoutKind.Auto)]
	internal sealed class FOC
	{
		internal static Contact I(object value)
		{
			return (Contact)value;
		}
	}
}
