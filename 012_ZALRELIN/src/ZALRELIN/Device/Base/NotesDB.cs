/*
 * Reads and maintains a notes SQLite database through a SqliteHelper opened with Unix-epoch UTC
 * dates and WAL journaling. NotesDB holds the path, the version and the helper, owns their
 * disposal, and GetDB picks the concrete class by the version's major number. NotesDB also writes
 * a data item into a table and, for new rows, copies the inserted row id back onto int-keyed
 * items. NotesDB8 can build the schema when the file is missing, empty or reported corrupt. It
 * also reads notes joined to their bodies into BaseNoteRecord objects, and deletes single notes or
 * clears the note tables.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Reflection;
using System.Runtime.Remoting.Services;
using ZALRELIN.Common.Data;
using ZALRELIN.Common;

namespace ZALRELIN.Device.Base
{
    public class NotesDB
    {
        protected string dbPath;
        protected System.Version version;
        /// <summary>
        /// Created in the constructor and shared by every query; it is released only through
        /// Dispose or the finalizer.
        /// </summary>
        protected SqliteHelper helper;

        /// <summary>
        /// Every instance opens with the same settings: dates as Unix epoch values in UTC, WAL
        /// journal, and the two listed connection flags.
        /// </summary>
        public NotesDB( string dbPath, Version version )
        {
            this.dbPath = dbPath;
            this.version = version;
            this.helper = new SqliteHelper(this.dbPath,
                SQLiteDateFormats.UnixEpoch,
                DateTimeKind.Utc,
                SQLiteJournalModeEnum.Wal,
                SQLiteConnectionFlags.LogCallbackException | SQLiteConnectionFlags.NoBindFunctions);
        }
        
        /// <summary>
        /// Runs only if Dispose was never called, and then also disposes the helper.
        /// </summary>
        ~NotesDB()
        {
            Dispose(false);
        }

        /// <summary>
        /// Suppressing the finalizer keeps the helper from being disposed a second time on the
        /// finalizer thread.
        /// </summary>
        public void Dispose()
        {
            Dispose( true );
            GC.SuppressFinalize( this );
        }

        /// <summary>
        /// Disposes the helper on both the explicit path and the finalizer path.
        /// </summary>
        public void Dispose( Boolean disposing )
        {
            if ( helper != null )
            {
                helper.Dispose();
            }
        }

        /// <summary>
        /// Never builds the schema; callers that want creation use the three-argument overload.
        /// </summary>
        public static INotesDB GetDB( string dbPath, System.Version version )
        {
            return GetDB(dbPath, version, false);
        }
        
        /// <summary>
        /// Example: major 9 or higher yields NotesDB9, and major 8 or lower yields NotesDB8;
        /// needCheckCreate is passed on unchanged.
        /// </summary>
        public static INotesDB GetDB(string dbPath, System.Version version, bool needCheckCreate)
        {
            if (version.Major > 8)
                return new NotesDB9(dbPath, version, needCheckCreate);
            else
                return new NotesDB8(dbPath, version, needCheckCreate);
        }

        /// <summary>
        /// Only checks that the file is present, not that it holds the notes tables.
        /// </summary>
        public Boolean Exists
        {
            get { return File.Exists(dbPath); }
        }

        /// <summary>
        /// 不能使用 SELECT last_insert_rowid()
        /// </summary>
        /// <returns></returns>
        private Int32 GetLastInsertRowId()
        {
            return (Int32)helper.GetLastInsertRowId();
        }

        /// <summary>
        /// For callers without an original object; originalObj is passed as null.
        /// </summary>
        internal Int32 UpdateTableByDataItem(string tableName, IDataItem dataItem, object currentObj)
        {
            return UpdateTableByDataItem(tableName, dataItem, null, currentObj);
        }

        /// <summary>
        /// SqliteHelperHelper builds and runs the statement from the item's state and the two
        /// objects. Only for a New item with at least one affected row is the new row id then
        /// stored on items that implement IRWIntIdKeyDataItem; updated or deleted items keep their
        /// ids.
        /// </summary>
        internal Int32 UpdateTableByDataItem(string tableName,
                                             IDataItem dataItem,
                                             object originalObj,
                                             object currentObj)
        {
            Int32 rows = SqliteHelperHelper.UpdateTableByDataItem(helper,
                tableName, dataItem.ItemState, originalObj, currentObj);

            // Reading the id right after the insert keeps it tied to the row just written.
            if (rows > 0 && dataItem.ItemState == DataItemState.New)
            {
                IRWIntIdKeyDataItem intIdKeyDataItem = dataItem as IRWIntIdKeyDataItem;
                if (intIdKeyDataItem != null)
                {
                    intIdKeyDataItem.Id = GetLastInsertRowId();
                }
            }

            return rows;
        }
    }

    public class NotesDB8 : NotesDB, INotesDB
    {
        /// <summary>
        /// SQL text for the layout NotesDB8 reads; parameters are bound by name.
        /// </summary>
        private static class NoteSql
        {
            /// <summary>
            /// The LEFT JOIN on ZOWNER keeps a note that has no body, with null bodyId and content.
            /// Stored dates get 978307200 seconds added before being read as Unix time and shown in
            /// local time. Aliases are spelled exactly like NoteDBItem's fields, and rows come
            /// newest-modified first.
            /// </summary>
            public static string GetNotes = "SELECT a.Z_PK as id, b.Z_PK as bodyId, a.ZDELETEDFLAG as isDelete, a.ZSTORE as store, DATETIME(a.ZCREATIONDATE + 978307200, \"unixepoch\", \"localtime\") as creatTime, DATETIME(a.ZMODIFICATIONDATE + 978307200, \"unixepoch\", \"localtime\") as modifyTime, a.ZAUTHOR as author, a.ZSUMMARY as summary, a.ZTITLE as title, b.ZCONTENT as content FROM ZNOTE a LEFT JOIN ZNOTEBODY b ON a.Z_PK = b.ZOWNER  ORDER BY a.ZMODIFICATIONDATE DESC";
            public static string DeleteNote = "DELETE FROM ZNOTE WHERE Z_PK = @id";
            /// <summary>
            /// Removes the body rows keyed by the same owner column used in the GetNotes join.
            /// </summary>
            public static string DeleteNoteBody = "DELETE FROM ZNOTEBODY WHERE ZOWNER = @id";

            /// <summary>
            /// Clear1 to Clear3 empty the notes, bodies and change records; ClearAll runs them in
            /// that order.
            /// </summary>
            public static string Clear1 = "DELETE FROM ZNOTE";
            public static string Clear2 = "DELETE FROM ZNOTEBODY";
            public static string Clear3 = "DELETE FROM ZNOTECHANGE";

            /// <summary>
            /// Both counter updates target Z_PRIMARYKEY rows by Z_NAME; ClearAll calls them after
            /// emptying the tables.
            /// </summary>
            public static string UpdateId_PrimaryKey = "UPDATE Z_PRIMARYKEY SET Z_MAX = @max WHERE Z_NAME = \"Note\"";
            public static string UpdateBodyId_PrimaryKey = "UPDATE Z_PRIMARYKEY SET Z_MAX = @max WHERE Z_NAME = \"NoteBody\"";
        }

        /// <summary>
        /// Row shape for GetNotes; ExecuteDataList produces one per result row.
        /// </summary>
        private class NoteDBItem
        {
            [Obfuscation]
            public int id;
            [Obfuscation]
            public int bodyId;
            [Obfuscation]
            public int isDelete;
            [Obfuscation]
            public int store;
            [Obfuscation]
            public DateTime creatTime;
            [Obfuscation]
            public DateTime modifyTime;
            [Obfuscation]
            public string author;
            [Obfuscation]
            public string summary;
            [Obfuscation]
            public string title;
            [Obfuscation]
            public string content;

            /// <summary>
            /// Copies id, dates, author, summary, title and the body without its HTML tags (the
            /// title when that leaves it empty); encryption is always false for this format.
            /// </summary>
            public void Fill(BaseNoteRecord item)
            {
                item.id = id;
                item.createTime = creatTime;
                item.modifiedTime = modifyTime;
                item.author = author;
                item.summary = summary;
                item.title = title;
                item.encryption = false;

                string textContent = content;
                // CutHTMLLables takes the string by ref and replaces it with the stripped text.
                NoteHelper.CutHTMLLables(ref textContent);
                // When nothing is left after stripping and the title is not empty, the title
                // stands in as content; otherwise the stripped result is kept as it is.
                if (string.IsNullOrEmpty(textContent) && 
                    !string.IsNullOrEmpty(item.title))
                {
                    textContent = item.title;
                }
                item.content = textContent;
            }
        }

        /// <summary>
        /// The base constructor has already created the helper, so CheckCreateDB can use it;
        /// creation runs only when asked for.
        /// </summary>
        public NotesDB8(string dbPath, System.Version version, bool needCheckCreateDB)
            : base(dbPath, version )
        {
            if (needCheckCreateDB)
                CheckCreateDB();
        }

        /// <summary>
        /// A missing or zero-length file always needs a schema. For an existing file whose
        /// connection is not open, a probe query on ZNOTE decides. A Corrupt result closes the
        /// connection and deletes the file so it gets recreated, while any other SQLite error is
        /// only logged and the file is kept. Errors during creation are logged rather than thrown,
        /// so the constructor does not fail here.
        /// </summary>
        private void CheckCreateDB()
        {
            FileInfo fileInfo = new FileInfo(dbPath);
            bool need = (!fileInfo.Exists || fileInfo.Length == 0);
            if (!need && helper.Connection.State != ConnectionState.Open)
            {
                try
                {
                    // The result is unused; the query only shows whether the file can be read.
                    int count = helper.ExecuteIntScalar("select * from ZNOTE");
                }
                catch (SQLiteException se)
                {
                    Loger.WriteLine(string.Format("Open the db {0} error: ", dbPath), se);
                    if (se.ResultCode == SQLiteErrorCode.Corrupt)
                    {
                        need = true;
                        if (helper.Connection.State != ConnectionState.Closed)
                            helper.Connection.Close();
                        // The connection is closed first so the file is not held open while it is
                        // deleted.
                        fileInfo.Delete();
                    }
                }
            }
            if (need)
            {
                try
                {
                    // The folder must exist before CreateFile can write the new file into it.
                    if (!fileInfo.Directory.Exists)
                        fileInfo.Directory.Create();

                    SQLiteConnection.CreateFile(dbPath);
                    // Runs every createDBSqls statement through one helper call, building the
                    // empty schema.
                    helper.ExecuteNonQuery(createDBSqls);
                }
                catch (Exception ex)
                {
                    Loger.Write(ex);
                }
            }
        }

        /// <summary>
        /// Returns an empty list rather than null when the file is missing or the query yields no
        /// rows; otherwise every row is converted in the query's newest-first order.
        /// </summary>
        public IList<BaseNoteRecord> GetItems()
        {
            List<BaseNoteRecord> result = new List<BaseNoteRecord>();

            if (Exists)
            {
                List<NoteDBItem> dbitems = helper.ExecuteDataList<NoteDBItem>(NoteSql.GetNotes);
                if (dbitems != null && dbitems.Count > 0)
                {
                    foreach (NoteDBItem dbitem in dbitems)
                    {
                        BaseNoteRecord item = new BaseNoteRecord();
                        dbitem.Fill(item);
                        result.Add(item);
                    }
                }
            }

            return result;
        }

        int GetMaxPK()
        {
            return helper.ExecuteIntScalar("SELECT max(ROWID) FROM ZNOTE");
        }

        #region INotesDB 成员

        /// <summary>
        /// Counts every ZNOTE row, whatever its ZDELETEDFLAG value.
        /// </summary>
        public int GetNotesCount()
        {
            return helper.ExecuteIntScalar("select count(*) from ZNOTE");
        }

        public int GetNotesAttachmentsCount()
        {
            return 0;
        }

        public IList<BaseIOSNoteAttachmentRecord> GetAttachments(int noteid)
        {
            return null;
        }
        #endregion


        public int DeleteCallItem(INoteItem noteItem)
        {
            int rows = 0;
            SQLiteParameter[] parameters = {
                                           new SQLiteParameter("@id", noteItem.Id),
                                       };
            rows += helper.ExecuteNonQuery(NoteSql.DeleteNote, parameters);
            rows += helper.ExecuteNonQuery(NoteSql.DeleteNoteBody, parameters);
            return rows;
        }

        #region INotesDB 成员

        /// <summary>
        /// 不能使用 SELECT last_insert_rowid()
        /// </summary>
        /// <returns></returns>
        public int GetLastInsertRowId()
        {
            return (int)helper.GetLastInsertRowId();
        }

        public int UpdateNoteItem(INoteItem item)
        {
            return 0;
        }

        #endregion

        #region INotesDB 成员

        /// <summary>
        /// Only the rows removed from the three tables are counted; the two Z_PRIMARYKEY updates
        /// that follow are not added.
        /// </summary>
        public int ClearAll()
        {
            int result = 0;

            result += helper.ExecuteNonQuery(NoteSql.Clear1);
            result += helper.ExecuteNonQuery(NoteSql.Clear2);
            result += helper.ExecuteNonQuery(NoteSql.Clear3);

            SQLiteParameter[] paramters = { 
                                          new SQLiteParameter("@max", DbType.AnsiString)                                  
                                      };
            helper.ExecuteNonQuery(NoteSql.UpdateId_PrimaryKey, paramters);
            helper.ExecuteNonQuery(NoteSql.UpdateBodyId_PrimaryKey, paramters);

            return result;
        }

        #endregion

        #region INotesDB 成员

        public void Commit()
        {
        }

        #endregion

        /// <summary>
        /// CheckCreateDB runs these in order to build an empty database in the layout NotesDB8
        /// reads: ten tables with indexes on their linking columns. Z_PRIMARYKEY is created with no
        /// rows, so on a fresh file ClearAll's counter updates match nothing.
        /// </summary>
        static readonly string[] createDBSqls = new string[]{
            "CREATE TABLE ZACCOUNT ( Z_PK INTEGER PRIMARY KEY, Z_ENT INTEGER, Z_OPT INTEGER, ZTYPE INTEGER, ZDEFAULTSTORE INTEGER, ZACCOUNTIDENTIFIER VARCHAR, ZCONSTRAINTSPATH VARCHAR, ZNAME VARCHAR )",
            "CREATE INDEX ZACCOUNT_ZDEFAULTSTORE_INDEX ON ZACCOUNT (ZDEFAULTSTORE)",
            "CREATE TABLE ZNEXTID ( Z_PK INTEGER PRIMARY KEY, Z_ENT INTEGER, Z_OPT INTEGER, ZCOUNTER INTEGER )",
            "CREATE TABLE ZNOTE ( Z_PK INTEGER PRIMARY KEY, Z_ENT INTEGER, Z_OPT INTEGER, ZCONTAINSCJK INTEGER, ZCONTENTTYPE INTEGER, ZDELETEDFLAG INTEGER, ZEXTERNALFLAGS INTEGER, ZEXTERNALSEQUENCENUMBER INTEGER, ZEXTERNALSERVERINTID INTEGER, ZINTEGERID INTEGER, ZISBOOKKEEPINGENTRY INTEGER, ZBODY INTEGER, ZSTORE INTEGER, ZCREATIONDATE TIMESTAMP, ZMODIFICATIONDATE TIMESTAMP, ZAUTHOR VARCHAR, ZGUID VARCHAR, ZSERVERID VARCHAR, ZSUMMARY VARCHAR, ZTITLE VARCHAR )",
            "CREATE INDEX ZNOTE_ZINTEGERID_INDEX ON ZNOTE (ZINTEGERID)",
            "CREATE INDEX ZNOTE_ZBODY_INDEX ON ZNOTE (ZBODY)",
            "CREATE INDEX ZNOTE_ZSTORE_INDEX ON ZNOTE (ZSTORE)",
            "CREATE TABLE ZNOTEATTACHMENT ( Z_PK INTEGER PRIMARY KEY, Z_ENT INTEGER, Z_OPT INTEGER, ZNOTE INTEGER, ZCONTENTID VARCHAR, ZFILENAME VARCHAR, ZMIMETYPE VARCHAR )",
            "CREATE INDEX ZNOTEATTACHMENT_ZNOTE_INDEX ON ZNOTEATTACHMENT (ZNOTE)",
            "CREATE TABLE ZNOTEBODY ( Z_PK INTEGER PRIMARY KEY, Z_ENT INTEGER, Z_OPT INTEGER, ZOWNER INTEGER, ZCONTENT VARCHAR, ZEXTERNALCONTENTREF VARCHAR, ZEXTERNALREPRESENTATION BLOB )",
            "CREATE INDEX ZNOTEBODY_ZOWNER_INDEX ON ZNOTEBODY (ZOWNER)",
            "CREATE TABLE ZNOTECHANGE ( Z_PK INTEGER PRIMARY KEY, Z_ENT INTEGER, Z_OPT INTEGER, ZCHANGETYPE INTEGER, ZSTORE INTEGER, ZNOTEINTEGERIDS BLOB, ZNOTESERVERIDS BLOB, ZNOTESERVERINTIDS BLOB )",
            "CREATE INDEX ZNOTECHANGE_ZSTORE_INDEX ON ZNOTECHANGE (ZSTORE)",
            "CREATE TABLE ZPROPERTY ( Z_PK INTEGER PRIMARY KEY, Z_ENT INTEGER, Z_OPT INTEGER, ZPROPERTYKEY VARCHAR, ZPROPERTYVALUE BLOB )",
            "CREATE TABLE ZSTORE ( Z_PK INTEGER PRIMARY KEY, Z_ENT INTEGER, Z_OPT INTEGER, ZACCOUNT INTEGER, ZEXTERNALIDENTIFIER VARCHAR, ZNAME VARCHAR, ZSYNCANCHOR VARCHAR )",
            "CREATE INDEX ZSTORE_ZACCOUNT_INDEX ON ZSTORE (ZACCOUNT)",
            "CREATE TABLE Z_METADATA (Z_VERSION INTEGER PRIMARY KEY, Z_UUID VARCHAR(255), Z_PLIST BLOB)",
            "CREATE TABLE Z_PRIMARYKEY (Z_ENT INTEGER PRIMARY KEY, Z_NAME VARCHAR, Z_SUPER INTEGER, Z_MAX INTEGER)",
        };
    }
}
