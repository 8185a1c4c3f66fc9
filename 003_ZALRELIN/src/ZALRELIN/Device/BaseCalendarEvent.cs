/*
 * Calendar event wrapper that exposes each field of a BaseCalendarEventRecord-derived record
 * through a pass-through property on the DataItem base's Record. The wrapper adds no checks or
 * conversions: a set writes straight into the record and a get reads it back, so the record is the
 * one store shared by every accessor. Times, repeat rule, reminders, attendees, account and
 * recurring-series fields all live side by side in that single record.
 */
namespace ZALRELIN.Device
{
    using System;

    /// <summary>
    /// T must derive from BaseCalendarEventRecord and have a parameterless constructor; every
    /// property below reads Record, so each one relies on the base supplying it.
    /// </summary>
    public abstract class BaseCalendarEvent<T> : DataItem<T>, ICalendarEventData, IAccount where T : BaseCalendarEventRecord, new()
    {
        protected BaseCalendarEvent() : base(){}

        public string SyncId
        {
            get { return Record.SyncId; }
            set { Record.SyncId = value; }
        }
        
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
        /// <summary>
        /// Maps to the record field spelled RepeatUtilTime; renaming either side means updating
        /// both.
        /// </summary>
        public DateTime RepeatUntilTime
        {
            get { return Record.RepeatUtilTime; }
            set { Record.RepeatUtilTime = value; }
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
        /// Duration is stored on its own and is not computed from StartTime and EndTime here, so a
        /// caller that changes one of them must keep the others in step itself.
        /// </summary>
        public TimeSpan Duration
        {
            get { return Record.Duration; }
            set { Record.Duration = value; }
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
        /// <summary>
        /// Returns the record's Transparency enum value, not a boolean.
        /// </summary>
        public CalendarEventTransparency IsTransparency
        {
            get { return Record.Transparency; }
            set { Record.Transparency = value; }
        }
        /// <summary>
        /// Getter and setter hand over the same list reference the record holds, so changes made
        /// through the returned list are changes to the record.
        /// </summary>
        public ICalendarReminderList Reminders
        {
            get { return Record.Reminders; }
            set { Record.Reminders = value; }
        }
        public ICalendarAttendeeList Attendees
        {
            get { return Record.Attendees; }
            set { Record.Attendees = value; }
        }
        
        #region IIntIdKeyDataItem Members        
        public int Id
        {
            get { return Record.Id; }
            set { Record.Id = value; }
        }
        #endregion
        
        #region IAccount
        /// <summary>
        /// Account name and type come from IAccount and are independent of CalendarId and
        /// CalendarName.
        /// </summary>
        public string AccountName
        {
            get { return Record.AccountName; }
            set { Record.AccountName = value; }
        }
        public string AccountType
        {
            get { return Record.AccountType; }
            set { Record.AccountType = value; }
        }
        #endregion
        
        #region recurring
        /// <summary>
        /// Repeat interval is a plain int with no range check; zero and negatives pass through
        /// unchanged.
        /// </summary>
        public int Interval
        {
            get { return Record.Interval; }
            set { Record.Interval = value; }
        }

        public int OriginID
        {
            get { return Record.OriginID; }
            set { Record.OriginID = value; }
        }

        public DateTime OriginDate
        {
            get { return Record.OriginDate; }
            set { Record.OriginDate = value; }
        }

        public int RepeatCount
        {
            get { return Record.RepeatCount; }
            set { Record.RepeatCount = value; }
        }        
        #endregion
    }
    
    /// <summary>
    /// Plain field bag; value-type fields start at their defaults, so StartTime and EndTime are
    /// DateTime.MinValue and Id is 0 until set.
    /// </summary>
    public class BaseCalendarEventRecord :DataRecord
    {
        public BaseCalendarEventRecord() : base(){}
        /// <summary>
        /// 同步源ID值。(android中，同步的时候赋值之用(Player传输))
        /// </summary>
        public string SyncId;
        
        public string Title;
        

        public string Description;

        public string Place;
        
        public DateTime StartTime;
        
        public DateTime EndTime;
        
        public CalendarEventRepeatType Repeat;

        public int Interval;
        
        /// <summary>
        /// Backs the RepeatUntilTime property.
        /// </summary>
        public DateTime RepeatUtilTime;
        
        public string Notes;
        
        public int CalendarId;

        public string CalendarName;
        
        public CalendarEventStatus Status;

        public bool HasAlarm;
        
        public CalendarEventVisibility Visibility;

        public TimeSpan Duration;

        public string TimeZone;

        public bool AllDay;

        public CalendarEventTransparency Transparency;

        /// <summary>
        /// Reference fields such as Reminders and Attendees start null, so the matching properties
        /// return null on a fresh record.
        /// </summary>
        public ICalendarReminderList Reminders;

        public ICalendarAttendeeList Attendees;
        /// <summary>
        /// 与此记录的数据库表匹配的ID值。
        /// </summary>
        public int Id;

        public string AccountName;
        
        public string AccountType;

        /// <summary>
        /// IsBirthDayEvent has no property on BaseCalendarEvent, so it is read only through the
        /// record.
        /// </summary>
        public bool IsBirthDayEvent;

        //calendar_recurring
        public int OriginID;
        
        public DateTime OriginDate;
        
        public int RepeatCount;


    }
}
