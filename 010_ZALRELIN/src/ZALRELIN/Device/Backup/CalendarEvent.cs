/*
 * Represents a calendar event together with its reminders and attendees, plus the item and list
 * types for those children. The record holds the times, repeat rules and account data, while the
 * duration and the child lists live in separate fields; the overridden Record getter writes them
 * back into the record on every read, so any property access or save sees current values. Building
 * from a record converts its stored times from UTC to local and rebuilds the child lists from the
 * record's arrays. Reminder and attendee lists give new children random ids and find them by
 * linear scan.
 */
using System;

using ZALRELIN.Device;
using ZALRELIN.Device.Backup.Serialization;

namespace ZALRELIN.Device.Backup
{
    class CalendarEvent : DeviceObject<CalendarEventRecord>, ICalendarEvent, IMobileItemSync
    {
        private CalendarManager owner;

        /// <summary>
        /// Working copies of the child items; the record's Reminders and Attendees arrays are
        /// rebuilt from these whenever Record is read.
        /// </summary>
        private CalendarReminderList reminders;
        private CalendarAttendeeList attendees;
        /// <summary>
        /// Kept as a TimeSpan; the record stores it as a count of seconds, so 90 minutes is 5400.
        /// </summary>
        private TimeSpan duration;

        /// <summary>
        /// Creates empty reminder and attendee lists; the record-taking constructor chains here
        /// first, so both lists always exist.
        /// </summary>
        public CalendarEvent(CalendarManager manager)
        {
            this.owner = manager;
            this.reminders = new CalendarReminderList();
            this.attendees = new CalendarAttendeeList();
        }
        public CalendarEvent(CalendarManager manager, CalendarEventRecord recoder)
            : this(manager)
        {
            Record = recoder;

            // Record.Duration holds seconds, so a stored 3600 becomes a one-hour TimeSpan.
            duration = TimeSpan.FromSeconds(recoder.Duration);

            // A null array in the record leaves the matching list empty.
            if (recoder.Reminders != null)
            {
                foreach (CalendarEventRecord.ReminderRecord record in recoder.Reminders)
                {
                    (reminders as DataItemList<CalendarReminderItem, ICalendarReminderItem>).Add(new CalendarReminderItem(record.Id, record.Minutes));
                }
            }

            if (recoder.Attendees != null)
            {
                foreach (CalendarEventRecord.AttendeeRecord record in recoder.Attendees)
                {
                    attendees.Add(new CalendarAttendeeItem(record.Id, record.Name, record.Email));
                }
            }



            // These four times are shifted from UTC to local once here, and the getters then
            // return local times. Each Record access here goes through the overridden getter, so
            // the record's duration and child arrays are also refreshed from the fields filled
            // above.
            Record.StartTime = Util.UtcToLocal(Record.StartTime);
            Record.EndTime = Util.UtcToLocal(Record.EndTime);
            Record.OriginDate = Util.UtcToLocal(Record.OriginDate);
            Record.RepeatUntilTime = Util.UtcToLocal(Record.RepeatUntilTime);
        }

        /// <summary>
        /// Before returning the base record, refreshes its Duration, Reminders and Attendees from
        /// the field and child lists. Since every property below reads through this getter, each
        /// property access rebuilds both child arrays.
        /// </summary>
        public override CalendarEventRecord Record
        {
            get
            {
                CalendarEventRecord record = base.Record;

                record.Duration = duration.TotalSeconds;
                record.Reminders = reminders.GetRecords<CalendarEventRecord.ReminderRecord>();
                record.Attendees = attendees.GetRecords<CalendarEventRecord.AttendeeRecord>();

                return record;
            }
        }

        
        #region ICalendarEvent Members

        public string Title
        {
            get { return Record.Title; }
            set { Record.Title = value; }
        }

        public string Description
        {
            get { return Record.Description; }
            set { Record.Description = value; }
        }

        public string Place
        {
            get { return Record.Place; }
            set { Record.Place = value; }
        }

        public DateTime StartTime
        {
            get { return Record.StartTime; }
            set { Record.StartTime = value; }
        }

        public DateTime EndTime
        {
            get { return Record.EndTime; }
            set { Record.EndTime = value; }
        }

        public CalendarEventRepeatType Repeat
        {
            get { return Record.Repeat; }
            set { Record.Repeat = value; }
        }

        public int Interval
        {
            get { return Record.Interval; }
            set { Record.Interval = value; }
        }

        public DateTime RepeatUntilTime
        {
            get { return Record.RepeatUntilTime; }
            set { Record.RepeatUntilTime = value; }
        }

        public string Notes
        {
            get { return Record.Notes; }
            set { Record.Notes = value; }
        }

        public int CalendarId
        {
            get { return Record.CalendarId; }
            set { Record.CalendarId = value; }
        }

        public string CalendarName
        {
            get { return Record.CalendarName; }
            set { Record.CalendarName = value; }
        }

        public string SyncId
        {
            get { return Record.SyncId; }
            set { Record.SyncId = value; }
        }

        public CalendarEventStatus Status
        {
            get { return Record.Status; }
            set { Record.Status = value; }
        }

        public bool HasAlarm
        {
            get { return Record.HasAlarm; }
            set { Record.HasAlarm = value; }
        }

        public CalendarEventVisibility Visibility
        {
            get { return Record.Visibility; }
            set { Record.Visibility = value; }
        }

        /// <summary>
        /// The setter updates both the field and the record's seconds value, so the two stay in
        /// step.
        /// </summary>
        public TimeSpan Duration
        {
            get
            {
                return duration;
            }
            set
            {
                this.duration = value;

                this.Record.Duration = duration.TotalSeconds;
            }
        }

        public string TimeZone
        {
            get { return Record.TimeZone; }
            set { Record.TimeZone = value; }
        }

        public bool AllDay
        {
            get { return Record.AllDay; }
            set { Record.AllDay = value; }
        }

        public CalendarEventTransparency IsTransparency
        {
            get { return Record.IsTransparency; }
            set { Record.IsTransparency = value; }
        }

        public ICalendarReminderList Reminders
        {
            get { return reminders; }
        }

        public ICalendarAttendeeList Attendees
        {
            get { return attendees; }
        }

        /// <summary>
        /// Read-only through the interface; only Assign and the record-taking constructor write
        /// OriginID and OriginDate, through Record.
        /// </summary>
        public int OriginID
        {
            get { return Record.OriginID; }
        }

        public DateTime OriginDate
        {
            get { return Record.OriginDate; }
        }

        #endregion

        #region IIntIdKeyDataItem Members

        public int Id
        {
            get
            {
                return Record.Id;
            }
            set
            {
                Record.Id = value;
            }
        }

        #endregion

        #region IAccount Members

        public string AccountName
        {
            get
            {
                return Record.AccountName;
            }
            set
            {
                Record.AccountName = value;
            }
        }

        public string AccountType
        {
            get
            {
                return Record.AccountType;
            }
            set
            {
                Record.AccountType = value;
            }
        }

        #endregion

        public int RepeatCount
        {
            get
            {
                return Record.RepeatCount;
            }
            set
            {
                Record.RepeatCount = value;
            }
        }

       

        /// <summary>
        /// Copies every ICalendarEvent field into the record after the base copy. Duration goes
        /// through its property so the TimeSpan field changes too. Times are copied as given,
        /// without the UTC conversion the record constructor applies. Reminders and attendees are
        /// appended to the current lists, which are not cleared first, and each child keeps its
        /// source id.
        /// </summary>
        public override void Assign(object src)
        {
            base.Assign(src);

            ICalendarEvent e = src as ICalendarEvent;
            if (e != null)
            {
                Record.Id = e.Id;

                Record.CalendarId = e.CalendarId;
                Record.CalendarName = e.CalendarName;
                Record.Title = e.Title;
                Record.Place = e.Place;
                Record.Description = e.Description;
                Record.AllDay = e.AllDay;
                Record.StartTime = e.StartTime;
                Record.EndTime = e.EndTime;
                Record.Repeat = e.Repeat;
                Record.RepeatUntilTime = e.RepeatUntilTime;

                Record.AccountName = e.AccountName;
                Record.AccountType = e.AccountType;

                Duration = e.Duration;
                Record.HasAlarm = e.HasAlarm;
                Record.IsTransparency = e.IsTransparency;
                Record.Notes = e.Notes;
                Record.Status = e.Status;
                Record.Visibility = e.Visibility;
                Record.OriginID = e.OriginID;
                Record.OriginDate = e.OriginDate;
                Record.RepeatCount = e.RepeatCount;
                Record.Interval = e.Interval;
                // A null child list on the source is skipped.
                if (e.Reminders != null)
                {
                    foreach (ICalendarReminderItem i in e.Reminders)
                    {
                        (reminders as DataItemList<CalendarReminderItem, ICalendarReminderItem>).Add(new CalendarReminderItem(i.Id, i.Minutes));
                    }
                }
                if (e.Attendees != null)
                {
                    foreach (ICalendarAttendeeItem i in e.Attendees)
                    {
                        attendees.Add(new CalendarAttendeeItem(i.Id, i.Name, i.Email));
                    }
                }
            }
        }


        #region IMobileItemSync Members

        IAsyncTask IMobileItemSync.Save(SyncItemCompletedHandler completed, object userState)
        {
            return this.Save(completed, userState);
        }

        #endregion
    }

    /// <summary>
    /// One reminder, stored as an id and a minute count in a ReminderRecord; the id is set only by
    /// the constructor.
    /// </summary>
    class CalendarReminderItem : DataItem<CalendarEventRecord.ReminderRecord>,ICalendarReminderItem
    {

        public CalendarReminderItem(int id, long minutes)
            : base()
        {
            this.Record.Id = id;
            this.Record.Minutes = minutes;
        }

        #region ICalendarReminderItem Members

        public int Id
        {
            get
            {
                return Record.Id;
            }
        }

        public long Minutes
        {
            get
            {
                return Record.Minutes;
            }
            set
            {
                Record.Minutes = value;
            }
        }

        #endregion
    }

    class CalendarReminderList : DataItemList<CalendarReminderItem, ICalendarReminderItem>,ICalendarReminderList
    {

        public CalendarReminderList()
            : base()
        {

        }

        /// <summary>
        /// The id comes from a Random seeded with a new Guid's hash rather than a counter, so ids
        /// are not sequential; Random.Next() gives a value from 0 up to but not including
        /// int.MaxValue.
        /// </summary>
        public ICalendarReminderItem Add(long minutes)
        {
            CalendarReminderItem item = new CalendarReminderItem(new Random(Guid.NewGuid().GetHashCode()).Next(), minutes);
            this.Add(item);
            return item;
        }

        #region ICalendarReminderList Members

        ICalendarReminderItem ICalendarReminderList.Find(int id)
        {
            return this.Find(id);
        }

        /// <summary>
        /// Returns the first reminder with that id, or null when none matches; the explicit
        /// interface Find forwards here.
        /// </summary>
        public CalendarReminderItem Find(int id)
        {
            foreach (CalendarReminderItem item in this)
            {
                if (item.Id == id)
                {
                    return item;
                }
            }
            return null;
        }

        void ICalendarReminderList.RemoveAt(int index)
        {
            base.RemoveAt(index);
        }

        ICalendarReminderItem ICalendarReminderList.this[int index]
        {
            get { return base[index]; }
        }

        #endregion
    }

    /// <summary>
    /// One attendee with a fixed id and an editable name and email, stored in an AttendeeRecord.
    /// </summary>
    class CalendarAttendeeItem : DataItem<CalendarEventRecord.AttendeeRecord>, ICalendarAttendeeItem
    {
        public CalendarAttendeeItem(int id, string name, string email)
            : base()
        {
            this.Record.Id = id;
            this.Record.Name = name;
            this.Record.Email = email;
        }

        #region ICalendarAttendeeItem Members

        public int Id
        {
            get { return Record.Id; }
        }

        public string Name
        {
            get
            {
                return Record.Name;
            }
            set
            {
                Record.Name = value;
            }
        }

        public string Email
        {
            get
            {
                return Record.Email;
            }
            set
            {
                Record.Email = value;
            }
        }

        #endregion
    }

    class CalendarAttendeeList : DataItemList<CalendarAttendeeItem, ICalendarAttendeeItem>, ICalendarAttendeeList
    {
        public CalendarAttendeeList()
            : base()
        {

        }

        public ICalendarAttendeeItem Add(string name, string email)
        {
            // Ids are drawn the same random way as reminder ids, not from a counter.
            CalendarAttendeeItem item = new CalendarAttendeeItem(new Random(Guid.NewGuid().GetHashCode()).Next(), name, email);
            this.Add(item);
            return item;
        }

        #region ICalendarAttendeeList Members

        ICalendarAttendeeItem ICalendarAttendeeList.Find(int id)
        {
            return this.Find(id);
        }

        /// <summary>
        /// Linear scan returning the first match, or null.
        /// </summary>
        public CalendarAttendeeItem Find(int id)
        {
            foreach (CalendarAttendeeItem item in this)
            {
                if (item.Id == id)
                {
                    return item;
                }
            }
            return null;
        }

        void ICalendarAttendeeList.RemoveAt(int index)
        {
            base.RemoveAt(index);
        }

        ICalendarAttendeeItem ICalendarAttendeeList.this[int index]
        {
            get { return base[index]; }
        }

        #endregion
    }
}
