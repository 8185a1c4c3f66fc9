/*
 * Subtracts the right DateTime from the left; the resulting span can be negative.
 */
using System;

namespace MediaTagLib.Internal
{
	internal sealed class DateTimeDifference
	{
		internal static TimeSpan Subtract(DateTime left, DateTime right)
		{
			return left - right;
		}
	}
}
