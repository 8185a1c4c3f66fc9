/*
 * Holds one calendar event as plain public fields. CalendarDB fills it from an event row plus that
 * event's reminder and attendee rows, and ToString formats a short description of it.
 */
using System;

namespace A
{
    /// <summary>
    /// A calendar event built from one database row; EventDBItem points back to that row.
    /// </summary>
    public class BB10CalendarEventItem : HTB
    {
        public string SyncId;

	    public int Id;

	    public string Title;

	    public string Description;

	    public int CalendarId;

	    public string CalendarName;

	    public int AccountId;

	    public string AccountName;

	    public string AccountType;

	    public string Place;

	    public string TimeZone;

	    public DateTime StartTime;

	    public DateTime EndTime;

	    public int Interval;

	    public string Notes;

	    public ZALRELIN.Device.CalendarEventStatus Status;

	    public bool HasAlarm;

	    public ZALRELIN.Device.CalendarEventVisibility Visiblility;

	    public TimeSpan Duration;

	    public bool AllDay;

	    public bool IsBusy;

	    /// <summary>
	    /// Copied from the row's reminder column. A negative value means no alarm, and zero or more
	    /// produces one matching entry in ReminderArray.
	    /// </summary>
	    public int ReminderMinites;

	    public BB10ReminderItem[] ReminderArray;

	    public BB10EventAttendeeItem[] AttendeeArray;

	    public ZALRELIN.Device.CalendarEventRepeatType Repeat;

	    public DateTime RepeatEndTime;

	    public int RepeatCount;

	    public CalendarDB.EventDBItem EventDBItem;

	    /// <summary>
	    /// Row id of the parent event, or -1 when the event has none. parentDateTime is only set
	    /// when this is not -1.
	    /// </summary>
	    public int parentId;

	    public DateTime parentDateTime;

        public override string ToString()
		{
			// The format string comes from LFC.I and receives id, calendar id, title, place and
			// notes in that order.
			return string.Format(LFC.I(4926), new object[]
			{
				this.Id,
				this.CalendarId,
				this.Title,
				this.Place,
				this.Notes
			});
		}
    }
}
