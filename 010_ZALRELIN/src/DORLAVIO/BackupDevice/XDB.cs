/*
 * A serialized calendar event. It holds timing, repeat, account, calendar, status, visibility and
 * time zone fields, along with nested arrays of reminder records (VDB) and attendee records (WDB).
 * The events database holds an array of these.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;

using ZALRELIN.Device;

namespace DORLAVIO.BackupDevice
{
    /// <summary>
    /// Events serializable data
    /// </summary>
    internal class XDB : HTB
    {
        public int Id;
        public string Title;
        public string Description;
        public string Place;
        public DateTime StartTime;
        public DateTime EndTime;
        public DateTime RepeatUntilTime;
        public CalendarEventRepeatType Repeat;
        public int Interval;
        public string AccountName;

        public string AccountType;
        public string SyncId;
        public string Notes;
        public int CalendarId;
        public string CalendarName;
        public CalendarEventStatus Status;
        public bool HasAlarm;
        public CalendarEventVisibility Visibility;
        /// <summary>
        /// Duration is kept as a double, apart from StartTime and EndTime.
        /// </summary>
        public double Duration;
        public string TimeZone;
        public bool AllDay;
        public CalendarEventTransparency IsTransparency;

        /// <summary>
        /// Nested records: each reminder holds an id and a count of minutes, and each attendee
        /// holds an id, name and email.
        /// </summary>
        public VDB[] Reminders;
        public WDB[] Attendees;
        /// <summary>
        /// Use for exceptions
        /// </summary>
        public int OriginID;
        /// <summary>
        /// Use for exceptions
        /// </summary>
        public DateTime OriginDate;
        /// <summary>
        /// Field uses for LiveId repeated events
        /// </summary>
        public int RepeatCount;

        /// <summary>
        /// A reminder of the event; Minutes is a long.
        /// </summary>
        internal class VDB : HTB
        {
            public int Id;
            public long Minutes;
        }
		
		/// <summary>
		/// An attendee of the event, given by name and email.
		/// </summary>
		internal class WDB : HTB
        {
            public int Id;
            public string Name;
            public string Email;
        }
    }
}
