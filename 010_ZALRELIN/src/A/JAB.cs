using System;
using ZALRELIN = WUL.MobileManager;

namespace A
{
#if ED_AS_PUBLIC
	public
#endif
	class JAB:ZALRELIN.Device.DataItemList<A.IAB,A.TYH>, A.UYH
	{
		public JAB()
		{
		}

		public A.TYH I(string name, string email)
		{
			A.IAB attendee = new A.IAB(new Random(Guid.NewGuid().GetHashCode()).Next(), name, email);
			Add(attendee);
			return attendee;
		}

		A.TYH A.UYH.OD(int id)
		{
			return this.OD(id);
		}

		public A.IAB OD(int id)
		{
			foreach (A.TYH item in this)
			{
				A.IAB attendee = A.EJB.I(item);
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
