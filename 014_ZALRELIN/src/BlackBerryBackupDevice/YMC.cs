/*
 * Tests two DateTime values for inequality by ticks alone, so equal ticks with different Kind
 * count as equal.
 */
using System;

namespace BlackBerryBackupDevice
{
	sealed class YMC
	{
		internal static bool I(DateTime left, DateTime right)
		{
			return left != right;
		}
	}
}
