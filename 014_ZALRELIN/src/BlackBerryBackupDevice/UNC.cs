/*
 * Casts an object to SmsThread; an object of another type throws InvalidCastException.
 */
using System.Runtime.InteropServices;
using ZALRELIN.Device;

namespace BlackBerryBackupDevice
{
	[StructLayout(LayoutKind.Auto)]
	internal sealed class UNC
	{
		internal static SmsThread I(object value)
		{
			return (SmsThread)value;
		}
	}
}
