using ZALRELIN = WUL.MobileManager;

namespace A
{
#if ED_AS_PUBLIC
	public
#endif
	class EventReminderEntry:A.GTB<A.XDB.VDB>, A.VYH
	{
		public EventReminderEntry(int id, long minutes)
		{
			BT.Id = id;
			BT.Minutes = minutes;
		}

		public int TB
		{
			get
			{
				return BT.Id;
			}
		}

		public long XD
		{
			get
			{
				return BT.Minutes;
			}
			set
			{
				BT.Minutes = value;
			}
		}
	}
}
