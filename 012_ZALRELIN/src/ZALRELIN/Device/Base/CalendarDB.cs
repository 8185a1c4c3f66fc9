/*
 * Reads calendars, events and alarms from a device calendar SQLite database, and writes a set of
 * calendars with their events back into it. The reads run fixed SELECT queries whose column
 * aliases match the fields of the row classes, then copy those rows into BaseCalendarEventRecord
 * and BaseReminderItemRecord objects. SaveCalendar inserts each calendar, then each matching event
 * with its recurrence, alarms, occurrence-cache rows and location; each insert uses the new ROWID
 * of the one before it. One lazily created SqliteHelper is shared by all calls, and ClearAll,
 * SaveCalendar and Dispose close it. The device OS major version chooses the alarm owner column.
 */
namespace ZALRELIN.Device.Base {
	using System;


	using System.Collections;
	using System.Collections.Generic;
	using System.Linq;
	using System.Text;
	using System.Data;



	using ZALRELIN.Common;
	using ZALRELIN.Common.Data;
	using Syromex.IOSDatabase.Calendars;

	using System.Data.SQLite;

	using System.Diagnostics.CodeAnalysis;
	using System.Diagnostics;

	#region 数据库表对应实体类

	/// <summary>
	/// Row shape for SELECT_CALENDAR_ITEM, where each field name matches a column alias in that
	/// query. This includes Location, calendarName, Recurrence_Cout and weekStart from the joined
	/// tables. Dates are doubles that GetCalendarEventList converts with DateTimeFrom2001.
	/// </summary>
	[System.Reflection.Obfuscation]
	class DBCalendarEvent
	{
		public int ID;
		public int calendar_id;
		public string calendarName;
		public string summary;
		public string description;
		public string start_tz;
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
		public int Recurrence_Cout;
		public int weekStart;
		public string specifier;
	}
	/// <summary>
	/// Row shape for both alarm queries. The version 9 query aliases calendaritem_owner_id to
	/// Owner_Id, so this one class fits either schema. GetCalendarReminderList divides
	/// Trigger_interval by 60 to get minutes.
	/// </summary>
	[System.Reflection.Obfuscation]
	class DBCalendarReminderItem: BaseReminderItemRecord
	{
		public int ID;
		public double Trigger_Date;
		public int Trigger_interval;
		public int Owner_Id;
		public int Disabled;
	}
	#endregion

	public class CalendarDB : ICalendarDB, IDisposable
	{
		#region const varibles
		/// <summary>
		/// The left joins keep events that have no location, recurrence or calendar row; for those
		/// events the joined columns are NULL.
		/// </summary>
		private const string SELECT_CALENDAR_ITEM=
			"select a.RowId as ID,a.summary,a.description,a.start_tz,a.start_date,a.end_date,a.all_day,a.calendar_id,a.url,a.birthday_id,a.hidden,a.availability, "
			+ "a.has_recurrences,a.has_attendees,a.priority,a.due_date,a.due_all_day,a.completion_date,a.birthday_id, a.orig_item_id,a.orig_date, b.Title as Location,"
			+ "c.Frequency,c.Interval,c.End_date as Recurrence_End_Date,d.title as calendarName,c.count as Recurrence_Cout,c.week_start as weekStart,c.specifier as specifier "
			+ " from CalendarItem a left join location b on a.ROWID=b.item_owner_id "
			+ "left join Recurrence c on a.ROWID=c.owner_id left join Calendar d on a.calendar_id=d.ROWID";

		private const string SELECT_ALARM ="select ROWID as ID,Trigger_Date,Trigger_interval,Type,Owner_Id,Proximity,Disabled from Alarm";

		private const string SELECT_ALART_IOS9 = "select ROWID as ID,Trigger_Date,Trigger_interval,Type,calendaritem_owner_id as Owner_Id,Proximity,Disabled from Alarm";

		/// <summary>
		/// Only calendars whose supported_entity_types is 4 or 0 are listed. INSERT_CALENDAR writes
		/// 4, so calendars created by SaveCalendar are returned here too.
		/// </summary>
		private const string SELECT_CALENDAR = "select a.ROWID as ID,a.Title,a.Flags,a.supported_entity_types as types,b.name as accountName,b.name as accountType "
			+ "from Calendar a left join Store as b on b.ROWID==a.store_id "
			+ "where (supported_entity_types=4 or supported_entity_types=0)";

		/// <summary>
		/// store_id is fixed at 1 and the color is fixed; only the title and a new uppercase GUID
		/// vary between rows.
		/// </summary>
		private const string INSERT_CALENDAR = "INSERT INTO Calendar(store_id,title,flags,supported_entity_types,UUID,color,color_is_display) "
			+"VALUES(1,@title,0,4,@uuid,'#1BADF8',1)";

		private const string INSERT_LOCATION = "INSERT INTO Location(title,item_owner_id,alarm_owner_id) "
			+"VALUES(@title,@item_owner_id,0)";

		private const string INSERT_RECURRENCE = "INSERT INTO Recurrence(frequency,interval,week_start,count,end_date,owner_id,UUID) "
			+" VALUES(@frequency,@interval,7,0,@end_date,@owner_id,@UUID)";

		private const string INSERT_ALARM = "INSERT INTO Alarm(trigger_interval,type,owner_id,external_id,UUID,proximity,disabled,location_id) "
			+" VALUES(@trigger_interval,0,@owner_id,@UUID,@UUID,0,0,0)";

		/// <summary>
		/// Same as INSERT_ALARM. From version 9 the owner column is calendaritem_owner_id.
		/// </summary>
		private const string INSERT_ALARM_IOS9 = "INSERT INTO Alarm(trigger_interval,type,calendaritem_owner_id,external_id,UUID,proximity,disabled,location_id) "
			+" VALUES(@trigger_interval,0,@owner_id,@UUID,@UUID,0,0,0)";

		/// <summary>
		/// location_id is inserted as 0 and start_tz as NULL. SaveCalendar sets location_id later,
		/// once the Location row exists, because that row needs this event's ROWID as its
		/// item_owner_id.
		/// </summary>
		private const string INSERT_EVENT = "INSERT INTO CalendarItem(summary,location_id,description,start_date,start_tz,end_date,all_day,calendar_id,orig_item_id,organizer_id,self_attendee_id, status,"
			+"availability,privacy_level,url,sequence_num,birthday_id,modified_properties,external_tracking_status,unique_identifier,hidden, "
			+ "has_recurrences,has_attendees,UUID,entity_type,priority,due_all_day,creation_date) "
			+ "values(@summary,0,@description,@start_date,null,@end_date,@all_day,@calendar_id,0,0,0,0,0,"
			+ "0,@url,0,0,0,0,@unique_identifier,0, "
			+ "@has_recurrences,@has_attendees,@UUID,2,0,@due_all_day,@creation_date)";

		/// <summary>
		/// store_id is fixed at 1, matching the store that INSERT_CALENDAR uses.
		/// </summary>
		private const string INSERT_OCCURRENCE = "INSERT INTO OccurrenceCache(day,event_id,calendar_id,store_id,occurrence_date,occurrence_start_date,occurrence_end_date) "
			+" VALUES(@day,@event_id,@calendar_id,1,@occurrence_date,@occurrence_start_date,@occurrence_end_date)";
		#endregion

		/// <summary>
		/// Shared connection helper; reach it through SQLHelper so that it is created on first use.
		/// </summary>
		SqliteHelper sqlHelper;

		/// <summary>
		/// Only stores the version and the path; no database is opened until a method touches
		/// SQLHelper.
		/// </summary>
		public CalendarDB(Version IOSVersion,string calendarDBPath) {
			this.osVersion = IOSVersion;
			this.dbPath = calendarDBPath;
		}


		/// <summary>
		/// Creates the helper for DBPath on first access. Close never sets the field back to null,
		/// so later calls reuse the same helper object.
		/// </summary>
		SqliteHelper SQLHelper {
			get {
				if (this.sqlHelper == null) {
					sqlHelper = new SqliteHelper(this.DBPath);
				}
				return this.sqlHelper;
			}
		}

		Dictionary<string,string> _properties;

		/// <summary>
		/// Loads the _SqliteDatabaseProperties key/value table on first use, and again whenever the
		/// cached dictionary is empty. A duplicate key makes Add throw, and the empty catch
		/// swallows it, so the first value wins. If the query returns no table, the previous value
		/// is returned, which may be null.
		/// </summary>
		Dictionary<string,string> Properties {
			get {
				if(this._properties == null||this._properties.Count == 0) {
					DataTable tab = this.SQLHelper.ExecuteDataTable("SELECT key,value FROM _SqliteDatabaseProperties");
					if (tab != null) {
						this._properties = new Dictionary<string,string>(tab.Rows.Count);
						foreach (DataRow row in tab.Rows) {
						try {
							
								this._properties.Add(row[0].ToString(),row[1].ToString());
							} catch { }
						}
					}
				}
				return this._properties;
			}
		}

		private string dbPath;
		public string DBPath {
			get {
				return dbPath;
			}
		}

		private Version osVersion;
		public Version IOSVersion {
			get {
				return this.osVersion;
			}
		}

		public IList<BaseCalendarRecord> GetCalendarList() {
			return SQLHelper.ExecuteDataList<BaseCalendarRecord>(SELECT_CALENDAR);
		}

		/// <summary>
		/// Maps each raw row to a BaseCalendarEventRecord. Fields the schema does not supply get
		/// fixed values: zero duration, opaque, confirmed and default visibility. Returns null, not
		/// an empty list, when the query yields no rows.
		/// </summary>
		public IList<BaseCalendarEventRecord> GetCalendarEventList() {
			IList<DBCalendarEvent> ls = this.SQLHelper.ExecuteDataList<DBCalendarEvent>(SELECT_CALENDAR_ITEM);
			if (ls != null && ls.Count > 0) {
				List<BaseCalendarEventRecord> items = new List<BaseCalendarEventRecord>(ls.Count);
				foreach (DBCalendarEvent dbItem in ls) {
					BaseCalendarEventRecord item = new BaseCalendarEventRecord();
					////the id is int 64 in sqlite. maybe also int 64 on iphone. but we save as int 32.
					item.Id = dbItem.ID;
					item.AllDay = (dbItem.all_day == 0) ? false : true;
					item.CalendarId = dbItem.calendar_id;
					item.CalendarName = dbItem.calendarName;
					item.Description = dbItem.description;
					item.Duration = TimeSpan.Zero;
					item.Transparency = CalendarEventTransparency.Opaque;
					item.Notes = dbItem.description;
					item.Place = dbItem.Location;
					// CalendarCommon derives the repeat type from frequency, interval and
					// specifier together.
					item.Repeat = CalendarCommon.GetCalendarEventRepeatType(dbItem.Frequency, dbItem.Interval,dbItem.specifier);
					item.Interval = dbItem.Interval;
					//ignore start_tz,it is usually null
					if (!string.IsNullOrEmpty(dbItem.start_tz) && !dbItem.start_tz.ToLower().Contains("float")) {
						item.StartTime = dbItem.start_date.DateTimeFrom2001();
						item.EndTime = dbItem.end_date.DateTimeFrom2001();
						item.OriginDate = dbItem.orig_date.DateTimeFrom2001();
						item.RepeatUtilTime = dbItem.Recurrence_End_Date.DateTimeFrom2001();
                    } else {
						item.StartTime = dbItem.start_date.DateTimeFrom2001();
						item.EndTime = dbItem.end_date.DateTimeFrom2001();
						item.OriginDate = dbItem.orig_date.DateTimeFrom2001();
						item.RepeatUtilTime = dbItem.Recurrence_End_Date.DateTimeFrom2001();
					}
					item.Status = CalendarEventStatus.Confirmed;
					item.Title = dbItem.summary;
					item.Visibility = CalendarEventVisibility.Default;
					// Notes ends up as the URL-decoded url column, replacing the description
					// assigned above. UpdateCalendarEvent writes Notes into @url, so the value
					// round-trips through that column.
					item.Notes = CalendarCommon.UrlDecode(dbItem.url,Encoding.UTF8);
					item.IsBirthDayEvent = (dbItem.birthday_id > 0) ? true : false;
					item.OriginID = dbItem.orig_item_id;
					item.RepeatCount = dbItem.Recurrence_Cout;
					// If the end date converts to DateTime.MinValue but a count exists, the end is
					// estimated from the count. Example: count 5 weekly gives the start plus 4
					// weeks, because the first occurrence is the start itself.
					if (item.RepeatUtilTime.Date == DateTime.MinValue && dbItem.Recurrence_Cout > 0) {
						item.RepeatUtilTime = GetRepeatUtilTime(item.StartTime, item.Repeat, dbItem.Recurrence_Cout - 1);
					}
					items.Add(item);
				}
				return items;
			}
			return null;
		}

		/// <summary>
		/// Adds count fixed-length steps, measured in seconds: a day, 7 days, 14 days for WeekDay,
		/// 31 days for Month and 365 days for Year. Custom is stepped as a day, and any other type
		/// returns start unchanged. Example: Month with count 2 adds 2 × 31 × 86400 seconds, which
		/// is 62 days rather than two calendar months.
		/// </summary>
		private DateTime GetRepeatUtilTime(DateTime start, CalendarEventRepeatType type, int count) {
			DateTime res = start;
			const long dayTime = 86400L;
			switch (type) {
				case CalendarEventRepeatType.Custom:
				case CalendarEventRepeatType.Day:
					res = res.AddSeconds(dayTime * count);
					break;
				case CalendarEventRepeatType.Week:
					res = res.AddSeconds(dayTime * 7* count);
					break;
				case CalendarEventRepeatType.WeekDay:
					res = res.AddSeconds(dayTime * 14 * count);
					break;
				case CalendarEventRepeatType.Month:
					res = res.AddSeconds(dayTime * 31 * count);
					break;
				case CalendarEventRepeatType.Year:
					res = res.AddSeconds(dayTime * 365 * count);
					break;
			}
			return res;
		}

		/// <summary>
		/// From version 9 the query reads the owner from calendaritem_owner_id; both queries alias
		/// it to Owner_Id. Returns null when there are no alarms.
		/// </summary>
		public IList<BaseReminderItemRecord> GetCalendarReminderList() {

			string sql;
			if (this.osVersion.Major >= 9) {
				sql = SELECT_ALART_IOS9;
			} else {
				sql = SELECT_ALARM;
			}
			IList<DBCalendarReminderItem> ls = SQLHelper.ExecuteDataList<DBCalendarReminderItem>(sql);
			if (ls != null && ls.Count > 0) {
				List<BaseReminderItemRecord> items = new List<BaseReminderItemRecord>(ls.Count);
				foreach (DBCalendarReminderItem dbItem in ls) {
					BaseReminderItemRecord item = new BaseReminderItemRecord();
					item.id = dbItem.ID;
					item.calendarEventId = dbItem.Owner_Id;
					// Integer division truncates toward zero: -900 seconds gives -15 minutes, and
					// -90 gives -1. UpdateAlarm does the reverse with Minutes * 60.
					item.minutes = dbItem.Trigger_interval / 60;
					items.Add(item);
				}
				return items;
			}
			return null;
		}

		/// <summary>
		/// The statements run in this order: change-tracking tables first, then the data tables,
		/// and the Calendar table last. Calendars whose title contains default or birthday are
		/// kept; SQLite LIKE ignores case for ASCII letters.
		/// </summary>
		string[] CLEARALLSQLS = new String[] { "delete from AlarmChanges", "delete from CalendarItemChanges",
			"delete from RecurrenceChanges",
		"delete from CalendarChanges", "delete from OccurrenceCacheDays",
		"delete from Alarm", "delete from CalendarItem",  "delete from Location",
		"delete from Recurrence",  "delete from OccurrenceCache",
		"delete from Calendar where title not like '%default%' and title not like '%birthday%'"};



		/// <summary>
		/// clear Alarm CalendarItem, Location, Recurrence, OccurrenceCache tables
		/// </summary>
		public bool ClearAll() {
			try {
				// All statements go to the helper in a single call. A result below zero, or an
				// exception, reports failure, and Close runs only when no exception is thrown.
				int r = this.SQLHelper.ExecuteNonQuery(CLEARALLSQLS, null);

				SQLHelper.Close();

				return r >= 0 ? true : false;
			} catch {
				return false;
			}
		}

		/// <summary>
		/// Events are matched to a calendar by that calendar's original id, because each calendar
		/// gets a new ROWID when inserted. An event whose CalendarId matches no calendar is never
		/// written. Events under a calendar id that appears twice are written once per match. The
		/// results of the recurrence, alarm, occurrence and location steps are ignored; only an
		/// exception makes the method return false. The helper is closed whatever the outcome.
		/// </summary>
		public bool SaveCalendar(ICalendarList calendarList, ICalendarEventList calendarEventList) {
			try {
				// The events are copied into a List so FindAll can filter them once per calendar.
				var calendarEventList2 = new List<ICalendarEvent>(calendarEventList);
				foreach (ICalendar calendar in calendarList) {
					long orgigalCalendarId = calendar.Id;
					//save calendar
					long newCalendarId = this.UpdateCalendar(calendar);
					// A zero id means the calendar insert failed, so that calendar's events are
					// skipped.
					if (newCalendarId == 0) { continue; }
					//find the events that belong to this calendar
					var events = calendarEventList2.FindAll(delegate(ICalendarEvent t) {
						return t.CalendarId == orgigalCalendarId;
					});
					foreach (ICalendarEvent cEvent in events) {
						//add calendar event
						long newEventId = this.UpdateCalendarEvent(newCalendarId, cEvent);
						if (newEventId == 0) {
							continue;
						}
						//add recurrence
						this.UpdateRecurrence(newEventId, cEvent);
						//add reminderItem
						this.UpdateAlarm(newEventId, cEvent);
						//add occurrenceCache
						this.UpdateOccurrenceCache(newCalendarId, newEventId,cEvent);
						//add location
						long locationId = this.UpdateLocation(newEventId, cEvent);
						// The event's placeholder location_id of 0 is replaced only when a
						// Location row was actually inserted.
						if (locationId > 0) {
							//update calendarevent location
							this.SQLHelper.ExecuteQuery(string.Format("UPDATE CalendarItem SET location_id={0} WHERE ROWID={1}", locationId, newEventId));
						}

					}

				}
				return true;
			} catch (System.Exception ex) {
				Trace.WriteLine(ex);
				return false;
			} finally {
				SQLHelper.Close();
			}
		}

		/// <summary>
		/// Inserts a calendar row with a fresh uppercase GUID and returns the helper's last insert
		/// row id. Returns 0 when no row was inserted or any exception occurred.
		/// </summary>
		private long UpdateCalendar(ICalendar calendar) {
			try {
				SQLiteParameter title = new SQLiteParameter("@title", calendar.Title);
				SQLiteParameter uuid = new SQLiteParameter("@uuid", System.Guid.NewGuid().ToString().ToUpper());
				int r = this.SQLHelper.ExecuteNonQuery(INSERT_CALENDAR, title, uuid);
				if (r > 0) {
					return this.SQLHelper.GetLastInsertRowId();
				}
				return 0;
			} catch {
				return 0;
			}
		}

		/// <summary>
		/// Inserts one CalendarItem under calendarId and returns its ROWID, or 0 on failure.
		/// has_recurrences is 1 unless Repeat is Null or None. has_attendees and due_all_day are
		/// given only a DbType and no value. Notes is written into the url column.
		/// </summary>
		private long UpdateCalendarEvent(long calendarId, ICalendarEvent cEvent) {
			try {
				SQLiteParameter summary = new SQLiteParameter("@summary", cEvent.Title);
				//"@location_id" put location in another table Location
				SQLiteParameter description = new SQLiteParameter("@description", cEvent.Description);
				SQLiteParameter end_date = new SQLiteParameter("@end_date", cEvent.EndTime.ToEpoch2001());
				SQLiteParameter all_day = new SQLiteParameter("@all_day", cEvent.AllDay ? 1 : 0);
				SQLiteParameter calendar_id = new SQLiteParameter("@calendar_id", calendarId);
				SQLiteParameter url = new SQLiteParameter("@url", cEvent.Notes);
				SQLiteParameter unique_identifier = new SQLiteParameter("@unique_identifier", System.Guid.NewGuid().ToString().ToUpper());
				SQLiteParameter has_recurrences = new SQLiteParameter("@has_recurrences", (cEvent.Repeat != CalendarEventRepeatType.Null && cEvent.Repeat != CalendarEventRepeatType.None) ? 1 : 0);
				SQLiteParameter has_attendees = new SQLiteParameter("@has_attendees", System.Data.DbType.AnsiString);
				SQLiteParameter UUID = new SQLiteParameter("@UUID", System.Guid.NewGuid().ToString().ToUpper());
				SQLiteParameter due_all_day = new SQLiteParameter("@due_all_day", System.Data.DbType.AnsiString);
				SQLiteParameter creation_date = new SQLiteParameter("@creation_date", DateTime.Now.ToEpoch2001());
				SQLiteParameter start_date = new SQLiteParameter("@start_date", cEvent.StartTime.ToEpoch2001());
        
				int r = SQLHelper.ExecuteNonQuery(INSERT_EVENT, summary, description, end_date, all_day, calendar_id,
					url, unique_identifier, has_recurrences, has_attendees, UUID, due_all_day, creation_date, start_date);
				if (r > 0) {
					return this.SQLHelper.GetLastInsertRowId();
				}
				return 0;
			} catch {
				return 0;
			}
		}

		/// <summary>
		/// Writes a Recurrence row only when the mapped frequency is positive; otherwise there is
		/// nothing to store and it returns true. interval is 2 for WeekDay and 1 for every other
		/// type. A RepeatUntilTime of DateTime.MinValue is stored as NULL.
		/// </summary>
		private bool UpdateRecurrence(long eventId, ICalendarEvent cEvent) {
			try {
				int frequency = CalendarCommon.GetCalendarEventRepeatTypeValue(cEvent.Repeat);
				if (frequency > 0) {
					SQLiteParameter frequency2 = new SQLiteParameter("@frequency", frequency);
					SQLiteParameter end_date = new SQLiteParameter("@end_date");
					if (cEvent.RepeatUntilTime == DateTime.MinValue) {
						end_date.Value = DBNull.Value;
					} else {
						end_date.Value = cEvent.RepeatUntilTime.ToEpoch2001();
					}
					SQLiteParameter UUID = new SQLiteParameter("@UUID", System.Guid.NewGuid().ToString().ToUpper());
					SQLiteParameter owner_id = new SQLiteParameter("@owner_id", eventId);
					SQLiteParameter inerval = new SQLiteParameter("@interval", cEvent.Repeat == CalendarEventRepeatType.WeekDay ? 2 : 1);
					int r = this.SQLHelper.ExecuteNonQuery(INSERT_RECURRENCE, frequency2, end_date, UUID, owner_id, inerval);
					return r > 0 ? true : false;
				}
				return true;
			} catch {
				return false;
			}

		}

		/// <summary>
		/// Inserts Place as a Location row owned by eventId and returns its ROWID, or 0 when the
		/// insert fails or throws.
		/// </summary>
		private long UpdateLocation(long eventId, ICalendarEvent cEvent) {
			try {
				SQLiteParameter title = new SQLiteParameter("@title", cEvent.Place);
				SQLiteParameter item_owner_id = new SQLiteParameter("@item_owner_id", eventId);
				int r = this.SQLHelper.ExecuteNonQuery(INSERT_LOCATION, title, item_owner_id);
				if (r > 0) {
					return this.SQLHelper.GetLastInsertRowId();
				}
				return 0;
			} catch {
				return 0;
			}
		}

		/// <summary>
		/// Inserts one Alarm row per reminder, converting minutes to seconds, so 15 becomes 900.
		/// Returns true when there are no reminders. Returns false if any insert affects no rows or
		/// throws; an exception also stops the remaining reminders.
		/// </summary>
		private bool UpdateAlarm(long eventId, ICalendarEvent cEvent) {
			try {
				bool res = true;
				if (cEvent.Reminders != null && cEvent.Reminders.Count > 0) {
					foreach (ICalendarReminderItem reminder in cEvent.Reminders) {
						SQLiteParameter trigger_interval = new SQLiteParameter("@trigger_interval", reminder.Minutes * 60);
						SQLiteParameter owner_id = new SQLiteParameter("@owner_id", eventId);
						SQLiteParameter UUID = new SQLiteParameter("@UUID", System.Guid.NewGuid().ToString().ToUpper());
						// From version 9 the owner column is named calendaritem_owner_id.
						int r = this.SQLHelper.ExecuteNonQuery(this.osVersion.Major >= 9 ? INSERT_ALARM_IOS9 : INSERT_ALARM, trigger_interval, owner_id, UUID);
						res &= (r > 0 ? true : false);
					}
				}
				return res;
			} catch {
				return false;
			}
		}

		/// <summary>
		/// only support 2 years afer
		/// </summary>
		private bool UpdateOccurrenceCache(long calendarId, long eventId, ICalendarEvent cEvent) {
			// Writes one OccurrenceCache row per occurrence from StartTime onward, moving start
			// and end forward together by the repeat step. Because the loop is do-while, the first
			// row is always attempted. When RepeatUntilTime is MinValue the end is MinValue, so
			// only that first row is written. The end is capped at today plus two years. Example:
			// a yearly event with an end date five years ahead gets rows only up to two years from
			// today.
			try {
				int repeatType = CalendarCommon.GetCalendarEventRepeatTypeValue(cEvent.Repeat);
				// A mapped value of 0 means the event does not repeat, so no cache rows are
				// written.
				if (repeatType == 0) {
					return true;
				}

				
				DateTime start = cEvent.StartTime;
				DateTime end = cEvent.EndTime;
				DateTime repeatEndDate = DateTime.Now;
				bool res = true;
				if (cEvent.Repeat == CalendarEventRepeatType.Null
					|| cEvent.Repeat == CalendarEventRepeatType.None
					|| cEvent.RepeatUntilTime == DateTime.MinValue) {
					repeatEndDate = DateTime.MinValue;
				} else {
					repeatEndDate = cEvent.RepeatUntilTime.Date;
				}
				if (repeatEndDate > DateTime.Today.AddYears(2)) {
					repeatEndDate = DateTime.Today.AddYears(2);
				}
				SQLiteParameter event_id = new SQLiteParameter("@event_id", eventId);
				SQLiteParameter calendar_id = new SQLiteParameter("@calendar_id", calendarId);
				// occurrence_start_date is always NULL. The event, calendar and start parameter
				// objects are reused on every pass, while the date parameters are rebuilt each
				// time.
				SQLiteParameter occurrence_start_date = new SQLiteParameter("@occurrence_start_date", DBNull.Value);

				do {
					SQLiteParameter day = new SQLiteParameter("@day", start.Date.ToEpoch2001());
					SQLiteParameter occurrence_date = new SQLiteParameter("@occurrence_date", start.ToEpoch2001());
					SQLiteParameter occurrence_end_date = new SQLiteParameter("@occurrence_end_date", end.ToEpoch2001());
					int r = this.SQLHelper.ExecuteNonQuery(INSERT_OCCURRENCE, event_id, calendar_id, occurrence_start_date, day, occurrence_date, occurrence_end_date);

					res &= (r > 0 ? true : false);

					bool canExit = false;

					switch (cEvent.Repeat) {
						case CalendarEventRepeatType.Day:
							start = start.AddDays(1);
							end = end.AddDays(1);
							break;
						case CalendarEventRepeatType.Week:
							start = start.AddDays(7);
							end = end.AddDays(7);
							break;
						case CalendarEventRepeatType.WeekDay:
							start = start.AddDays(14);
							end = end.AddDays(14);
							break;
						case CalendarEventRepeatType.Month:
							start = start.AddMonths(1);
							end = end.AddMonths(1);
							break;
						case CalendarEventRepeatType.Year:
							start = start.AddYears(1);
							end = end.AddYears(1);
							break;
						// Types without a fixed step in this switch, such as Custom, stop after
						// the first row.
						default:
							canExit = true;
							break;
					}
					if (canExit) {
						break;
					}
				} while (start.Date <= repeatEndDate.Date);
				return res;
			} catch {
				return false;
			}
		}

		/// <summary>
		/// Calls only Close on the shared helper, and only if one was created.
		/// </summary>
		[SuppressMessage("Microsoft.Usage", "CA2213:DisposableFieldsShouldBeDisposed", MessageId = "sqlHelper")]
		public void Dispose() {
			if (this.sqlHelper != null) {
				this.sqlHelper.Close();
			}
		}
	}
}
