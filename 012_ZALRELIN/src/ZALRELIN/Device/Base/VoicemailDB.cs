/*
 * Reads and edits the voicemail SQLite table at a given path through a SqliteHelper opened in WAL
 * mode with Unix-epoch UTC dates. GetItems runs one select whose column aliases match the fields
 * of VoicemailDBItem, then copies each row into an IOSVoicemailRecord and derives its audio file
 * name and path from the remote uid. UpdateVoicemaileItem dispatches on the item's state. Deletes
 * go by ROWID. Modifications build a VoicemailTable row image from the original and the current
 * record. New items get a key one past the current maximum ROWID, and after a successful insert
 * the item's id is read back from the last inserted row id.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
 
using System.Reflection;

using ZALRELIN.Device;
using ZALRELIN.Device.Base;
using ZALRELIN.Common;
using ZALRELIN.Common.Data;

namespace ZALRELIN.Device.Base
{
    public interface IVoicemailDB : IDisposable
    {
        bool Exists { get; }
        int GetVoicemailsCount();
        IList<IOSVoicemailRecord> GetItems();
        int UpdateVoicemaileItem(IVoicemail item);
        int ClearAll();
        void Commit();
    }

    public class VoicemailDB : IVoicemailDB
    {
        #region Privates

        protected string dbPath;
        protected Version version;
        protected SqliteHelper helper;

        private long maxKey;

        #endregion

        #region Constructor / Destructor

        /// <summary>
        /// The helper is created right away for the given path, and the version is only stored.
        /// </summary>
        public VoicemailDB(Version version, string dbPath)
        {
            this.version = version;
            this.dbPath = dbPath;
            helper = new SqliteHelper(this.dbPath, SQLiteDateFormats.UnixEpoch, DateTimeKind.Utc, SQLiteJournalModeEnum.Wal, SQLiteConnectionFlags.LogCallbackException | SQLiteConnectionFlags.NoBindFunctions);
        }

        ~VoicemailDB()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Disposes the helper whenever it is non-null, whatever the value of disposing.
        /// </summary>
        public void Dispose(bool disposing)
        {
            if (helper != null)
            {
                helper.Dispose();
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Gives the highest ROWID, which is the base for the key of a newly inserted row.
        /// </summary>
        private Int32 GetMaxPK()
        {
            return helper.ExecuteIntScalar("SELECT max(ROWID) FROM voicemail");
        }

        public Int32 GetVoicemailsCount()
        {
            return helper.ExecuteIntScalar("select count(*) from voicemail");
        }

        /// <summary>
        /// Returns an empty list, never null, when the file is missing or the query yields no rows.
        /// </summary>
        public IList<IOSVoicemailRecord> GetItems()
        {
            List<IOSVoicemailRecord> ret = new List<IOSVoicemailRecord>();

            if (Exists)
            {
                List<VoicemailDBItem> vml = helper.ExecuteDataList<VoicemailDBItem>(VoicemailSql.SelectVoicemail);

                if (vml != null && vml.Count > 0)
                {
                    foreach (VoicemailDBItem item in vml)
                    {
                        IOSVoicemailRecord ivm = new IOSVoicemailRecord();
                        item.Fill(ivm);
                        ret.Add(ivm);
                    }
                }
            }
            return ret;
        }
        
        private static class VoicemailSql
        {
            /// <summary>
            /// DATETIME with unixepoch and localtime turns the stored seconds into local wall-clock
            /// text. For example, 0 becomes 1970-01-01 00:00:00 when the zone is UTC.
            /// </summary>
            public static string SelectVoicemail = 
		"select ROWID as id, remote_uid as uid, DATETIME(date, \"unixepoch\", \"localtime\") as addedtime , "+
                "token,  sender, callback_num as number, duration, flags as state from voicemail";

            public static string ClearVoicemaile = "DELETE FROM voicemail";
        }

        private class VoicemailDBItem
        {
            [Obfuscation]public int id;
            [Obfuscation]public int uid;
            [Obfuscation]public DateTime addedtime;
            [Obfuscation]public string token;
            [Obfuscation]public string sender;
            [Obfuscation]public string number;
            [Obfuscation]public int duration;
            [Obfuscation]public int state;

            public VoicemailDBItem() { }

            /// <summary>
            /// AddedTime and ModifiedTime share the one date. The file name is the uid plus .amr,
            /// so uid 17 gives 17.amr under /var/mobile/Library/Voicemail, and the MIME type is
            /// looked up from that extension.
            /// </summary>
            public void Fill(IOSVoicemailRecord item)
            {
                item.Id = id;
                item.uid = uid;
                item.AddedTime = item.ModifiedTime = addedtime;
                item.token = token;

                item.Title = sender;
                item.Number = number;

                item.Duration = duration;  
                item.State = (VoicemailState)state;
                string ext = item.Extension = "amr";
                string fn = item.FileName = uid + "." + ext;
                item.Path = System.IO.UnixPath.Combine("/var/mobile/Library/Voicemail", fn);
                item.MediaType = MediaType.Voice;
                item.Category = MediaCategoryType.Voicemail;
                item.StoreMedium = StoreMedium.Device;
                item.MimeType = MimeTypes.MimeTypeByExtension(ext);
            }
        }

        /// <summary>
        /// Row image passed to the update helper, with field names matching the voicemail columns
        /// read by the select.
        /// </summary>
        private class VoicemailTable
        {
            [Obfuscation]public Int64 ROWID;
            [Obfuscation]public Int64 remote_uid;
            [Obfuscation]public Int64 date;
            [Obfuscation]public string token;
            [Obfuscation]public string sender;
            [Obfuscation]public string callback_num;
            [Obfuscation]public Int32 duration;
            [Obfuscation]public Int64 expiration;
            [Obfuscation]public Int64 trashed_date;
            [Obfuscation]public Int32 flags;

            /// <summary>
            /// ROWID, remote_uid and token come from the record, but name, number, duration, state
            /// and date come from the item. The original and current images built for a
            /// modification therefore share the item's values and differ only in the record-sourced
            /// fields.
            /// </summary>
            public VoicemailTable(IVoicemail item, IOSVoicemailRecord record)
            {
                ROWID = record.Id;
                remote_uid = record.uid;
                sender = item.Name;
                callback_num = item.Number;
                duration = (Int32)item.Duration;
                flags = (int)item.State;
                // A null or empty token falls back to the literal Complete.
                if (string.IsNullOrEmpty(record.token))
                    token = "Complete";
                else
                    token = record.token;

                // Date and expiration both get the added time as seconds since 1970, and
                // trashed_date is zeroed.
                date = expiration = (Int64)(item.AddedTime.ToEpoch1970());
                trashed_date = 0;
            }
        }
        
        /// <summary>
        /// Returns the number of affected rows. Unchanged items, and any state not listed in the
        /// switch, return 0.
        /// </summary>
        public int UpdateVoicemaileItem(IVoicemail item)
        {
            int count = 0;
            switch (item.ItemState)
            {
                case DataItemState.Unchanged:
                    break;
                case DataItemState.Deleted:
                    count = DeleteItem(item);
                    break;
                case DataItemState.Modified:
                    // The original record gives the before-image used alongside the current one
                    // when the helper writes the change.
                    VoicemailTable oVT = new VoicemailTable(item, (IOSVoicemailRecord)item.OriginalRecord);
                    VoicemailTable VT = new VoicemailTable(item, (IOSVoicemailRecord)item.Record);
                    count = UpdateTableByDataItem("voicemail", item, oVT, VT);
                    break;
                case DataItemState.New:
                    VT = new VoicemailTable(item, (IOSVoicemailRecord)item.Record);
                    // If the highest ROWID is 41, the new row is written with ROWID 42.
                    VT.ROWID = GetMaxPK() + 1;
                    count = UpdateTableByDataItem("voicemail", item, VT);

                    if (count > 0)
                    {
                        maxKey = VT.ROWID;
                    }

                    break;
            }
            return count;
        }

        public int ClearAll()
        {
            return helper.ExecuteNonQuery(VoicemailSql.ClearVoicemaile);
        }

        public void Commit()
        {
        }

        /// <summary>
        /// Deletes by the item's Id, which for loaded rows is the ROWID copied in Fill.
        /// </summary>
        private int DeleteItem(IVoicemail Item)
        {
            string sql0 = "delete from voicemail where ROWID=@id";
            SQLiteParameter[] sqps0 = new SQLiteParameter[]
            {
                new SQLiteParameter("@id",Item.Id)
            };
            return helper.ExecuteNonQuery(sql0, sqps0);
        }

        private long GetLastInsertRowId()
        {
            return helper.GetLastInsertRowId();
        }
        
        /// <summary>
        /// Overload for writes with no before-image, which passes null as the original.
        /// </summary>
        internal int UpdateTableByDataItem(string tableName, IDataItem dataItem, Object currentObj)
        {
            return UpdateTableByDataItem(tableName, dataItem, null, currentObj);
        }

        /// <summary>
        /// Hands the write to SqliteHelperHelper along with the item's state. After a successful
        /// insert, an item implementing IRWLongIdKeyDataItem takes the last inserted row id as its
        /// Id, so later updates or deletes target that row.
        /// </summary>
        internal int UpdateTableByDataItem(string tableName, IDataItem dataItem, Object originalObj, Object currentObj)
        {
            int count = SqliteHelperHelper.UpdateTableByDataItem(helper, tableName, dataItem.ItemState, originalObj, currentObj);

            if (count > 0 && dataItem.ItemState == DataItemState.New)
            {
                var iface = dataItem as IRWLongIdKeyDataItem;
                if (iface != null)
                {
                    iface.Id = GetLastInsertRowId();
                }
            }

            return count;
        }
        
        /// <summary>
        /// Checked against the file system on each access, so it reflects the file at call time.
        /// </summary>
        public bool Exists
        {
            get { return File.Exists(dbPath); }
        }

        #endregion
    }
}
