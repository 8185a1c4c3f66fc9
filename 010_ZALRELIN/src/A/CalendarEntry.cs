using ZALRELIN = WUL.MobileManager;

namespace A
{
#if ED_AS_PUBLIC
	public
#endif
	class CalendarEntry:A.DeviceObject<A.UDB>, A.NYH
	{
		CalendarStore owner;

		public CalendarEntry(A.CalendarStore owner, A.UDB record)
		{
			this.owner = owner;
			BT = record;
		}

		public CalendarEntry(A.CalendarStore owner)
		{
			this.owner = owner;
		}

		public override void ND(object source)
		{
			base.ND(source);
			A.NYH other = A.XIB.I(source);
			if (other != null)
			{
				TB = other.TB;
				Title = other.Title;
				MG = other.MG;
				NG = other.NG;
			}
		}

		public string MG
		{
			get
			{
				return BT.AccountName;
			}
			set
			{
				BT.AccountName = value;
			}
		}

		public string NG
		{
			get
			{
				return BT.AccountType;
			}
			set
			{
				BT.AccountType = value;
			}
		}

		public string Title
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

		public int TB
		{
			get
			{
				return BT.Id;
			}
			set
			{
				BT.Id = value;
			}
		}

		A.IDeviceTask A.ISyncItem.AB(ZALRELIN.Device.SyncItemCompletedHandler handler, object state)
		{
			return AB(handler, state);
		}
	}
}
