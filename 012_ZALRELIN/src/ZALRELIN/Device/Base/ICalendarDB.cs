/*
 * Declares a disposable calendar store contract that exposes its path and platform version, lists
 * calendars, events and reminders, clears all data and saves calendar collections.
 */
using System;
using System.Collections.Generic;
using ZALRELIN.Common.Data;

namespace ZALRELIN.Device.Base
{
    public interface ICalendarDB : IDisposable
    {
        string DBPath { get; }
        Version IOSVersion { get; }

        IList<BaseCalendarRecord> GetCalendarList();

        IList<BaseCalendarEventRecord> GetCalendarEventList();                    
        IList<BaseReminderItemRecord> GetCalendarReminderList();

        bool ClearAll();
        bool SaveCalendar(ICalendarList calendarList, ICalendarEventList calendarEventList);
    }
}
