/*
 * Stores call history in the older "call" table layout. The constructor can build the schema, and
 * when an existing file reports SQLite corruption it deletes the file and rebuilds it. AB reads
 * all rows and turns each one into an RSB, deriving the call kind from the flags bit and the
 * duration. BB writes one call according to its change state: delete, replace, or insert with a
 * key one above the current maximum ROWID. CallRow turns an item into the column values, and CB
 * clears the table.
 */
namespace A
{
    using MobileDevice;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.SQLite;
    using System.IO;
    using Utilities;
    using ZALRELIN;
    using ZALRELIN.Device;
    using WUL.ExceptionEx;

    public class CallLogDB7 : CallLogDB, TSB, IDisposable
    {
        /// <summary>
        /// Set to the key of the last insert by BB that affected rows.
        /// </summary>
        private int _lastRowId;
        private static readonly string[] OldSchemaCommands;
        private static readonly string[] SchemaCommands;

        public CallLogDB7(string fileName, Version version, bool createDBFile) : base(fileName, version)
        {
            if (createDBFile)
            {
                this.CreateDatabase();
            }
        }

        /// <summary>
        /// SchemaCommands has 18 statements. OldSchemaCommands is the same list without its last
        /// five, the calls_to_phone_numbers and phone_numbers tables and their indexes.
        /// </summary>
        static CallLogDB7()
        {
            string[] strArray2 = new string[] { "PRAGMA foreign_keys=OFF;", "CREATE TABLE _SqliteDatabaseProperties (key TEXT, value TEXT, UNIQUE(key))", "CREATE TABLE call (ROWID INTEGER PRIMARY KEY AUTOINCREMENT,address TEXT,date INTEGER,duration INTEGER,flags INTEGER,id TEXT,name TEXT, country_code TEXT,network_code TEXT,read INTEGER DEFAULT 0 NOT NULL, assisted INTEGER DEFAULT 0 NOT NULL,face_time_data BLOB, originalAddress TEXT, answered INTEGER DEFAULT 0 NOT NULL);", "CREATE INDEX address_index ON call (address);", "CREATE INDEX date_index ON call (date);", "CREATE INDEX flags_index ON call (flags)", "CREATE INDEX assisted_index ON call (assisted)", "CREATE INDEX duration_index ON call (duration);", "CREATE TABLE calls_to_numbers (call_rowid INTEGER , number_id INTEGER , FOREIGN KEY(call_rowid) REFERENCES call(ROWID))", "CREATE INDEX call_rowid_calls_to_numbers_index ON calls_to_numbers (call_rowid)", "CREATE INDEX number_id_calls_to_numbers_index ON calls_to_numbers (number_id)", "CREATE TABLE numbers (ROWID INTEGER PRIMARY KEY NOT NULL, unformatted_number TEXT , UNIQUE (unformatted_number))", "CREATE INDEX unformatted_number_numbers_index ON numbers (unformatted_number)", "CREATE TABLE calls_to_phone_numbers (call_rowid INTEGER , phone_number_id INTEGER , FOREIGN KEY(call_rowid) REFERENCES call(ROWID))", "CREATE INDEX call_rowid_calls_to_phone_numbers_index ON calls_to_phone_numbers (call_rowid)", "CREATE INDEX phone_number_id_calls_to_phone_numbers_index ON calls_to_phone_numbers (phone_number_id)", "CREATE TABLE phone_numbers (ROWID INTEGER PRIMARY KEY NOT NULL, unformatted_number TEXT , UNIQUE (unformatted_number))", "CREATE INDEX unformatted_number_phone_numbers_index ON phone_numbers (unformatted_number)" };
            string[] strArray3 = new string[] { "PRAGMA foreign_keys=OFF;", "CREATE TABLE _SqliteDatabaseProperties (key TEXT, value TEXT, UNIQUE(key))", "CREATE TABLE call (ROWID INTEGER PRIMARY KEY AUTOINCREMENT,address TEXT,date INTEGER,duration INTEGER,flags INTEGER,id TEXT,name TEXT, country_code TEXT,network_code TEXT,read INTEGER DEFAULT 0 NOT NULL, assisted INTEGER DEFAULT 0 NOT NULL,face_time_data BLOB, originalAddress TEXT, answered INTEGER DEFAULT 0 NOT NULL);", "CREATE INDEX address_index ON call (address);", "CREATE INDEX date_index ON call (date);", "CREATE INDEX flags_index ON call (flags)", "CREATE INDEX assisted_index ON call (assisted)", "CREATE INDEX duration_index ON call (duration);", "CREATE TABLE calls_to_numbers (call_rowid INTEGER , number_id INTEGER , FOREIGN KEY(call_rowid) REFERENCES call(ROWID))", "CREATE INDEX call_rowid_calls_to_numbers_index ON calls_to_numbers (call_rowid)", "CREATE INDEX number_id_calls_to_numbers_index ON calls_to_numbers (number_id)", "CREATE TABLE numbers (ROWID INTEGER PRIMARY KEY NOT NULL, unformatted_number TEXT , UNIQUE (unformatted_number))", "CREATE INDEX unformatted_number_numbers_index ON numbers (unformatted_number)" };
            OldSchemaCommands = strArray3;
            SchemaCommands = strArray2;
        }

        /// <summary>
        /// Only builds the file when it is missing, empty or found to be corrupt. Otherwise the
        /// existing data is left as it is.
        /// </summary>
        private void CreateDatabase()
        {
            FileInfo info = new FileInfo(this._dbFileFullName);
            // A zero-length file counts the same as a missing one.
            bool flag = !info.Exists || (info.Length == 0L);
            if (!flag && (this._database.I.State != ConnectionState.Open))
            {
                try
                {
                    // The count is not used. The probe exists only to bring out an SQLiteException
                    // from an unreadable file.
                    int num = this._database.Z("SELECT COUNT (*) FROM call;", new SQLiteParameter[0]);
                }
                catch (SQLiteException exception)
                {
                    LogFile.WriteExceptionEx(string.Format("CreateCallLogDB: Open file {0} failed", this._dbFileFullName), exception);
                    // Only a Corrupt result code leads to the connection being closed and the file
                    // deleted, so that the creation step below rebuilds it. Other SQLite errors
                    // are logged, and the file is kept.
                    if (exception.ResultCode == SQLiteErrorCode.Corrupt)
                    {
                        flag = true;
                        if (this._database.I.State != ConnectionState.Closed)
                        {
                            this._database.I.Close();
                        }
                        info.Delete();
                    }
                }
            }
            if (flag)
            {
                try
                {
                    if (!info.Directory.Exists)
                    {
                        info.Directory.Create();
                    }
                    SQLiteConnection.CreateFile(this._dbFileFullName);
                    // The factory sends only major versions below 8 here. For example, 7.x gets
                    // the full schema, while 6.x and lower get the old one.
                    if (this._dbVersion.Major >= 7)
                    {
                        this._database.I(SchemaCommands, new SQLiteParameter[0]);
                    }
                    else
                    {
                        this._database.I(OldSchemaCommands, new SQLiteParameter[0]);
                    }
                }
                catch (Exception exception2)
                {
                    // Creation errors are logged and swallowed, so the object is still returned
                    // even if its file lacks tables.
                    LogFile.WriteExceptionEx(exception2);
                }
            }
        }

        /// <summary>
        /// Returns an empty list when the file is missing, when the query returns null, or when it
        /// returns no rows. Otherwise it returns one RSB per row, in ascending date order.
        /// </summary>
        public IList<RSB> AB()
        {
            List<RSB> list = new List<RSB>();
            if (base.I)
            {
                string sql = "SELECT * FROM call ORDER BY date";
                IList<CallLogDB.CallLogDBItem> list2 = this._database.I<CallLogDB.CallLogDBItem>(sql);
                if (list2 != null)
                {
                    if (list2.Count > 0)
                    {

                        foreach (CallLogDB.CallLogDBItem entry in list2)
                        {
                            CallKind callType;
                            // The low bit of flags marks an outgoing call, and a zero duration
                            // marks an unconnected one. For example, flags 5 (binary 101) with
                            // duration 0 gives OutGoingIvalidCall, and flags 2 with duration 0
                            // gives InCommingLostedCall. These match the codes CallRow writes.
                            if ((entry.flags & 1) == 1)
                            {
                                callType = (entry.duration != 0L) ? CallKind.OutGoing : CallKind.OutGoingIvalidCall;
                            }
                            else if ((entry.flags & 1) == 0)
                            {
                                callType = (entry.duration != 0L) ? CallKind.InComming : CallKind.InCommingLostedCall;
                            }
                            else
                            {
                                callType = default(CallKind);
                            }
                            // The numeric date is converted by YNK.AB, and the duration is read as
                            // whole seconds.
                            RSB item = new RSB {
                                I = entry.id,
                                bs = callType,
                                br = TimeSpan.FromSeconds((double) entry.duration),
                                bp = entry.address,
                                bq = YNK.AB((double) entry.date),
                                bu = entry.read
                            };

                            list.Add(item);
                        }
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// BB uses this value plus one as the key for a new row.
        /// </summary>
        private int GetMaxRowId()
        {
            return this._database.Z("SELECT max(ROWID) FROM call;", new SQLiteParameter[0]);
        }

        public int Z()
        {
            return this._database.Z("SELECT COUNT (*) FROM call;", new SQLiteParameter[0]);
        }

        /// <summary>
        /// Matches the id column against the item's TB, which BB sets to the same value as ROWID on
        /// insert.
        /// </summary>
        private int DeleteCall(AZH call)
        {
            return this._database.I("delete from call where id = ?;", new SQLiteParameter[] { new SQLiteParameter("?", ((IWritableIntIdentifiable)call).TB) });
        }

        private int GetLastInsertRowId()
        {
            return (int) this._database.I();
        }

        /// <summary>
        /// Chooses the action from the item's FAB state. Deleted removes the row, Modified replaces
        /// it, and Added inserts a new key. Any other state writes nothing and returns 0.
        /// </summary>
        public int BB(AZH call, string countryCode)
        {
            int num = 0;
            IWH fab = ((IDeviceItem)call).FAB;
            if (fab == IWH.Deleted)
            {
                return this.DeleteCall(call);
            }
            if (fab == IWH.Modified)
            {
                // The original row is built from the JGB snapshot and the current row from BT.
                // Both pass to EB so the helper gets both versions.
                CallRow original = new CallRow(call, RXB.I(((IDeviceItem)call).JGB), countryCode);
                CallRow current = new CallRow(call, RXB.I(((IDeviceItem)call).BT), countryCode);
                num = this.EB("INSERT OR REPLACE INTO call VALUES(@ROWID,@address,@date,@duration,@flags,@id,@name,@country_code,@network_code,@read,@assisted,@face_time_data,@originalAddress,@answered);", (IDeviceItem)call, original, current);
            }
            else if (fab == IWH.Added)
            {
                CallRow row = new CallRow(call, RXB.I(((IDeviceItem)call).BT), countryCode);
                // Example: with the largest ROWID at 41, the new row gets id 42 and ROWID 42.
                row.id = this.GetMaxRowId() + 1;
                row.ROWID = row.id;
                // After the write, TB is set to the new ROWID even when no row changed. _lastRowId
                // is updated only on success.
                num = this.EB("INSERT OR REPLACE INTO call VALUES(@ROWID,@address,@date,@duration,@flags,@id,@name,@country_code,@network_code,@read,@assisted,@face_time_data,@originalAddress,@answered);", (IDeviceItem)call, row);
                ((IWritableIntIdentifiable)call).TB = row.ROWID;
                if (num > 0)
                {
                    this._lastRowId = row.ROWID;
                }
            }
            return num;
        }

        /// <summary>
        /// Removes every call row and returns the number of rows deleted.
        /// </summary>
        public int CB()
        {
            return this._database.I("DELETE FROM call");
        }

        private int DeleteRow(int rowId)
        {
            return this._database.I("DELETE FROM call WHERE ROWID = ?", new SQLiteParameter[] { new SQLiteParameter("?", rowId) });
        }

        public void DB()
        {
            int num = this.DeleteRow(this.GetMaxRowId() + 1);
        }

        /// <summary>
        /// Holds one row of the call table, with fields in the order of the positional INSERT
        /// values.
        /// </summary>
        private class CallRow
        {
            public int ROWID;
            public string address;
            public long date;
            public long duration;
            public int flags;
            public int id;
            public string name;
            public string country_code;
            public string network_code;
            public int read;
            public int assisted;
            public byte[] face_time_data;
            public string originalAddress;
            public int answered;

            public CallRow(AZH call, RSB info, string countryCode)
            {
                // answered, address and duration come from the snapshot passed as info. date, read
                // and flags come from the call's live state, so for a Modified item the original
                // and current rows can differ only in the snapshot fields. answered is 1 only when
                // the duration is positive and the kind is InComming or OutGoing.
                this.answered = ((info.br.TotalMilliseconds > 0.0) && ((info.bs == CallKind.InComming) || (info.bs == CallKind.OutGoing))) ? 1 : 0;
                this.date = (long) YNK.FB(call.OP);
                this.address = info.bp;
                this.name = string.Empty;
                // The duration is cut to whole seconds, so 90.7 seconds is stored as 90.
                this.duration = (int) info.br.TotalSeconds;
                this.country_code = countryCode;
                this.network_code = "62502";
                this.read = !call.UP ? 0 : 1;
                this.originalAddress = string.Empty;
                // OutGoingIvalidCall maps to 5, OutGoing to 1, InComming to 0 and
                // InCommingLostedCall to 2. Any other kind leaves flags at 0, the same as an
                // incoming call.
                switch (call.WT)
                {
                    case CallKind.OutGoingIvalidCall:
                        this.flags = 5;
                        return;

                    case CallKind.OutGoing:
                        this.flags = 1;
                        return;

                    case CallKind.InComming:
                        this.flags = 0;
                        return;

                    case CallKind.InCommingLostedCall:
                        this.flags = 2;
                        return;
                }
            }
        }
    }
}
