using System;
using System.Data.SQLite;
using System.IO;
using Xunit;
using ZALRELIN.Device.BlackBerry;

namespace Tests.Part013
{
    public class CalendarDBTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), "part013-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            SQLiteConnection.ClearAllPools();
            if (Directory.Exists(dir)) Directory.Delete(dir, true);
        }

        // On a computer in New York, an all-day event of 4 March stored as its local midnight in
        // UTC reads back as midnight of 4 March to midnight of 5 March, local time.
        [Fact]
        public void AnAllDayEventKeepsItsDayOutsideUtc()
        {
            string dbFolder = Path.Combine(dir, "S/settings/accounts/1000/sysdata/pim/db");
            Directory.CreateDirectory(dbFolder);
            using (var connection = new SQLiteConnection("Data Source=" + Path.Combine(dbFolder, "1-pim.db")))
            {
                connection.Open();
                using (var command = connection.CreateCommand())
                {
                    command.CommandText = "CREATE TABLE Calendar (id INTEGER, account_id INTEGER);"
                        + "CREATE TABLE CalendarEvent (id INTEGER, all_day INTEGER, folder_id INTEGER, subject TEXT, start_time DATETIME, end_time DATETIME);"
                        + "CREATE TABLE EventAttendee (id INTEGER, event_id INTEGER, name TEXT, email TEXT);"
                        + "INSERT INTO Calendar VALUES (1, 1);"
                        + "INSERT INTO CalendarEvent VALUES (7, 1, 1, 'Holiday', '2015-03-04 05:00:00', '2015-03-05 05:00:00');";
                    command.ExecuteNonQuery();
                }
            }
            string zone = Environment.GetEnvironmentVariable("TZ");
            Environment.SetEnvironmentVariable("TZ", "America/New_York");
            TimeZoneInfo.ClearCachedData();
            try
            {
                CalendarDB db = new CalendarDB(dir, default(VersionKind));
                db.GetCalendarListAndEvents();
                BB10CalendarEventItem holiday = Assert.Single(db.BB10CalendarEventArray);
                Assert.True(holiday.AllDay);
                Assert.Equal(new DateTime(2015, 3, 4), holiday.StartTime);
                Assert.Equal(new DateTime(2015, 3, 5), holiday.EndTime);
            }
            finally
            {
                Environment.SetEnvironmentVariable("TZ", zone);
                TimeZoneInfo.ClearCachedData();
            }
        }
    }
}
