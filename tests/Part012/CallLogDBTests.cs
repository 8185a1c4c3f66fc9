using System;
using System.IO;
using System.Linq;
using Xunit;
using ZALRELIN.Device;
using ZALRELIN.Device.Base;

namespace Tests.Part012
{
    public class CallLogDBTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), "part012-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            System.Data.SQLite.SQLiteConnection.ClearAllPools();
            if (Directory.Exists(dir)) Directory.Delete(dir, true);
        }

        private class Call : BaseCalllog<BaseCalllogRecord>
        {
            public Call(string number, DateTime time, int seconds, CallType type)
            {
                Record.number = number;
                Record.time = time;
                Record.duration = TimeSpan.FromSeconds(seconds);
                Record.calltype = type;
            }

            public override IAsyncTask Save(SyncItemCompletedHandler callback, object userState) { return null; }
        }

        // A phone of version 7 gets a new call history database; calls written to it read back
        // with their kind, number, length and time, and new rows take the next ROWID.
        [Fact]
        public void CallsWrittenToANewDatabaseReadBack()
        {
            string path = Path.Combine(dir, "call_history.db");
            DateTime time = new DateTime(2015, 3, 4, 5, 6, 7, DateTimeKind.Local);
            using (ICallLogDB db = CallLogDB.GetDB(new Version(7, 1), path, true))
            {
                Assert.True(db.Exists);
                Assert.Equal(0, db.GetCallCount());
                var outgoing = new Call("+15550001", time, 95, CallType.Outgoing);
                var cancelled = new Call("+15550002", time.AddMinutes(1), 0, CallType.Cancelled);
                var missed = new Call("+15550003", time.AddMinutes(2), 0, CallType.Missed);
                // Items of a list are new until it is saved.
                var list = new DataItemList<Call, ICallItem> { outgoing, cancelled, missed };
                Assert.Equal(1, db.UpdateCallItem(outgoing, "us"));
                Assert.Equal(1, db.UpdateCallItem(cancelled, "us"));
                Assert.Equal(1, db.UpdateCallItem(missed, "us"));
                Assert.Equal(new[] { 1, 2, 3 }, new[] { outgoing.Id, cancelled.Id, missed.Id });
                db.Commit();

                var items = db.GetItems().OrderBy(r => r.id).ToList();
                Assert.Equal(new[] { CallType.Outgoing, CallType.Cancelled, CallType.Missed }, items.Select(r => r.calltype).ToArray());
                Assert.Equal("+15550001", items[0].number);
                Assert.Equal(TimeSpan.FromSeconds(95), items[0].duration);
                Assert.Equal(time, items[0].time);
            }
        }
    }
}
