/*
 * Contract for a disposable calendar database helper bound to one path and OS version: it reads
 * calendar, event and reminder records as lists and can clear or save calendar data.
 */
using System;
using System.Collections.Generic;
using ZALRELIN.Device;
using ZALRELIN.Common;

using ZALRELIN.Device.IOS;

namespace Syromex.IOSDatabase.Calendars
{
    public interface ICalendarDB : IDisposable
    {
        string DBPath { get; }

        Version IOSVersion { get; }

        IList<BaseCalendarRecord> GetCalendarList();

        IList<BaseCalendarEventRecord> GetCalendarEventList();

        IList<BaseReminderRecord> GetCalendarReminderList();

        bool ClearAll();

        bool SaveCalendar(ICalendarList calendarList, ICalendarEventList calendarEventList);
    }
}
