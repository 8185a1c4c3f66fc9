/*
 * Views an object as ALC with as, yielding null instead of throwing when the type does not match.
 */
using System;
using ZALRELIN.Device;

namespace BlackBerryBackupDevice
{
	sealed class UOC
	{

		internal static ALC I(Object value)
		{
			return value as ALC;
		}
	}
}
