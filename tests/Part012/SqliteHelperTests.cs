using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using Xunit;
using ZALRELIN.Common.Data;
using ZALRELIN.Device;

namespace Tests.Part012
{
    public class SqliteHelperTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), "part012-" + Guid.NewGuid().ToString("N"));

        public SqliteHelperTests() { Directory.CreateDirectory(dir); }

        public void Dispose() { Directory.Delete(dir, true); }

        private enum Kind { None, Voice = 2 }

        private class Row
        {
            public int id;
            public string title;
            public Kind kind;
            public DateTime added;
        }

        [Fact]
        public void RowsComeBackAsObjectsWithEpochDatesAndEnums()
        {
            using (var helper = new SqliteHelper(Path.Combine(dir, "a.db"), SQLiteDateFormats.UnixEpoch, DateTimeKind.Utc))
            {
                helper.ExecuteNonQuery("create table t (ROWID integer primary key, title text, kind int, date int)");
                helper.ExecuteNonQuery("insert into t (title, kind, date) values (@t, @k, @d)",
                    new SQLiteParameter("@t", "one"), new SQLiteParameter("@k", 2), new SQLiteParameter("@d", 86400));
                Assert.Equal(1, helper.GetLastInsertRowId());
                helper.ExecuteNonQuery("insert into t (title) values (null)");

                List<Row> rows = helper.ExecuteDataList<Row>("select ROWID as id, title, kind, date as added from t order by ROWID");
                Assert.Equal(2, rows.Count);
                Assert.Equal("one", rows[0].title);
                Assert.Equal(Kind.Voice, rows[0].kind);
                Assert.Equal(new DateTime(1970, 1, 2, 0, 0, 0, DateTimeKind.Utc), rows[0].added);
                Assert.Null(rows[1].title);
                Assert.Equal(new List<int> { 1, 2 }, helper.ExecuteDataList<int>("select ROWID from t order by ROWID"));
                Assert.True(helper.TableExists("t"));
            }
        }

        [Fact]
        public void FailedTransactionKeepsNothing()
        {
            using (var helper = new SqliteHelper(Path.Combine(dir, "b.db")))
            {
                helper.ExecuteNonQuery("create table t (v int not null)");
                bool done = helper.ExecuteTransaction(new[] { "insert into t values (@v)", "insert into t values (@v)" },
                    new[] { new[] { new SQLiteParameter("@v", 1) }, new[] { new SQLiteParameter("@v", DBNull.Value) } });
                Assert.False(done);
                Assert.Equal(0, helper.ExecuteIntScalar("select count(*) from t"));
            }
        }
    

        private class CallRow
        {
            public int ROWID;
            public string address;
            public long duration;
        }

        [Fact]
        public void DataItemsAreInsertedAndUpdatedThroughTheTableAdapter()
        {
            using (var helper = new SqliteHelper(Path.Combine(dir, "c.db")))
            {
                helper.ExecuteNonQuery("create table call (ROWID integer primary key autoincrement, address text, duration int)");
                var added = new CallRow { address = "123", duration = 5 };
                Assert.Equal(1, helper.UpdateTableByDataItem("call", DataItemState.Added, added));
                Assert.Equal(1, helper.GetLastInsertRowId());
                // A second new row is written too, and each object gets the key it was given.
                var second = new CallRow { address = "789", duration = 1 };
                Assert.Equal(1, helper.UpdateTableByDataItem("call", DataItemState.Added, second));
                Assert.Equal(new[] { 1, 2 }, new[] { added.ROWID, second.ROWID });

                var original = new CallRow { ROWID = 1, address = "123", duration = 5 };
                var current = new CallRow { ROWID = 1, address = "456", duration = 9 };
                Assert.Equal(1, helper.UpdateTableByDataItem("call", DataItemState.Modified, original, current));

                List<CallRow> rows = helper.ExecuteDataList<CallRow>("select * from call order by ROWID");
                Assert.Equal(2, rows.Count);
                Assert.Equal("456", rows[0].address);
                Assert.Equal(9, rows[0].duration);
            }
        }

        [Fact]
        public void AFailedWriteIsReportedAndNotRetriedByTheNext()
        {
            using (var helper = new SqliteHelper(Path.Combine(dir, "d.db")))
            {
                helper.ExecuteNonQuery("create table call (ROWID integer primary key autoincrement, address text unique, duration int)");
                Assert.Equal(1, helper.UpdateTableByDataItem("call", DataItemState.Added, new CallRow { address = "123" }));
                Assert.Equal(-1, helper.UpdateTableByDataItem("call", DataItemState.Added, new CallRow { address = "123" }));
                Assert.Equal(1, helper.UpdateTableByDataItem("call", DataItemState.Added, new CallRow { address = "456" }));
            }
        }
    }
}
