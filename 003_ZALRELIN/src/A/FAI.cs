/*
 * Cloneable EAI item with an int id and a settable string BE.
 */
using System;

namespace A
{
	public interface FAI : EAI, ICloneable, IIntIdentifiable, IDeviceItem
	{
		string BE
		{
			get;
			set;
		}
	}
}
