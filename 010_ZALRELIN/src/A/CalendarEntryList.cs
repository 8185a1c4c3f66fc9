using System.Collections.Generic;
using ZALRELIN = WUL.MobileManager;

namespace A
{
#if ED_AS_PUBLIC
	public
#endif
	class CalendarEntryList:A.PUB<A.CalendarEntry,A.NYH>, A.PYH, System.Collections.Generic.IEnumerable<A.NYH>
	{
		private const string CalendarListFile = "Calendar.list";
		private A.CalendarStore owner;
		private int lastId;

		public CalendarEntryList(A.CalendarStore owner)
		{
			this.owner = owner;
		}

		protected override bool IR(A.ITK task, object state)
		{
			A.SDB list = new A.SDB();
			list.Calendars = base.GetRecords<A.UDB>();
			bool saved = owner.I.RC.NHB(A.KHB.I(608), list);
			if (saved) base.AcceptChanges();
			return saved;
		}

		protected override bool XQ(A.ITK task, object state)
		{
			base.ListClear();

			A.SDB list = owner.I.RC.NHB<A.SDB>(A.KHB.I(608));
			if (list != null)
			{
				A.UDB record;
				A.UDB[] records = list.Calendars;
				for (int i = 0; i < A.YIB.I(records); i++)
				{
					record = records[i];
					A.CalendarEntry calendar = new A.CalendarEntry(owner, record);
					base.ListAdd(calendar);
					if (calendar.TB > lastId) lastId = calendar.TB;
					calendar.AU();
				}
			}
			return true;
		}

		public A.NYH I()
		{
			A.CalendarEntry calendar = new A.CalendarEntry(owner);
			calendar.TB = ++lastId;
			this.Add(calendar);
			return calendar;
		}

		public A.NYH OD(int id)
		{
			foreach (A.NYH calendar in this)
			{
				if (calendar.TB == id) return calendar;
			}
			return null;
		}

		void A.PYH.RemoveAt(int index)
		{
			base.RemoveAt(index);
		}

		A.NYH A.PYH.this[int index]
		{
			get
			{
				return base[index];
			}
		}
	}
}
