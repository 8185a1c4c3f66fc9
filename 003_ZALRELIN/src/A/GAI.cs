/*
 * FAI item that adds a settable DateTime WH.
 */
using System;

namespace A
{
	public interface GAI : FAI, EAI, ICloneable, IIntIdentifiable, IDeviceItem
	{
		DateTime WH
		{
			get;
			set;
		}
	}
}
