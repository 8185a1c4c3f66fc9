/*
 * Returns whether left is later than right, comparing ticks only, so Kind is ignored and equal
 * values give false.
 */
using System;
using System.Runtime.InteropServices;

namespace BlackBerryBackupDevice
{
	[StructLayout(LayoutKind.Auto)]
	internal sealed class NOC
	{
		internal static bool I(DateTime left, DateTime right)
		{
			return left > right;
		}
	}
}
