using System;
using ZALRELIN = WUL.MobileManager;

namespace A
{
#if ED_AS_PUBLIC
	public
#endif
	class EventAttendeeEntryList:ZALRELIN.Device.DataItemList<A.EventAttendeeEntry,A.TYH>, A.UYH
	{
		public EventAttendeeEntryList()
		{
		}

		public A.TYH I(string name, string email)
		{
			A.EventAttendeeEntry attendee = new A.EventAttendeeEntry(new Random(Guid.NewGuid().GetHashCode()).Next(), name, email);
			Add(attendee);
			return attendee;
		}

		A.TYH A.UYH.OD(int id)
		{
			return this.OD(id);
		}

		public A.EventAttendeeEntry OD(int id)
		{
			foreach (A.TYH item in this)
			{
				A.EventAttendeeEntry attendee = A.EJB.I(item);
				if (attendee.TB == id) return attendee;
			}
			return null;
		}

		void A.UYH.RemoveAt(int index)
		{
			base.RemoveAt(index);
		}

		A.TYH A.UYH.this[int index]
		{
			get
			{
				return base[index];
			}
		}
	}
}
