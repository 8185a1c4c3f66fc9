/*
 * Cloneable EAI item with a settable int VH and a read-only string BE.
 */
using System;

namespace A
{
	public interface HAI : EAI, ICloneable, IIntIdentifiable, IDeviceItem
	{
		int VH
		{
			get;
			set;
		}

		string BE
		{
			get;
		}
	}
}
