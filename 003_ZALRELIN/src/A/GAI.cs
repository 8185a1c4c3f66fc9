using System;

namespace A
{
	/// <summary>
	/// Adds a settable DateTime WH to FAI.
	/// </summary>
	public interface GAI : FAI, EAI, ICloneable, IIntIdentifiable, FWH
	{
		DateTime WH
		{
			get;
			set;
		}
	}
}
