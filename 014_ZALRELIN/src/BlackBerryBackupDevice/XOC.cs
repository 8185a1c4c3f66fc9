/*
 * Views an object as IDisposable, giving null when it is null or does not implement the interface.
 */
using System;

namespace BlackBerryBackupDevice
{
	sealed class XOC
	{
		internal static IDisposable I(Object value)
		{
			return value as IDisposable;
		}
	}
}
