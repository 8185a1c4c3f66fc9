/*
 * Loads calendars, events and reminders from a calendar database file into the owner's Calendars
 * and Events collections as a background task. OnWork opens a CalendarDB for the given OS version
 * and path, then runs three loaders in a fixed order. Calendars come first because events are kept
 * only when their calendar is already in the owner, and events come before reminders because
 * reminders attach only to events already in the owner. Items whose id is already present are
 * skipped, so a repeated run adds no duplicates. An exception, or false from any loader, ends the
 * load with false and leaves in place whatever earlier loaders already added.
 */
using System;
using ZALRELIN.Device;

namespace Syromex.IOSDatabase.Calendars
{
    /// <summary>
    /// T and T1 are the concrete calendar and event types to build; both are created by reflection
    /// with the owner as the single constructor argument, while T2 is the reminder list type and
    /// needs a parameterless constructor.
    /// </summary>
    public class CalendarDBParseTask<T, T1, T2> : AsyncTask
        where T : BaseCalendar<BaseCalendarRecord>, ICalendar
        where T1 : BaseCalendarEvent<BaseCalendarEventRecord>, ICalendarEvent
        where T2 : CalendarReminderList, ICalendarReminderList, new()
    {
        private ICalendarManager owner = null;
        private Version osVersion = null;
        private string dbPath = string.Empty;

        public CalendarDBParseTask(ICalendarManager owner, Version osVersion, string dbPath)
        {
            this.owner = owner;
            this.osVersion = osVersion;
            this.dbPath = dbPath;
        }

        protected override bool OnWork(object workUserState)
        {
            return LoadCalendarDBInfo();
        }

        private bool LoadCalendarDBInfo()
        {
            try
            {
                // The using block disposes the helper even when a loader returns false early, and
                // opening it inside the try means a failure to open also yields false.
                using (var dbHelper = new CalendarDB(osVersion, dbPath))
                {
                    if (!LoadCalendar(dbHelper)) return false;
                    if (!LoadEventList(dbHelper)) return false;
                    if (!LoadReminderList(dbHelper)) return false;
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        private bool LoadCalendar(ICalendarDB dbHelper)
        {
            try
            {
                var calendarList = dbHelper.GetCalendarList();

                if (calendarList != null && calendarList.Count > 0)
                {
                    foreach (var record in calendarList)
                    {
                        // A calendar already in the owner under this id is left untouched, so only
                        // new ones are added.
                        var calendar = owner.Calendars.Find(record.id);

                        if (calendar != null) continue;

                        // Activator needs T to have a public constructor taking the owner; if
                        // there is none, the exception is caught below and the load reports false.
                        var obj = (T)Activator.CreateInstance(typeof(T), this.owner);
                        ((DataItem<BaseCalendarRecord>)(obj as BaseCalendar<BaseCalendarRecord>)).Record = record;
                        this.owner.Calendars.Add(obj as ICalendar);
                    }
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        private bool LoadEventList(ICalendarDB dbHelper)
        {
            try
            {
                var calendarEventList = dbHelper.GetCalendarEventList();

                if (calendarEventList != null && calendarEventList.Count > 0)
                {
                    foreach (var record in calendarEventList)
                    {
                        var calendarId = record.CalendarId;

                        // Events whose calendar is not in the owner are dropped without notice,
                        // which is why LoadCalendar must run first.
                        var calendar = owner.Calendars.Find(calendarId);

                        if (calendar == null)
                        {
                            continue;
                        }

                        var calendarEvent = owner.Events.Find(record.Id);

                        if (calendarEvent != null) continue;

                        var obj = (T1)Activator.CreateInstance(typeof(T1), this.owner);
                        ((DataItem<BaseCalendarEventRecord>)(obj as BaseCalendarEvent<BaseCalendarEventRecord>)).Record = record;
                        owner.Events.Add(obj as ICalendarEvent);
                    }
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        private bool LoadReminderList(ICalendarDB dbHelper)
        {
            try
            {
                var reminders = dbHelper.GetCalendarReminderList();

                if (reminders != null && reminders.Count > 0)
                {
                    foreach (var calendarEvent in owner.Events)
                    {
                        // Events that already carry reminders are skipped, so running again does
                        // not add the same minutes twice.
                        if (calendarEvent.Reminders != null && calendarEvent.Reminders.Count > 0) continue;

                        // An event with no list gets a new T2 on its record before the matching
                        // loop adds to calendarEvent.Reminders.
                        if (calendarEvent.Reminders == null)
                        {
                            (((IDataItem)calendarEvent).Record as BaseCalendarEventRecord).Reminders = new T2();
                        }
                        // Every reminder record is scanned for every event, so the work grows with
                        // events times reminders.
                        foreach (var record in reminders)
                        {
                            if (record.calendarEventId == ((IIntIdKeyDataItem)calendarEvent).Id)
                            {
                                // The stored minutes value is negated before adding: a record with
                                // minutes -15 adds 15 to the event's list.
                                calendarEvent.Reminders.Add(-record.minutes);
                            }
                        }
                    }
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

    }
}
