/*
 * Generic reminder item that exposes a BaseReminderRecord's fields through the IReminder
 * properties. Each property reads or writes the matching field of Record directly, with no
 * validation, conversion or copying. A value that is set is therefore seen at once by anything
 * holding the same record. The constructors only pass through to DataItem<T>, either with no
 * record or with the given one. The record's starttime and endtime have no property here.
 */
using System;

namespace ZALRELIN.Device.Base
{
	public abstract class BaseReminder<T> : DataItem<T>, IReminder where T : BaseReminderRecord, new()
	{
        public BaseReminder()
            : base()
        {
        }

        public BaseReminder(T record)
            : base(record)
        {
        }

        #region Props
        public int Id
        {
            get { return Record.id; }
            set { Record.id = value; }
        }

        public string Title
        {
            get { return Record.title; }
            set { Record.title = value; }
        }

        public string Description
        {
            get { return Record.description; }
            set { Record.description = value; }
        }

        public DateTime CreationTime
        {
            get { return Record.creationtime; }
            set { Record.creationtime = value; }
        }

        public DateTime ModifiedTime
        {
            get { return Record.modifiedtime; }
            set { Record.modifiedtime = value; }
        }

        public DateTime DueTime
        {
            get { return Record.duetime; }
            set { Record.duetime = value; }
        }

        /// <summary>
        /// For records filled by ReminderDB, this is the database frequency column cast to the
        /// enum, and RepeatInterval is the interval column.
        /// </summary>
        public ReminderRepeatType Repeat
        {
            get { return Record.repeat; }
            set { Record.repeat = value; }
        }

        public DateTime EndRepeatTime
        {
            get { return Record.endrepeattime; }
            set { Record.endrepeattime = value; }
        }

        public int RepeatCount
        {
            get { return Record.repeatcount; }
            set { Record.repeatcount = value; }
        }

        public int RepeatInterval
        {
            get { return Record.repeatinterval; }
            set { Record.repeatinterval = value; }
        }

        /// <summary>
        /// Returns the record's own array, so changing an element changes the record. ReminderDB
        /// leaves it null unless the reminder has recurrences and a non-empty specifier. It then
        /// holds weekday numbers together with plain numbers taken from O= and M= entries.
        /// </summary>
        public int[] RepeatDays
        {
            get { return Record.repeatdays; }
            set { Record.repeatdays = value; }
        }

        public ReminderRepeatWeekOfMonth RepeatWeekOfMonth
        {
            get { return Record.repeatweekofmonth; }
            set { Record.repeatweekofmonth = value; }
        }

        public DayOfWeek RepeatWeekDay
        {
            get { return Record.repeatweekday; }
            set { Record.repeatweekday = value; }
        }

        public ReminderPriorityLevel Priority
        {
            get { return Record.priority; }
            set { Record.priority = value; }
        }

        /// <summary>
        /// ReminderDB's Fill shows the default list titles as "Reminders", so this value may differ
        /// from the title stored in the database.
        /// </summary>
        public String List
        {
            get { return Record.list; }
            set { Record.list = value; }
        }

        public String LocationTitle
        {
            get { return Record.locationtitle; }
            set { Record.locationtitle = value; }
        }

        public String Location
        {
            get { return Record.location; }
            set { Record.location = value; }
        }
        #endregion
    }
}
