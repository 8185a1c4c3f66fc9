/*
 * Adds two TimeSpans; a sum outside TimeSpan's range throws OverflowException.
 */
using System;

namespace MediaTagLib.Internal
{
	internal sealed class TimeSpanSum
	{
		internal static TimeSpan Add(TimeSpan left, TimeSpan right)
		{
			return left + right;
		}
	}
}
