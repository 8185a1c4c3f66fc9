/*
 * Exposes two DateTime values, RB and SB, for timestamped items.
 */
using System;

namespace A
{
	public interface ITimestampedItem
	{
		DateTime RB
		{
			get;
		}

		DateTime SB
		{
			get;
		}
	}
}
