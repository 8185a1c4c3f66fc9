/*
 * Reads reminders from an SQLite calendar database file through SqliteHelper and carries out a few
 * writes on it. GetItems picks a select statement by device version, the helper turns each result
 * row into a RemindersDBItem, and Fill converts that into a BaseIOSReminderRecord, parsing the
 * recurrence specifier along the way. On the write side, UpdateRemindersItem deletes by ROWID,
 * ClearAll wipes reminder items and the non-default lists, and UpdateTableByDataItem writes
 * through SqliteHelperHelper and copies back new row ids. The helper is created in the constructor
 * and released by Dispose or the finalizer.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Globalization;

using ZALRELIN.Common.Data;

namespace ZALRELIN.Device.Base
{
	public class ReminderDB : IReminderDB
	{
		#region SQL语句

		/// <summary>
		/// SelectReminders711 fills address from the location title. SelectReminders712 takes it
		/// from the address column and also returns due_all_day as isallday. SelectReminders9 joins
		/// Alarm on calendaritem_owner_id instead of owner_id. All three add a fixed offset to the
		/// stored date numbers before SQLite's unixepoch and localtime conversion, and group by
		/// ROWID keeps one row per item when the joins fan out.
		/// </summary>
		static class RemindersSql
		{
			public static string SelectReminders711 = @"select distinct c.ROWID as id, c.summary as title, c.description  as description, c.unique_identifier as uid, c.UUID as uuid,  DATETIME(c.creation_date + 978307200, ""unixepoch"", ""localtime"") as createtime, DATETIME(c.last_modified + 978307200, ""unixepoch"", ""localtime"") as modifytime, DATETIME(c.due_date + 978307200, ""unixepoch"", ""localtime"") as duetime, c.has_recurrences as recurrences, c.priority as priority, b.title as listtitle, l.title as addresstitle, l.title as address, r.[interval] as [interval], r.frequency as frequency, r.week_start as week_start, r.specifier as specifier, DATETIME(r.[end_date] + 978307200, 'unixepoch', 'localtime') as endrepeattime from CalendarItem as c left join  Alarm as a on a.owner_id = c.ROWID left join Location as l on a.location_id = l.ROWID left join Calendar as b on c.calendar_id = b.ROWID left join recurrence as r on c.ROWID=r.owner_id where b.[supported_entity_types] = 8 and c.[entity_type] = 3 group by c.[ROWID]";
			public static string SelectReminders712 = @"select distinct c.ROWID as id, c.summary as title, c.description  as description, c.unique_identifier as uid, c.UUID as uuid, DATETIME(c.creation_date + 978307200, ""unixepoch"", ""localtime"") as createtime, DATETIME(c.last_modified + 978307200, ""unixepoch"", ""localtime"") as modifytime, DATETIME(c.due_date + 978307200, ""unixepoch"", ""localtime"") as duetime, c.has_recurrences as recurrences, c.priority as priority, c.due_all_day as isallday,  b.title as listtitle,  l.title as addresstitle, l.address as address, r.[interval] as [interval], r.frequency as frequency, r.week_start as week_start, r.specifier as specifier, DATETIME(r.[end_date] + 978307200, 'unixepoch', 'localtime') as endrepeattime from CalendarItem as c left join  Alarm as a on a.owner_id = c.ROWID left join Location as l on a.location_id = l.ROWID left join Calendar as b on c.calendar_id = b.ROWID  left join recurrence as r on c.ROWID=r.owner_id where b.[supported_entity_types] = 8 and c.[entity_type] = 3 group by c.[ROWID]";
			public static string SelectReminders9 = @"select distinct c.ROWID as id, c.summary as title, c.description as description, c.unique_identifier as uid, c.UUID as uuid, DATETIME(c.creation_date + 978307200, ""unixepoch"", ""localtime"") as createtime, DATETIME(c.last_modified + 978307200, ""unixepoch"", ""localtime"") as modifytime, DATETIME(c.due_date + 978307200, ""unixepoch"", ""localtime"") as duetime, c.has_recurrences as recurrences, c.priority as priority, b.title as listtitle, l.title as addresstitle, l.address as address, r.[interval] as [interval], r.frequency as frequency, r.week_start as week_start, r.specifier as specifier, DATETIME(r.[end_date] + 978307200, 'unixepoch', 'localtime') as endrepeattime from CalendarItem as c left join  Alarm as a on a.calendaritem_owner_id = c.ROWID left join Location as l on a.location_id = l.ROWID left join Calendar as b on c.calendar_id = b.ROWID left join recurrence as r on c.ROWID=r.owner_id where b.[supported_entity_types] = 8 and c.[entity_type] = 3 group by c.[ROWID]";

			/// <summary>
			/// Removes every CalendarItem row with entity_type 3, across all lists.
			/// </summary>
			public static string ClearRemindersItem = @"DELETE FROM CalendarItem where entity_type = 3";
            /// <summary>
            /// Keeps the two lists titled Default and DEFAULT_TASK_CALENDAR_NAME, the same titles
            /// that Fill shows as Reminders.
            /// </summary>
            public static string ClearRemindersList = @"DELETE FROM Calendar where supported_entity_types = 8 and title <> 'Default' and title <> 'DEFAULT_TASK_CALENDAR_NAME'";

			public static string SelectReminderList = @"select ROWID from Calendar where supported_entity_types = 8 and title = @title";
			/// <summary>
			/// New lists always get store_id 1, flags 0 and supported_entity_types 8; title and
			/// UUID come from parameters.
			/// </summary>
			public static string InsertRemindersList = @"insert into Calendar(store_id, title, flags, supported_entity_types, UUID) values(1, @title, 0, 8, @uuid)";

			/// <summary>
			/// entity_type is fixed to 3, both location ids to 0 and can_forward to 1; every other
			/// column comes from a named parameter.
			/// </summary>
			public static string InsertRemindersItem = @"insert into CalendarItem(summary, location_id, client_location_id, description, start_date, end_date, all_day, calendar_id, last_modified, unique_identifier,  has_recurrences, UUID, entity_type, priority, due_date, creation_date, can_forward) values(@title, 0, 0, @description, @starttime, @endtime,  @allday, @reminderlistid, @modifiedtime, @uid, @recurrences, @uuid, 3, @priority, @duetime, @creationtime, 1)";
		}
		#endregion

        /// <summary>
        /// One row of the version-specific select; each field name matches a column alias there.
        /// The isallday column returned by SelectReminders712 has no matching field.
        /// </summary>
        private class RemindersDBItem
        {
            [System.Reflection.Obfuscation] public int id;
            [System.Reflection.Obfuscation] public string title;
            [System.Reflection.Obfuscation] public string description;
            [System.Reflection.Obfuscation] public string uid;
            [System.Reflection.Obfuscation] public string uuid;
            [System.Reflection.Obfuscation] public DateTime createtime;
            [System.Reflection.Obfuscation] public DateTime modifytime;
            [System.Reflection.Obfuscation] public DateTime duetime;
            [System.Reflection.Obfuscation] public bool recurrences;
            [System.Reflection.Obfuscation] public int priority;
            [System.Reflection.Obfuscation] public string listtitle;
            [System.Reflection.Obfuscation] public string addresstitle;
            [System.Reflection.Obfuscation] public string address;
            [System.Reflection.Obfuscation] public int interval;
            [System.Reflection.Obfuscation] public int frequency;
            [System.Reflection.Obfuscation] public int week_start;
            [System.Reflection.Obfuscation] public string specifier;
            [System.Reflection.Obfuscation] public DateTime endrepeattime;
            
            private static Dictionary<string, int> d;

            /// <summary>
            /// Titles Default and DEFAULT_TASK_CALENDAR_NAME, compared without regard to case,
            /// become "Reminders". The interval, frequency and end-repeat values are copied for
            /// every row. repeatdays, repeatweekofmonth and repeatweekday are set only when
            /// recurrences is true and specifier is non-empty.
            /// </summary>
            public void Fill(BaseIOSReminderRecord item)
            {
                item.id = this.id;
                item.uid = this.uid;
                item.modifiedtime = this.modifytime;
                item.creationtime = this.createtime;
                item.duetime = this.duetime;
                item.description = this.description;
                item.location = this.address;
                item.locationtitle = this.addresstitle;
                item.list = this.listtitle;
                if (string.Equals(this.listtitle, "Default", StringComparison.OrdinalIgnoreCase) ||
                    string.Equals(this.listtitle, "DEFAULT_TASK_CALENDAR_NAME", StringComparison.OrdinalIgnoreCase))
                {
                    item.list = "Reminders";
                }
                // Priority, and frequency below, are cast straight to their enums with no range
                // check, so any stored integer passes through.
                item.priority = (ReminderPriorityLevel)this.priority;
                item.title = this.title;
                item.uuid = this.uuid;
                
                item.repeatinterval = this.interval;
                item.repeat = (ReminderRepeatType)this.frequency;
                item.endrepeattime = this.endrepeattime;
                if (this.recurrences)
                {
                    if (!string.IsNullOrEmpty(this.specifier))
                    {
                        var list = new List<int>();
                        // Entries are separated by ';', and each is a two-character tag followed
                        // by its values. Entries of two characters or fewer, and any other tags,
                        // are skipped.
                        var strArray = this.specifier.Split(';');
                        foreach (var str in strArray)
                        {
                            if (str.Length > 2)
                            {
                                var tag = str.Substring(0, 2);
                                var value = str.Substring(2, str.Length - 2);

                                switch (tag)
                                {
                                    case "D=":
                                        var strArray2 = value.Split(',');
                                        foreach (var str3 in strArray2)
                                        {
                                            // A plain day code such as "MO" or "0SU" (leading
                                            // zeros trimmed) adds that DayOfWeek to the list.
                                            // Sunday is 0, so the >= 0 test keeps it.
                                            var dayOfWeek = this.DayOfWeekFromString(str3);
                                            if (dayOfWeek >= 0)
                                            {
                                                list.Add((int)dayOfWeek);
                                            }
                                            else if (str3.Length >= 4)
                                            {
                                                // A code such as "02MO" fails the day lookup,
                                                // because trimming only the leading zero leaves
                                                // "2MO". Its first two characters, "02", give 2 for
                                                // repeatweekofmonth, and "MO" gives Monday. "-1FR"
                                                // gives -1 and Friday. If the last two characters
                                                // are not a day code, the weekday becomes
                                                // (DayOfWeek)(-1). A later code of this form
                                                // overwrites an earlier one, and a non-day code
                                                // shorter than four characters is dropped.
                                                var week = str3.Substring(0, 2);
                                                int num2;
                                                if (int.TryParse(week, NumberStyles.Number, CultureInfo.InvariantCulture, out num2))
                                                    item.repeatweekofmonth = (ReminderRepeatWeekOfMonth)num2;

                                                item.repeatweekday = this.DayOfWeekFromString(str3.Substring(2, 2));

                                            }
                                        }
                                        break;
                                    // O= and M= values are parsed as integers into the same list
                                    // as the weekday numbers, so repeatdays does not keep which
                                    // tag each number came from. Values that fail to parse are
                                    // dropped.
                                    case "O=":
                                        strArray2 = value.Split(',');
                                        foreach (var str3 in strArray2)
                                        {
                                            int num2;
                                            if (int.TryParse(str3, NumberStyles.Number, CultureInfo.InvariantCulture, out num2))
                                            {
                                                list.Add(num2);
                                            }
                                        }
                                        break;
                                    case "M=":
                                        strArray2 = value.Split(',');
                                        foreach (var str3 in strArray2)
                                        {
                                            int num2;
                                            if (int.TryParse(str3, NumberStyles.Number, CultureInfo.InvariantCulture, out num2))
                                            {
                                                list.Add(num2);
                                            }
                                        }
                                        break;
                                }
                            }
                        }
                        // Set even when no entry matched, giving an empty array rather than null.
                        item.repeatdays = list.ToArray();
                    }
                }
            }

            /// <summary>
            /// Matches two-letter day codes after removing leading '0' characters. Anything else
            /// returns (DayOfWeek)(-1), which callers test with &gt;= 0. Matching is
            /// case-sensitive, so "mo" is not Monday.
            /// </summary>
            private DayOfWeek DayOfWeekFromString(string value)
            {
                DayOfWeek day;
                switch (value.TrimStart('0'))
                {
                    case "FR":
                        day = DayOfWeek.Friday;
                        break;

                    case "MO":
                        day = DayOfWeek.Monday;
                        break;

                    case "SA":
                        day = DayOfWeek.Saturday;
                        break;

                    case "SU":
                        day = DayOfWeek.Sunday;
                        break;

                    case "TH":
                        day = DayOfWeek.Thursday;
                        break;

                    case "TU":
                        day = DayOfWeek.Tuesday;
                        break;

                    case "WE":
                        day = DayOfWeek.Wednesday;
                        break;

                    default:
                        day = (DayOfWeek)(-1);
                        break;
                }
                return day;
            }

        };

		#region Construct and Destruct

		/// <summary>
		/// Only stores the path and version and creates the helper with Unix-epoch dates, UTC kind
		/// and WAL journal mode. Whether the file exists is checked later through Exists, not here.
		/// </summary>
		public ReminderDB(string dbPath, Version version)
		{
			this.version = version;
			this.dbPath = dbPath;
			helper = new SqliteHelper(this.dbPath, SQLiteDateFormats.UnixEpoch, DateTimeKind.Utc, SQLiteJournalModeEnum.Wal, SQLiteConnectionFlags.LogCallbackException | SQLiteConnectionFlags.NoBindFunctions);
		}

		/// <summary>
		/// The finalizer goes through the same helper disposal as Dispose().
		/// </summary>
		~ReminderDB()
		{
			Dispose(false);
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// The disposing flag is not consulted; the helper is disposed whenever the field is
		/// non-null.
		/// </summary>
		public void Dispose(bool disposing)
		{
			if (helper != null) 
			{
				helper.Dispose();
			}
		}
		#endregion

		#region Fuctions	
		private int GetMaxPK()
		{
			return helper.ExecuteIntScalar("SELECT max(ROWID) FROM CalendarItem");
		}

        /// <summary>
        /// Counts every entity_type 3 row in CalendarItem without the Calendar join that GetItems
        /// uses, so it can differ from the number of items GetItems returns.
        /// </summary>
        public int GetRemindersCount()
		{
			string select = "select count(*) from CalendarItem where entity_type = 3";
			return helper.ExecuteIntScalar(select);
		}
		
		public IList<BaseIOSReminderRecord> GetItems()
		{
			var remindersList = new List<BaseIOSReminderRecord>();
			// A missing file gives an empty list instead of a query error.
			if (!this.Exists)
				return remindersList;
            // Example: version 7.1.1 uses SelectReminders711, 8.4 uses SelectReminders712, and 9.0
            // or later uses SelectReminders9.
            string select = version < new Version(7, 1, 2) ? RemindersSql.SelectReminders711 : (version < new Version(9, 0)) ? RemindersSql.SelectReminders712 : RemindersSql.SelectReminders9;
			List<RemindersDBItem> list = helper.ExecuteDataList<RemindersDBItem>(select);

			// A null or empty result from the helper leaves the list empty.
			if(list != null && list.Count > 0)
			{
				foreach(var r in list)
				{
					var item = new BaseIOSReminderRecord();
					r.Fill(item);
					remindersList.Add(item);
				}
			}
			
			return remindersList;
		}

        /// <summary>
        /// Acts only on the item state. Deleted removes the row and returns DeleteItem's result.
        /// Modified, New and any other state return 0 without touching the database.
        /// </summary>
        public int UpdateRemindersItem(IReminder item)
        {
            int r = 0;
            switch(item.ItemState)
            {
                case DataItemState.Deleted:
                    return DeleteItem(item);

                case DataItemState.Modified:
                    break;

                case DataItemState.New:
                    break;
            }
            return r;
        }

		/// <summary>
		/// Items are deleted before lists. The helper's results are not checked, and the method
		/// returns 0 in every case.
		/// </summary>
		public int ClearAll()
		{
			// 清空；
			helper.ExecuteNonQuery(RemindersSql.ClearRemindersItem);
            helper.ExecuteNonQuery(RemindersSql.ClearRemindersList);
			return 0;
		}

		public void Commit()
		{
		}
			
		private int DeleteItem(IReminder Item)
		{
            // The entity_type 3 condition stops a ROWID belonging to another kind of CalendarItem
            // from being deleted. The id is passed as a parameter.
            return helper.ExecuteNonQuery("delete from CalendarItem where ROWID=@id and entity_type = 3", new SQLiteParameter("@id", Item.Id));
		}

		private int GetLastInsertRowId()
		{
            // Narrowed from the helper's value with an unchecked cast, so a row id above
            // int.MaxValue would wrap.
            return (int)helper.GetLastInsertRowId();
		}

        /// <summary>
        /// Passes null as the original object.
        /// </summary>
        internal int UpdateTableByDataItem(string tableName, IDataItem dataItem, object currentObj)
        {
            return UpdateTableByDataItem(tableName, dataItem, null, currentObj);
        }

        /// <summary>
        /// Hands the write to SqliteHelperHelper with the item's state and both objects. Only when
        /// it reports rows written and the state is New is the last inserted row id read, and only
        /// items implementing IRWIntIdKeyDataItem receive it as their Id. This must happen before
        /// any other insert on the same helper, or the id read would belong to that later insert.
        /// </summary>
        internal int UpdateTableByDataItem(string tableName, IDataItem dataItem, object originalObj, object currentObj)
        {
            int r = SqliteHelperHelper.UpdateTableByDataItem(helper, tableName, dataItem.ItemState, originalObj, currentObj);
            if (r > 0)
            {
                if (dataItem.ItemState == DataItemState.New)
                {
                    var item = dataItem as IRWIntIdKeyDataItem;
                    if (item != null)
                        item.Id = GetLastInsertRowId();
                }
            }
            return r;
        }

		#endregion

		#region Private props
        protected string dbPath;
        protected Version version;
        protected SqliteHelper helper;
		#endregion

        #region IReminderDB 成员

		/// <summary>
		/// True only when a file is at dbPath. File.Exists also returns false for a null or empty
		/// path.
		/// </summary>
		public bool Exists
		{
			get
			{
				return File.Exists(this.dbPath);
			}
		}

		#endregion
    }
}
