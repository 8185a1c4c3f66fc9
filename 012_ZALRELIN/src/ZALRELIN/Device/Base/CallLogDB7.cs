/*
 * Maintains a SQLite call history database: it creates the schema when the file is missing, empty
 * or reported corrupt, reads rows of the call table as call log records, and writes created,
 * modified or deleted records back. The constructor can run the create check, which picks one of
 * two schema scripts by the major version passed in. Reads turn the low bit of flags and a zero or
 * nonzero duration into a call type, while writes go through the nested row class, which turns the
 * call type back into a flags value. Commit afterwards stores the next row id in the properties
 * table.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Reflection;
using System.Data.SQLite;
using ZALRELIN.Common;
using System.Data.Common;

namespace ZALRELIN.Device.Base
{
    public class CallLogDB7 : CallLogDB, ICallLogDB, IDisposable
    {
        /// <summary>
        /// CheckCreateDB reads dbPath, version and helper, which this class inherits rather than
        /// declares, so it runs after the base constructor; passing false skips every schema check.
        /// </summary>
        public CallLogDB7(string dbPath, Version version, bool needCheckCreateDB)
            : base(dbPath, version)
        {
            if (needCheckCreateDB)
            {
                CheckCreateDB();
            }
        }

        /// <summary>
        /// Script used when the version's major number is below 7. Besides the call table and its
        /// insert triggers it creates a data table and two update triggers on the properties table,
        /// and it seeds only the client version and identifier rows, with no timer keys.
        /// </summary>
        private static readonly string[] createDB6Sqls = new string[]{
            "CREATE TABLE call (ROWID INTEGER PRIMARY KEY AUTOINCREMENT, address TEXT, date INTEGER, duration INTEGER, flags INTEGER, id INTEGER, name TEXT, country_code TEXT, network_code TEXT, read INTEGER, assisted INTEGER, face_time_data BLOB, originalAddress TEXT);", 
            "CREATE INDEX date_index on call(date);", 
            "CREATE TRIGGER timer_last_trigger INSERT ON call WHEN (NEW.duration != 0) BEGIN UPDATE _SqliteDatabaseProperties SET value = (((NEW.duration + 59)/60)*60) WHERE key = 'timer_last'; END;", 
            "CREATE TRIGGER timer_outgoing_trigger INSERT ON call WHEN (NEW.flags & (1 << 0) == 1) BEGIN UPDATE _SqliteDatabaseProperties SET value = (((((SELECT NEW.duration)+59)/60)*60) + (SELECT value FROM _SqliteDatabaseProperties WHERE key = 'timer_outgoing')) WHERE key = 'timer_outgoing'; END;", 
            "CREATE TRIGGER timer_incoming_trigger INSERT ON call WHEN (NEW.flags & (1 << 0) == 0) BEGIN UPDATE _SqliteDatabaseProperties SET value = (((((SELECT NEW.duration)+59)/60)*60) + (SELECT value FROM _SqliteDatabaseProperties WHERE key = 'timer_incoming')) WHERE key = 'timer_incoming'; END;", 
            "CREATE TRIGGER timer_all_trigger INSERT ON call WHEN (NEW.duration != 0) BEGIN UPDATE _SqliteDatabaseProperties SET value = (((((SELECT NEW.duration) + 59)/60)*60) + (SELECT value FROM _SqliteDatabaseProperties WHERE key = 'timer_all')) WHERE key = 'timer_all'; END;", 
            "CREATE TRIGGER timer_lifetime_trigger INSERT ON call WHEN (NEW.duration != 0) BEGIN UPDATE _SqliteDatabaseProperties SET value = (((((SELECT NEW.duration) + 59)/60)*60) + (SELECT value FROM _SqliteDatabaseProperties WHERE key = 'timer_lifetime')) WHERE key = 'timer_lifetime'; END;", 
            "CREATE TABLE data (ROWID INTEGER PRIMARY KEY AUTOINCREMENT, pdp_ip INTEGER, bytes_rcvd REAL, bytes_sent REAL, bytes_last_rcvd REAL, bytes_last_sent REAL, bytes_lifetime_rcvd REAL, bytes_lifetime_sent REAL);", 
            "CREATE TABLE _SqliteDatabaseProperties (key TEXT, value TEXT, UNIQUE(key));", 
            "CREATE TRIGGER data_up_trigger UPDATE ON _SqliteDatabaseProperties WHEN (NEW.key = 'data_up_last') BEGIN UPDATE _SqliteDatabaseProperties SET value = (SELECT NEW.value + (SELECT value FROM _SqliteDatabaseProperties WHERE key = 'data_up_all')) WHERE key = 'data_up_all'; UPDATE _SqliteDatabaseProperties SET value = (SELECT NEW.value + (SELECT value FROM _SqliteDatabaseProperties WHERE key = 'data_up_lifetime')) WHERE key = 'data_up_lifetime'; END;", 
            "CREATE TRIGGER data_down_trigger UPDATE ON _SqliteDatabaseProperties WHEN (NEW.key = 'data_down_last') BEGIN UPDATE _SqliteDatabaseProperties SET value = (SELECT NEW.value + (SELECT value FROM _SqliteDatabaseProperties WHERE key = 'data_down_all')) WHERE key = 'data_down_all'; UPDATE _SqliteDatabaseProperties SET value = (SELECT NEW.value + (SELECT value FROM _SqliteDatabaseProperties WHERE key = 'data_down_lifetime')) WHERE key = 'data_down_lifetime'; END;", 
            "INSERT INTO _SqliteDatabaseProperties(key, value) VALUES('_ClientVersion', '11');", 
            "INSERT INTO _SqliteDatabaseProperties(key, value) VALUES('_UniqueIdentifier', '9DA6DC0F-E481-44A3-96A7-36383F999897');"};

        /// <summary>
        /// Script for major version 7 and above. It has no data table and seeds the timer keys that
        /// the insert triggers add to. Each trigger rounds a call's duration up to whole minutes
        /// before using it: 61 seconds gives ((61+59)/60)*60 = 120, and 0 gives 0. The incoming
        /// trigger fires on any insert with flags bit 0 clear, even with zero duration, and the
        /// outgoing trigger fires on any insert with bit 0 set.
        /// </summary>
        private static readonly string[] createDB7Sqls = new string[]{
            "CREATE TABLE call (ROWID INTEGER PRIMARY KEY AUTOINCREMENT, address TEXT, date INTEGER, duration INTEGER, flags INTEGER, id INTEGER, name TEXT, country_code TEXT, network_code TEXT, read INTEGER, assisted INTEGER, face_time_data BLOB, originalAddress TEXT);", 
            "CREATE INDEX date_index on call(date);", 
            "CREATE TRIGGER timer_last_trigger INSERT ON call WHEN (NEW.duration != 0) BEGIN UPDATE _SqliteDatabaseProperties SET value = (((NEW.duration + 59)/60)*60) WHERE key = 'timer_last'; END;", 
            "CREATE TRIGGER timer_outgoing_trigger INSERT ON call WHEN (NEW.flags & (1 << 0) == 1) BEGIN UPDATE _SqliteDatabaseProperties SET value = (((((SELECT NEW.duration)+59)/60)*60) + (SELECT value FROM _SqliteDatabaseProperties WHERE key = 'timer_outgoing')) WHERE key = 'timer_outgoing'; END;", 
            "CREATE TRIGGER timer_incoming_trigger INSERT ON call WHEN (NEW.flags & (1 << 0) == 0) BEGIN UPDATE _SqliteDatabaseProperties SET value = (((((SELECT NEW.duration)+59)/60)*60) + (SELECT value FROM _SqliteDatabaseProperties WHERE key = 'timer_incoming')) WHERE key = 'timer_incoming'; END;", 
            "CREATE TRIGGER timer_all_trigger INSERT ON call WHEN (NEW.duration != 0) BEGIN UPDATE _SqliteDatabaseProperties SET value = (((((SELECT NEW.duration) + 59)/60)*60) + (SELECT value FROM _SqliteDatabaseProperties WHERE key = 'timer_all')) WHERE key = 'timer_all'; END;", 
            "CREATE TRIGGER timer_lifetime_trigger INSERT ON call WHEN (NEW.duration != 0) BEGIN UPDATE _SqliteDatabaseProperties SET value = (((((SELECT NEW.duration) + 59)/60)*60) + (SELECT value FROM _SqliteDatabaseProperties WHERE key = 'timer_lifetime')) WHERE key = 'timer_lifetime'; END;", 
            "CREATE TABLE _SqliteDatabaseProperties (key TEXT, value TEXT, UNIQUE(key));", 
            "INSERT INTO _SqliteDatabaseProperties(key, value) VALUES('call_history_limit', 100);", 
            "INSERT INTO _SqliteDatabaseProperties(key, value) VALUES('timer_last', 60);", 
            "INSERT INTO _SqliteDatabaseProperties(key, value) VALUES('timer_outgoing', 180);", 
            "INSERT INTO _SqliteDatabaseProperties(key, value) VALUES('timer_incoming', 0);", 
            "INSERT INTO _SqliteDatabaseProperties(key, value) VALUES('timer_all', 180);", 
            "INSERT INTO _SqliteDatabaseProperties(key, value) VALUES('timer_lifetime', 180);", 
            "INSERT INTO _SqliteDatabaseProperties(key, value) VALUES('timer_last_reset', 0);", 
            "INSERT INTO _SqliteDatabaseProperties(key, value) VALUES('_ClientVersion', 12);", 
            "INSERT INTO _SqliteDatabaseProperties(key, value) VALUES('_UniqueIdentifier', 'A9F608A1-2106-4E97-A2E9-C875653AB0CF');", 
            "INSERT INTO _SqliteDatabaseProperties(key, value) VALUES('__CPRecordSequenceNumber', 1);"};

        /// <summary>
        /// ROWID of the last row that UpdateCallItem created with at least one affected row.
        /// </summary>
        private int maxKey;

        private void CheckCreateDB()
        {
            FileInfo fileInfo = new FileInfo(dbPath);
            // A missing or zero-length file is treated as needing the full schema.
            Boolean needCreateDB = !fileInfo.Exists || fileInfo.Length == 0;
            // An existing file is probed only while the helper's connection is not already open; a
            // file that SQLite reports as damaged surfaces as an exception from this count query.
            if (!needCreateDB && helper.Connection.State != ConnectionState.Open)
            {
                try
                {
                    int count = helper.ExecuteIntScalar("select count(*) from call");
                }
                catch (SQLiteException ex)
                {
                    Loger.WriteLine(string.Format("Open the db {0} error: ", dbPath), ex);

                    // Only a Corrupt result code leads to recreation; any other SQLite error is
                    // logged and the existing file is left in place.
                    if (ex.ResultCode == SQLiteErrorCode.Corrupt)
                    {
                        needCreateDB = true;
                        // The connection is closed first so the helper no longer holds the file
                        // when it is deleted.
                        if (helper.Connection.State != ConnectionState.Closed)
                        {
                            helper.Connection.Close();
                        }

                        fileInfo.Delete();
                    }
                }
            }

            if (needCreateDB)
            {
                try
                {
                    // The parent folder is created first, since CreateFile writes the file into
                    // it.
                    if (!fileInfo.Directory.Exists)
                    {
                        fileInfo.Directory.Create();
                    }

                    // CreateFile makes an empty database file, and the matching script is then
                    // passed to the helper as one array of statements.
                    SQLiteConnection.CreateFile(dbPath);
                    // Example: version 7.1 uses createDB7Sqls, version 6.3 uses createDB6Sqls.
                    if (version.Major >= 7)
                    {
                        helper.ExecuteNonQuery(createDB7Sqls);
                    }
                    else
                    {
                        helper.ExecuteNonQuery(createDB6Sqls);
                    }
                }
                catch (Exception ex)
                {
                    // Failures while creating are logged and not rethrown, so the constructor
                    // still completes.
                    Loger.Write(ex);
                }
            }
        }

        /// <summary>
        /// Returns an empty list when the base Exists check is false or the call table has no rows;
        /// otherwise it returns one record per row. The query aliases ROWID as id so the row key
        /// fills the record's id.
        /// </summary>
        public IList<BaseCalllogRecord> GetItems()
        {
            List<BaseCalllogRecord> baseCalllogRecords = new List<BaseCalllogRecord>();
            if (this.Exists)
            {
                string sql = "select ROWID as id,address,flags,duration,date,read from call";

                IList<CallLogDBItem> callLogDBItems = this.helper.ExecuteDataList<CallLogDBItem>(sql);
                if (callLogDBItems != null && callLogDBItems.Count > 0)
                {
                    foreach (CallLogDBItem item in callLogDBItems)
                    {
                        CallType callType;
                        // Bit 0 of flags marks an outgoing call, and a zero duration then
                        // separates an attempt that did not connect from a completed call. Trace:
                        // flags 5 with duration 0 gives Cancelled, flags 2 with duration 0 gives
                        // Missed, and flags 0 with duration 45 gives Incoming.
                        if ((item.flags & 1) == 1)
                        {
                            callType = (item.duration == 0L ? CallType.Cancelled : CallType.Outgoing);
                        }
                        else if ((item.flags & 1) == 0)
                        {
                            callType = (item.duration == 0L ? CallType.Missed : CallType.Incoming);
                        }
                        else
                        {
                            callType = CallType.Unknown;
                        }
                        // Duration is read as a number of seconds, and date is passed to
                        // DateTimeFrom1970; writes store ToEpoch1970 of the item's time.
                        BaseCalllogRecord baseCalllogRecord = new BaseCalllogRecord()
                        {
                            id = item.id,
                            calltype = callType,
                            duration = TimeSpan.FromSeconds(item.duration),
                            number = item.address,
                            time = DateTimeUtils.DateTimeFrom1970(item.date),
                            read = item.read
                        };
                        baseCalllogRecords.Add(baseCalllogRecord);
                    }
                }
            }
            return baseCalllogRecords;
        }

        /// <summary>
        /// Highest ROWID in call, used both to choose the id column for a new row and to compute
        /// the sequence number in Commit.
        /// </summary>
        private int GetMaxPK()
        {
            return this.helper.ExecuteIntScalar("SELECT max(ROWID) FROM call", new SQLiteParameter[0]);
        }

        public int GetCallCount()
        {
            return this.helper.ExecuteIntScalar("select count(*) from call");
        }

        /// <summary>
        /// Deletes by the item's Id and returns the helper's count of affected rows, which is 0
        /// when no row has that ROWID.
        /// </summary>
        private int DeleteCallItem(ICallItem callItem)
        {
            return this.helper.ExecuteNonQuery("delete from call where ROWID=@id", new SQLiteParameter[] { new SQLiteParameter("@id", callItem.Id) });
        }

        private int GetLastInsertRowId()
        {
            return (int)this.helper.GetLastInsertRowId();
        }

        /// <summary>
        /// Dispatches on ItemState; any state other than DELETE, MODIFY and CREATE returns 0
        /// without touching the database. countryCode goes into the country_code column of each row
        /// written.
        /// </summary>
        public int UpdateCallItem(ICallItem item, string countryCode)
        {
            int result = 0;
            switch (item.ItemState)
            {
                case DataItemState.DELETE:
                    return DeleteCallItem(item);

                case DataItemState.MODIFY:
                    {
                        // The original and current records each become a row so
                        // UpdateTableByDataItem gets both old and new values. Both rows take time,
                        // read flag and call type from the item itself, so only number, duration
                        // and answered can differ between them.
                        callTable orgItem = new callTable(item, item.OriginalRecord as BaseCalllogRecord, countryCode);
                        callTable paramItem = new callTable(item, item.Record as BaseCalllogRecord, countryCode);
                        result = this.UpdateTableByDataItem("call", item, orgItem, paramItem);
                        break;
                    }

                case DataItemState.CREATE:
                    {
                        callTable paramItem = new callTable(item, item.Record as BaseCalllogRecord, countryCode);
                        // The id column, not ROWID, is set to one above the current highest ROWID,
                        // for example 42 when the largest ROWID is 41.
                        paramItem.id = this.GetMaxPK() + 1;
                        result = this.UpdateTableByDataItem("call", item, paramItem);
                        // The item's Id is copied from paramItem.ROWID after UpdateTableByDataItem
                        // returns, whatever the result; maxKey changes only when at least one row
                        // was written.
                        item.Id = paramItem.ROWID;
                        if (result > 0)
                        {
                            this.maxKey = paramItem.ROWID;
                        }
                        break;
                    }
            }
            return result;
        }

        /// <summary>
        /// Removes every call row but leaves the properties table, including the timer totals, as
        /// it is.
        /// </summary>
        public int ClearAll()
        {
            return this.helper.ExecuteNonQuery("delete from call");
        }

        /// <summary>
        /// Changes a row only if the __CPRecordSequenceNumber key exists; the version 7 script
        /// seeds it with 1, while the older script does not insert it.
        /// </summary>
        private int UpdateMaxPK(int maxPK)
        {
            return this.helper.ExecuteNonQuery("update _SqliteDatabaseProperties set value=@id where key='__CPRecordSequenceNumber'", new SQLiteParameter[] { new SQLiteParameter("@id", maxPK) });
        }

        /// <summary>
        /// Call after writing items: it sets the sequence number to the highest ROWID plus one, for
        /// example 58 when the largest ROWID is 57.
        /// </summary>
        public void Commit()
        {
            this.UpdateMaxPK(this.GetMaxPK() + 1);
        }

        /// <summary>
        /// Row shape for the call table, with one public field per column name plus answered, built
        /// from an item and one of its records.
        /// </summary>
        private class callTable
        {
            // Fields
            [Obfuscation()]
            public int ROWID;
            [Obfuscation()]
            public string address;
            [Obfuscation()]
            public long date;
            [Obfuscation()]
            public long duration;
            [Obfuscation()]
            public int flags;
            [Obfuscation()]
            public int id;
            [Obfuscation()]
            public string name;
            [Obfuscation()]
            public string country_code;
            [Obfuscation()]
            public string network_code;
            [Obfuscation()]
            public int read;
            [Obfuscation()]
            public int assisted;
            [Obfuscation()]
            public byte[] face_time_data;
            [Obfuscation()]
            public string originalAddress;
            [Obfuscation()]
            public int answered;

            // Methods
            public callTable(ICallItem item, BaseCalllogRecord record, string countryCode)
            {
                // Example: an Incoming record of 30 seconds gives 1, an Incoming record of 0
                // seconds gives 0, and a Missed record gives 0 whatever its duration.
                this.answered = ((record.duration.TotalMilliseconds <= 0.0) || ((record.calltype != CallType.Incoming) && (record.calltype != CallType.Outgoing))) ? 0 : 1;
                // The date comes from item.Time, not from the record passed in.
                this.date = (long)DateTimeUtils.ToEpoch1970(item.Time);
                this.address = record.number;
                this.name = string.Empty;
                // The cast to int drops fractions, so 90.7 seconds is stored as 90.
                this.duration = (int)record.duration.TotalSeconds;
                this.country_code = countryCode;
                this.network_code = "00";
                this.read = item.Read ? 1 : 0;
                this.originalAddress = string.Empty;
                // Flags come from item.CallType. Cancelled stores 5, which has bit 0 set, and
                // Missed stores 2, which has bit 0 clear, so with zero duration GetItems reads
                // them back as Cancelled and Missed. Any other call type leaves flags at 0, which
                // reads back as Incoming or Missed.
                switch (item.CallType)
                {
                    case CallType.Cancelled:
                        this.flags = 5;
                        break;

                    case CallType.Outgoing:
                        this.flags = 1;
                        break;

                    case CallType.Incoming:
                        this.flags = 0;
                        break;

                    case CallType.Missed:
                        this.flags = 2;
                        break;
                }
            }
        }
    }
}
