/*
 * Event data pairing a device item with an IWH owner, both fixed at construction.
 */
using System;

namespace A
{
	public class LWH : EventArgs
	{
		private IDeviceItem item;

		private IWH owner;

		public IWH Owner
		{
			get
			{
				return owner;
			}
		}

		public IDeviceItem Item
		{
			get
			{
				return item;
			}
		}

		public LWH(IDeviceItem item, IWH owner)
		{
			this.item = item;
			this.owner = owner;
		}
	}
}
