using ZALRELIN = WUL.MobileManager;

namespace A
{
#if ED_AS_PUBLIC
	public
#endif
	class EventAttendeeEntry:A.GTB<A.XDB.WDB>, A.TYH
	{
		public EventAttendeeEntry(int id, string name, string email)
		{
			BT.Id = id;
			BT.Name = name;
			BT.Email = email;
		}

		public int TB
		{
			get
			{
				return BT.Id;
			}
		}

		public string BE
		{
			get
			{
				return BT.Name;
			}
			set
			{
				BT.Name = value;
			}
		}

		public string CE
		{
			get
			{
				return BT.Email;
			}
			set
			{
				BT.Email = value;
			}
		}
	}
}
