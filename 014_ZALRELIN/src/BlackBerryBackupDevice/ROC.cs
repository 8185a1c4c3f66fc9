/*
 * Casts an object to EventHandler; null stays null, and a non-delegate or other delegate type
 * throws InvalidCastException.
 */
using System;
using System.Runtime.InteropServices;

namespace BlackBerryBackupDevice
{
	[StructLayout(LayoutKind.Auto)]
	internal sealed class ROC
	{
		internal static EventHandler I(object value)
		{
			return (EventHandler)value;
		}
	}
}
