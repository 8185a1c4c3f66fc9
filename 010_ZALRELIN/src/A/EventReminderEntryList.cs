using System;
using ZALRELIN = WUL.MobileManager;

namespace A
{
#if ED_AS_PUBLIC
	public
#endif
	class EventReminderEntryList:ZALRELIN.Device.DataItemList<A.EventReminderEntry,A.VYH>, A.WYH
	{
		public EventReminderEntryList()
		{
		}

		public A.VYH I(long minutes)
		{
			A.EventReminderEntry reminder = new A.EventReminderEntry(new Random(Guid.NewGuid().GetHashCode()).Next(), minutes);
			Add(reminder);
			return reminder;
		}

		A.VYH A.WYH.OD(int id)
		{
			return this.OD(id);
		}

		public A.EventReminderEntry OD(int id)
		{
			foreach (A.VYH item in this)
			{
				A.EventReminderEntry reminder = A.DJB.I(item);
				if (reminder.TB == id) return reminder;
			}
			return null;
		}

		void A.WYH.RemoveAt(int index)
		{
			base.RemoveAt(index);
		}

		A.VYH A.WYH.this[int index]
		{
			get
			{
				return base[index];
			}
		}
	}
}
