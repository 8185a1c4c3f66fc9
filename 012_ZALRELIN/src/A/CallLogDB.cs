/*
 * Provides the shared base for the call-history SQLite stores. It opens a ZKK database wrapper
 * over a given file, disposes that wrapper, and chooses the schema variant from the major version.
 * The internal EB write helper runs a statement for a changed item. When the item was added and at
 * least one row changed, it copies the new row id back into the item. Derived classes use
 * _dbFileFullName, _dbVersion and _database for their own queries.
 */
namespace A
{
    using MobileDevice;
    using System;
    using System.Data.SQLite;
    using System.IO;
    using Utilities;
    using ZALRELIN;
    using ZALRELIN.Device;
    using WUL.ExceptionEx;

    public abstract class CallLogDB
    {
        protected string _dbFileFullName;
        protected Version _dbVersion;
        /// <summary>
        /// The one connection wrapper shared by all queries of this instance and its derived class.
        /// It is disposed through EB.
        /// </summary>
        protected ZKK _database;

        public CallLogDB(string fileName, Version version)
        {
            this._dbFileFullName = fileName;
            this._dbVersion = version;
            // Dates are stored as Unix epoch values read as UTC, and the journal uses write-ahead
            // logging.
            this._database = new ZKK(this._dbFileFullName, SQLiteDateFormats.UnixEpoch, DateTimeKind.Utc, SQLiteJournalModeEnum.Wal, SQLiteConnectionFlags.LogCallbackException | SQLiteConnectionFlags.NoBindFunctions);
        }

        /// <summary>
        /// The finalizer and Dispose both reach EB. Dispose then suppresses finalization so the
        /// cleanup does not run a second time from the finalizer.
        /// </summary>
        ~CallLogDB()
        {
            this.EB(false);
        }

        public void Dispose()
        {
            this.EB(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Disposes _database whenever it is non-null, whatever the value of disposing.
        /// </summary>
        public void EB(bool disposing)
        {
            if (this._database != null)
            {
                this._database.Dispose();
            }
        }

        public static TSB EB(Version version, string fileName)
        {
            return EB(version, fileName, false);
        }

        /// <summary>
        /// Only the major version decides the variant. For example, 9.x and 8.0 give CallLogDB8,
        /// while 7.x, 6.x and any lower version give CallLogDB7. createDBFile is passed through so
        /// the chosen class can build its schema.
        /// </summary>
        public static TSB EB(Version version, string fileName, bool createDBFile)
        {
            if (version.Major >= 8)
            {
                return new CallLogDB8(fileName, version, createDBFile);
            }
            return new CallLogDB7(fileName, version, createDBFile);
        }

        /// <summary>
        /// Only checks that the file exists on disk, so it is true for an existing file that is
        /// empty or has no tables.
        /// </summary>
        public bool I
        {
            get
            {
                return File.Exists(this._dbFileFullName);
            }
        }

        private int GetLastInsertRowId()
        {
            return (int)this._database.I();
        }

        internal int EB(string sql, IDeviceItem item, object current)
        {
            return this.EB(sql, item, (object)null, current);
        }

        /// <summary>
        /// Runs the statement through SqliteHelperHelper, using the item's FAB state and the
        /// original and current row objects. It returns the number of affected rows.
        /// </summary>
        internal int EB(string sql, IDeviceItem item, object original, object current)
        {
            int num = SqliteHelperHelper.I(this._database, sql, item.FAB, original, current);
            if (num > 0)
            {
                IWH fab = item.FAB;
                // Only an added item receives a new id, and only when rows changed and QXB.I gives
                // a writable identifier. The BB methods of the derived classes then overwrite TB
                // with the key they computed themselves.
                if (fab == IWH.Added)
                {
                    IWritableIntIdentifiable sbi = QXB.I(item);
                    if (sbi != null)
                    {
                        sbi.TB = this.GetLastInsertRowId();
                    }
                }
            }
            return num;
        }

        /// <summary>
        /// The row shape that both derived AB methods read through
        /// _database.I&lt;CallLogDBItem&gt;.
        /// </summary>
        protected class CallLogDBItem
        {
            public int id;
            public string address;
            public int flags;
            public long duration;
            public long date;
            public bool answered;
            public int originated;
            public int opt;
            public bool read;
            public string location;
            public CallLogDBItem()
            {
            }
        }
    }
}
