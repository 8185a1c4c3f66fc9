/*
 * Declares the calendar and reminder contracts of the device layer as interfaces and enums only,
 * with no behaviour. A calendar module exposes calendars and events as two separate collections.
 * An event points back to its calendar only through the read-only CalendarId, and each entry
 * carries its own alarm and attendee collections. Reminders sit behind a separate module and use
 * RepeatFrequency, WeekOrdinal and ReminderPriority. Calendar events use their own repeat, status,
 * visibility and transparency types instead.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace ZALRELIN.Device.Contracts
{
    public enum RepeatFrequency : int
    {
        Never = 0,
        Daily = 1,
        Weekly = 2,
        Monthly = 3,
        Yearly = 4,
    }

    /// <summary>
    /// Last is -1, so it sits below None. A check such as value &gt; 0 matches First through Fifth
    /// but not Last.
    /// </summary>
    public enum WeekOrdinal : int
    {
        Last = -1,
        None = 0,
        First = 1,
        Second = 2,
        Third = 3,
        Fourth = 4,
        Fifth = 5,
    }

    /// <summary>
    /// Numeric order runs against the names: High is 1 and Low is 9. Sorting ascending by value
    /// lists High first, with None at 0 ahead of all three.
    /// </summary>
    public enum ReminderPriority : int
    {
        None = 0,
        High = 1,
        Medium = 5,
        Low = 9,
    }

    public interface ICalendarModule : IDeviceModule, IEditable, IStateNotifier, ICommittable
    {
        ICalendarCollection Calendars { get; }
        ICalendarEventCollection Events { get; }
    }

    public interface ICalendarCollection : ICollection<ICalendar>, ILoadable, ISortableCollection, IEnumerable<ICalendar>, IEnumerable, IEditable, IStateNotifier, ICommittable
    {
        /// <summary>
        /// This parameterless Add returns a new calendar. ICollection&lt;ICalendar&gt; also
        /// requires a void Add(ICalendar), so an implementer carries both forms.
        /// </summary>
        ICalendar Add();
        void RemoveAt(int index);
        ICalendar Find(int id);
        ICalendar this[int index] { get; }
    }

    public interface ICalendarEventCollection : ICollection<ICalendarEntry>, ILoadable, ISortableCollection, IEnumerable<ICalendarEntry>, IEnumerable, IEditable, IStateNotifier, ICommittable
    {
        ICalendarEntry Add();
        void RemoveAt(int index);
        ICalendarEntry Find(int id);
        ICalendarEntry this[int index] { get; }
    }

    public interface ICalendarEvent : INamedItem, IDeviceItem, IIntIdentifiable, IChangeTrackedItem, IItemBase
    {
        string Description { get; set; }
        string Title { get; set; }
        string Location { get; set; }
        DateTime StartTime { get; set; }
        DateTime EndTime { get; set; }
        /// <summary>
        /// Repeat settings here use CalendarEventRepeatType, not the RepeatFrequency enum that
        /// reminders use. Values cannot move between the two without a cast.
        /// </summary>
        CalendarEventRepeatType RepeatType { get; set; }
        int RepeatInterval { get; set; }
        DateTime RepeatUntil { get; set; }
        string TimeZoneId { get; set; }
        int RepeatCount { get; set; }
        string RepeatRule { get; set; }
        CalendarEventStatus Status { get; set; }
        bool AllDay { get; set; }
        CalendarEventVisibility Visibility { get; set; }
        /// <summary>
        /// Duration is its own settable property next to StartTime and EndTime, and nothing in this
        /// contract ties the three together.
        /// </summary>
        TimeSpan Duration { get; set; }
        bool HasAlarm { get; set; }
        CalendarEventTransparency Transparency { get; set; }
        /// <summary>
        /// CalendarId, LastModified and Version have getters only, so a caller cannot change an
        /// event's calendar or version through this interface.
        /// </summary>
        int CalendarId { get; }
        DateTime LastModified { get; }
        int Version { get; }
    }

    public interface ICalendarEntry : ICalendarEvent, IPropertyHolder, INamedItem, IDeviceItem, IIntIdentifiable, IChangeTrackedItem, IItemBase
    {
        IAlarmCollection Alarms { get; }
        IAttendeeCollection Attendees { get; }
    }

    public interface IAttendee : IDeviceItem, IIntIdentifiable
    {
        string Name { get; set; }
        string Email { get; set; }
    }

    public interface IAttendeeCollection : ICollection<IAttendee>, IEnumerable<IAttendee>, IEnumerable
    {
        IAttendee Add(string name, string email);
        void RemoveAt(int index);
        IAttendee Find(int id);
        IAttendee this[int index] { get; }
    }

    public interface IAlarm : IDeviceItem, IIntIdentifiable
    {
        long Minutes { get; set; }
    }

    public interface IReminderModule : IDeviceModule
    {
        IReminderCollection Reminders { get; }
    }

    /// <summary>
    /// Unlike the calendar collections, this derives from non-generic ICollection. Count and CopyTo
    /// are therefore untyped, while enumeration is typed through IEnumerable&lt;IReminder&gt;.
    /// </summary>
    public interface IReminderCollection : ICollection, ILoadable, ISortableCollection, IEnumerable<IReminder>, IEnumerable, IEditable, IStateNotifier, ICommittable
    {
        IReminder Add(string title, DateTime dueDate);
        void RemoveAt(int index);
        void Clear();
        IReminder Find(int id);
        IReminder this[int index] { get; }
    }

    public interface IReminder : INamedItem, ITimestampedItem, IDeviceItem, IIntIdentifiable, IPropertyHolder, IItemBase
    {
        string Title { get; set; }
        DateTime StartTime { get; set; }
        DateTime EndTime { get; set; }
        RepeatFrequency RepeatType { get; set; }
        int RepeatInterval { get; set; }
        /// <summary>
        /// Version has a setter here, unlike the read-only Version on ICalendarEvent.
        /// </summary>
        int Version { get; set; }
        int[] RepeatDays { get; set; }
        WeekOrdinal WeekOrdinal { get; set; }
        DayOfWeek RepeatDayOfWeek { get; set; }
        DateTime RepeatUntil { get; set; }
        ReminderPriority Priority { get; set; }
        string Notes { get; set; }
        string Url { get; set; }
        string Location { get; set; }
    }
}
