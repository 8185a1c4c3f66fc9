/*
 * FAI item adding a settable string WH and a settable int XH.
 */
using System;

namespace A
{
	public interface IAI : FAI, EAI, ICloneable, IIntIdentifiable, IDeviceItem
	{
		string WH
		{
			get;
			set;
		}

		int XH
		{
			get;
			set;
		}
	}
}
