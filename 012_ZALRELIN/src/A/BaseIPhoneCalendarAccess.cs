/*
 * Translates calendar repeat settings between numeric codes, frequency words and
 * CalendarEventRepeatType, decodes percent-encoded text, and reads and writes an SQLite calendar
 * store through CalendarDB. Reading joins each CalendarItem row with its Location, Recurrence and
 * Calendar rows, turns the stored frequency into a CalendarEventRepeatType through
 * BaseIPhoneCalendarAccess.I, URL-decodes the url column and fills one HSB per row. Writing walks
 * each local calendar, inserts a Calendar row, and for every remote item whose JT equals that
 * calendar's TB inserts CalendarItem, Recurrence, Alarm, OccurrenceCache and Location rows, each
 * keyed by the id returned for the row inserted before it. All database work goes through one
 * lazily created ZKK, which Dispose, DB and EB finish by calling its parameterless I().
 */
using ZALRELIN.Device;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data.SQLite;
using System.Data;
using System.Collections;

namespace A
{  
    /// <summary>
    /// Base iphone 日程访问
    /// </summary>
    public class BaseIPhoneCalendarAccess
    {
        /// <summary>
        /// Name passed to Database.I by the Settings property as the source of its key/value rows.
        /// </summary>
        public const string av = "Calendar.sqlitedb";
        /// <summary>
        /// Name passed to Database.I&lt;ISB&gt; by AB.
        /// </summary>
        public const string aw = "Extras.db";
        /// <summary>
        /// Day tokens accepted by the weekday test in the text overload of I: a lowercased day must
        /// be one of these six entries. 'sun' is not among them, so a five-day list containing it
        /// gives RepeatWeek.
        /// </summary>
        public static string[] ax = new string[]{ 
            "mon", "tue", "wed", "thu", "fri", "sat"
        };

        /// <summary>
        /// 获取日程 重复类型
        /// </summary>
        /// <param name="repeatType"></param>
        /// <returns></returns>
        public static CalendarEventRepeatType I(  int repeatType,  int device = 1 ,  string specifier = "" )
        {
            // Maps the stored numeric frequency: 1 daily, 2 the weekly family, 3 monthly, 4
            // yearly. Zero, negative values and anything above 4 give RepeatOff.
            CalendarEventRepeatType ret = CalendarEventRepeatType.RepeatOff;
            switch(repeatType)                                                                                                              
            {
                case 1:                                                                                             
                    ret = CalendarEventRepeatType.RepeatDay ;
                    break;
                case 2:
                    // For code 2 the device argument wins over the specifier, so device 2 gives
                    // RepeatBiWeek even when the specifier is "BYSETPOS=-1". BB passes the row's
                    // Interval as device, so a weekly row with interval 2 becomes bi-weekly.
                    if ( device == 2 )
                    {
                        ret = CalendarEventRepeatType.RepeatBiWeek;
                    }
                    else if ( specifier == "BYSETPOS=-1" )
                    {
                        // The specifier comparison is exact and case-sensitive; "bysetpos=-1", or
                        // a specifier holding more rules, falls through to RepeatWeek.
                        ret = CalendarEventRepeatType.RepeatWeekOfMonth   ;
                    }
                    else
                        ret = CalendarEventRepeatType.RepeatWeek  ;
                    break;
                case 3:
                    ret = CalendarEventRepeatType.RepeatMonius  ;
                    break;
                case 4:
                    ret = CalendarEventRepeatType.RepeatYear     ;
                    break;
                default:
                    ret = CalendarEventRepeatType.RepeatOff ;
                    break;
            }

            return ret;
        }


        /// <summary>
        /// Maps a text frequency to a repeat type. Null, empty, "none" and unknown values give
        /// RepeatOff. For "weekly", device 2 gives bi-weekly. For device 1, five days that all
        /// appear in ax give RepeatWeekOfMonth, and any other day lists give RepeatWeek. Any other
        /// device leaves RepeatOff.
        /// </summary>
        public static CalendarEventRepeatType I(string repeatType
            , int device = 1
            , string[] repeatDays = null , int[] repeatData = null )
        {
            CalendarEventRepeatType ret = CalendarEventRepeatType.RepeatOff;
            if (!string.IsNullOrEmpty(repeatType))
            {
                // Matching is case-sensitive, so "Daily" or "WEEKLY" fall to the default branch
                // and give RepeatOff.
                switch(repeatType)
                {
                    case "daily":
                        ret = CalendarEventRepeatType.RepeatDay;
                        break;
                    case "weekly":
                        if (device == 2)
                        {
                            ret = CalendarEventRepeatType.RepeatBiWeek;
                        }
                        else if (device == 1)
                        {
                             // 针对日期进行设置判断
                            if (repeatDays !=null && repeatDays.Length ==5  && repeatData != null && repeatData.Length == 5)
                            {
                                // 判断是工作日
                                bool isWorkDay = true;
                                // ax is copied into a list so Contains can be used; the copy is
                                // made on every weekly call that has five days.
                                System.Collections.Generic.List<string> allDays = new System.Collections.Generic.List<string>(ax);
                                foreach(string id in repeatDays)
                                {
                                    // Each day is lowercased before the lookup, so "MON" matches.
                                    // Example: {"Mon","Tue","Wed","Thu","Fri"} with a five-entry
                                    // repeatData gives RepeatWeekOfMonth;
                                    // {"mon","tue","wed","thu","sun"} stops at "sun" and gives
                                    // RepeatWeek. repeatData is only length-checked; its values
                                    // are not read.
                                    if ( !allDays.Contains(id.ToLower()))
                                    {
                                        isWorkDay = false;
                                        break;
                                    }
                                }

                                if (isWorkDay)
                                {
                                    ret = CalendarEventRepeatType.RepeatWeekOfMonth;
                                }
                                else
                                {
                                    ret = CalendarEventRepeatType.RepeatWeek;
                                }

                            }
                            else
                            {
                                // A day list that is null or not exactly five long, or a
                                // repeatData that is null or not five long, gives plain
                                // RepeatWeek.
                                ret = CalendarEventRepeatType.RepeatWeek;
                            }

                        }
                        break;
                    case "monthly":
                        ret = CalendarEventRepeatType.RepeatMonius;
                        break;
                    case "yearly":
                        ret = CalendarEventRepeatType.RepeatYear;
                        break;
                    case "none":
                        ret = CalendarEventRepeatType.RepeatOff;
                        break;
                    default:
                        ret = CalendarEventRepeatType.RepeatOff;
                        break;

                }
            }
            else
            {
                 ret = CalendarEventRepeatType.RepeatOff ;

            }
            return ret;
        }

        /// <summary>
        /// This is the reverse of the code mapping. RepeatBiWeek, RepeatWeek and RepeatWeekOfMonth
        /// all give 2.
        /// </summary>
        public static int I( CalendarEventRepeatType rt)
        {
            // Any value not listed, RepeatOff included, gives 0, which InsertRecurrence and
            // InsertOccurrences take as no repeat and then write no rows.
            int ret = 0;
            switch (rt)
	        {
                case  CalendarEventRepeatType.RepeatDay:
                    ret = 1;
                    break;
                 // The three weekly variants collapse to code 2, so the code alone cannot tell
                 // them apart; InsertRecurrence keeps bi-weekly distinct only through the interval
                 // it writes.
                 case  CalendarEventRepeatType.RepeatBiWeek:
                case CalendarEventRepeatType.RepeatWeek:
                case CalendarEventRepeatType.RepeatWeekOfMonth:
                    ret = 2;
                    break;
                case  CalendarEventRepeatType.RepeatMonius:
                    ret = 3;
                    break;
                case  CalendarEventRepeatType.RepeatYear:
                    ret = 4;
                    break;
                default:
                    ret = 0;
                    break;
	        }

            return ret;
        }


        public static string Z( CalendarEventRepeatType rt)
        {
            string ret = string.Empty;
             switch(rt)
	        {
                case  CalendarEventRepeatType.RepeatDay:
                    ret = "daily";
                    break;
                 case  CalendarEventRepeatType.RepeatBiWeek:
                case CalendarEventRepeatType.RepeatWeek:
                case CalendarEventRepeatType.RepeatWeekOfMonth:
                    ret = "weekly";
                    break;
                case  CalendarEventRepeatType.RepeatMonius:
                    ret = "monthly";
                    break;
                case  CalendarEventRepeatType.RepeatYear:
                    ret = "yearly";
                    break;
                default:
                    ret = string.Empty;
                    break;
	        }

             return ret;
        }

        
        /// <summary>
        /// Returns the value 0 to 15 of one hex digit in either case, and -1 for any other
        /// character; callers test for a negative result. Example: 'c' gives 'c' - 'a' + 10 = 12.
        /// </summary>
        private static int HexToInt(char c)
        {
            if (c >= '0' && c <= '9')
            {
                return c - '0';
            }

            if (c >= 'a' && c <= 'f')
            {
                return c - 'a' + 10;
            }

            if (c >= 'A' && c <= 'F')
            {
                return c - 'A' + 10;
            }

            return -1;
        }

        /// <summary>
        /// Decodes URL-style text: '+' becomes a space, %XX one byte, %uXXXX one UTF-16 char, and
        /// anything else is copied. Byte runs are turned into chars with the given encoding only
        /// when a char is added or the end is reached, so %C3%A9 under UTF-8 decodes as one
        /// character.
        /// </summary>
        public static string I(string s, Encoding encoding)
        {
            if (string.IsNullOrEmpty(s))
            {
                // Null and empty input come back unchanged.
                return s;
            }

            int length = s.Length;
            // Both buffers are sized to the input length, since each byte or char added consumes
            // at least one input character.
            UrlDecodeBuffer helper = new UrlDecodeBuffer(length, encoding);

            for (int i = 0; i < length; i++)
            {
                char ch = s[i];

                // The space is not added here; it goes through the ASCII byte path at the end of
                // the loop like any other narrow character.
                if (ch == '+')
                {
                    ch = ' ';
                }
                else if (ch == '%' && i < length - 2)
                {
                    // The %u form needs four hex digits after "%u". When it is too short, the else
                    // branch reads 'u' as a digit, gets -1 and adds nothing; with a bad digit the
                    // inner test fails. Either way the '%' itself is copied and the following
                    // characters are handled normally.
                    if (s[i + 1] == 'u' && i < length - 5)
                    {
                        int h1 = HexToInt(s[i + 2]);
                        int h2 = HexToInt(s[i + 3]);
                        int h3 = HexToInt(s[i + 4]);
                        int h4 = HexToInt(s[i + 5]);
                        if (h1 >= 0 && h2 >= 0 && h3 >= 0 && h4 >= 0)
                        {
                            // Four nibbles build one UTF-16 unit, e.g. %u00E9 gives 0x00E9; adding
                            // it as a char first flushes pending bytes so output order matches
                            // input order.
                            ch = (char)((h1 << 12) | (h2 << 8) | (h3 << 4) | h4);
                            // Together with the loop's own increment this skips 'u' and the four
                            // digits.
                            i += 5;
                            helper.AddChar(ch);
                            continue;
                        }
                    }
                    else
                    {
                        int h1 = HexToInt(s[i + 1]);
                        int h2 = HexToInt(s[i + 2]);
                        if (h1 >= 0 && h2 >= 0)
                        {
                            // Two nibbles make one byte, e.g. %41 gives 0x41; i += 2 plus the loop
                            // step moves past both digits.
                            byte b = (byte)((h1 << 4) | h2);
                            i += 2;
                            helper.AddByte(b);
                            continue;
                        }
                    }
                }

                // Characters below 0x80 are stored as bytes so they join any pending
                // percent-encoded run and are decoded together with it; wider characters go
                // straight in as chars.
                if ((ch & 0xff80) == 0)
                {
                    helper.AddByte((byte)ch);
                }
                else
                {
                    helper.AddChar(ch);
                }
            }

            return helper.GetString();
        }

        /// <summary>
        /// Collects decoded output as raw bytes and chars, turning each pending byte run into chars
        /// with the encoding before the next char is stored or the string is read.
        /// </summary>
        private class UrlDecodeBuffer
        {
            /// <summary>
            /// Capacity of both arrays, taken from the source length.
            /// </summary>
            private int bufferSize;
            /// <summary>
            /// Created on the first byte only, so input made only of wide or %u characters never
            /// allocates it.
            /// </summary>
            private byte[] byteBuffer;
            private char[] charBuffer;
            private Encoding encoding;

            /// <summary>
            /// Bytes waiting to be decoded; reset to 0 after every flush, so the byte array is
            /// reused from its start.
            /// </summary>
            private int byteCount;
            /// <summary>
            /// Chars already written to charBuffer, which is also where the next flush starts
            /// writing.
            /// </summary>
            private int charCount;

            internal UrlDecodeBuffer(int l, Encoding e)
            {
                bufferSize = l;
                encoding = e;
                charBuffer = new char[l];
            }

            internal void AddByte(byte b)
            {
                if (byteBuffer == null)
                {
                    byteBuffer = new byte[bufferSize];
                }

                byteBuffer[byteCount++] = b;
            }

            internal void AddChar(char ch)
            {
                // Flushing before storing keeps bytes and chars in source order.
                if (byteCount > 0)
                {
                    this.FlushBytes();
                }

                charBuffer[charCount++] = ch;
            }

            private void FlushBytes()
            {
                if (byteCount > 0)
                {
                    // GetChars writes the decoded chars starting at charCount and returns how many
                    // it wrote, so charCount moves past them.
                    charCount += encoding.GetChars(byteBuffer, 0, byteCount, charBuffer, charCount);
                    byteCount = 0;
                }
            }

            internal string GetString()
            {
                // A trailing byte run is decoded before the string is built; an empty buffer gives
                // string.Empty rather than null.
                if (byteCount > 0)
                {
                    FlushBytes();
                }

                if (charCount > 0)
                {
                    return new string(charBuffer, 0, charCount);
                }

                return string.Empty;
            }
        }
    }

    /// <summary>
    /// 基础的日历
    /// </summary>
    public class CalendarDB : QSB, IDisposable
    {        
        /// <summary>
        /// Left joins keep items that have no location, recurrence or calendar, with those columns
        /// null; an item with several Location or Recurrence rows comes back once per combination.
        /// Aliases such as Recurrence_Cout, calendarName and specifier are the names BB reads from
        /// DBCalendarEvent.
        /// </summary>
        private const string EventQuery = "select a.RowId as ID,a.summary,a.description,a.start_tz,a.start_date,a.end_date,a.all_day,a.calendar_id,a.url,a.birthday_id,a.hidden,a.availability, a.has_recurrences,a.has_attendees,a.priority,a.due_date,a.due_all_day,a.completion_date,a.birthday_id, a.orig_item_id,a.orig_date, b.Title as Location,c.Frequency,c.Interval,c.End_date as Recurrence_End_Date,d.title as calendarName,c.count as Recurrence_Cout,c.week_start as weekStart,c.specifier as specifier  from CalendarItem a left join location b on a.ROWID=b.item_owner_id left join Recurrence c on a.ROWID=c.owner_id left join Calendar d on a.calendar_id=d.ROWID";

        /// <summary>
        /// Alarm columns with the owner taken from owner_id.
        /// </summary>
        private const string AlarmQuery = "select ROWID as ID,Trigger_Date,Trigger_interval,Type,Owner_Id,Proximity,Disabled from Alarm";

        /// <summary>
        /// Same alarm columns, with the owner taken from calendaritem_owner_id and aliased to
        /// Owner_Id so one reader type fits both forms.
        /// </summary>
        private const string ItemAlarmQuery = "select ROWID as ID,Trigger_Date,Trigger_interval,Type,calendaritem_owner_id as Owner_Id,Proximity,Disabled from Alarm";

        /// <summary>
        /// Only calendars whose supported_entity_types is 4 or 0 are returned; the store name fills
        /// both accountName and accountType.
        /// </summary>
        private const string CalendarQuery = "select a.ROWID as ID,a.Title,a.Flags,a.supported_entity_types as types,b.name as accountName,b.name as accountType from Calendar a left join Store as b on b.ROWID==a.store_id where (supported_entity_types=4 or supported_entity_types=0)";

        /// <summary>
        /// Eleven statements built by the constructor and handed to Database.I by DB.
        /// </summary>
        private string[] initStatements;

        /// <summary>
        /// Created on first use by the Database property.
        /// </summary>
        private ZKK database;

        #region 插入sql
        /// <summary>
        /// New calendars get store_id 1, flags 0 and supported_entity_types 4, which the filter in
        /// CalendarQuery accepts.
        /// </summary>
        private const string InsertCalendarSql = "INSERT INTO Calendar(store_id,title,flags,supported_entity_types,UUID,color,color_is_display) VALUES(1,@title,0,4,@uuid,'#1BADF8',1)";

        /// <summary>
        /// The row points at its item through item_owner_id; alarm_owner_id is always 0.
        /// </summary>
        private const string InsertLocationSql = "INSERT INTO Location(title,item_owner_id,alarm_owner_id) VALUES(@title,@item_owner_id,0)";

        /// <summary>
        /// week_start is fixed at 7 and count at 0; only frequency, interval, end date, owner and
        /// UUID vary.
        /// </summary>
        private const string InsertRecurrenceSql = "INSERT INTO Recurrence(frequency,interval,week_start,count,end_date,owner_id,UUID)  VALUES(@frequency,@interval,7,0,@end_date,@owner_id,@UUID)";
        private const string InsertAlarmSql = "INSERT INTO Alarm(trigger_interval,type,owner_id,external_id,UUID,proximity,disabled,location_id)  VALUES(@trigger_interval,0,@owner_id,@UUID,@UUID,0,0,0)";
        /// <summary>
        /// Fixed values include location_id 0, start_tz null, hidden 0, entity_type 2 and priority
        /// 0; the remaining columns come from parameters.
        /// </summary>
        private const string InsertCalendarItemSql = "INSERT INTO CalendarItem(summary,location_id,description,start_date,start_tz,end_date,all_day,calendar_id,orig_item_id,organizer_id,self_attendee_id, status,availability,privacy_level,url,sequence_num,birthday_id,modified_properties,external_tracking_status,unique_identifier,hidden, has_recurrences,has_attendees,UUID,entity_type,priority,due_all_day,creation_date) values(@summary,0,@description,@start_date,null,@end_date,@all_day,@calendar_id,0,0,0,0,0,0,@url,0,0,0,0,@unique_identifier,0, @has_recurrences,@has_attendees,@UUID,2,0,@due_all_day,@creation_date)";
        /// <summary>
        /// One row per occurrence, with the day, event, calendar and three date columns taken from
        /// parameters.
        /// </summary>
        private const string InsertOccurrenceSql = "INSERT INTO OccurrenceCache(day,event_id,calendar_id,store_id,occurrence_date,occurrence_start_date,occurrence_end_date)  VALUES(@day,@event_id,@calendar_id,1,@occurrence_date,@occurrence_start_date,@occurrence_end_date)";
        #endregion


        /// <summary>
        /// Its Major value chooses between alarm statement texts in CB and InsertAlarms.
        /// </summary>
        private System.Version version;

        private string databasePath;

        /// <summary>
        /// Key/value cache filled by Settings from the first two columns of each row.
        /// </summary>
        private System.Collections.Generic.Dictionary<string, string> settings;

        /// <summary>
        /// Only stores the version and path; no database work happens until a member first reads
        /// Database.
        /// </summary>
        public CalendarDB(System.Version osVersion, string dbPath)
            : base()
        {
            // Indexes 0 to 9 hold the same query and insert texts as the constants above, in
            // declaration order, and index 10 repeats the calendar query.
            string[] statements = new string[11];
            statements[0] = "select a.RowId as ID,a.summary,a.description,a.start_tz,a.start_date,a.end_date,a.all_day,a.calendar_id,a.url,a.birthday_id,a.hidden,a.availability, a.has_recurrences,a.has_attendees,a.priority,a.due_date,a.due_all_day,a.completion_date,a.birthday_id, a.orig_item_id,a.orig_date, b.Title as Location,c.Frequency,c.Interval,c.End_date as Recurrence_End_Date,d.title as calendarName,c.count as Recurrence_Cout,c.week_start as weekStart,c.specifier as specifier  from CalendarItem a left join location b on a.ROWID=b.item_owner_id left join Recurrence c on a.ROWID=c.owner_id left join Calendar d on a.calendar_id=d.ROWID";
            statements[1] = "select ROWID as ID,Trigger_Date,Trigger_interval,Type,Owner_Id,Proximity,Disabled from Alarm";
            statements[2] = "select ROWID as ID,Trigger_Date,Trigger_interval,Type,calendaritem_owner_id as Owner_Id,Proximity,Disabled from Alarm";
            statements[3] = "select a.ROWID as ID,a.Title,a.Flags,a.supported_entity_types as types,b.name as accountName,b.name as accountType from Calendar a left join Store as b on b.ROWID==a.store_id where (supported_entity_types=4 or supported_entity_types=0)";
            statements[4] = "INSERT INTO Calendar(store_id,title,flags,supported_entity_types,UUID,color,color_is_display) VALUES(1,@title,0,4,@uuid,'#1BADF8',1)";
            statements[5] = "INSERT INTO Location(title,item_owner_id,alarm_owner_id) VALUES(@title,@item_owner_id,0)";
            statements[6] = "INSERT INTO Recurrence(frequency,interval,week_start,count,end_date,owner_id,UUID)  VALUES(@frequency,@interval,7,0,@end_date,@owner_id,@UUID)";
            statements[7] = "INSERT INTO Alarm(trigger_interval,type,owner_id,external_id,UUID,proximity,disabled,location_id)  VALUES(@trigger_interval,0,@owner_id,@UUID,@UUID,0,0,0)";
            statements[8] = "INSERT INTO CalendarItem(summary,location_id,description,start_date,start_tz,end_date,all_day,calendar_id,orig_item_id,organizer_id,self_attendee_id, status,availability,privacy_level,url,sequence_num,birthday_id,modified_properties,external_tracking_status,unique_identifier,hidden, has_recurrences,has_attendees,UUID,entity_type,priority,due_all_day,creation_date) values(@summary,0,@description,@start_date,null,@end_date,@all_day,@calendar_id,0,0,0,0,0,0,@url,0,0,0,0,@unique_identifier,0, @has_recurrences,@has_attendees,@UUID,2,0,@due_all_day,@creation_date)";
            statements[9] = "INSERT INTO OccurrenceCache(day,event_id,calendar_id,store_id,occurrence_date,occurrence_start_date,occurrence_end_date)  VALUES(@day,@event_id,@calendar_id,1,@occurrence_date,@occurrence_start_date,@occurrence_end_date)";
            statements[10] = "select a.ROWID as ID,a.Title,a.Flags,a.supported_entity_types as types,b.name as accountName,b.name as accountType from Calendar a left join Store as b on b.ROWID==a.store_id where (supported_entity_types=4 or supported_entity_types=0)";
            initStatements = statements;
            version = osVersion;
            databasePath = dbPath;
        }

        /// <summary>
        /// The ZKK is built on first access with this.I, the database path, and the same object is
        /// returned afterwards.
        /// </summary>
        private ZKK Database
        {
            get
            {
                if (database == null)
                {
                    database = new ZKK(this.I);
                }

                return database;
            }
        }

        private System.Collections.Generic.Dictionary<string, string> Settings
        {
            get
            {
                // The cache is rebuilt while it is null or empty, so an empty result is fetched
                // again on every access, and a null table leaves Settings returning null.
                if (settings == null || settings.Count == 0)
                {
                    System.Data.DataTable dt = this.Database.I(BaseIPhoneCalendarAccess.av);
                    if (dt != null)
                    {
                        settings = new System.Collections.Generic.Dictionary<string, string>(dt.Rows.Count);
                        System.Data.DataRow dr;
                        foreach (object obj in dt.Rows)
                        {
                            // Each row object passes through OXB.I before its columns are indexed.
                            dr = OXB.I(obj);
                            try
                            {
                                // Column 0 is the key and column 1 the value; a duplicate key
                                // throws inside Add and is swallowed, so the first value for a key
                                // is kept.
                                settings.Add(dr[0].ToString(), dr[1].ToString());
                            }
                            catch
                            {
                            }
                        }
                    }
                }

                return settings;
            }
        }

        public string I
        {
            get
            {
                return this.databasePath;
            }
        }

        public System.Version Z
        {
            get
            {
                return this.version;
            }
        }

        public System.Collections.Generic.IList<ISB> AB()
        {
            // The rows from Database.I<ISB> are returned as they come, with no mapping.
            return this.Database.I<ISB>(BaseIPhoneCalendarAccess.aw);
        }

        public System.Collections.Generic.IList<HSB> BB()
        {
            // Reads every EventQuery row and maps it to an HSB; returns null, not an empty list,
            // when the query gives null or no rows.
            System.Collections.Generic.IList<ZALRELIN.Device.Base.DBCalendarEvent> m_dbCalendarEvents = this.Database.I<ZALRELIN.Device.Base.DBCalendarEvent>(EventQuery);
            if (m_dbCalendarEvents != null && m_dbCalendarEvents.Count > 0)
            {
                System.Collections.Generic.List<HSB> m_calendarEvents = new System.Collections.Generic.List<HSB>(m_dbCalendarEvents.Count);
                ZALRELIN.Device.Base.DBCalendarEvent r;
                foreach (ZALRELIN.Device.Base.DBCalendarEvent query in m_dbCalendarEvents)
                {
                    r = query;
                    HSB m_calendarEvent = new HSB();
                    m_calendarEvent.an = r.ID;
                    HSB m_calendarEvent1 = m_calendarEvent;
                    int num;
                    // Any nonzero all_day counts as an all-day event.
                    if (r.all_day == 0)
                    {
                        num = 0;
                    }
                    else
                    {
                        num = 1;
                    }

                    m_calendarEvent1.al = num != 0;
                    m_calendarEvent.ag = r.calendar_id;
                    m_calendarEvent.DB = r.calendarName;
                    m_calendarEvent.AB = r.description;
                    // Offset and transparency are fixed values, not read from the row.
                    m_calendarEvent.ak = TimeSpan.Zero;
                    m_calendarEvent.am = CalendarEventTransparency.Opaque;
                    // CB takes the description here and is replaced further down by the decoded
                    // url.
                    m_calendarEvent.CB = r.description;
                    m_calendarEvent.BB = r.Location;
                    // 获取到各个数据
                    m_calendarEvent.ad = BaseIPhoneCalendarAccess.I(r.Frequency, r.Interval, r.specifier);
                    m_calendarEvent.ae = r.Interval;
                    if (!string.IsNullOrEmpty(r.start_tz) && !r.start_tz.ToLower().Contains("gmt"))
                    {
                        m_calendarEvent.ab = YNK.CB(r.start_date);
                        m_calendarEvent.ac = YNK.CB(r.end_date);
                        m_calendarEvent.aq = YNK.CB(r.orig_date);
                        m_calendarEvent.af = YNK.CB(r.Recurrence_End_Date);                          

                    }
                    else
                    {
                        m_calendarEvent.ab = YNK.CB(r.start_date);
                        m_calendarEvent.ac = YNK.CB(r.end_date);
                        m_calendarEvent.aq = YNK.CB(r.orig_date);
                        m_calendarEvent.af = YNK.CB(r.Recurrence_End_Date);
                    } 

                    // Status and visibility are fixed, not read from the row.
                    m_calendarEvent.ah = CalendarEventStatus.Confirmed;
                    m_calendarEvent.Z = r.summary;
                    m_calendarEvent.aj = CalendarEventVisibility.Default;
                    // 获取到url
                   m_calendarEvent.CB = BaseIPhoneCalendarAccess.I(r.url, Encoding.UTF8);
                    // Any positive birthday_id marks the event; zero or negative leaves it false.
                    m_calendarEvent.ao = (r.birthday_id <= 0 ? 0 : 1) != 0;
                    m_calendarEvent.ap = r.orig_item_id;
                    m_calendarEvent.ar = r.Recurrence_Cout;
                    // When the row has no recurrence end date (date part equal to
                    // DateTime.MinValue) but a positive count, an end is estimated from the start.
                    // count - 1 steps are added because the first occurrence is the start itself:
                    // daily with count 5 gives start plus 4 days.
                    if (m_calendarEvent.af.Date == DateTime.MinValue && r.Recurrence_Cout > 0  )
                    {
                        m_calendarEvent.af = CalculateRecurrenceEnd( m_calendarEvent.ab,m_calendarEvent.ad , r.Recurrence_Cout -1) ; 
                    }
                    m_calendarEvents.Add(m_calendarEvent);
                }

                return m_calendarEvents;
            }

            return null;
        }

        /// <summary>
        /// 根据频率 重复次数来计算时间
        /// </summary>
        /// <param name="beginDate"></param>
        /// <param name="frequency"></param>
        /// <param name="count"></param>
        /// <returns></returns>
        private DateTime CalculateRecurrenceEnd( DateTime beginDate , CalendarEventRepeatType frequency , int count )
        {
            DateTime dt = beginDate;
            // Steps use fixed lengths in seconds, 86,400 per day, so a month counts as 31 days and
            // a year as 365. Example: monthly, count 2 from 1 January adds 62 days and lands on 4
            // March, or 3 March in a leap year.
            long day_Time = 24 * 3600;

            switch (frequency)
            {
                case CalendarEventRepeatType.RepeatDay:
                // RepeatWeekOfMonth advances by one day per step, like RepeatDay.
                case CalendarEventRepeatType.RepeatWeekOfMonth:
                    dt = dt.AddSeconds( day_Time *count  );
                break ;
                    case CalendarEventRepeatType.RepeatWeek :
                    dt = dt.AddSeconds(day_Time * 7 * count);
                    break;
                case CalendarEventRepeatType.RepeatBiWeek :
                    dt = dt.AddSeconds(day_Time * 14 * count);
                    break;
                case CalendarEventRepeatType.RepeatMonius :
                    dt = dt.AddSeconds(day_Time * 31 * count);
                    break;
                case CalendarEventRepeatType.RepeatYear :
                    dt = dt.AddSeconds(day_Time * 365 * count);
                    break;
                // RepeatOff and any unlisted value return beginDate unchanged.
                default:
                break ;
            }

            return dt;

        }

        public System.Collections.Generic.IList<LSB> CB()
        {
            string sql;
            if (version.Major >= 9)
            {
                sql = ItemAlarmQuery;
            }
            else
            {
                sql = "select ROWID as ID,Trigger_Date,Trigger_interval,Type,calendaritem_owner_id as Owner_Id,Proximity,Disabled from Alarm";
            }

            System.Collections.Generic.IList<ZALRELIN.Device.Base.DBCalendarReminderItem> m_dbReminderItems = this.Database.I<ZALRELIN.Device.Base.DBCalendarReminderItem>(sql);
            if (m_dbReminderItems != null && m_dbReminderItems.Count > 0)
            {
                System.Collections.Generic.List<LSB> m_reminderItems = new System.Collections.Generic.List<LSB>(m_dbReminderItems.Count);
                ZALRELIN.Device.Base.DBCalendarReminderItem m_dbReminderItem;
                using (System.Collections.Generic.IEnumerator<ZALRELIN.Device.Base.DBCalendarReminderItem> enumerator = m_dbReminderItems.GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        m_dbReminderItem = enumerator.Current;
                        LSB m_ReminderItem = new LSB();
                        m_ReminderItem.I = m_dbReminderItem.ID;
                        m_ReminderItem.Z = m_dbReminderItem.Owner_Id;
                        // Dividing by 60 undoes the XD * 60 scaling InsertAlarms applies on write.
                        m_ReminderItem.at = m_dbReminderItem.Trigger_interval / 60;
                        m_reminderItems.Add(m_ReminderItem);
                    }
                }

                return m_reminderItems;
            }

            return null;
        }

        public bool DB()
        {
            try
            {
                // Runs initStatements through Database.I together with NXB.I; a non-negative
                // result gives true and any exception gives false.
                int num = this.Database.I(this.initStatements, NXB.I);
                // The parameterless call runs before the result is tested, so it happens for
                // negative results too, but not when the previous call throws.
                this.Database.I();
                int num1;
                if (num >= 0)
                {
                    num1 = 1;
                }
                else
                {
                    num1 = 0;
                }

                return num1 != 0;
            }
            catch
            {
                return false;
            }
        }

        public bool EB(PYH localCalendars, QYH remoteItems)
        {
           
            try
            {
                // Copying remoteItems into a list lets FindAll run once per local calendar over
                // the same items.
                System.Collections.Generic.List<SYH> m_cibcRemoteCal = new System.Collections.Generic.List<SYH>(remoteItems);
                NYH m_cibcLocalCal;
                using (System.Collections.Generic.IEnumerator<NYH> enumerator = localCalendars.GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        m_cibcLocalCal = enumerator.Current;
                        CalendarFilter filter = new CalendarFilter();
                        // The filter holds the local calendar's TB and compares it with each
                        // item's JT; the new database id tz plays no part in the match.
                        filter.calendarId = ((IIntIdentifiable)m_cibcLocalCal).TB;
                        long tz = this.InsertCalendar(m_cibcLocalCal);
                        // An id of 0 from InsertCalendar skips this calendar and every item
                        // assigned to it.
                        if (tz == 0L)
                        {
                            continue;
                        }

                        System.Collections.Generic.List<SYH> all = m_cibcRemoteCal.FindAll(new System.Predicate<SYH>(filter.Matches));
                        SYH m_cibcRemoteCalendarItem;
                        foreach (SYH cibcRemoteCalendarItem in all)
                        {
                            m_cibcRemoteCalendarItem = cibcRemoteCalendarItem;
                            long num = this.InsertCalendarItem(tz, m_cibcRemoteCalendarItem);
                            // An id of 0 from InsertCalendarItem skips this item's recurrence,
                            // alarm, occurrence and location rows.
                            if (num == 0L)
                            {
                                continue;
                            }

                            // The item id keys each of the following inserts; their results do not
                            // change what EB returns.
                            bool flag = this.InsertRecurrence(num, m_cibcRemoteCalendarItem);
                            this.InsertAlarms(num, m_cibcRemoteCalendarItem);
                            this.InsertOccurrences(tz, num, m_cibcRemoteCalendarItem);
                            long num2 = this.InsertLocation(num, m_cibcRemoteCalendarItem);
                            // Only when InsertLocation returned a value above 0 is one more
                            // OccurrenceCache row written, with that value as day, the item id as
                            // event, calendar 1 and store 1.
                            if (num2 > 0L)
                            {
                                // The SQL is built with string.Format, with YNK.HB of ET in both
                                // the occurrence_date and occurrence_start_date slots and YNK.HB
                                // of FT as the end.
                                DataTable dataTable = this.Database.Z(string.Format("INSERT INTO OccurrenceCache(day,event_id,calendar_id,store_id,occurrence_date,occurrence_start_date,occurrence_end_date)  VALUES({0},{1},1,1,{2},{2},{3})", num2, num, YNK.HB(m_cibcRemoteCalendarItem.ET), YNK.HB(m_cibcRemoteCalendarItem.FT)));
                            }
                        }
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(ex);
                return false;
            }
            finally
            {
                // Runs on success and on exception alike, after the result has been chosen.
                this.Database.I();
            }

        }

        /// <summary>
        /// 插入Calendar
        /// </summary>
        /// <param name="calendar"></param>
        /// <returns></returns>
        private long InsertCalendar(NYH calendar)
        {
            try
            {
                // The title comes from calendar.Title, and a fresh upper-case GUID becomes the
                // UUID.
                SQLiteParameter title = new SQLiteParameter("@title", calendar.Title);
                SQLiteParameter uuid = new SQLiteParameter("@uuid", Guid.NewGuid().ToString().ToUpper());
                int num = Database.I("INSERT INTO Calendar(store_id,title,flags,supported_entity_types,UUID,color,color_is_display) VALUES(1,@title,0,4,@uuid,'#1BADF8',1)", title, uuid);
                // Only a positive result leads to returning Database.I() as the calendar id;
                // anything else, or an exception, gives 0, which EB treats as a skip.
                if (num > 0)
                {
                    return Database.I();
                }

                return 0L;
            }
            catch
            {
                return 0L;
            }
        }

        /// <summary>
        /// 插入CalendarItem
        /// </summary>
        /// <param name="ownerId"></param>
        /// <param name="calanderItem"></param>
        /// <returns></returns>
        private long InsertCalendarItem(long ownerId, SYH calanderItem)
        {
            try
            {
                // Parameter names must match placeholders in the insert text, such as @summary,
                // @description, @url, @start_date, @end_date, @all_day, @calendar_id,
                // @unique_identifier, @has_recurrences, @UUID and @creation_date.
                SQLiteParameter title = new SQLiteParameter("@summary", calanderItem.Title);
                SQLiteParameter item_owner_id = new SQLiteParameter("@item_owner_id", calanderItem.CT);
                SQLiteParameter url = new SQLiteParameter("@url", calanderItem.MH);
                SQLiteParameter end_date = new SQLiteParameter("@end_date", YNK.HB(calanderItem.FT));
                SQLiteParameter description = new SQLiteParameter("@description", calanderItem.CT);
                string allDayName = "@all_day";
                int num;
                // QT true is stored as 1, false as 0.
                if (calanderItem.QT)
                {
                    num = 1;
                }
                else
                {
                    num = 0;
                }

                SQLiteParameter all_day = new SQLiteParameter(allDayName, num);
                SQLiteParameter calendar_id = new SQLiteParameter("@calendar_id", ownerId);
                SQLiteParameter uuid = new SQLiteParameter("@uuid", calanderItem.MH);
                // Two fresh upper-case GUIDs are made: this one for UUID and a second for
                // unique_identifier.
                SQLiteParameter itemUuid = new SQLiteParameter("@UUID", Guid.NewGuid().ToString().ToUpper());
                string hasRecurrencesName = "@has_recurrences";
                int num2;
                // Any repeat type other than RepeatOff stores has_recurrences as 1.
                if (calanderItem.GT != CalendarEventRepeatType.RepeatOff && calanderItem.GT != CalendarEventRepeatType.RepeatOff)
                {
                    num2 = 1;
                }
                else
                {
                    num2 = 0;
                }

                SQLiteParameter has_recurrences = new SQLiteParameter(hasRecurrencesName, num2);
                SQLiteParameter has_attendees = new SQLiteParameter("@has_attendees", System.Data.DbType.AnsiString);
                SQLiteParameter unique_identifier = new SQLiteParameter("@unique_identifier", Guid.NewGuid().ToString().ToUpper());
                SQLiteParameter parameter = new SQLiteParameter("@due_all_day", DbType.AnsiString);
                // The creation date is the local DateTime.Now passed through YNK.HB.
                SQLiteParameter creation_date = new SQLiteParameter("@creation_date", YNK.HB(DateTime.Now));
                SQLiteParameter start_date = new SQLiteParameter("@start_date", YNK.HB(calanderItem.ET));
                int num3 = Database.I("INSERT INTO CalendarItem(summary,location_id,description,start_date,start_tz,end_date,all_day,calendar_id,orig_item_id,organizer_id,self_attendee_id, status,availability,privacy_level,url,sequence_num,birthday_id,modified_properties,external_tracking_status,unique_identifier,hidden, has_recurrences,has_attendees,UUID,entity_type,priority,due_all_day,creation_date) values(@summary,0,@description,@start_date,null,@end_date,@all_day,@calendar_id,0,0,0,0,0,0,@url,0,0,0,0,@unique_identifier,0, @has_recurrences,@has_attendees,@UUID,2,0,@due_all_day,@creation_date)", title, item_owner_id, url, all_day, calendar_id, uuid, itemUuid, has_recurrences, has_attendees, unique_identifier, parameter, creation_date, start_date, end_date, description);
                // A positive result leads to returning Database.I() as the item id; otherwise, or
                // on exception, 0, and EB then skips the item's other rows.
                if (num3 > 0)
                {
                    return Database.I();
                }

                return 0L;
            }
            catch
            {
                return 0L;
            }
        }

        /// <summary>
        /// DB中插入Recurrence
        /// </summary>
        /// <param name="id"></param>
        /// <param name="calanderItem"></param>
        /// <returns></returns>
        private bool InsertRecurrence(long id, SYH calanderItem)
        {
            try
            {
                // Code 0 (RepeatOff or unlisted) writes nothing and still reports success.
                int num = BaseIPhoneCalendarAccess.I(calanderItem.GT);
                if (num > 0)
                {
                    SQLiteParameter frequency = new SQLiteParameter("@frequency", num);
                    SQLiteParameter end_date = new SQLiteParameter("@end_date");
                    // DateTime.MinValue means no end date and is stored as NULL; any other IT goes
                    // through YNK.HB.
                    if (calanderItem.IT == DateTime.MinValue)
                    {
                        end_date.Value = DBNull.Value;
                    }
                    else
                    {
                        end_date.Value = YNK.HB(calanderItem.IT);
                    }

                    SQLiteParameter uUID = new SQLiteParameter("@UUID", Guid.NewGuid().ToString().ToUpper());
                    SQLiteParameter owner_id = new SQLiteParameter("@owner_id", id);
                    string intervalName = "@interval";
                    // Bi-weekly is stored as frequency 2 with interval 2, every other type with
                    // interval 1. BB reverses this by passing the interval as device to I, which
                    // maps code 2 with device 2 back to RepeatBiWeek.
                    int arg = calanderItem.GT == CalendarEventRepeatType.RepeatBiWeek ? 2 : 1;
                    SQLiteParameter interval = new SQLiteParameter(intervalName, arg);
                    int num2 = Database.I("INSERT INTO Recurrence(frequency,interval,week_start,count,end_date,owner_id,UUID)  VALUES(@frequency,@interval,7,0,@end_date,@owner_id,@UUID)", new SQLiteParameter[]
                    {
                        frequency,
                        end_date,
                        uUID,
                        owner_id,
                        interval
                    });
                    // True only when the insert reports a positive result.
                    return (num2 <= 0 ? 0 : 1) != 0;
                }

                return true;
            }
            catch
            {
                // Any exception, including one while building parameters, gives false.
                return false;
            }
        }

        /// <summary>
        /// DB中插入Location
        /// </summary>
        /// <param name="id"></param>
        /// <param name="calanderItem"></param>
        /// <returns></returns>
        private long InsertLocation(long id, SYH calanderItem)
        {
            try
            {
                // The location title comes from DT; the row points at the item through
                // item_owner_id.
                SQLiteParameter title = new SQLiteParameter("@title", calanderItem.DT);
                SQLiteParameter location_id = new SQLiteParameter("@item_owner_id", id);
                int num = Database.I("INSERT INTO Location(title,item_owner_id,alarm_owner_id) VALUES(@title,@item_owner_id,0)", new SQLiteParameter[]
                {
                    title,
                    location_id
                });
                // Returns Database.I() after a positive result, else 0; EB writes its extra
                // OccurrenceCache row only for values above 0.
                if (num > 0)
                {
                    return Database.I();
                }

                return 0L;
            }
            catch
            {
                return 0L;
            }
        }

        private bool InsertAlarms(long ownerId, SYH calanderItem)
        {
            try
            {
                bool flag = true;
                // A null or empty VD writes no rows and returns true.
                if (calanderItem.VD != null)
                {
                    if (calanderItem.VD.Count > 0)
                    {
                        VYH m_cibcRemoteCalendarAlarm;
                        using (System.Collections.Generic.IEnumerator<VYH> enumerator = calanderItem.VD.GetEnumerator())
                        {
                            while (enumerator.MoveNext())
                            {
                                m_cibcRemoteCalendarAlarm = enumerator.Current;
                                // XD is scaled by 60 into a long, so 15 becomes 900; CB divides by
                                // 60 when reading.
                                SQLiteParameter trigger_interval = new SQLiteParameter("@trigger_interval", m_cibcRemoteCalendarAlarm.XD * 60L);
                                SQLiteParameter owner_id = new SQLiteParameter("@owner_id", ownerId);
                                // Each alarm gets its own GUID, used for both external_id and
                                // UUID.
                                SQLiteParameter uUID = new SQLiteParameter("@UUID", Guid.NewGuid().ToString().ToUpper());
                                // Each alarm result is ANDed into the flag. One failed insert
                                // makes the result false, but the remaining alarms are still
                                // inserted.
                                // From version 9 the owner column is calendaritem_owner_id.
                                flag = (flag & (Database.I(version.Major >= 9 ? "INSERT INTO Alarm(trigger_interval,type,calendaritem_owner_id,external_id,UUID,proximity,disabled,location_id)  VALUES(@trigger_interval,0,@owner_id,@UUID,@UUID,0,0,0)" : "INSERT INTO Alarm(trigger_interval,type,owner_id,external_id,UUID,proximity,disabled,location_id)  VALUES(@trigger_interval,0,@owner_id,@UUID,@UUID,0,0,0)", new SQLiteParameter[]
                                {
                                    trigger_interval,
                                    owner_id,
                                    uUID
                                }) > 0));
                            }
                        }
                    }
                }

                return flag;
            }
            catch
            {
                // Alarms inserted before the exception stay in the table.
                return false;
            }
        }

        /// <summary>
        /// DB中插入OccurrenceCache
        /// </summary>
        /// <param name="ownerId"></param>
        /// <param name="modify"></param>
        /// <param name="calanderItem"></param>
        /// <returns></returns>
        private bool InsertOccurrences(long ownerId, long modify, SYH calanderItem)
        {
            try
            {
                // Code 0 means no repeat, so a non-repeating item gets no rows here.
                int entityType = BaseIPhoneCalendarAccess.I(calanderItem.GT);
                if (entityType == 0)
                {
                    return true;
                }

                DateTime start = calanderItem.ET;
                DateTime end = calanderItem.FT;
                DateTime now = DateTime.Now;
                bool result = true;
                // With no recurrence end (IT equal to DateTime.MinValue) the limit starts at
                // MinValue; otherwise it is the date part of IT.
                if (calanderItem.GT == CalendarEventRepeatType.RepeatOff || calanderItem.GT == CalendarEventRepeatType.RepeatOff || calanderItem.IT == DateTime.MinValue)
                {
                    now = DateTime.MinValue;
                }
                else
                {
                    DateTime cibcRecurrenceEndDate = calanderItem.IT;
                    now = cibcRecurrenceEndDate.Date;
                }

                DateTime today = DateTime.Today;
                // Any limit earlier than two years from today is raised to that point. Example: an
                // IT one month away still fills about two years of occurrences, while an IT three
                // years away is kept as it is.
                if (now < today.AddYears(2))
                {
                    today = DateTime.Today;
                    now = today.AddYears(2);
                }

                SQLiteParameter calendar_id = new SQLiteParameter("@calendar_id", modify);
                SQLiteParameter event_id = new SQLiteParameter("@event_id", ownerId);
                SQLiteParameter store_id = new SQLiteParameter("@store_id", DBNull.Value);
                SQLiteParameter occurrence_date;
                SQLiteParameter occurrence_start_date;
                SQLiteParameter occurrence_end_date;
                bool repeat;
                // The first occurrence is written before any test, so at least one row is added;
                // each pass writes the current start/end pair, then moves both by one step of the
                // repeat type.
                do
                {
                    occurrence_date = new SQLiteParameter("@occurrence_date", YNK.HB(start.Date));
                    occurrence_start_date = new SQLiteParameter("@occurrence_start_date", YNK.HB(start));
                    occurrence_end_date = new SQLiteParameter("@occurrence_end_date", YNK.HB(end));
                    // Each insert result is ANDed into result, so one failure makes the method
                    // return false while later occurrences are still written.
                    result = (result & (Database.I("INSERT INTO OccurrenceCache(day,event_id,calendar_id,store_id,occurrence_date,occurrence_start_date,occurrence_end_date)  VALUES(@day,@event_id,@calendar_id,1,@occurrence_date,@occurrence_start_date,@occurrence_end_date)", new SQLiteParameter[]
                    {
                        calendar_id,
                        event_id,
                        store_id,
                        occurrence_date,
                        occurrence_start_date,
                        occurrence_end_date
                    }) > 0));
                    bool flag = false;
                    switch(calanderItem.GT)
                    {
                        case CalendarEventRepeatType.RepeatDay:
                            start = start.AddDays(1.0);
                            end = end.AddDays(1.0);
                            break;
                        case CalendarEventRepeatType.RepeatWeek:
                            start = start.AddDays(7.0);
                            end = end.AddDays(7.0);
                            break;
                        case CalendarEventRepeatType.RepeatBiWeek:
                            start = start.AddDays(14.0);
                            end = end.AddDays(14.0);
                            break;
                        case CalendarEventRepeatType.RepeatMonius:
                            // AddMonths clamps to the last day of the month and the clamped day
                            // carries on: 31 January gives 28 February, then 28 March in a
                            // non-leap year.
                            start = start.AddMonths(1);
                            end = end.AddMonths(1);
                            break;
                        case CalendarEventRepeatType.RepeatYear:
                            start = start.AddYears(1);
                            end = end.AddYears(1);
                            break;
                        default:
                            // RepeatWeekOfMonth has no step here, so it ends the loop after its
                            // single row.
                            flag = true;
                            break;
                    }

                    if (flag)
                    {
                        break;
                    }

                    // MXB.I, given the next start date and the limit date, decides whether another
                    // pass runs.
                    repeat = (MXB.I(start.Date, now.Date));
                }
                while (repeat);
                return result;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// 释放
        /// </summary>
        public void Dispose()
        {
            // The parameterless I() is called only if the ZKK was ever created; the field is not
            // cleared, so a later Database access returns the same object.
            if (this.database != null)
            {
                this.database.I();
            }
        }

        /// <summary>
        /// 按日历ID筛选日程
        /// </summary>
        private sealed class CalendarFilter
        {
            /// <summary>
            /// Set from the local calendar's TB in EB before Matches is used as the FindAll
            /// predicate.
            /// </summary>
            internal long calendarId;

            public CalendarFilter()
            {
            }

            internal bool Matches(SYH yh)
            {
                // Exact equality of JT and calendarId; items whose JT matches no local calendar
                // are never inserted.
                return yh.JT == this.calendarId;
            }
        }
    }

    /// <summary>
    /// A holder of public fields with no logic of its own, deriving from HTB.
    /// </summary>
    public class RSB : HTB
    {
        public int I;

        public string bp;

        public System.DateTime bq;

        public System.TimeSpan br;

        public CallKind bs;

        public int Z;

        public string bt;

        public string AB;

        public bool bu;

    }
}
