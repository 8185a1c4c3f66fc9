/*
 * Reads and writes an iOS calendar SQLite database: it loads calendars, calendar items and alarms
 * into record objects, and it can wipe user calendar data and insert new calendars with their
 * events. A single SqliteHelper is created from DBPath on first use and shared by every query.
 * ClearAll and SaveCalendar close it when they finish, and Dispose closes it if it is still open.
 * Saving inserts each calendar, then each of its events, then recurrence, alarm, occurrence-cache
 * and location rows keyed by the new event row id. Dates pass through IOSUtils' 2001-based
 * conversions in both directions, and the iOS major version picks between two alarm column
 * layouts.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using SqliteParameter = System.Data.SQLite.SQLiteParameter;
using ZALRELIN.Common.Data;
using ZALRELIN.Device;
using ZALRELIN.Device.IOS;

namespace Syromex.IOSDatabase.Calendars
{
    public class CalendarDB : ICalendarDB, IDisposable
    {
        #region SQL Strings

        /// <summary>
        /// The left joins keep calendar items that have no location, recurrence or calendar row;
        /// those joined columns come back null. The aliases (ID, Location, Recurrence_End_Date,
        /// calendarName, Recurrence_Cout, weekStart) match the field names of DBCalendarEvent,
        /// which is the type the rows are read into.
        /// </summary>
        private const string SELECT_CALENDAR_ITEM = "select a.RowId as ID,a.summary,a.description,a.start_tz,a.start_date,a.end_date,a.all_day,a.calendar_id,a.url,a.birthday_id,a.hidden,a.availability, a.has_recurrences,a.has_attendees,a.priority,a.due_date,a.due_all_day,a.completion_date,a.birthday_id, a.orig_item_id,a.orig_date, b.Title as Location,c.Frequency,c.Interval,c.End_date as Recurrence_End_Date,d.title as calendarName,c.count as Recurrence_Cout,c.week_start as weekStart,c.specifier as specifier " +
                                         " from CalendarItem a left join location b on a.ROWID=b.item_owner_id left join Recurrence c on a.ROWID=c.owner_id left join Calendar d on a.calendar_id=d.ROWID";

        /// <summary>
        /// Used when IOSVersion.Major is below 9, where the alarm's owner column is owner_id.
        /// </summary>
        private const string SELECT_ALARM = "select ROWID as ID,Trigger_Date,Trigger_interval,Type,Owner_Id,Proximity,Disabled from Alarm";

        /// <summary>
        /// Same as SELECT_ALARM. From version 9 the owner column is calendaritem_owner_id.
        /// </summary>
        private const string SELECT_ALARM_IOS9 = "select ROWID as ID,Trigger_Date,Trigger_interval,Type,calendaritem_owner_id as Owner_Id,Proximity,Disabled from Alarm";

        /// <summary>
        /// Only calendars whose supported_entity_types is 4 or 0 are returned. INSERT_CALENDAR
        /// writes 4, so calendars created by SaveCalendar pass this filter. The Store join is a
        /// left join, so a calendar without a store row still appears with null account columns.
        /// </summary>
        private const string SELECT_CALENDAR = "select a.ROWID as ID,a.Title,a.Flags,a.supported_entity_types as types,b.name as accountName,b.name as accountType from Calendar a left join Store as b on b.ROWID==a.store_id where (supported_entity_types=4 or supported_entity_types=0)";

        /// <summary>
        /// Only title and uuid are parameters. store_id is fixed at 1, flags at 0 and entity types
        /// at 4, and the color columns are fixed literals.
        /// </summary>
        private const string INSERT_CALENDAR = "INSERT INTO Calendar(store_id,title,flags,supported_entity_types,UUID,color,color_is_display) " +
                                               "VALUES(1,@title,0,4,@uuid,'#1BADF8',1)";

        private const string INSERT_LOCATION = "INSERT INTO Location(title,item_owner_id,alarm_owner_id) " +
                                               "VALUES(@title,@item_owner_id,0)";

        private const string INSERT_RECURRENCE = "INSERT INTO Recurrence(frequency,interval,week_start,count,end_date,owner_id,UUID) " +
                                                 " VALUES(@frequency,@interval,7,0,@end_date,@owner_id,@UUID)";

        private const string INSERT_ALARM = "INSERT INTO Alarm(trigger_interval,type,owner_id,external_id,UUID,proximity,disabled,location_id) " +
                                            " VALUES(@trigger_interval,0,@owner_id,@UUID,@UUID,0,0,0)";

        /// <summary>
        /// Same as INSERT_ALARM. From version 9 the owner column is calendaritem_owner_id.
        /// </summary>
        private const string INSERT_ALARM_IOS9 = "INSERT INTO Alarm(trigger_interval,type,calendaritem_owner_id,external_id,UUID,proximity,disabled,location_id) " +
                                                 " VALUES(@trigger_interval,0,@owner_id,@UUID,@UUID,0,0,0)";

        /// <summary>
        /// start_tz is inserted as null, so when GetCalendarEventList reads these rows back it
        /// takes its floating-time branch. location_id starts at 0 and is set by a separate UPDATE
        /// in SaveCalendar once the location row exists.
        /// </summary>
        private const string INSERT_EVENT = "INSERT INTO CalendarItem(summary,location_id,description,start_date,start_tz,end_date,all_day,calendar_id,orig_item_id,organizer_id,self_attendee_id," +
                                            " status,availability,privacy_level,url,sequence_num,birthday_id,modified_properties,external_tracking_status,unique_identifier,hidden," +
                                            " has_recurrences,has_attendees,UUID,entity_type,priority,due_all_day,creation_date) " +
                                            "values(@summary,0,@description,@start_date,null,@end_date,@all_day,@calendar_id,0,0,0,0,0,0,@url,0,0,0,0,@unique_identifier,0," +
                                            " @has_recurrences,@has_attendees,@UUID,2,0,@due_all_day,@creation_date)";

        /// <summary>
        /// store_id is fixed at 1, which matches the store_id written by INSERT_CALENDAR.
        /// </summary>
        private const string INSERT_OCCURRENCE = "INSERT INTO OccurrenceCache(day,event_id,calendar_id,store_id,occurrence_date,occurrence_start_date,occurrence_end_date) " +
                                                 " VALUES(@day,@event_id,@calendar_id,1,@occurrence_date,@occurrence_start_date,@occurrence_end_date)";

        #endregion

        /// <summary>
        /// Change-tracking tables are emptied first, then the data tables. The last two literals
        /// join into one statement, so Calendar rows whose titles contain "default" or "birthday"
        /// are kept; SQLite's LIKE ignores ASCII case by default.
        /// </summary>
        private readonly string[] CLEARALLSQLS = 
            {
                "delete from AlarmChanges","delete from CalendarItemChanges","delete from RecurrenceChanges","delete from CalendarChanges","delete from OccurrenceCacheDays",             
                "delete from Alarm", "delete from CalendarItem", "delete from Location", "delete from Recurrence", "delete from OccurrenceCache", "delete from Calendar " +
                "where title not like '%default%' and title not like '%birthday%'"
            };

        /// <summary>
        /// Stays null until SQLHelper is first read, which lets Dispose tell whether a connection
        /// was ever made.
        /// </summary>
        private SqliteHelper sqlHelper;

        /// <summary>
        /// Key/value cache from _SqliteDatabaseProperties. It is filled lazily by Properties.
        /// </summary>
        private Dictionary<string, string> _properties;


        /// <summary>
        /// Only stores the version and path; no connection is opened here.
        /// </summary>
        public CalendarDB(Version IOSVersion, string calendarDBPath)
        {
            this.IOSVersion = IOSVersion;
            DBPath = calendarDBPath;
        }

        private SqliteHelper SQLHelper
        {
            // Creates the helper on first access and returns the same instance afterwards,
            // including after Close has been called on it.
            get { return sqlHelper ?? (sqlHelper = new SqliteHelper(DBPath)); }
        }

        private Dictionary<string, string> Properties
        {
            get
            {
                // The cache is rebuilt when it is null or empty. A table with no rows therefore
                // triggers the query again on the next access.
                if (_properties == null || _properties.Count == 0)
                {
                    var dt = SQLHelper.ExecuteDataTable("SELECT key,value FROM _SqliteDatabaseProperties");
                    if (dt != null)
                    {
                        _properties = new Dictionary<string, string>(dt.Rows.Count);
                        foreach (DataRow dr in dt.Rows)
                        {
                            // Add throws on a duplicate key, and that exception is swallowed, so
                            // the first value read for a key wins and the loop goes on.
                            try
                            {
                                _properties.Add(dr[0].ToString(), dr[1].ToString());
                            }
                            catch
                            {
                            }
                        }
                    }
                }

                return _properties;
            }
        }


        public string DBPath { get; private set; }

        public Version IOSVersion { get; private set; }


        public IList<BaseCalendarRecord> GetCalendarList()
        {
            // Rows map straight onto BaseCalendarRecord. Unlike the event and reminder lists, no
            // post-processing is done.
            return SQLHelper.ExecuteDataList<BaseCalendarRecord>(SELECT_CALENDAR); 
        }

        /// <summary>
        /// Converts raw CalendarItem rows into BaseCalendarEventRecord objects. It returns null,
        /// not an empty list, when the query yields no rows or null.
        /// </summary>
        public IList<BaseCalendarEventRecord> GetCalendarEventList()
        {
            var Dbitems = SQLHelper.ExecuteDataList<DBCalendarEvent>(SELECT_CALENDAR_ITEM);
            if (Dbitems != null && Dbitems.Count > 0)
            {
                var allitems = new List<BaseCalendarEventRecord>(Dbitems.Count);
                foreach (var item in Dbitems)
                {
                    // Notes is first set to the description, but it is overwritten later with the
                    // decoded url column; Description keeps the description. Duration and
                    // Transparency are placeholders.
                    var ci = new BaseCalendarEventRecord
                                 {
                                     Id = item.ID,
                                     AllDay = item.all_day != 0,
                                     CalendarId = item.calendar_id,
                                     CalendarName = item.calendarName,
                                     Description = item.description,
                                     Duration = new TimeSpan(),
                                     Transparency = CalendarEventTransparency.Unkonwn,
                                     Notes = item.description,
                                     Place = item.Location,
                                     Repeat = CalendarCommon.GetCalendarEventRepeatType(item.Frequency, item.Interval,item.specifier),
                                     Interval = item.Interval
                                 };
                    
                    // A named time zone means the stored times are treated as already UTC: ticks
                    // are relabelled as Utc with no shift. For a null, empty or floating zone,
                    // ToUniversalTime is used instead, which shifts any value not already marked
                    // Utc by the machine's local offset.
                    if (!string.IsNullOrEmpty(item.start_tz) && !item.start_tz.ToLower().Contains("float"))
                    {
                        ci.StartTime = new DateTime(IOSUtils.DateTimeFrom2001(item.start_date).Ticks, DateTimeKind.Utc);
                        ci.EndTime = new DateTime(IOSUtils.DateTimeFrom2001(item.end_date).Ticks, DateTimeKind.Utc);
                        ci.OriginDate = new DateTime(IOSUtils.DateTimeFrom2001(item.orig_date).Ticks, DateTimeKind.Utc);
                        ci.RepeatUtilTime = new DateTime(IOSUtils.DateTimeFrom2001(item.Recurrence_End_Date).Ticks, DateTimeKind.Utc);
                    }
                    else
                    {
                        ci.StartTime = IOSUtils.DateTimeFrom2001(item.start_date).ToUniversalTime();
                        ci.EndTime = IOSUtils.DateTimeFrom2001(item.end_date).ToUniversalTime();
                        ci.OriginDate = IOSUtils.DateTimeFrom2001(item.orig_date).ToUniversalTime();
                        ci.RepeatUtilTime = IOSUtils.DateTimeFrom2001(item.Recurrence_End_Date).ToUniversalTime();
                    }

                    ci.Status = CalendarEventStatus.Confirmed;
                    ci.TimeZone = item.start_tz;
                    ci.Title = item.summary;
                    ci.Visibility = CalendarEventVisibility.Default;
                    // Replaces the Notes set in the initializer with the url column decoded as
                    // UTF-8.
                    ci.Notes = CalendarCommon.UrlDecode(item.url, System.Text.Encoding.UTF8);
                    ci.IsBirthDayEvent = item.birthday_id > 0;
                    ci.OriginID = item.orig_item_id;
                    ci.RepeatCount = item.Recurrence_Cout;

                    // When no recurrence end date was stored but a count was, the end is estimated
                    // from the count. The first occurrence is the start, hence count-1 steps; for
                    // example, Weekly with count 3 gives a start plus 14 days.
                    if(ci.RepeatUtilTime.Date==DateTime.MinValue && item.Recurrence_Cout>0)
                        ci.RepeatUtilTime = GetRepeatUtilTime(ci.StartTime,ci.Repeat,item.Recurrence_Cout-1);

                    allitems.Add(ci);
                }
                return allitems;
            }
            // Reached for a null or empty result, so callers must handle null.
            return null;
        }

        /// <summary>
        /// Estimates the last occurrence with fixed step lengths: a month counts as 31 days and a
        /// year as 365 days, and Weekday is treated like Daily. For example, Monthly with count 2
        /// from January 1 in a non-leap year gives 62 days, which is March 4. Any other type
        /// returns start unchanged.
        /// </summary>
        private DateTime GetRepeatUtilTime(DateTime start,CalendarEventRepeatType type,int count)
        {
            DateTime utiltime=start;
            const long DAY_SECONDS = 86400L; 
            switch (type)
            {
                case CalendarEventRepeatType.Daily:
                case CalendarEventRepeatType.Weekday:
                    utiltime = utiltime.AddSeconds(DAY_SECONDS * count);
                    break;
                case CalendarEventRepeatType.Weekly:
                    utiltime = utiltime.AddSeconds(DAY_SECONDS * 7 * count);
                    break;
                case CalendarEventRepeatType.BiWeekly:
                    utiltime = utiltime.AddSeconds(DAY_SECONDS * 14 * count);
                    break;
                case CalendarEventRepeatType.Monthly:
                    utiltime = utiltime.AddSeconds(DAY_SECONDS * 31 * count);
                    break;
                case CalendarEventRepeatType.Yearly:
                    utiltime = utiltime.AddSeconds(DAY_SECONDS * 365 * count);
                    break;
            }

            return utiltime;
        }

        public IList<BaseReminderRecord> GetCalendarReminderList()
        {
            // The query is chosen by iOS major version so that either owner column comes back
            // aliased as Owner_Id.
            var Dbitems = SQLHelper.ExecuteDataList<DBCalendarReminderItem>(IOSVersion.Major >= 9 ? SELECT_ALARM_IOS9 : SELECT_ALARM);
            if (Dbitems != null && Dbitems.Count > 0)
            {
                var allitems = new List<BaseReminderRecord>(Dbitems.Count);
                foreach (var item in Dbitems)
                {
                    // Integer division truncates, so a trigger interval of 900 gives 15 minutes
                    // and 90 gives 1. This is the inverse of the multiply by 60 in UpdateAlarm.
                    var ri = new BaseReminderRecord {id = item.ID, calendarEventId = item.Owner_Id, minutes = item.Trigger_interval / 60};
                    allitems.Add(ri);
                }
                return allitems;
            }
            // Null, not an empty list, when there are no alarm rows.
            return null;
        }


        public bool ClearAll()
        {
            try
            {
                // All statements of CLEARALLSQLS go through in one call. A non-negative result
                // counts as success, and any exception yields false.
                int ret = SQLHelper.ExecuteNonQuery(CLEARALLSQLS, (SqliteParameter[])null);
                SQLHelper.Close();
                return ret >= 0;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Inserts every calendar and its events as new rows. Results of the recurrence, alarm and
        /// occurrence-cache inserts are ignored. It returns false only when an exception escapes,
        /// and the finally block closes the shared helper on both paths.
        /// </summary>
        public bool SaveCalendar(ICalendarList calendarList, ICalendarEventList calendarEventList)
        {
            try
            {
                // The events are copied into a List so that FindAll can select each calendar's
                // events.
                var allItems = new List<ICalendarEvent>(calendarEventList);
                foreach (ICalendar calendar in calendarList)
                {
                    // Events refer to the calendar's source Id, not the new row id, so the old id
                    // is captured before the insert.
                    long oldId = calendar.Id;
                    long calendarId = UpdateCalendar(calendar);
                    // A calendar whose insert fails (id 0) is skipped together with all of its
                    // events.
                    if (calendarId == 0) continue;

                    var itemList = allItems.FindAll(t => t.CalendarId == oldId);
                    foreach (ICalendarEvent item in itemList)
                    {
                        long itemId = UpdateCalendarEvent(calendarId, item);
                        // An event whose insert fails gets no recurrence, alarm, occurrence or
                        // location rows.
                        if (itemId == 0) continue;
                        UpdateRecurrence(itemId, item);
                        UpdateAlarm(itemId, item);
                        UpdateOccurrenceCache(calendarId, itemId, item);
                        // A location row is inserted for every event, even one without a Place.
                        // The event's location_id, written as 0 by INSERT_EVENT, is then pointed
                        // at the new row.
                        long locationID = UpdateLocation(itemId, item);
                        if (locationID > 0)
                            SQLHelper.ExecuteQuery(string.Format("UPDATE CalendarItem SET location_id={0} WHERE ROWID={1}", locationID, itemId));
                    }
                }
                
                return true;
            }
            catch (Exception ex)
            {

                Trace.WriteLine(ex);
                return false;
            }
            finally
            {
                SQLHelper.Close();
            }
        }

        /// <summary>
        /// Always inserts a new Calendar row with a fresh upper-case GUID. It returns the new row
        /// id, or 0 when nothing was inserted or an exception was thrown; SaveCalendar uses 0 as
        /// its skip signal.
        /// </summary>
        private long UpdateCalendar(ICalendar calendar)
        {
            try
            {
                var titlePara = new SqliteParameter("@title", calendar.Title);
                var uuidPara = new SqliteParameter("@uuid", Guid.NewGuid().ToString().ToUpper());

                int status = SQLHelper.ExecuteNonQuery(INSERT_CALENDAR, titlePara, uuidPara);
                if (status > 0)
                {
                    return SQLHelper.GetLastInsertRowId();
                }
                return 0;
            }
            catch
            {
                return 0;
            }
        }

        /// <summary>
        /// Inserts one CalendarItem under the given calendar row id, with start, end and creation
        /// time converted by DateTimeTo2001. It returns the new row id, or 0 on failure.
        /// </summary>
        private long UpdateCalendarEvent(long calendarId, ICalendarEvent cEvent)
        {
            try
            {
                var summaryParam = new SqliteParameter("@summary", cEvent.Title);
                var descriptionParam = new SqliteParameter("@description", cEvent.Description);
                var endDateParam = new SqliteParameter("@end_date", IOSUtils.DateTimeTo2001(cEvent.EndTime));
                var allDayParam = new SqliteParameter("@all_day", cEvent.AllDay ? 1 : 0);
                var calendarIdParam = new SqliteParameter("@calendar_id", calendarId);
                var urlParam = new SqliteParameter("@url", cEvent.Notes);
                var uniqueIdentifierParam = new SqliteParameter("@unique_identifier", Guid.NewGuid().ToString().ToUpper());
                // Never and Essentially_Never both count as non-repeating; every other repeat type
                // sets has_recurrences to 1.
                var hasRecurrenceParam = new SqliteParameter("@has_recurrences", cEvent.Repeat == CalendarEventRepeatType.Never || cEvent.Repeat == CalendarEventRepeatType.Essentially_Never ? 0 : 1);
                // Built with the (name, DbType) overload, so no value is assigned to this
                // parameter; the same holds for @due_all_day.
                var hasAttendeesParam = new SqliteParameter("@has_attendees", System.Data.DbType.AnsiString);
                var UUIDParam = new SqliteParameter("@UUID", Guid.NewGuid().ToString().ToUpper());
                var dueAllDayParam = new SqliteParameter("@due_all_day", System.Data.DbType.AnsiString);
                var createDateParam = new SqliteParameter("@creation_date", IOSUtils.DateTimeTo2001(DateTime.Now));
                var startDateParam = new SqliteParameter("@start_date", IOSUtils.DateTimeTo2001(cEvent.StartTime));
                int status = SQLHelper.ExecuteNonQuery(INSERT_EVENT, summaryParam, descriptionParam, endDateParam, allDayParam, calendarIdParam, urlParam, uniqueIdentifierParam, hasRecurrenceParam, hasAttendeesParam, UUIDParam,
                                                       dueAllDayParam, createDateParam, startDateParam);
                if (status > 0)
                {
                    return SQLHelper.GetLastInsertRowId();
                }
                return 0;
            }
            catch
            {
                return 0;
            }
        }

        /// <summary>
        /// Writes a Recurrence row only when the repeat type maps to a positive value. A
        /// non-repeating event writes nothing and still returns true. A RepeatUntilTime of
        /// DateTime.MinValue is stored as a NULL end date.
        /// </summary>
        private bool UpdateRecurrence(long eventId, ICalendarEvent cEvent)
        {
            try
            {
                int repeatTypeValue = CalendarCommon.GetCalendarEventRepeatTypeValue(cEvent.Repeat);
                if (repeatTypeValue > 0)
                {
                    var frequencyParam = new SqliteParameter("@frequency", repeatTypeValue);
                    var endDateParam = new SqliteParameter("@end_date");
                    if (cEvent.RepeatUntilTime == DateTime.MinValue)
                    {
                        endDateParam.Value = DBNull.Value;
                    }
                    else
                    {
                        endDateParam.Value = IOSUtils.DateTimeTo2001(cEvent.RepeatUntilTime);
                    }
                    var UUIDParam = new SqliteParameter("@UUID", Guid.NewGuid().ToString().ToUpper());
                    var ownerIdParam = new SqliteParameter("@owner_id", eventId);
                    // BiWeekly is written with interval 2; every other repeat type gets 1.
                    var intervalParam = new SqliteParameter("@interval", cEvent.Repeat == CalendarEventRepeatType.BiWeekly ? 2 : 1);
                    int status = SQLHelper.ExecuteNonQuery(INSERT_RECURRENCE, frequencyParam, endDateParam, UUIDParam, ownerIdParam, intervalParam);
                    return status > 0;
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Returns the new Location row id, or 0 on failure. SaveCalendar updates the event's
        /// location_id only for a positive id.
        /// </summary>
        private long UpdateLocation(long eventId, ICalendarEvent cEvent)
        {
            try
            {
                var titleParam = new SqliteParameter("@title", cEvent.Place);
                var itemOwnerIdParam = new SqliteParameter("@item_owner_id", eventId);
                int status = SQLHelper.ExecuteNonQuery(INSERT_LOCATION, titleParam, itemOwnerIdParam);
                if (status > 0)
                {
                    return SQLHelper.GetLastInsertRowId();
                }
                return 0;
            }
            catch
            {
                return 0;
            }
        }

        /// <summary>
        /// Inserts one Alarm row per reminder, converting minutes to seconds, so 15 becomes 900.
        /// The loop keeps going after a failed insert, and the result is true only if every insert
        /// affected a row. No reminders also gives true.
        /// </summary>
        private bool UpdateAlarm(long eventId, ICalendarEvent cEvent)
        {
            try
            {
                bool ret = true;
                if (cEvent.Reminders != null && cEvent.Reminders.Count > 0)
                {
                    foreach (ICalendarReminderItem reminderItem in cEvent.Reminders)
                    {
                        var triggerIntervalParam = new SqliteParameter("@trigger_interval", reminderItem.Minutes * 60);
                        var ownerIdParam = new SqliteParameter("@owner_id",eventId);
                        var UUIDParam = new SqliteParameter("@UUID", Guid.NewGuid().ToString().ToUpper());
                        // The insert column is chosen by iOS major version, mirroring the read
                        // path in GetCalendarReminderList.
                        int status = SQLHelper.ExecuteNonQuery(IOSVersion.Major >= 9 ? INSERT_ALARM_IOS9 : INSERT_ALARM, triggerIntervalParam, ownerIdParam, UUIDParam);
                        ret = ret && (status > 0);
                    }
                }
                return ret;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Writes one OccurrenceCache row per occurrence of a repeating event. For example, Weekly
        /// from March 1 with an until date of March 20 writes rows for March 1, 8 and 15. A type
        /// whose value is 0 writes nothing and returns true.
        /// </summary>
        private bool UpdateOccurrenceCache(long calendarId,long eventId, ICalendarEvent cEvent)
        {
            try
            {
                int repeatTypeValue = CalendarCommon.GetCalendarEventRepeatTypeValue(cEvent.Repeat);
                if (repeatTypeValue == 0)
                    return true;

                DateTime st = cEvent.StartTime;
                DateTime et = cEvent.EndTime;
                // With no RepeatUntilTime, until is DateTime.MinValue, so the do-while writes
                // exactly one row.
                DateTime until = cEvent.Repeat != CalendarEventRepeatType.Never&& cEvent.Repeat != CalendarEventRepeatType.Essentially_Never &&
                    cEvent.RepeatUntilTime != DateTime.MinValue
                                     ? cEvent.RepeatUntilTime.Date
                                     : DateTime.MinValue;
                // Occurrences are capped at two years from today, which bounds the loop for long
                // or far-off until dates.
                if (until > DateTime.Today.AddYears(2))
                    until = DateTime.Today.AddYears(2);

                var eventIdParam = new SqliteParameter("@event_id", eventId);
                var calendarIdParam = new SqliteParameter("@calendar_id", calendarId);
                // occurrence_start_date is always NULL. This parameter and the event and calendar
                // parameters are reused on every iteration, while the date parameters are rebuilt
                // each time.
                var occurrenceStartDate = new SqliteParameter("@occurrence_start_date",DBNull.Value);
                bool ret = true;
                do
                {
                    var dayParam = new SqliteParameter("@day",IOSUtils.DateTimeTo2001(st.Date));
                    var occurrenceDate = new SqliteParameter("@occurrence_date", IOSUtils.DateTimeTo2001(st));
                    var occurrenceEndDate = new SqliteParameter("@occurrence_end_date", IOSUtils.DateTimeTo2001(et));
                    int status = SQLHelper.ExecuteNonQuery(INSERT_OCCURRENCE, eventIdParam, calendarIdParam, occurrenceStartDate, dayParam, occurrenceDate, occurrenceEndDate);
                    ret = ret && (status > 0);
                    bool skip = false;
                    switch (cEvent.Repeat)
                    {
                        case CalendarEventRepeatType.Daily:
                        case CalendarEventRepeatType.Weekday:
                            st = st.AddDays(1);
                            et = et.AddDays(1);
                            break;
                        case CalendarEventRepeatType.Weekly:
                            st = st.AddDays(7);
                            et = et.AddDays(7);
                            break;
                        case CalendarEventRepeatType.BiWeekly:
                            st = st.AddDays(14);
                            et = et.AddDays(14);
                            break;
                        case CalendarEventRepeatType.Monthly:
                            // AddMonths clamps to the end of the month, and later steps continue
                            // from the clamped day: January 31 becomes February 28 (29 in a leap
                            // year), then March 28.
                            st = st.AddMonths(1);
                            et = et.AddMonths(1);
                            break;
                        case CalendarEventRepeatType.Yearly:
                            st = st.AddYears(1);
                            et = et.AddYears(1);
                            break;
                            // Repeat types with no step here stop after the single row already
                            // written.
                            default:
                            skip = true;
                            break;
                    }

                    if (skip) break;
                } while (st.Date <= until.Date);

                return ret;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Closes the connection only if a helper was ever created and its connection is not
        /// already closed. The helper itself is kept.
        /// </summary>
        public void Dispose()
        {
            if (sqlHelper != null && sqlHelper.Connection.State != ConnectionState.Closed)
                sqlHelper.Close();
        }
    }

    /// <summary>
    /// Row shape for SELECT_CALENDAR_ITEM; each field name matches a column or alias of that query.
    /// </summary>
    [global::System.Reflection.Obfuscation]
    class DBCalendarEvent
    {
        public int ID;
        public int calendar_id;
        public string calendarName;
        public string summary;
        public string description;
        public string start_tz;
        /// <summary>
        /// The date columns are doubles because they are passed to IOSUtils.DateTimeFrom2001.
        /// </summary>
        public double start_date;
        public double end_date;
        public int all_day;
        public string url;
        public int birthday_id;
        public int hidden;
        public int has_recurrences;
        public int has_attendees;
        public int priority;
        public double due_date;
        public int due_all_day;
        public double completion_date;

        public string Location;
        public int Frequency;
        public int Interval;
        public double Recurrence_End_Date;
        public int orig_item_id;
        public double orig_date;
        /// <summary>
        /// Count taken from the Recurrence row. A value above 0 with no end date makes
        /// GetCalendarEventList estimate the end with GetRepeatUtilTime.
        /// </summary>
        public int Recurrence_Cout;
        public int weekStart;
        public string specifier;
    }

    /// <summary>
    /// Row shape for the alarm queries. GetCalendarReminderList reads only ID, Owner_Id and
    /// Trigger_interval from it.
    /// </summary>
    [global::System.Reflection.Obfuscation]
    class DBCalendarReminderItem:BaseReminderRecord
    {
        public int ID;
        public double Trigger_Date;
        /// <summary>
        /// Divided by 60 in GetCalendarReminderList to give minutes.
        /// </summary>
        public int Trigger_interval;
        public int Owner_Id;
        public int Disabled;
    }

}
