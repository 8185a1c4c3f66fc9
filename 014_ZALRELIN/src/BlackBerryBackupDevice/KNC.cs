/*
 * Casts an object to Favorite; an object of an unrelated type throws InvalidCastException.
 */
using System.Runtime.InteropServices;
using ZALRELIN.Device;

namespace BlackBerryBackupDevice
{
	[StructLayout(LayoutKind.Auto)]
	internal sealed class KNC
	{
		internal static Favorite I(object value)
		{
			return (Favorite)value;
		}
	}
}
