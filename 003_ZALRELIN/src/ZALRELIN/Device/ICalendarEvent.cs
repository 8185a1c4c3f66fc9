using System;

namespace ZALRELIN.Device
{
    public interface ICalendarEvent
    {
        int Id { get; }
        int CalendarId { get; }
        string CalendarName { get; }
        string Title { get; }
        string Place { get; }
        string Description { get; }
        bool AllDay { get; }
        DateTime StartTime { get; }
        DateTime EndTime { get; }
        CalendarEventRepeatType Repeat { get; }
        DateTime RepeatUntilTime { get; }
        string AccountName { get; }
        string AccountType { get; }
        TimeSpan Duration { get; }
        bool HasAlarm { get; }
        CalendarEventTransparency IsTransparency { get; }
        string Notes { get; }
        CalendarEventStatus Status { get; }
        CalendarEventVisibility Visibility { get; }
        int OriginID { get; }
        DateTime OriginDate { get; }
        int RepeatCount { get; }
        int Interval { get; }
        ICalendarReminderList Reminders { get; }
        ICalendarAttendeeList Attendees { get; }
    }
}
