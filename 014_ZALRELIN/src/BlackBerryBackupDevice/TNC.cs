/*
 * Casts an object to XDI; an object of an unrelated type throws InvalidCastException.
 */
using System.Runtime.InteropServices;
using ZALRELIN.Device;

namespace BlackBerryBackupDevice
{
	[StructLayout(LayoutKind.Auto)]
	internal sealed class TNC
	{
		internal static XDI I(object value)
		{
			return (XDI)value;
		}
	}
}
