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
		private IAppItem appItem;
		private IHK status;

		public AppEventArgs(IAppItem item, IHK state)
		{
			this.appItem = item;
			this.status = state;
		}

		public IAppItem AppItem
		{
			get { return appItem; }
		}

		public IHK Status
		{
			// Any status other than Success or Failed is reported as Failed, so callers only ever see those two
			// values.
			get {
				if (status != IHK.Success && status != IHK.Failed)
				{
					return IHK.Failed;
				}
				return status;
			}
		}
	}
}
