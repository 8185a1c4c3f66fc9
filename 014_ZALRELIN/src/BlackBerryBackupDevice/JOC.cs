/*
 * Views an object as CAI with as, returning null for null or any other type instead of throwing.
 */
using System;
using ZALRELIN.Device;

namespace BlackBerryBackupDevice
{
	sealed class JOC
	{
		internal static CAI I(Object value)
		{
			return value as CAI;
		}
	}
}
