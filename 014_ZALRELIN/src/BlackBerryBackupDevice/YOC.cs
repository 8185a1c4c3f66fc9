/*
 * Casts an object to KMN; an object of another type throws InvalidCastException.
 */
using System;

namespace BlackBerryBackupDevice
{
	sealed class YOC
	{
		internal static KMN I(Object value)
		{
			return (KMN)value;
		}
	}
}
