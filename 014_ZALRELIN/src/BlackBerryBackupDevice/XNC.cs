/*
 * Casts an object to SmsItem; an object of an unrelated type throws InvalidCastException.
 */
using System.Runtime.InteropServices;
using ZALRELIN.Device;

namespace BlackBerryBackupDevice
{
	[StructLayout(LayoutKind.Auto)]
	internal sealed class XNC
	{
		internal static SmsItem I(object value)
		{
			return (SmsItem)value;
		}
	}
}
