/*
 * Wraps the event items read by CalendarDB in the device-neutral calendar interfaces. A
 * CalendarEvent is built either empty with a random id or from a BB10CalendarEventItem. In the
 * second case ParseEvent copies its fields into the base Record and turns its reminder and
 * attendee arrays into CalendarReminderList and CalendarAtteneesList entries. The lists support
 * adding, finding by id, indexing and removing by position, but events cannot be written back:
 * Save throws NotSupportedException.
 */
using System;
using System.Data.SQLite;
using ZALRELIN.Device.Base;

namespace ZALRELIN.Device.BlackBerry
{
    class CalendarEvent : BaseCalendarEvent<BaseCalendarEventRecord>, ICalendarEvent
    {
        CalendarManager owner;
        CalendarReminderList reminders;
        CalendarAtteneesList attendees;

        public CalendarEvent(CalendarManager owner) : base()
        {
            this.owner = owner;

            this.reminders = new CalendarReminderList();
            attendees = new CalendarAtteneesList();

            // Seeding Random from a fresh Guid hash gives a different sequence per event. Next()
            // yields a non-negative int below int.MaxValue, which is not checked against other
            // ids.
            Record.Id = new Random(Guid.NewGuid().GetHashCode()).Next();
        }

        public CalendarEvent(CalendarManager owner, BB10CalendarEventItem eventItem)
            : base()
        {
            this.owner = owner;

            this.reminders = new CalendarReminderList();
            attendees = new CalendarAtteneesList();

            ParseEvent(eventItem);
        }

        /// <summary>
        /// Called only from the second constructor, on a fresh Record. It copies each mapped field
        /// and fills the two lists, adding to them without clearing.
        /// </summary>
        private void ParseEvent(BB10CalendarEventItem eventItem)
        {
            Record.AccountName = eventItem.AccountName;
            Record.AccountType = eventItem.AccountType;
            Record.AllDay = eventItem.AllDay;

            // CalendarDB always assigns AttendeeArray, possibly empty, so it is iterated here
            // without a null check.
            foreach (BB10EventAttendeeItem attendeeItem in eventItem.AttendeeArray)
            {
                CalendarAttendeeItem attendee = new CalendarAttendeeItem(attendeeItem);
                attendees.Add(attendee);
            }

            Record.CalendarId = eventItem.CalendarId;
            Record.CalendarName = eventItem.CalendarName;
            Record.Description = eventItem.Description;
            Record.Duration = eventItem.Duration;
            Record.EndTime = eventItem.EndTime;
            Record.HasAlarm = eventItem.HasAlarm;
            // Must be set before the reminder loop below, because each reminder stores Record.Id
            // as its calendarEventId.
            Record.Id = eventItem.Id;
            Record.Interval = eventItem.Interval;
            Record.Notes = eventItem.Notes;
            Record.Place = eventItem.Place;

            // ReminderArray is null when the event has no alarm.
            if (eventItem.ReminderArray != null)
            {
                foreach (BB10ReminderItem reminderItem in eventItem.ReminderArray)
                {
                    CalendarReminderItem reminder = new CalendarReminderItem(this.Record.Id, reminderItem);
                    this.reminders.Add(reminder);
                }
            }

            Record.Repeat = eventItem.Repeat;
            Record.RepeatCount = eventItem.RepeatCount;
            Record.RepeatUtilTime = eventItem.RepeatEndTime;
            Record.StartTime = eventItem.StartTime;
            Record.Status = eventItem.Status;
            Record.SyncId = eventItem.SyncId;
            Record.Title = eventItem.Title;
            Record.Visibility = eventItem.Visiblility;
            // -1 marks an event without a parent; OriginID and OriginDate then keep their base
            // defaults.
            if (eventItem.parentId != -1)
            {
                Record.OriginID = eventItem.parentId;
                Record.OriginDate = eventItem.parentDateTime;
            }
        }

        #region ICalendarEvent Members

        public ICalendarReminderList Reminders
        {
            get { return this.reminders; }
        }

        public ICalendarAttendeeList Attendees
        {
            get { return this.attendees; }
        }

        public ZALRELIN.Device.IAsyncTask Save(ZALRELIN.Device.SyncItemCompletedHandler callback, object userState)
        {
            throw new NotSupportedException();
        }

        #endregion

    }

    class CalendarReminderItem : ZALRELIN.Device.Base.BaseReminderItem<BaseReminderItemRecord>, IMobileAssignable
    {
        /// <summary>
        /// Copies an existing reminder and links it to its event through ownerId.
        /// </summary>
        public CalendarReminderItem(int ownerId, BB10ReminderItem reminderItem)
        {
            this.Record.id = reminderItem.Id;
            this.Record.minutes = reminderItem.Minutes;
            this.Record.calendarEventId = ownerId;
        }

        /// <summary>
        /// A new reminder with a random id; calendarEventId is left unset.
        /// </summary>
        public CalendarReminderItem(long minutes)
        {
            Record.id = new Random(Guid.NewGuid().GetHashCode()).Next();
            Record.minutes = minutes;
        }

        /// <summary>
        /// Copies only Minutes. A source that isn't an ICalendarReminderItem is ignored without
        /// error.
        /// </summary>
        public void Assign(object src)
        {
            ICalendarReminderItem item = src as ICalendarReminderItem;
            if (item != null)
            {
                this.Minutes = item.Minutes;
            }
        }
    }

    class CalendarReminderList : ZALRELIN.Device.DataItemList<CalendarReminderItem, ICalendarReminderItem>, ICalendarReminderList
    {
        public CalendarReminderList() 
            : base()
        { }

        /// <summary>
        /// Creates, appends and returns the reminder, so the caller gets its generated id at once.
        /// </summary>
        public ICalendarReminderItem Add(long minutes)
        {
            CalendarReminderItem item = new CalendarReminderItem(minutes);
            base.Add(item);

            return item;
        }

        #region ICalendarReminderList Members

        ICalendarReminderItem ICalendarReminderList.Find(int id)
        {
            return this.Find(id);
        }

        /// <summary>
        /// Linear search that returns the first item with a matching id, or null. It hides the base
        /// Find, so the explicit interface member above uses this search too.
        /// </summary>
        public new CalendarReminderItem Find(int id)
        {
            foreach (CalendarReminderItem item in this)
            {
                if (item.Id == id)
                    return item;
            }

            return null;
        }


        /// <summary>
        /// The explicit interface members forward to the base list so they work through the
        /// interface types.
        /// </summary>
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
    /// Attendee wrapper: Id is read-only, while name and email can be changed through the
    /// properties.
    /// </summary>
    class CalendarAttendeeItem : ZALRELIN.Device.DataItem<CalendarAttendeeItem.AttendeeRecord>, ICalendarAttendeeItem
    {
        #region data structure

        public class AttendeeRecord : DataRecord
        {
            public int id = 0;
            public string name;
            public string email;
        }

        #endregion

        /// <summary>
        /// A new attendee, given a random non-negative id like new events and reminders.
        /// </summary>
        public CalendarAttendeeItem(string name, string email)
            : base()
        {
            Record.id = new Random(Guid.NewGuid().GetHashCode()).Next();
            Record.name = name;
            Record.email = email;
        }

        public CalendarAttendeeItem(BB10EventAttendeeItem attendee)
            : base()
        {            
            Record.id = attendee.Id;
            Record.name = attendee.Name;
            Record.email = attendee.Email;
        }

        #region IIntIdKeyDataItem Members

        public int Id
        {
            get { return Record.id; }
        }

        #endregion

        #region ICalendarAttendeeItem Members

        public string Name
        {
            get { return Record.name; }
            set { Record.name = value; }
        }

        public string Email
        {
            get { return Record.email; }
            set { Record.email = value; }
        }

        #endregion

    }

    class CalendarAtteneesList : ZALRELIN.Device.DataItemList<CalendarAttendeeItem, ICalendarAttendeeItem>, ICalendarAttendeeList
    {
        public CalendarAtteneesList()
            : base()
        { }

        /// <summary>
        /// Builds an attendee with a random id, adds it and returns it.
        /// </summary>
        public ICalendarAttendeeItem Add(string name, string email)
        {
            CalendarAttendeeItem item = new CalendarAttendeeItem(name, email);
            this.Add(item);

            return item;
        }

        #region ICalendarAttendeeList Members

        ICalendarAttendeeItem ICalendarAttendeeList.Find(int id)
        {
            return this.Find(id);
        }

        /// <summary>
        /// Same search rule as CalendarReminderList.Find: first matching id, or null.
        /// </summary>
        public new CalendarAttendeeItem Find(int id)
        {
            foreach (CalendarAttendeeItem item in this)
            {
                if (item.Id == id)
                    return item;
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
