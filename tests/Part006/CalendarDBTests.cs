using System;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using Syromex.IOSDatabase.Calendars;
using Xunit;
using ZALRELIN.Device;
using ZALRELIN.Device.IOS;

namespace Tests.Part006
{
    public class CalendarDBTests : IDisposable
    {
        private readonly string path = Path.Combine(Path.GetTempPath(), "cal006-" + Guid.NewGuid().ToString("N") + ".sqlitedb");

        // The tables and columns the reads select, with two calendars (one of them a reminder
        // list, entity type 2), a daily event counted 5 times in a floating zone, a fixed-zone
        // event with a place, and an alarm 90 s before.
        public CalendarDBTests()
        {
            using (var conn = new SQLiteConnection("Data Source=" + path))
            {
                conn.Open();
                var cmd = conn.CreateCommand();
                cmd.CommandText =
                    "create table Store(name text);" +
                    "create table Calendar(store_id int, title text, flags int, supported_entity_types int);" +
                    "create table CalendarItem(summary text, description text, start_tz text, start_date real, end_date real, all_day int, calendar_id int, url text, birthday_id int, hidden int, availability int, has_recurrences int, has_attendees int, priority int, due_date real, due_all_day int, completion_date real, orig_item_id int, orig_date real);" +
                    "create table Location(title text, item_owner_id int);" +
                    "create table Recurrence(frequency int, interval int, end_date real, count int, week_start int, specifier text, owner_id int);" +
                    "create table Alarm(trigger_date real, trigger_interval int, type int, calendaritem_owner_id int, proximity int, disabled int);" +
                    "insert into Store values('iCloud');" +
                    "insert into Calendar values(1, 'Home', 0, 4);" +
                    "insert into Calendar values(1, 'Reminders', 0, 2);" +
                    "insert into CalendarItem(summary, start_tz, start_date, end_date, all_day, calendar_id, url, birthday_id, orig_item_id) values('Run', '_float', 600000000, 600003600, 0, 1, 'a+b%C3%A9', 0, 0);" +
                    "insert into CalendarItem(summary, start_tz, start_date, end_date, all_day, calendar_id, birthday_id, orig_item_id) values('Meet', 'Europe/Paris', 600000000, 600001800, 0, 1, 3, 0);" +
                    "insert into Recurrence(frequency, interval, count, specifier, owner_id) values(1, 1, 5, '', 1);" +
                    "insert into Location values('Office', 2);" +
                    "insert into Alarm(trigger_interval, type, calendaritem_owner_id) values(-90, 0, 2);";
                cmd.ExecuteNonQuery();
            }
        }

        public void Dispose()
        {
            SQLiteConnection.ClearAllPools();
            File.Delete(path);
        }

        [Fact]
        public void CalendarsEventsAndRemindersAreReadFromTheDatabase()
        {
            using (var db = new CalendarDB(new Version(9, 0), path))
            {
                var calendars = db.GetCalendarList();
                Assert.Equal("Home", Assert.Single(calendars).title);
                Assert.Equal("iCloud", calendars[0].accountName);

                var events = db.GetCalendarEventList();
                Assert.Equal(2, events.Count);
                var run = events.Single(e => e.Title == "Run");
                var meet = events.Single(e => e.Title == "Meet");
                Assert.Equal("Home", run.CalendarName);
                // The notes are the decoded url column.
                Assert.Equal("a b\u00e9", run.Notes);
                // A floating time is local time; a zoned one is taken as UTC as it stands.
                Assert.Equal(IOSUtils.DateTimeFrom2001(600000000).ToUniversalTime(), run.StartTime);
                Assert.Equal(new DateTime(IOSUtils.DateTimeFrom2001(600000000).Ticks, DateTimeKind.Utc), meet.StartTime);
                // Daily five times without an end date ends four days after the start.
                Assert.Equal(CalendarEventRepeatType.Daily, run.Repeat);
                Assert.Equal(run.StartTime.AddDays(4), run.RepeatUtilTime);
                Assert.Equal(CalendarEventRepeatType.None, meet.Repeat);
                Assert.Equal("Office", meet.Place);
                Assert.True(meet.IsBirthDayEvent);

                var reminder = Assert.Single(db.GetCalendarReminderList());
                Assert.Equal(meet.Id, reminder.calendarEventId);
                Assert.Equal(-1, reminder.minutes);
            }
        }
    }
}
