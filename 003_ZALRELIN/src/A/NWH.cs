/*
 * Event data reporting a JWH change for a device item; both values are set once in the
 * constructor.
 */
using System;

namespace A
{
	public class NWH : EventArgs
	{
		private JWH change;

		private IDeviceItem item;

		public JWH Change
		{
			get
			{
				return change;
			}
		}

		public IDeviceItem Item
		{
			get
			{
				return item;
			}
		}

		public NWH(IDeviceItem item, JWH change)
		{
			this.item = item;
			this.change = change;
		}
	}
}
