/*
 * Reads calendar folders, events and attendees from a SQLite backup database and turns the rows
 * into BB10 item objects. The constructor picks one of two folders under the backup root,
 * preferring the first when its database file exists, and creates ZKK on the resulting path.
 * GetCalendarListAndEvents must run before Folders and Events return anything. It rebuilds both
 * lists, querying events by each folder's account and attendees by each event. Along the way it
 * converts times, busy status, sensitivity and the recurrence rule. The nested row classes receive
 * the query results through ZKK.I.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Diagnostics;
using System.Linq;

namespace A
{
    public class CalendarDB
    {
        private string databaseFolder;

		private ZKK database;
		
		private List<BB10CalendarItem> folders;

		private List<BB10CalendarEventItem> events;

		private VersionKind deviceType;
		
		private string databasePath;
		
        public CalendarDB(string backupRoot, VersionKind deviceType)
        {
            this.deviceType = deviceType;
            this.databaseFolder = Path.Combine(backupRoot, LFC.I(4344));
            this.databasePath = Path.Combine(this.databaseFolder, LFC.I(4423));
            // Only the first candidate folder is checked. The second is taken without checking
            // whether its file exists.
            if (!File.Exists(this.databasePath))
            {
                this.databaseFolder = Path.Combine(backupRoot, LFC.I(4440));
            }
            // The path is rebuilt here so it matches whichever folder was chosen above.
            this.databasePath = Path.Combine(this.databaseFolder, LFC.I(4423));
            // When SOK.BB is false, the same LFC.I substitution is applied to both folder and
            // path. The existence check above ran on the path before this substitution.
            if (!SOK.BB)
            {
                this.databaseFolder = this.databaseFolder.Replace(LFC.I(987), LFC.I(990));
                this.databasePath = this.databasePath.Replace(LFC.I(987), LFC.I(990));
            }
            // ZKK is created once here, and every query below runs on this same instance.
            this.database = new ZKK(this.databasePath);
            this.folders = new List<BB10CalendarItem>();
            this.events = new List<BB10CalendarEventItem>();
        }
        
		private static string FoldersQuery = LFC.I(4547);
		
		private static string EventsQueryBase = LFC.I(4594);

		/// <summary>
		/// Static initializers run in textual order, so EventsQueryBase must stay above this line.
		/// If it were moved below, it would still be null here and the query would be only the
		/// suffix.
		/// </summary>
		private static string EventsQuery = EventsQueryBase + LFC.I(4649);

		private static string AttendeesQueryBase = LFC.I(4696);

		/// <summary>
		/// Same ordering rule as EventsQuery: AttendeesQueryBase must be initialized before this
		/// line.
		/// </summary>
		private static string AttendeesQuery = AttendeesQueryBase + LFC.I(4751);

		/// <summary>
		/// Rebuilds both lists from scratch on each call, so repeated calls replace the previous
		/// results rather than append to them.
		/// </summary>
		public void GetCalendarListAndEvents()
        {
            Trace.WriteLine(LFC.I(4002));
            this.folders = new List<BB10CalendarItem>();
            this.events = new List<BB10CalendarEventItem>();
            // With no database file, both lists stay empty after the log line.
            if (!File.Exists(this.databasePath))
            {
                Trace.WriteLine(LFC.I(4063));
            }
            else
            {
                // Spans the whole folder loop, so the first folder that returns an event id keeps
                // it. CalendarId is still copied from the row's folder_id rather than from that
                // folder.
                HashSet<int> addedEventIds = new HashSet<int>();
                foreach (FolderRow folderRow in this.GetFolders())
                {
                    BB10CalendarItem folder = new BB10CalendarItem();
				    folder.Id = folderRow.id;
				    // Title, account name and account type are fixed LFC.I strings, not the row's
				    // name column.
				    folder.Title = LFC.I(4134);
				    folder.AccountId = folderRow.account_id;
				    folder.AccountName = LFC.I(4157);
				    folder.AccountType = LFC.I(4157);
				    this.folders.Add(folder);
				    // Events are queried by the folder's account id, not its row id, so events
				    // already added for another folder of the same account are skipped.
				    foreach (EventDBItem row in this.GetEvents(folder.AccountId))
				    {
					    if (!addedEventIds.Add(row.id))
					    {
						    continue;
					    }
					    BB10CalendarEventItem calendarEvent = new BB10CalendarEventItem();
					    calendarEvent.AllDay = row.all_day;
					    calendarEvent.CalendarId = row.folder_id;
					    calendarEvent.Notes = string.Empty;
					    calendarEvent.Place = row.location_description;
					    calendarEvent.Description = row.body;
					    calendarEvent.ReminderMinites = row.reminder;
					    // Taken from the raw row times before any local conversion. For example,
					    // 09:00 to 10:30 gives 1 hour 30 minutes.
					    calendarEvent.Duration = new TimeSpan(row.end_time.Subtract(row.start_time).Ticks);
					    // A reminder of -1 (the row default) gives no alarm and leaves
					    // ReminderArray null. A reminder of 15 gives one reminder of 15 minutes
					    // whose Id is the event row id.
					    if (calendarEvent.ReminderMinites >= 0)
					    {
						    calendarEvent.HasAlarm = true;
						    calendarEvent.ReminderArray = new BB10ReminderItem[]
						    {
							    new BB10ReminderItem
							    {
								    Id = row.id,
								    Minutes = calendarEvent.ReminderMinites
							    }
						    };
					    }
					    else
					    {
						    calendarEvent.HasAlarm = false;
					    }
					    // Stored times are UTC; all-day and timed events alike are converted to
					    // local time once.
					    if (calendarEvent.AllDay)
					    {
						    calendarEvent.StartTime = DateTime.SpecifyKind(row.start_time, DateTimeKind.Utc).ToLocalTime();
						    calendarEvent.EndTime = DateTime.SpecifyKind(row.end_time, DateTimeKind.Utc).ToLocalTime();
					    }
					    else
					    {
						    calendarEvent.StartTime = row.start_time.ToLocalTime();
						    calendarEvent.EndTime = row.end_time.ToLocalTime();
					    }
					    calendarEvent.SyncId = row.sync_id;
					    calendarEvent.Title = row.subject;
					    calendarEvent.parentId = row.parent_id;
					    // -1 is the row default, so only events with a parent get parentDateTime.
					    // It is read as UTC and converted to local time.
					    if (row.parent_id != -1)
					    {
						    calendarEvent.parentDateTime = DateTime.SpecifyKind(row.original_start_time, DateTimeKind.Utc).ToLocalTime();
					    }
					    int busy_status = row.busy_status;
					    // busy_status 1 means free, and 2 and 3 both mean busy. Values outside 0
					    // to 3 leave IsBusy and Status at their defaults.
					    if (busy_status != 0)
					    {
						    if (busy_status == 1)
						    {
							    calendarEvent.IsBusy = false;
							    calendarEvent.Status = ZALRELIN.Device.CalendarEventStatus.Free;
						    }
						    else if (busy_status == 2)
						    {
							    calendarEvent.IsBusy = true;
							    calendarEvent.Status = ZALRELIN.Device.CalendarEventStatus.Busy;
						    }
						    else if (busy_status == 3)
						    {
							    calendarEvent.IsBusy = true;
							    calendarEvent.Status = ZALRELIN.Device.CalendarEventStatus.Busy;
						    }
					    }
					    else
					    {
						    calendarEvent.IsBusy = false;
						    calendarEvent.Status = ZALRELIN.Device.CalendarEventStatus.Busy;
					    }
					    if (!string.IsNullOrEmpty(row.rrule))
					    {
						    try
						    {
							    // The rule is split on two separators and read as alternating key
							    // and value tokens. An odd token count throws at parts[i + 1], and
							    // the outer catch then keeps whatever fields were set so far.
							    string[] parts = row.rrule.Split(new string[]
							    {
								    LFC.I(4168),
								    LFC.I(4171)
							    }, StringSplitOptions.RemoveEmptyEntries);
							    Dictionary<string, string> rule = new Dictionary<string, string>();
							    for (int i = 0; i < parts.Length; i += 2)
							    {
								    // Dictionary.Add throws on a repeated key, which also ends
								    // parsing through the outer catch.
								    rule.Add(parts[i], parts[i + 1]);
							    }
							    if (rule.ContainsKey(LFC.I(4174)))
							    {
								    int value = 0;
								    // A failed parse leaves 0 rather than raising an error.
								    int.TryParse(rule[LFC.I(4174)], out value);
								    calendarEvent.Interval = value;
							    }
							    if (rule.ContainsKey(LFC.I(4191)))
							    {
								    int value = 0;
								    int.TryParse(rule[LFC.I(4191)], out value);
								    calendarEvent.RepeatCount = value;
							    }
							    if (rule.ContainsKey(LFC.I(4202)))
							    {
								    string until = rule[LFC.I(4202)];
								    // Accepts only one layout: eight date digits, a marker at
								    // index 8, six time digits at indexes 9 to 14, and an end
								    // marker at index 15 that also ends the string. Year, month
								    // and day come from indexes 0-3, 4-5 and 6-7; hour, minute and
								    // second come from 9-10, 11-12 and 13-14.
								    if (until.Contains(LFC.I(4213)) && until.EndsWith(LFC.I(4216)) && until.IndexOf(LFC.I(4213)) == 8 && until.IndexOf(LFC.I(4216)) == 15)
								    {
									    try
									    {
										    int year = int.Parse(until.Substring(0, 4));
										    int month = int.Parse(until.Substring(4, 2));
										    int day = int.Parse(until.Substring(6, 2));
										    int hour = int.Parse(until.Substring(9, 2));
										    int minute = int.Parse(until.Substring(11, 2));
										    int second = int.Parse(until.Substring(13, 2));
										    // Stored as a UTC DateTime with no local conversion,
										    // unlike the event start and end times.
										    calendarEvent.RepeatEndTime = new DateTime(year, month, day, hour, minute, second, DateTimeKind.Utc);
									    }
									    catch
									    {
									    }
								    }
							    }
							    // The indexer throws when the frequency key is missing. The outer
							    // catch then leaves Repeat at the value it already held.
							    string frequency = rule[LFC.I(4219)];
							    if (frequency == LFC.I(4228))
							    {
								    calendarEvent.Repeat = ZALRELIN.Device.CalendarEventRepeatType.Daily;
							    }
							    else if (frequency == LFC.I(4239))
							    {
								    calendarEvent.Repeat = ZALRELIN.Device.CalendarEventRepeatType.Weekly;
							    }
							    else if (frequency == LFC.I(4252))
							    {
								    calendarEvent.Repeat = ZALRELIN.Device.CalendarEventRepeatType.Monthly;
							    }
							    else if (frequency == LFC.I(4267))
							    {
								    calendarEvent.Repeat = ZALRELIN.Device.CalendarEventRepeatType.Yearly;
							    }
							    else
							    {
								    // Any other frequency value means no repetition.
								    calendarEvent.Repeat = ZALRELIN.Device.CalendarEventRepeatType.None;
							    }
						    }
						    catch
						    {
						    }
					    }
					    else
					    {
						    calendarEvent.Repeat = ZALRELIN.Device.CalendarEventRepeatType.None;
					    }
					    if (calendarEvent.Repeat != ZALRELIN.Device.CalendarEventRepeatType.None)
					    {
						    // The column value is a fallback, used only when the rule itself gave
						    // no end time. For events that do not repeat, it is ignored.
						    if (row.rrule_end_date != DateTime.MinValue && calendarEvent.RepeatEndTime == DateTime.MinValue)
						    {
							    calendarEvent.RepeatEndTime = row.rrule_end_date;
						    }
					    }
					    calendarEvent.Id = row.id;
					    // Sensitivity 2 maps to Private. Every other value, including the default
					    // -1, maps to Public.
					    calendarEvent.Visiblility = ((row.sensitivity != 2) ? ZALRELIN.Device.CalendarEventVisibility.Public : ZALRELIN.Device.CalendarEventVisibility.Private);
					    List<BB10EventAttendeeItem> list = new List<BB10EventAttendeeItem>();
					    // One attendee query runs per event, keyed by the event id.
					    foreach (AttendeeRow attendee in this.GetAttendees(calendarEvent.Id))
					    {
						    list.Add(new BB10EventAttendeeItem
						    {
							    Id = attendee.id,
							    Name = attendee.name,
							    Email = attendee.email
						    });
					    }
					    calendarEvent.AttendeeArray = list.ToArray();
					    // Keeps the source row, which gives access to columns not copied into the
					    // item.
					    calendarEvent.EventDBItem = row;
					    this.events.Add(calendarEvent);
				    }
                }
                Trace.WriteLine(LFC.I(4280));
            }
		}

		private List<FolderRow> GetFolders()
		{
			// Runs the folder query, which takes no parameters.
			return this.database.I<FolderRow>(FoldersQuery);
		}

		private List<EventDBItem> GetEvents(int accountId)
		{
			// Binds accountId under the same parameter name that GetAttendees uses for the event
			// id.
			return this.database.I<EventDBItem>(EventsQuery, new SQLiteParameter[]
			{
				new SQLiteParameter(LFC.I(4337), accountId)
			});
		}

		private List<AttendeeRow> GetAttendees(int eventId)
		{
			return this.database.I<AttendeeRow>(AttendeesQuery, new SQLiteParameter[]
			{
				new SQLiteParameter(LFC.I(4337), eventId)
			});
		}

		public BB10CalendarItem[] Folders
		{
			get
			{
				// Returns a new array on each call. The items inside are the same objects held by
				// the list.
				return this.folders.ToArray();
			}
		}

		public BB10CalendarEventItem[] Events
		{
			get
			{
				return this.events.ToArray();
			}
		}
		
		/// <summary>
		/// Destination type for folder rows. GetCalendarListAndEvents reads only id and account_id
		/// from it.
		/// </summary>
		private class FolderRow
		{
			public int id = -1;

			public int account_id = -1;

			public string name;

			public bool visible;

			public bool read_only;

			public DateTime creation_date = DateTime.MinValue;

			public DateTime modification_date = DateTime.MinValue;

			public int type = -1;

			public int sync_config = -1;

			public string owner_email = string.Empty;
		}
		
		/// <summary>
		/// Destination type for attendee rows. Only id, name and email are copied out.
		/// </summary>
		private class AttendeeRow
		{
			public int id = -1;

			public int event_id = -1;

			public string email = string.Empty;

			public string name = string.Empty;

			public string type = string.Empty;

			public int contact_id = -1;

			public int status = -1;

			public DateTime creation_date = DateTime.MinValue;

			public DateTime modification_date = DateTime.MinValue;
		}
		
		/// <summary>
		/// Public because BB10CalendarEventItem keeps the source row. The conversion treats the -1
		/// and DateTime.MinValue defaults as a missing parent, reminder or rule end date.
		/// </summary>
		public class EventDBItem
		{
			public int id = -1;

			public bool all_day;

			public bool read_only;

			public int sensitivity = -1;

			public string guid = string.Empty;

			public int account_id = -1;

			public int folder_id = -1;

			public int parent_id = -1;

			public string sync_id = string.Empty;

			public DateTime original_start_time = DateTime.MinValue;

			public DateTime modification_date = DateTime.MinValue;

			public DateTime creation_date = DateTime.MinValue;

			public string url = string.Empty;

			public string subject = string.Empty;

			public string location_description = string.Empty;

			public string timezone = string.Empty;

			public DateTime start_time = DateTime.MinValue;

			public DateTime end_time = DateTime.MinValue;

			public string body = string.Empty;

			public int busy_status = -1;

			public int duration = -1;

			public int reminder = -1;

			public int meeting_status = -1;

			public string rrule = string.Empty;

			public DateTime rrule_end_date = DateTime.MinValue;
		}
    }
}
