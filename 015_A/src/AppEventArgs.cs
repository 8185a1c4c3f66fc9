#define TRACE
using System;
using IHK = ZALRELIN.Device.SyncResult;

namespace A
{
	/// <summary>
	/// Event data pairing an app item with the state of an operation on it.
	/// </summary>
	public class AppEventArgs : EventArgs
	{
		private BPC appItem;
		private IHK status;

		public AppEventArgs(BPC item, IHK state)
		{
			this.appItem = item;
			this.status = state;
		}

		public BPC AppItem
		{
			get { return appItem; }
		}

		public IHK Status
		{
			// Any status other than 1 or 2 is reported as 2, so callers only ever see those two
			// values.
			get {
				if (status != (IHK) 1 && status != (IHK) 2)
				{
					return (IHK) 2;
				}
				return status;
			}
		}
	}
}
