using System;

namespace A
{
	/// <summary>
	/// Two timestamps.
	/// </summary>
	public interface HXH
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
