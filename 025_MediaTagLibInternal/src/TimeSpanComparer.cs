/*
 * Reports whether the left TimeSpan is greater than the right one.
 */
using System;

namespace MediaTagLib.Internal
{
	internal sealed class TimeSpanComparer
	{
		internal static bool IsGreater(TimeSpan left, TimeSpan right)
		{
			return left > right;
		}
	}
}
