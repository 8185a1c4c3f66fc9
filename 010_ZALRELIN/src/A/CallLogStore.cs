using System;
using ZALRELIN = WUL.MobileManager;

namespace A
{
#if ED_AS_PUBLIC
	public
#endif
	class CallLogStore:A.ICallLogModule, A.NBI
	{
		readonly A.XZ device;
		A.CallEntryList items;

		public CallLogStore(A.XZ device)
		{
			this.device = device;
			items = new A.CallEntryList(this);
		}

		public A.IDeviceTask XB(ZALRELIN.Device.SyncCompletedHandler handler, object state)
		{
			A.ITK task = new A.ITK(new A.USK(this.ResetItems), null, handler, state);
			return task;
		}

		private bool ResetItems(A.ITK task, object state)
		{
			((ZALRELIN.Device.DataItemList<A.CallEntry, A.AZH>)items).ListClear();
			((A.OUB<A.CallEntry, A.AZH>)items).SyncState = A.ZGK.CB;
			((A.FTB)items).NHB();
			return true;
		}

		public A.IDeviceTask YB(A.OBI mode, ZALRELIN.Device.SyncCompletedHandler handler, object state)
		{
			switch (mode)
			{
				case A.OBI.BB:
					return new A.TTK(true, handler, state);
				case A.OBI.CB:
					if (((A.OUB<A.CallEntry, A.AZH>)items).SyncState == A.ZGK.CB) return new A.TTK(true, handler, state);
					return ((A.OUB<A.CallEntry, A.AZH>)items).Z(handler, state);
				case A.OBI.DB:
					return XB(handler, state);
				default:
					throw new System.ArgumentOutOfRangeException(A.KHB.I(67));
			}
		}

		public A.IDeviceTask ZB(A.OBI mode, ZALRELIN.Device.SyncCompletedHandler handler, object state)
		{
			return null;
		}

		public A.XZ PS
		{
			get
			{
				return device;
			}
		}

		public A.ZYH GE
		{
			get
			{
				return items;
			}
		}

		public A.IDeviceTask HE(ZALRELIN.Device.SyncCompletedHandler handler)
		{
			throw new System.NotSupportedException();
		}

		public event A.CZH IE
		{
			add
			{
			}
			remove
			{
			}
		}

		public A.YYH IC
		{
			get
			{
				return A.YYH.BB;
			}
		}
	}
}
