/*
 * Casts an object to PhotoFolder; an object of an unrelated type throws InvalidCastException.
 */
using System.Runtime.InteropServices;
using ZALRELIN.Device;

namespace BlackBerryBackupDevice
{
	[StructLayout(LayoutKind.Auto)]
	internal sealed class INC
	{
		internal static PhotoFolder I(object value)
		{
			return (PhotoFolder)value;
		}
	}
}
