using System;
using ZALRELIN = WUL.MobileManager;

namespace A
{
#if ED_AS_PUBLIC
	public
#endif
	class CalendarStore:A.MYH, A.NBI, A.OEI
	{
		internal readonly A.XZ I;
		private A.ZGK syncState;
		private A.CalendarEntryList calendars;
		private A.CalendarEventEntryList events;

		public CalendarStore(A.XZ device)
		{
			this.I = device;
			calendars = new A.CalendarEntryList(this);
			events = new A.CalendarEventEntryList(this);
		}

		public A.IDeviceTask Z(ZALRELIN.Device.SyncCompletedHandler handler, object state)
		{
			syncState = A.ZGK.BZ;
			A.RUK task = new A.RUK(new ZALRELIN.Device.SyncCompletedHandler(this.OnSyncCompleted), handler, null, state);
			task.VF(((A.OUB<A.CalendarEntry, A.NYH>)calendars).NHB(null, A.LHB.I));
			task.VF(((A.OUB<A.CalendarEventEntry, A.SYH>)events).NHB(null, A.LHB.I));
			task.IB();
			return task;
		}

		private void OnSyncCompleted(object sender, ZALRELIN.Device.SyncCompletedEventArgs e)
		{
			if (e.Result == A.IHK.BB)
			{
				syncState = A.ZGK.CB;
			}
			else
			{
				syncState = A.ZGK.DB;
			}
		}

		public A.ZGK SyncState
		{
			get
			{
				return syncState;
			}
		}

		public int SyncVersion
		{
			get
			{
				return ((A.FTB)calendars).SyncVersion + ((A.FTB)events).SyncVersion;
			}
		}

		public A.AHK CB
		{
			get
			{
				return A.AHK.DB;
			}
		}

		public A.IDeviceTask XB(ZALRELIN.Device.SyncCompletedHandler handler, object state)
		{
			((ZALRELIN.Device.DataItemList<A.CalendarEntry, A.NYH>)calendars).ListClear();
			((A.OUB<A.CalendarEntry, A.NYH>)calendars).SyncState = A.ZGK.CB;
			int calendarResult = ((A.FTB)calendars).NHB();

			((ZALRELIN.Device.DataItemList<A.CalendarEventEntry, A.SYH>)events).ListClear();
			((A.OUB<A.CalendarEventEntry, A.SYH>)events).SyncState = A.ZGK.CB;
			int eventResult = ((A.FTB)events).NHB();

			syncState = A.ZGK.CB;
			return new A.TTK(true, handler, state);
		}

		public A.IDeviceTask YB(A.OBI mode, ZALRELIN.Device.SyncCompletedHandler handler, object state)
		{
			switch (mode)
			{
				case A.OBI.BB:
					return new A.TTK(true, handler, state);
				case A.OBI.CB:
					if (SyncState == A.ZGK.CB) return new A.TTK(true, handler, state);
					return this.Z(handler, state);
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

		public A.PYH MD
		{
			get
			{
				return calendars;
			}
		}

		public A.QYH LD
		{
			get
			{
				return events;
			}
		}

		public A.DHK BB
		{
			get
			{
				return A.DHK.BB;
			}
		}

		public A.IDeviceTask AB(ZALRELIN.Device.SyncCompletedHandler handler, object state)
		{
			A.RUK task = new A.RUK(handler, state);
			task.VF(calendars.AB(null, A.LHB.I));
			task.VF(events.AB(null, A.LHB.I));
			bool started = task.IB();
			return task;
		}

		public A.SEI WO
		{
			get
			{
				return ((A.OUB<A.CalendarEventEntry, A.SYH>)events).WO;
			}
		}

		public A.IDeviceTask XO(ZALRELIN.Device.SyncCompletedHandler handler, object state)
		{
			return ((A.OUB<A.CalendarEventEntry, A.SYH>)events).XO(handler, state);
		}
	}
}
