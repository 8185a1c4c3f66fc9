using System;
using ZALRELIN = WUL.MobileManager;

namespace A
{
#if ED_AS_PUBLIC
	public
#endif
	class CalendarEventEntry:A.DeviceObject<A.XDB>, A.SYH
	{
		CalendarStore owner;
		A.EventReminderEntryList reminders;
		A.EventAttendeeEntryList attendees;
		TimeSpan duration;

		public CalendarEventEntry(A.CalendarStore owner)
		{
			this.owner = owner;
			reminders = new A.EventReminderEntryList();
			attendees = new A.EventAttendeeEntryList();
		}

		public CalendarEventEntry(A.CalendarStore owner, A.XDB record):this(owner)
		{
			BT = record;
			duration = TimeSpan.FromSeconds(record.Duration);
			if (record.Reminders != null)
			{
				A.XDB.VDB[] reminderRecords = record.Reminders;
				for (int i = 0; i < A.BJB.I(reminderRecords); i++)
				{
					A.XDB.VDB reminder = reminderRecords[i];
					reminders.Add(new A.EventReminderEntry(reminder.Id, reminder.Minutes));
				}
			}
			if (record.Attendees != null)
			{
				A.XDB.WDB[] attendeeRecords = record.Attendees;
				for (int i = 0; i < A.CJB.I(attendeeRecords); i++)
				{
					A.XDB.WDB attendee = attendeeRecords[i];
					attendees.Add(new A.EventAttendeeEntry(attendee.Id, attendee.Name, attendee.Email));
				}
			}
			BT.StartTime = A.Util.Z(BT.StartTime);
			BT.EndTime = A.Util.Z(BT.EndTime);
			BT.OriginDate = A.Util.Z(BT.OriginDate);
			BT.RepeatUntilTime = A.Util.Z(BT.RepeatUntilTime);
		}

		public override A.XDB BT
		{
			get
			{
				A.XDB record = base.BT;
				record.Duration = duration.TotalSeconds;
				record.Reminders = reminders.GetRecords<A.XDB.VDB>();
				record.Attendees = attendees.GetRecords<A.XDB.WDB>();
				return record;
			}
		}

		public string Title
		{
			get
			{
				return BT.Title;
			}
			set
			{
				BT.Title = value;
			}
		}

		public string CT
		{
			get
			{
				return BT.Description;
			}
			set
			{
				BT.Description = value;
			}
		}

		public string DT
		{
			get
			{
				return BT.Place;
			}
			set
			{
				BT.Place = value;
			}
		}

		public DateTime ET
		{
			get
			{
				return BT.StartTime;
			}
			set
			{
				BT.StartTime = value;
			}
		}

		public DateTime FT
		{
			get
			{
				return BT.EndTime;
			}
			set
			{
				BT.EndTime = value;
			}
		}

		public ZALRELIN.Device.CalendarEventRepeatType GT
		{
			get
			{
				return BT.Repeat;
			}
			set
			{
				BT.Repeat = value;
			}
		}

		public int HT
		{
			get
			{
				return BT.Interval;
			}
			set
			{
				BT.Interval = value;
			}
		}

		public DateTime IT
		{
			get
			{
				return BT.RepeatUntilTime;
			}
			set
			{
				BT.RepeatUntilTime = value;
			}
		}

		public string MH
		{
			get
			{
				return BT.Notes;
			}
			set
			{
				BT.Notes = value;
			}
		}

		public int JT
		{
			get
			{
				return BT.CalendarId;
			}
			set
			{
				BT.CalendarId = value;
			}
		}

		public string KT
		{
			get
			{
				return BT.CalendarName;
			}
			set
			{
				BT.CalendarName = value;
			}
		}

		public string MT
		{
			get
			{
				return BT.SyncId;
			}
			set
			{
				BT.SyncId = value;
			}
		}

		public ZALRELIN.Device.CalendarEventStatus NT
		{
			get
			{
				return BT.Status;
			}
			set
			{
				BT.Status = value;
			}
		}

		public bool OT
		{
			get
			{
				return BT.HasAlarm;
			}
			set
			{
				BT.HasAlarm = value;
			}
		}

		public ZALRELIN.Device.CalendarEventVisibility PT
		{
			get
			{
				return BT.Visibility;
			}
			set
			{
				BT.Visibility = value;
			}
		}

		public TimeSpan PM
		{
			get
			{
				return duration;
			}
			set
			{
				duration = value;
				BT.Duration = duration.TotalSeconds;
			}
		}

		public string NHB
		{
			get
			{
				return BT.TimeZone;
			}
			set
			{
				BT.TimeZone = value;
			}
		}

		public bool QT
		{
			get
			{
				return BT.AllDay;
			}
			set
			{
				BT.AllDay = value;
			}
		}

		public ZALRELIN.Device.CalendarEventTransparency RT
		{
			get
			{
				return BT.IsTransparency;
			}
			set
			{
				BT.IsTransparency = value;
			}
		}

		public A.WYH VD
		{
			get
			{
				return reminders;
			}
		}

		public A.UYH WD
		{
			get
			{
				return attendees;
			}
		}

		public int TT
		{
			get
			{
				return BT.OriginID;
			}
		}

		public DateTime UT
		{
			get
			{
				return BT.OriginDate;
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

		public int VT
		{
			get
			{
				return BT.RepeatCount;
			}
			set
			{
				BT.RepeatCount = value;
			}
		}

		public override void ND(object source)
		{
			base.ND(source);
			A.SYH other = A.AJB.I(source);
			if (other != null)
			{
				BT.Id = other.TB;

				BT.CalendarId = other.JT;
				BT.CalendarName = other.KT;

				BT.Title = other.Title;
				BT.Place = other.DT;
				BT.Description = other.CT;

				BT.AllDay = other.QT;
				BT.StartTime = other.ET;
				BT.EndTime = other.FT;
				BT.Repeat = other.GT;
				BT.RepeatUntilTime = other.IT;

				BT.AccountName = other.MG;
				BT.AccountType = other.NG;

				PM = other.PM;

				BT.HasAlarm = other.OT;
				BT.IsTransparency = other.RT;
				BT.Notes = other.MH;
				BT.Status = other.NT;
				BT.Visibility = other.PT;

				BT.OriginID = other.TT;
				BT.OriginDate = other.UT;
				BT.RepeatCount = other.VT;
				BT.Interval = other.HT;

				if (other.VD != null)
				{
					foreach (A.VYH reminder in other.VD)
					{
						reminders.Add(new A.EventReminderEntry(reminder.TB, reminder.XD));
					}
				}

				if (other.WD != null)
				{
					foreach (A.TYH attendee in other.WD)
					{
						attendees.Add(new A.EventAttendeeEntry(attendee.TB, attendee.BE, attendee.CE));
					}
				}
			}
		}

		A.IDeviceTask A.ISyncItem.AB(ZALRELIN.Device.SyncItemCompletedHandler handler, object state)
		{
			return AB(handler, state);
		}
	}
}
