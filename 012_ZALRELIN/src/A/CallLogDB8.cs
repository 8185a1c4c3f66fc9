/*
 * Stores call history in the ZCALL table layout, with schema and metadata chosen by major version
 * 9 and up or below. Creation runs the schema, then stores a binary plist as the only Z_METADATA
 * row. AB reads the calls as RSB items, taking the call kind from the originated flag and the
 * duration. BB inserts, replaces or deletes one call by change state and records the key of the
 * last insert. DB later deletes that row and runs ResetPrimaryKey. CallRow and TimerRow hold the
 * row values.
 */
namespace A
{
    using MobileDevice;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.SQLite;
    using System.Globalization;
    using System.IO;
    using Utilities;
    using ZALRELIN.Device;
    using WUL.ExceptionEx;
    using ZALRELIN;

    public class CallLogDB8 : CallLogDB, TSB, IDisposable
    {
        /// <summary>
        /// The Z_PK of the last insert by BB that affected rows. DB deletes the row with this key.
        /// </summary>
        private int _lastRowId;
        private static readonly string[] SchemaCommandsV9;
        private static readonly string[] SchemaCommandsV8;
        public CallLogDB8(string fileName, Version version, bool createDBFile) : base(fileName, version)
        {
            if (createDBFile)
            {
                this.CreateDatabase();
            }
        }

        /// <summary>
        /// The two schemas have eight statements each and differ only in ZCALL: the V9 table has a
        /// ZCALL_CATEGORY column and the V8 table does not.
        /// </summary>
        static CallLogDB8()
        {
            string[] strArray2 = new string[] {
            "PRAGMA foreign_keys=OFF",
            "CREATE TABLE Meta(key TEXT primary key, value TEXT)",
            "CREATE TABLE ZCALLDBPROPERTIES (Z_PK INTEGER PRIMARY KEY, Z_ENT INTEGER, Z_OPT INTEGER, ZTIMER_ALL FLOAT, ZTIMER_INCOMING FLOAT, ZTIMER_LAST FLOAT, ZTIMER_LIFETIME FLOAT, ZTIMER_OUTGOING FLOAT)",
            "CREATE TABLE ZCALL (Z_PK INTEGER PRIMARY KEY, Z_ENT INTEGER, Z_OPT INTEGER, ZANSWERED INTEGER, ZCALLTYPE INTEGER, ZDISCONNECTED_CAUSE INTEGER, ZFACE_TIME_DATA INTEGER, ZNUMBER_AVAILABILITY INTEGER, ZORIGINATED INTEGER, ZREAD INTEGER, ZDATE TIMESTAMP, ZDURATION FLOAT, ZADDRESS VARCHAR, ZDEVICE_ID VARCHAR, ZISO_COUNTRY_CODE VARCHAR, ZLOCATION VARCHAR, ZNAME VARCHAR, ZUNIQUE_ID VARCHAR, ZCALL_CATEGORY INTEGER, ZHANDLE_TYPE INTEGER, ZSERVICE_PROVIDER VARCHAR, UNIQUE (ZUNIQUE_ID))",
            "CREATE TABLE Z_1CALLS (Z_2CALLS INTEGER)",
            "CREATE TABLE Z_2CALLS (Z_1CALLS INTEGER)",
            "CREATE TABLE Z_METADATA (Z_VERSION INTEGER PRIMARY KEY, Z_UUID VARCHAR(255), Z_PLIST BLOB)",
            "CREATE TABLE Z_PRIMARYKEY (Z_ENT INTEGER PRIMARY KEY, Z_NAME VARCHAR, Z_SUPER INTEGER, Z_MAX INTEGER)"};
            string[] strArray3 = new string[] {
            "PRAGMA foreign_keys=OFF",
            "CREATE TABLE Meta(key TEXT primary key, value TEXT)",
            "CREATE TABLE ZCALLDBPROPERTIES (Z_PK INTEGER PRIMARY KEY, Z_ENT INTEGER, Z_OPT INTEGER, ZTIMER_ALL FLOAT, ZTIMER_INCOMING FLOAT, ZTIMER_LAST FLOAT, ZTIMER_LIFETIME FLOAT, ZTIMER_OUTGOING FLOAT)",
            "CREATE TABLE ZCALL (Z_PK INTEGER PRIMARY KEY, Z_ENT INTEGER, Z_OPT INTEGER, ZANSWERED INTEGER, ZCALLTYPE INTEGER, ZDISCONNECTED_CAUSE INTEGER, ZFACE_TIME_DATA INTEGER, ZNUMBER_AVAILABILITY INTEGER, ZORIGINATED INTEGER, ZREAD INTEGER, ZDATE TIMESTAMP, ZDURATION FLOAT, ZADDRESS VARCHAR, ZDEVICE_ID VARCHAR, ZISO_COUNTRY_CODE VARCHAR, ZLOCATION VARCHAR, ZNAME VARCHAR, ZUNIQUE_ID VARCHAR, ZHANDLE_TYPE INTEGER, ZSERVICE_PROVIDER VARCHAR, UNIQUE (ZUNIQUE_ID))",
            "CREATE TABLE Z_1CALLS (Z_2CALLS INTEGER)",
            "CREATE TABLE Z_2CALLS (Z_1CALLS INTEGER)",
            "CREATE TABLE Z_METADATA (Z_VERSION INTEGER PRIMARY KEY, Z_UUID VARCHAR(255), Z_PLIST BLOB)",
            "CREATE TABLE Z_PRIMARYKEY (Z_ENT INTEGER PRIMARY KEY, Z_NAME VARCHAR, Z_SUPER INTEGER, Z_MAX INTEGER)"};
            SchemaCommandsV9 = strArray2;
            SchemaCommandsV8 = strArray3;
        }

        /// <summary>
        /// Follows the same existence, empty-file and corruption rules as the older layout. A file
        /// is rebuilt only when it is missing, empty or reported Corrupt, and creation errors are
        /// logged and swallowed.
        /// </summary>
        private void CreateDatabase()
        {
            FileInfo info = new FileInfo(this._dbFileFullName);
            bool flag = !info.Exists || (info.Length == 0L);
            // If the file exists and the connection is not open, a probe statement is run. Only a
            // Corrupt result code closes the connection and deletes the file so that the step
            // below recreates it.
            if (!flag && (this._database.I.State != ConnectionState.Open))
            {
                try
                {
                    int num = this._database.Z("ATTACH DATABASE ? AS lockdown_db;", new SQLiteParameter[0]);
                }
                catch (SQLiteException exception)
                {
                    LogFile.WriteExceptionEx(string.Format("CreateCallLogDB: Open file {0} failed", this._dbFileFullName), exception);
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
                    // Major versions 9 and up get the schema that includes ZCALL_CATEGORY, and
                    // everything below gets the V8 schema.
                    if (this._dbVersion.Major >= 9)
                    {
                        this._database.I(SchemaCommandsV9, new SQLiteParameter[0]);

                        // The plist has the same keys in both branches. The branches differ only
                        // in the status value, the single location-map entry and the NS.keys blob.
                        var plist = new TQK();
                        plist.Add("Z_DEFLT_STATUS", 0x281);
                        plist.Add("Z_DEFLT_SCREENING_STATUS", 2);
                        plist.Add("Z_DEFLT_DETAILS", 3);
                        plist.I("Z_DEFLT_FACE_TIME_STATUS", "0");
                        RQK array = new RQK();
                        array.Add("CXStringHandleType");
                        TQK dict = new TQK();
                        dict.Add("NS.objects", Convert.FromBase64String("ASEXOw=="));
                        dict.Add("NS.keys", Convert.FromBase64String("ASIjQCEk"));
                        plist.Add("Z_DEFLT_LOCATION_MAP", array);
                        plist.Add("Z_DEFLT_SPAM_FEEDBACK_TYPE", dict);
                        // The dictionary is serialized in the XQK.Binary format before it is
                        // stored.
                        byte[] buffer4 = plist.I(XQK.Binary);

                        // Writes the single metadata row with version 1, a fixed UUID string and
                        // the plist bytes as a blob parameter.
                        this._database.I("INSERT INTO Z_METADATA VALUES(1,'B6F27E3F-9AFA-4C72-BF9E-9550E69CFAE7', @plist)", new SQLiteParameter("@plist", buffer4));
                    }
                    else
                    {
                        this._database.I(SchemaCommandsV8, new SQLiteParameter[0]);

                        var plist = new TQK();
                        plist.Add("Z_DEFLT_STATUS", 0x207);
                        plist.Add("Z_DEFLT_SCREENING_STATUS", 2);
                        plist.Add("Z_DEFLT_DETAILS", 3);
                        plist.I("Z_DEFLT_FACE_TIME_STATUS", "0");
                        RQK array = new RQK();
                        array.Add(string.Empty);
                        TQK dict = new TQK();
                        dict.Add("NS.objects", Convert.FromBase64String("ASEXOw=="));
                        dict.Add("NS.keys", Convert.FromBase64String(string.Empty));
                        plist.Add("Z_DEFLT_LOCATION_MAP", array);
                        plist.Add("Z_DEFLT_SPAM_FEEDBACK_TYPE", dict);
                        byte[] buffer = plist.I(XQK.Binary);
                        this._database.I("INSERT INTO Z_METADATA VALUES(1,'B6F27E3F-9AFA-4C72-BF9E-9550E69CFAE7', @plist)", new SQLiteParameter("@plist", buffer));
                    }
                }
                catch (Exception exception2)
                {
                    LogFile.WriteExceptionEx(exception2);
                }
            }
        }

        /// <summary>
        /// Deletes the row saved by the last successful insert, then runs ResetPrimaryKey for
        /// entity 1. With no earlier insert, _lastRowId is 0 and the delete targets Z_PK 0.
        /// </summary>
        public void DB()
        {
            var deleted = this.DeleteCall(this._lastRowId);
            var reset = this.ResetPrimaryKey(1);
        }

        /// <summary>
        /// Returns an empty list when the file is missing or the query yields nothing. Otherwise it
        /// returns one RSB per row in ascending ZDATE order.
        /// </summary>
        public IList<RSB> AB()
        {
            List<RSB> list = new List<RSB>();
            if (base.I)
            {
                string sql = "SELECT * FROM ZCALL";
                if (this._dbVersion.Major >= 9)
                {
                    // Version 9 and up filters on ZCALL_CATEGORY = 1.
                    sql = sql + " WHERE ZCALL_CATEGORY = 1";
                }
                sql += " ORDER BY ZDATE";
                IList<CallLogDB.CallLogDBItem> list2 = this._database.I<CallLogDB.CallLogDBItem>(sql);
                if (list2 != null)
                {
                    if (list2.Count > 0)
                    {
                        foreach (CallLogDB.CallLogDBItem entry in list2)
                        {
                            CallKind callType;
                            // An originated value of 1 means outgoing. A zero duration then gives
                            // OutGoingIvalidCall, and an incoming call with zero duration gives
                            // InCommingLostedCall.
                            if (entry.originated == 1)
                            {
                                callType = (entry.duration != 0L) ? CallKind.OutGoing : CallKind.OutGoingIvalidCall;
                            }
                            else
                            {
                                callType = (entry.duration != 0L) ? CallKind.InComming : CallKind.InCommingLostedCall;
                            }
                            // The date is converted with YNK.CB. The stored location text
                            // "Unknown" is read back as an empty string, the reverse of what
                            // CallRow writes for an empty location.
                            RSB item = new RSB {
                                I = entry.id,
                                bs = callType,
                                br = TimeSpan.FromSeconds((double) entry.duration),
                                bp = entry.address,
                                bq = YNK.CB((double) entry.date),
                                AB = !string.Equals(entry.location, "Unknown") ? entry.location : string.Empty,
                                bu = entry.read
                            };

                            list.Add(item);
                        }
                    }
                }
            }
            return list;
        }

        public int Z()
        {
            return this._database.Z("SELECT COUNT (*) FROM ZCALL", new SQLiteParameter[0]);
        }

        /// <summary>
        /// BB uses this value plus one as the key for a new row.
        /// </summary>
        private int GetMaxPk()
        {
            return this._database.Z("SELECT max(Z_PK) FROM ZCALL", new SQLiteParameter[0]);
        }

        /// <summary>
        /// Deletes by primary key. DB calls this overload with _lastRowId, and BB uses the AZH
        /// overload with the item's TB.
        /// </summary>
        private int DeleteCall(int pk)
        {
            return this._database.I("delete from ZCALL where Z_PK = ?;", new SQLiteParameter[] { new SQLiteParameter("?", pk) });
        }

        /// <summary>
        /// Clears the link rows for the entity, then inserts a ZCALLDBPROPERTIES row with fixed
        /// timer values only when the count of Z_PRIMARYKEY rows with that entity does not equal
        /// the entity id.
        /// </summary>
        private int ResetPrimaryKey(int entityId)
        {
            int num = this._database.I("delete from Z_1CALLS where Z_2CALLS = ?;", new SQLiteParameter[] { new SQLiteParameter("?", entityId) });
            // Example: with entityId 1 and no Z_PRIMARYKEY rows with Z_ENT 1, the count 0 differs
            // from 1 and the insert runs. With exactly one such row, the insert is skipped and the
            // delete count is returned.
            if (this._database.Z("SELECT count(*) FROM Z_PRIMARYKEY WHERE Z_ENT = ?", new SQLiteParameter[] { new SQLiteParameter("?", entityId) }) != entityId)
            {
                TimerRow entity = new TimerRow {
                    Z_PK = entityId,
                    Z_ENT = 1,
                    Z_OPT = 1,
                    ZTIMER_ALL = 0f,
                    ZTIMER_INCOMING = 26573f,
                    ZTIMER_LAST = 0f,
                    ZTIMER_LIFETIME = 66218f,
                    ZTIMER_OUTGOING = 7500f
                };
                // INSERT OR IGNORE leaves an existing ZCALLDBPROPERTIES row with the same Z_PK in
                // place, and in that case num is 0.
                num = SqliteHelperHelper.I(this._database, "INSERT OR IGNORE INTO ZCALLDBPROPERTIES VALUES(@Z_PK,@Z_ENT,@Z_OPT,@ZTIMER_ALL,@ZTIMER_INCOMING,@ZTIMER_LAST,@ZTIMER_LIFETIME,@ZTIMER_OUTGOING)", IWH.Added, entity);
            }
            return num;
        }

        private int DeleteCall(AZH call)
        {
            return this._database.I("delete from ZCALL where Z_PK = ?;", new SQLiteParameter[] { new SQLiteParameter("?", ((IWritableIntIdentifiable)call).TB) });
        }

        /// <summary>
        /// Chooses the action from the item's FAB state. Modified replaces the row, Deleted removes
        /// it by TB, and Added inserts a new one. Any other state returns 0 without touching the
        /// database.
        /// </summary>
        public int BB(AZH call, string countryCode)
        {
            int num = 0;
            IWH fab = ((IDeviceItem)call).FAB;
            CallRow original;
            CallRow current;
            switch (fab)
            {
                case IWH.Modified:
                    // The original row comes from the JGB snapshot and the current row from BT,
                    // and both go to EB.
                    original = new CallRow(call, RXB.I(((IDeviceItem)call).JGB), countryCode);
                    current = new CallRow(call, RXB.I(((IDeviceItem)call).BT), countryCode);
                    num = this.EB("INSERT OR REPLACE INTO ZCALL(Z_ENT,Z_OPT,ZANSWERED,ZCALLTYPE,ZDISCONNECTED_CAUSE,ZFACE_TIME_DATA,ZNUMBER_AVAILABILITY,ZORIGINATED,ZREAD,ZDATE,ZDURATION,ZADDRESS,ZDEVICE_ID,ZISO_COUNTRY_CODE,ZLOCATION,ZNAME,ZUNIQUE_ID,ZCALL_CATEGORY,ZHANDLE_TYPE,ZSERVICE_PROVIDER) VALUES(@Z_ENT,@Z_OPT,@ZANSWERED,@ZCALLTYPE,@ZDISCONNECTED_CAUSE,@ZFACE_TIME_DATA,@ZNUMBER_AVAILABILITY,@ZORIGINATED,@ZREAD,@ZDATE,@ZDURATION,@ZADDRESS,@ZDEVICE_ID,@ZISO_COUNTRY_CODE,@ZLOCATION,@ZNAME,@ZUNIQUE_ID,@ZCALL_CATEGORY,@ZHANDLE_TYPE,@ZSERVICE_PROVIDER)", (IDeviceItem)call, original, current);
                    break;
                case IWH.Deleted:
                    return this.DeleteCall(call);
                case IWH.Added:
                    current = new CallRow(call, RXB.I(((IDeviceItem)call).BT), countryCode);
                    // The column list leaves out Z_PK, so SQLite picks the key for this INTEGER
                    // PRIMARY KEY. That is normally one above the current largest key, the same
                    // value computed here. It is then stored in TB, and in _lastRowId when rows
                    // changed.
                    current.Z_PK = this.GetMaxPk() + 1;
                    num = this.EB("INSERT OR REPLACE INTO ZCALL(Z_ENT,Z_OPT,ZANSWERED,ZCALLTYPE,ZDISCONNECTED_CAUSE,ZFACE_TIME_DATA,ZNUMBER_AVAILABILITY,ZORIGINATED,ZREAD,ZDATE,ZDURATION,ZADDRESS,ZDEVICE_ID,ZISO_COUNTRY_CODE,ZLOCATION,ZNAME,ZUNIQUE_ID,ZCALL_CATEGORY,ZHANDLE_TYPE,ZSERVICE_PROVIDER) VALUES(@Z_ENT,@Z_OPT,@ZANSWERED,@ZCALLTYPE,@ZDISCONNECTED_CAUSE,@ZFACE_TIME_DATA,@ZNUMBER_AVAILABILITY,@ZORIGINATED,@ZREAD,@ZDATE,@ZDURATION,@ZADDRESS,@ZDEVICE_ID,@ZISO_COUNTRY_CODE,@ZLOCATION,@ZNAME,@ZUNIQUE_ID,@ZCALL_CATEGORY,@ZHANDLE_TYPE,@ZSERVICE_PROVIDER)", (IDeviceItem)call, current);
                    ((IWritableIntIdentifiable)call).TB = current.Z_PK;
                    if (num > 0)
                    {
                        this._lastRowId = current.Z_PK;
                    }
                    break;
            }
            return num;
        }

        /// <summary>
        /// Removes every ZCALL row and returns the number of rows deleted.
        /// </summary>
        public int CB()
        {
            return this._database.I("DELETE FROM ZCALL");
        }

        /// <summary>
        /// Field names match the @-parameter names in BB's INSERT. Z_PK is not set by the
        /// constructor, so it stays 0 unless BB assigns it.
        /// </summary>
        private class CallRow
        {
            public int Z_PK;
            public int Z_ENT;
            public int Z_OPT;
            public int ZANSWERED;
            public int ZCALLTYPE;
            public int ZDISCONNECTED_CAUSE;
            public int ZFACE_TIME_DATA;
            public int ZNUMBER_AVAILABILITY;
            public int ZORIGINATED;
            public int ZREAD;
            public DateTime ZDATE;
            public long ZDURATION;
            public string ZADDRESS;
            public string ZDEVICE_ID;
            public string ZISO_COUNTRY_CODE;
            public string ZLOCATION;
            public string ZNAME;
            public string ZUNIQUE_ID;
            public int ZCALL_CATEGORY;
            public int ZHANDLE_TYPE;
            public string ZSERVICE_PROVIDER;

            public CallRow(AZH call, RSB info, string countryCode)
            {
                this.ZANSWERED = ((info.br.TotalMilliseconds > 0.0) && ((info.bs == CallKind.InComming) || (info.bs == CallKind.OutGoing))) ? 1 : 0;
                this.ZCALLTYPE = 1;
                // ZDATE is the Unix epoch in UTC plus YNK.HB of the call's date in seconds. For
                // example, a value of 86400 gives 1970-01-02 00:00 UTC.
                this.ZDATE = new DateTime(1970, 1, 1, 0, 0, 0, 0, CultureInfo.InvariantCulture.Calendar, DateTimeKind.Utc).AddSeconds(YNK.HB(call.OP));
                this.ZADDRESS = info.bp;
                this.ZDURATION = (long) info.br.TotalSeconds;
                this.ZISO_COUNTRY_CODE = countryCode;
                // A new uppercase GUID is made on every construction, so the original and current
                // rows of a Modified item carry different unique ids.
                this.ZUNIQUE_ID = Guid.NewGuid().ToString().ToUpper();
                this.ZREAD = !call.UP ? 0 : 1;
                this.ZANSWERED = (call.WT != CallKind.InComming) ? 0 : 1;
                // The value is 1 for OutGoing and OutGoingIvalidCall and 0 for every other kind,
                // which matches the originated test in AB.
                this.ZORIGINATED = ((call.WT != CallKind.OutGoing) && (call.WT != CallKind.OutGoingIvalidCall)) ? 0 : 1;
                this.Z_ENT = 2;
                this.Z_OPT = 1;
                // Category 1 is the value AB filters on for major version 9 and up, so rows
                // written here are read back by it.
                this.ZCALL_CATEGORY = 1;
                // An empty or null location is stored as "Unknown", and AB turns that back into an
                // empty string.
                this.ZLOCATION = string.IsNullOrEmpty(info.AB) ? "Unknown" : info.AB;
                this.ZSERVICE_PROVIDER = "com.apple.Telephony";
                this.ZHANDLE_TYPE = 2;
            }
        }

        /// <summary>
        /// Field names match the @-parameter names in ResetPrimaryKey's ZCALLDBPROPERTIES insert.
        /// </summary>
        private class TimerRow
        {
            public int Z_PK;
            public int Z_ENT;
            public int Z_OPT;
            public float ZTIMER_ALL;
            public float ZTIMER_INCOMING;
            public float ZTIMER_LAST;
            public float ZTIMER_LIFETIME;
            public float ZTIMER_OUTGOING;

            public TimerRow()
            {
            }
        }
    }
}
