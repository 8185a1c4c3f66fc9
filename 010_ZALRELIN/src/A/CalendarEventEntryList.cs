using System.Collections.Generic;
using ZALRELIN = WUL.MobileManager;

namespace A
{
#if ED_AS_PUBLIC
	public
#endif
	class CalendarEventEntryList:A.PUB<A.CalendarEventEntry,A.SYH>, A.QYH, System.Collections.Generic.IEnumerable<A.SYH>
	{
		private const string CalendarEventListFile = "CalendarEvent.list";
		private A.CalendarStore owner;
		private int lastId;

		public CalendarEventEntryList(A.CalendarStore owner)
		{
			this.owner = owner;
		}

		protected override bool IR(A.ITK task, object state)
		{
			A.TDB list = new A.TDB();
			list.Events = base.GetRecords<A.XDB>();
			bool saved = owner.I.RC.NHB(A.KHB.I(635), list);
			if (saved) base.AcceptChanges();
			return saved;
		}

		protected override bool XQ(A.ITK task, object state)
		{
			base.ListClear();

			A.TDB list = owner.I.RC.NHB<A.TDB>(A.KHB.I(635));
			if (list != null)
			{
				A.XDB record;
				A.XDB[] records = list.Events;
				for (int i = 0; i < A.ZIB.I(records); i++)
				{
					record = records[i];
					A.CalendarEventEntry calendarEvent = new A.CalendarEventEntry(owner, record);
					base.ListAdd(calendarEvent);
					calendarEvent.AU();
					if (calendarEvent.TB > lastId) lastId = calendarEvent.TB;
				}
			}
			return true;
		}

		public A.SYH I()
		{
			A.CalendarEventEntry calendarEvent = new A.CalendarEventEntry(owner);
			calendarEvent.TB = ++lastId;
			this.Add(calendarEvent);
			return calendarEvent;
		}

		public A.SYH OD(int id)
		{
			foreach (A.SYH calendarEvent in this)
			{
				if (calendarEvent.TB == id) return calendarEvent;
			}
			return null;
		}

		void A.QYH.RemoveAt(int index)
		{
			base.RemoveAt(index);
		}

		A.SYH A.QYH.this[int index]
		{
			get
			{
				return base[index];
			}
		}
	}
}
