/*
 * Reads calendars, events and attendees from a device's PIM SQLite database inside an extracted
 * backup folder and maps them into plain item objects. The constructor resolves the database path
 * and creates the SQLite helper. GetCalendarListAndEvents must then be called to fill the two
 * lists that the array properties expose. Loading walks each Calendar row and runs one event query
 * per calendar and one attendee query per event. Each raw row (the nested DBItem classes) becomes
 * a BB10CalendarItem or BB10CalendarEventItem, with reminders, busy status, visibility and repeat
 * rules decoded on the way.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.SQLite;
using System.IO;
using System.Reflection;
using ZALRELIN.Common.Data;
using ZALRELIN.Common;
using System.Diagnostics;

namespace ZALRELIN.Device.BlackBerry
{
    /// <summary>
    /// Holds the resolved path, the SQLite helper and the two result lists. The lists start empty,
    /// so the properties return empty arrays until GetCalendarListAndEvents has run.
    /// </summary>
    public class CalendarDB
    {
        string dbFolderPath = null;
        SqliteHelper dataHelper = null;

        /// <summary>
        /// Both lists are replaced by new ones on every load, so results of an earlier load are
        /// dropped rather than appended to.
        /// </summary>
        List<BB10CalendarItem> calendarList;
        List<BB10CalendarEventItem> eventList;
        private VersionKind kind;

        string dbPath;

        /// <summary>
        /// Tries the sysdata location first. If its 1-pim.db is missing, it switches to the
        /// _startup_data location without checking that this one exists, which is why loading tests
        /// File.Exists again.
        /// </summary>
        public CalendarDB(string rootFolderPath, VersionKind kind)
        {
            this.kind = kind;
            this.dbFolderPath = Path.Combine(rootFolderPath, "S/settings/accounts/1000/sysdata/pim/db");
            this.dbPath = Path.Combine(dbFolderPath, "1-pim.db");
            if (!File.Exists(dbPath))
            {
                this.dbFolderPath = Path.Combine(rootFolderPath, "S/settings/accounts/1000/_startup_data/sysdata/pim/db");
            }
            // Recomputed after the possible fallback so that dbPath always matches the folder
            // chosen above.
            dbPath = Path.Combine(dbFolderPath, "1-pim.db");

            // When not on Windows, any backslashes in the combined paths, for example from
            // rootFolderPath, become forward slashes before the helper receives the path.
            if (!OSUtils.IsWindows)
            {
                this.dbFolderPath = this.dbFolderPath.Replace("\\", "/");
                this.dbPath = this.dbPath.Replace("\\", "/");
            }
            // The helper is created even when no database file exists; queries are made only after
            // the existence check in GetCalendarListAndEvents.
            dataHelper = new SqliteHelper(this.dbPath);
            this.calendarList = new List<BB10CalendarItem>();
            this.eventList = new List<BB10CalendarEventItem>();
        }

        /// <summary>
        /// Rebuilds both lists from the database in one pass: calendars first, then each calendar's
        /// events with their attendees. A missing file leaves both lists empty and returns without
        /// error. Errors from the helper's queries are not caught here, while errors in repeat-rule
        /// parsing are.
        /// </summary>
        public void GetCalendarListAndEvents()
        {
            Trace.WriteLine("<MT_BB> start load calendar...");

            this.calendarList = new List<BB10CalendarItem>();
            this.eventList = new List<BB10CalendarEventItem>();
            

            // Checked here rather than in the constructor, so a missing database simply yields
            // empty arrays.
            if (!File.Exists(this.dbPath))
            {
                Trace.WriteLine("<MT_BB> calendar db does not exist!");
                return;
            }

            List<CalendarDBItem> calendarDbList = this.QueryCalendarList();
            foreach (CalendarDBItem item in calendarDbList)
            {
                BB10CalendarItem calendar = new BB10CalendarItem();
                calendar.Id = item.id;
                // Every calendar gets this fixed title and Local account strings. The row's name
                // and owner_email columns are not used.
                calendar.Title = "My calendar";
                calendar.AccountId = item.account_id;
                calendar.AccountName = "Local";
                calendar.AccountType = "Local";
                this.calendarList.Add(calendar);

                // Events are selected by the calendar's id, matched against each event's folder_id.
                List<EventDBItem> eventDbList = this.QueryEventsById(calendar.Id);
                foreach (EventDBItem eventDbItem in eventDbList)
                {
                    BB10CalendarEventItem eventItem = new BB10CalendarEventItem();
                    eventItem.AllDay = eventDbItem.all_day;
                    eventItem.CalendarId = eventDbItem.folder_id;
                    eventItem.Notes = String.Empty;
                    eventItem.Place = eventDbItem.location_description;
                    eventItem.Description = eventDbItem.body;
                    eventItem.ReminderMinites = eventDbItem.reminder;
                    // Taken from the raw stored values before any local-time conversion. For
                    // example, a start of 09:00 and an end of 10:30 give 1 h 30 min.
                    eventItem.Duration = new TimeSpan(eventDbItem.end_time.Subtract(eventDbItem.start_time).Ticks);
                    // A reminder of 0 or more counts as an alarm that many minutes ahead. A
                    // negative value, such as the row default of -1, means no alarm and leaves
                    // ReminderArray null, which CalendarEvent checks before reading it.
                    if (eventItem.ReminderMinites >= 0)
                    {
                        eventItem.HasAlarm = true;
                        BB10ReminderItem reminderItem = new BB10ReminderItem();
                        reminderItem.Id = eventItem.Id;
                        reminderItem.Minutes = eventItem.ReminderMinites;

                        eventItem.ReminderArray = new BB10ReminderItem[]{ reminderItem };
                    }
                    else
                    {
                        eventItem.HasAlarm = false;
                    }
                    
                    // Stored times are UTC; all-day and timed events alike are converted to local
                    // time once.
                    if (eventItem.AllDay)
                    {
                        eventItem.StartTime = DateTime.SpecifyKind(eventDbItem.start_time, DateTimeKind.Utc).ToLocalTime();
                        eventItem.EndTime = DateTime.SpecifyKind(eventDbItem.end_time, DateTimeKind.Utc).ToLocalTime();
                    }
                    else
                    {
                        eventItem.StartTime = eventDbItem.start_time.ToLocalTime();
                        eventItem.EndTime = eventDbItem.end_time.ToLocalTime();
                    }
                    eventItem.SyncId = eventDbItem.sync_id;
                    eventItem.Title = eventDbItem.subject;
                    eventItem.parentId = eventDbItem.parent_id;
                    // parent_id stays -1 for a standalone event. Otherwise original_start_time is
                    // read as UTC and converted, and CalendarEvent copies both values into
                    // OriginID and OriginDate.
                    if (eventDbItem.parent_id != -1)
                    {
                        eventItem.parentDateTime = DateTime.SpecifyKind(eventDbItem.original_start_time, DateTimeKind.Utc).ToLocalTime();
                    }

                    // Only values 0 to 3 are mapped. Any other value, including the default -1,
                    // leaves IsBusy false and Status at its enum default.
                    switch (eventDbItem.busy_status)
                    {
                        case 0:
                            eventItem.IsBusy = false;
                            eventItem.Status = CalendarEventStatus.Tentative;
                            break;
                        case 1:
                            eventItem.IsBusy = false;
                            eventItem.Status = CalendarEventStatus.Busy;
                            break;
                        case 2:
                            eventItem.IsBusy = true;
                            eventItem.Status = CalendarEventStatus.Tentative;
                            break;
                        case 3:
                            eventItem.IsBusy = true;
                            eventItem.Status = CalendarEventStatus.Tentative;
                            break;
                    }

                    // A null or empty rule means no repeat. Otherwise the RRULE-style text is
                    // parsed into key/value pairs below.
                    if (!string.IsNullOrEmpty(eventDbItem.rrule))
                    {
                        // The catch below swallows any malformed rule. An odd token count throws
                        // on repeatRules[i + 1], a repeated key throws in Dictionary.Add, and a
                        // missing FREQ throws in the lookup. Fields set before the throw keep
                        // their values, and Repeat keeps its default.
                        try
                        {
                            // Splitting on both '=' and ';' makes keys and values alternate. For
                            // example, FREQ=WEEKLY;INTERVAL=2;COUNT=5 becomes six tokens, paired
                            // as FREQ/WEEKLY, INTERVAL/2 and COUNT/5.
                            String[] repeatRules = eventDbItem.rrule.Split(new String[] { "=", ";" }, StringSplitOptions.RemoveEmptyEntries);
                            Dictionary<string, string> dictRepeatRules = new Dictionary<string, string>();
                            for (int i = 0; i < repeatRules.Length; i += 2)
                            {
                                dictRepeatRules.Add(repeatRules[i], repeatRules[i + 1]);
                            }
                            if (dictRepeatRules.ContainsKey("INTERVAL"))
                            {
                                int parseInt = 0;
                                // TryParse sets its out value to 0 on failure, so a non-numeric
                                // INTERVAL or COUNT ends up as 0.
                                int.TryParse(dictRepeatRules["INTERVAL"], out parseInt);
                                eventItem.Interval = parseInt;
                            }
                            if (dictRepeatRules.ContainsKey("COUNT"))
                            {
                                int parseInt;
                                int.TryParse(dictRepeatRules["COUNT"], out parseInt);
                                eventItem.RepeatCount = parseInt;
                            }
                            if (dictRepeatRules.ContainsKey("UNTIL"))
                            {
                                string repeatUtil = dictRepeatRules["UNTIL"];
                                // UNTIL is accepted only in the compact form: first 'T' at index
                                // 8, first 'Z' at index 15, and ending in 'Z'. Digits 0-3 give the
                                // year, 4-5 the month, 6-7 the day, 9-10 the hour, 11-12 the
                                // minute and 13-14 the second.
                                if ((repeatUtil.Contains("T") && repeatUtil.EndsWith("Z"))
                                    && repeatUtil.IndexOf("T") == 8
                                    && repeatUtil.IndexOf("Z") == 15)
                                {
                                    // Non-digit text or out-of-range values such as month 13 make
                                    // int.Parse or the DateTime constructor throw. This inner
                                    // catch leaves RepeatEndTime unset while FREQ is still read
                                    // below.
                                    try
                                    {
                                        int year = int.Parse(repeatUtil.Substring(0, 4));
                                        int month = int.Parse(repeatUtil.Substring(4, 2));
                                        int day = int.Parse(repeatUtil.Substring(6, 2));
                                        int hour = int.Parse(repeatUtil.Substring(9, 2));
                                        int minute = int.Parse(repeatUtil.Substring(11, 2));
                                        int second = int.Parse(repeatUtil.Substring(13, 2));
                                        // Marked UTC and, unlike StartTime and EndTime, not
                                        // converted to local time.
                                        eventItem.RepeatEndTime = new DateTime(year, month, day, hour, minute, second, DateTimeKind.Utc);
                                    }
                                    catch { }
                                }
                            }
                            // Any FREQ other than the four listed maps to None. MONTHLY always
                            // becomes a repeat on the Nth day of the month, since other keys in
                            // the rule are not read.
                            switch (dictRepeatRules["FREQ"])
                            {
                                case "DAILY":
                                    eventItem.Repeat = CalendarEventRepeatType.Daily;
                                    break;
                                case "WEEKLY":
                                    eventItem.Repeat = CalendarEventRepeatType.Weekly;
                                    break;
                                case "MONTHLY":
                                    eventItem.Repeat = CalendarEventRepeatType.MonthNthDay;
                                    break;
                                case "YEARLY":
                                    eventItem.Repeat = CalendarEventRepeatType.Yearly;
                                    break;
                                default:
                                    eventItem.Repeat = CalendarEventRepeatType.None;
                                    break;
                            }
                        }
                        catch { }
                    }
                    else
                    {
                        eventItem.Repeat = CalendarEventRepeatType.None;
                    }
                    // If no usable UNTIL was found, the rrule_end_date column supplies the end
                    // instead. Both sides use DateTime.MinValue to mean "not set".
                    if (eventItem.Repeat != CalendarEventRepeatType.None)
                    {
                        if (eventDbItem.rrule_end_date != DateTime.MinValue && eventItem.RepeatEndTime == DateTime.MinValue)
                        {
                            eventItem.RepeatEndTime = eventDbItem.rrule_end_date;
                        }
                    }
                    // This id is also the key for the attendee query just below.
                    eventItem.Id = eventDbItem.id;
                    // Only sensitivity 2 is private; every other value, including -1, gives
                    // Public.
                    eventItem.Visiblility = (eventDbItem.sensitivity == 2) ? CalendarEventVisibility.Private : CalendarEventVisibility.Public;

                    List<BB10EventAttendeeItem> attendeeList = new List<BB10EventAttendeeItem>();
                    // One query per event. AttendeeArray is always assigned, possibly empty, so
                    // consumers can iterate it without a null check.
                    List<EventAttendeeDBItem> attendeeDbList = this.QueryAttendeeList(eventItem.Id);
                    foreach (EventAttendeeDBItem attendeeDbItem in attendeeDbList)
                    {
                        BB10EventAttendeeItem attendee = new BB10EventAttendeeItem();
                        attendee.Id = attendeeDbItem.id;
                        attendee.Name = attendeeDbItem.name;
                        attendee.Email = attendeeDbItem.email;
                        attendeeList.Add(attendee);
                    }

                    eventItem.AttendeeArray = attendeeList.ToArray();
                    // The raw row is kept so callers can reach columns that are not mapped, such
                    // as timezone or guid.
                    eventItem.EventDBItem = eventDbItem;
                    this.eventList.Add(eventItem);
                }
            }

            Trace.WriteLine("<MT_BB> end load calendar...");
        }

        /// <summary>
        /// Static initializers run in declaration order, so each base query exists before the
        /// filtered query that appends a WHERE clause to it. Moving a filtered string above its
        /// base would leave it holding only the WHERE clause.
        /// </summary>
        static string GetAllCalendars_10_2_0 = "SELECT * FROM Calendar;";

        static string GetAllEvents_10_2_0 = "SELECT * FROM CalendarEvent";
        static string GetEventsById_10_2_0 = GetAllEvents_10_2_0 + " WHERE folder_id = @id";

        static string GetAllAttendees_10_2_0 = "SELECT * FROM EventAttendee";
        static string GetAttendeesById_10_2_0 = GetAllAttendees_10_2_0 + " WHERE event_id = @id";

        /// <summary>
        /// Returns every Calendar row, with no filter by account, visibility or type.
        /// </summary>
        private List<CalendarDBItem> QueryCalendarList()
        {
            List<CalendarDBItem> calendarList;

            calendarList = dataHelper.ExecuteDataList<CalendarDBItem>(GetAllCalendars_10_2_0);

            return calendarList;
        }

        private List<EventDBItem> QueryEventsById(int calendarId)
        {
            List<EventDBItem> eventList;

            eventList = dataHelper.ExecuteDataList<EventDBItem>(GetEventsById_10_2_0, new SQLiteParameter("@id", calendarId));

            return eventList;
        }

        /// <summary>
        /// Selects the attendee rows whose event_id equals the given event id.
        /// </summary>
        private List<EventAttendeeDBItem> QueryAttendeeList(int eventId)
        {
            List<EventAttendeeDBItem> attendeeList;

            attendeeList = dataHelper.ExecuteDataList<EventAttendeeDBItem>(GetAttendeesById_10_2_0, new SQLiteParameter("@id", eventId));

            return attendeeList;
        }


        #region data structure

        /// <summary>
        /// Raw row shapes. Field names match the column names the queries use, such as folder_id
        /// and event_id. The initializers (-1, empty, DateTime.MinValue) are the "no value" markers
        /// that the loader tests for parent_id, reminder and rrule_end_date.
        /// </summary>
        private class CalendarDBItem
        {
            [Obfuscation()]
            public int id = -1;
            [Obfuscation()]
            public int account_id = -1;
            [Obfuscation()]
            public string name = null;
            [Obfuscation()]
            public bool visible = false;
            [Obfuscation()]
            public bool read_only = false;
            [Obfuscation()]
            public DateTime creation_date = DateTime.MinValue;
            [Obfuscation()]
            public DateTime modification_date = DateTime.MinValue;
            [Obfuscation()]
            public int type = -1;
            [Obfuscation()]
            public int sync_config = -1;
            [Obfuscation()]
            public string owner_email = "";
        };

        private class EventAttendeeDBItem
        {
            [Obfuscation()]
            public int id = -1;
            [Obfuscation()]
            public int event_id = -1;
            [Obfuscation()]
            public string email = "";
            [Obfuscation()]
            public string name = "";
            [Obfuscation()]
            public string type = "";
            [Obfuscation()]
            public int contact_id = -1;
            [Obfuscation()]
            public int status = -1;
            [Obfuscation()]
            public DateTime creation_date = DateTime.MinValue;
            [Obfuscation()]
            public DateTime modification_date = DateTime.MinValue;
        };

        /// <summary>
        /// Public, unlike the other row classes, because BB10CalendarEventItem exposes it through
        /// its EventDBItem field.
        /// </summary>
        public class EventDBItem
        {
            [Obfuscation()]
            public int id = -1;
            [Obfuscation()]
            public bool all_day = false;
            [Obfuscation()]
            public int account_id = -1;
            [Obfuscation()]
            public int folder_id = -1;
            [Obfuscation()]
            public int parent_id = -1;
            [Obfuscation()]
            public string sync_id = "";
            [Obfuscation()]
            public DateTime original_start_time = DateTime.MinValue;
            [Obfuscation()]
            public DateTime modification_date = DateTime.MinValue;
            [Obfuscation()]
            public DateTime creation_date = DateTime.MinValue;
            [Obfuscation()]
            public string url = "";
            [Obfuscation()]
            public string subject = "";
            [Obfuscation()]
            public string location_description = "";
            [Obfuscation()]
            public string timezone = "";
            [Obfuscation()]
            public DateTime start_time = DateTime.MinValue;
            [Obfuscation()]
            public DateTime end_time = DateTime.MinValue;
            [Obfuscation()]
            public bool read_only = false;
            [Obfuscation()]
            public string body = "";
            [Obfuscation()]
            public int busy_status = -1;
            [Obfuscation()]
            public int duration = -1;
            [Obfuscation()]
            public int sensitivity = -1;
            [Obfuscation()]
            public int reminder = -1;
            [Obfuscation()]
            public int meeting_status = -1;
            [Obfuscation()]
            public string rrule = "";
            [Obfuscation()]
            public DateTime rrule_end_date = DateTime.MinValue;
            [Obfuscation()]
            public string guid = "";
        };

        #endregion

        #region items property

        /// <summary>
        /// Each read copies the list into a new array, so callers can't change the stored list,
        /// though the item objects are shared.
        /// </summary>
        public BB10CalendarItem[] BB10CalendarArray { get { return this.calendarList.ToArray(); } }
        public BB10CalendarEventItem[] BB10CalendarEventArray { get { return this.eventList.ToArray(); } }

        #endregion

    }

    /// <summary>
    /// A calendar as built by the loader; Title and the account strings are fixed values rather
    /// than read from the row.
    /// </summary>
    public class BB10CalendarItem : DataRecord
    {
        public int Id;
        public string Title;
        public int AccountId;
        public string AccountName;
        public string AccountType;

        public override string ToString()
        {
            return string.Format("Id: {0}, AccountId: {1}, Title: {2}", this.Id, this.AccountId, this.Title);
        }
    }

    /// <summary>
    /// One alarm, given in minutes before the event; CalendarReminderItem copies both fields into
    /// its record.
    /// </summary>
    public class BB10ReminderItem
    {
        public int Id;
        public int Minutes;
    }
    
    public class BB10EventAttendeeItem : DataRecord
    {
        public int Id;
        public string Name;
        public string Email;

        public override string ToString()
        {
            return string.Format("Id: {0}, Name: {1}, Email: {2}", this.Id, this.Name, this.Email);
        }
    }

    /// <summary>
    /// A flattened event. StartTime, EndTime and parentDateTime hold local times, while a
    /// RepeatEndTime taken from UNTIL is UTC. GetCalendarListAndEvents does not fill CalendarName,
    /// AccountId, AccountName, AccountType or TimeZone.
    /// </summary>
    public class BB10CalendarEventItem : DataRecord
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
        public CalendarEventStatus Status;
        public bool HasAlarm;
        public CalendarEventVisibility Visiblility;
        public TimeSpan Duration;
        public bool AllDay;
        public bool IsBusy;
        /// <summary>
        /// Negative means no alarm; HasAlarm and ReminderArray follow this value.
        /// </summary>
        public int ReminderMinites;
        public BB10ReminderItem[] ReminderArray;
        public BB10EventAttendeeItem[] AttendeeArray;
        public CalendarEventRepeatType Repeat;
        public DateTime RepeatEndTime;
        public int RepeatCount;

        public CalendarDB.EventDBItem EventDBItem = null;

        public int parentId;
        public DateTime parentDateTime;

        public override string ToString()
        {
            return string.Format("Id:{0}, CalendarId:{1}, Title:{2}, Place:{3}, Notes:{4}", this.Id, this.CalendarId, this.Title, this.Place, this.Notes);
        }
    }
}
