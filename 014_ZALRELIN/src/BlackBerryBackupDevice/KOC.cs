/*
 * Subtracts two DateTime values by ticks, ignoring Kind; an earlier left operand gives a negative
 * TimeSpan.
 */
using System;

namespace BlackBerryBackupDevice
{
	sealed class KOC
	{
		internal static TimeSpan I(DateTime left, DateTime right)
		{
			return left - right;
		}
	}
}
