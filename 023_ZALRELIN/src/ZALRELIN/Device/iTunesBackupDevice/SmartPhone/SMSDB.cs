/*
 * Reads the message database of an iOS backup and turns its chats, messages and attachments into
 * SmsDBThread, SmsDBItem and AttachmentDBItem objects. The SMSDB constructor picks one of two
 * nested data-access classes by the device's iOS version, and every query is forwarded to it:
 * SMS5UpperDao for the chat, handle and chat_message_join schema of major version 6 and up, and
 * SMS5LowerDao for the group_id and madrid_* schema below that. Each public DAO method takes the
 * sync object shared with the caller, opens a fresh SqliteHelper on the database file, does its
 * work through an overload that takes that helper, and then disposes it. Thread listing feeds item
 * listing: GetItems walks every thread and then that thread's items, and attachment bytes are
 * opened later through GetAttachmentStream, either from a backup file next to the database or from
 * msg_pieces rows. Shared static helpers convert stored timestamps and compare phone numbers or
 * email addresses.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using ZALRELIN.Device.iTunesBackupDevice.Serialization;
using System.Data;
using ZALRELIN.Common.Data;
using System.IO;
using ZALRELIN.Device.iTunesBackupDevice.Utility;
using System.Xml;
using System.Text.RegularExpressions;
using SqliteParameter = System.Data.SQLite.SQLiteParameter;
using SqliteDataReader = System.Data.SQLite.SQLiteDataReader;
using ZALRELIN.Device.iTunesBackupDevice.COM;
using ZALRELIN.Common;
using Loger = ZALRELIN.Device.iTunesBackupDevice.Utility.Loger;
namespace ZALRELIN.Device.iTunesBackupDevice.SmartPhone
{
    /// <summary>
    /// Front object for one message database file. It holds a single DAO, chosen once in the
    /// constructor, and the directory where attachment files are looked up. Most members pass
    /// straight through to the DAO and return an empty array, null, false or zero when no DAO is
    /// set.
    /// </summary>
    class SMSDB : ISMSDB, IBatchDB
    {
        /// <summary>
        /// Set once by the constructor and never replaced. All reads go through it, and
        /// GetAttachmentStream reuses its SmsDBPath for msg_pieces lookups.
        /// </summary>
        private ISMSDBDao smsDBdao;
        /// <summary>
        /// Base for timestamps counted in seconds from 1970-01-01. GetEmailDateTime uses it for
        /// OriginType.SMS and for any type other than the two 2001 ones.
        /// </summary>
        private static readonly DateTime emailOriginalDateTime1970 = new DateTime(1970, 1, 1);
        /// <summary>
        /// Base for timestamps counted from 2001-01-01. It is selected for
        /// OriginType.iMessageOrIOS6 and OriginType.iMessageOrIOS60.
        /// </summary>
        private static readonly DateTime emailOriginalDateTime2001 = new DateTime(2001, 1, 1);
        private static readonly DateTime emailOriginalDateTime2001For60 = new DateTime(2000, 12, 31, 16, 0, 0);
        private const string SMSItemMsgPieces = "select [ROWID] as [ROWID] ,[data] as [data] ,[content_loc] as [contentLoc] ,[content_type] as [mimeType] from [msg_pieces] where [ROWID]=@ROWID";
        /// <summary>
        /// Directory that holds the database file. GetAttachmentStream expects attachment files,
        /// named by hash, to sit in this same directory.
        /// </summary>
        private string tempDir;
        /// <summary>
        /// Major version 6 and up gets SMS5UpperDao, given only the minor number, which that class
        /// later tests for zero. Below 6 gets SMS5LowerDao, told to read iMessage data only when
        /// the major number is exactly 5. Example: 6.0 gives SMS5UpperDao with version 0, 5.1 gives
        /// SMS5LowerDao reading iMessage, and 4.3 gives SMS5LowerDao without it.
        /// </summary>
        public SMSDB(string dbPath, Version version, object sync, string udid)
        {
            if (version.Major >= 6)
            {
                smsDBdao = new SMS5UpperDao(dbPath, version.Minor, sync);
            }
            else
            {
                smsDBdao = new SMS5LowerDao(dbPath, (version.Major == 5), sync);
            }
            tempDir = Path.GetDirectoryName(dbPath);
        }
        /// <summary>
        /// Exposes the directory derived from the database path, which is the same place
        /// GetAttachmentStream searches for attachment files.
        /// </summary>
        public string GetTempPath
        {
            get
            {
                return tempDir;
            }
        }
        #region IDisposable Members

        /// <summary>
        /// Dispose and the finalizer both route to Dispose(bool), which releases nothing. This
        /// class keeps no open connection, because each DAO call opens and disposes its own
        /// SqliteHelper.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }

        ~SMSDB() 
        {
            Dispose(false);
        }

        protected virtual void Dispose(bool disposing)
        {
        }

        #endregion
        /// <summary>
        /// BeginRead and EndRead do nothing. Locking happens inside each DAO call with the shared
        /// sync object, not around a read session.
        /// </summary>
        public void BeginRead()
        {
        }
        public void EndRead()
        {
        }
        /// <summary>
        /// Delegates to the two-argument overload without forcing.
        /// </summary>
        public bool Refresh(IProgress progress)
        {
            return Refresh(false, progress);
        }
        /// <summary>
        /// Reports success without touching the database and ignores force and progress. Each query
        /// reads the file afresh, so there is no cache to rebuild.
        /// </summary>
        public bool Refresh(bool force, IProgress progress)
        {
            return true;
        }
        /// <summary>
        /// Both sync hooks are empty, since this class only reads.
        /// </summary>
        public void SuspendSync()
        {
        }
        public void PerformSync()
        {
        }

        /// <summary>
        /// The count is the sum of per-thread message counts from the DAO, so it costs as much as a
        /// full thread listing. It returns false with a count of 0 only when no DAO is set.
        /// </summary>
        public bool GetCount(out int count)
        {
            if (smsDBdao != null)
            {
                count = smsDBdao.GetSMSCount();
                return true;
            }
            count = 0;
            return false;
        }

        /// <summary>
        /// Reports the byte length of the database file itself, not of the messages or attachments.
        /// FileInfo.Length throws if the file no longer exists.
        /// </summary>
        public bool GetSize(out long size)
        {
            if (smsDBdao != null)
            {
                size = smsDBdao.GetSMSSize();
                return true;
            }
            size = 0;
            return false;
        }

        /// <summary>
        /// Returns an empty array rather than null when no DAO is set, so callers can always
        /// enumerate the result.
        /// </summary>
        public SmsDBThread[] GetThreads()
        {
            if (smsDBdao != null)
            {
                return smsDBdao.GetThreads();
            }
            return new SmsDBThread[0];
        }

        /// <summary>
        /// The arguments reach the DAO unchanged, and the DAO decides whether id or roomname
        /// identifies the thread. Null means not found or no DAO.
        /// </summary>
        public SmsDBThread GetThread(int id, string roomname, SmsDBServiceType threadType)
        {
            if (smsDBdao != null)
            {
                return smsDBdao.GetThread(id, roomname, threadType);
            }
            return null;
        }

        /// <summary>
        /// An empty array, never null, when there is no DAO.
        /// </summary>
        public SmsDBItem[] GetThreadItems(int threadId, string roomname, SmsDBServiceType threadType)
        {
            if (smsDBdao != null)
            {
                return smsDBdao.GetThreadItems(threadId, roomname, threadType);
            }
            return new SmsDBItem[0];
        }

        /// <summary>
        /// All items of all threads, or an empty array when there is no DAO.
        /// </summary>
        public SmsDBItem[] GetItems()
        {
            if (smsDBdao != null)
            {
                return smsDBdao.GetItems();
            }
            return new SmsDBItem[0];
        }

        /// <summary>
        /// Opens the bytes of one attachment according to its type. GUID attachments are backup
        /// files found by hashing their device path, and Pieces attachments are blobs stored in
        /// msg_pieces. It returns null when nothing is found or for any other type, and the caller
        /// owns and must dispose the returned stream.
        /// </summary>
        public Stream GetAttachmentStream(AttachmentDBItem attachmentDBItem)
        {
            Stream fileStream = null;
            switch (attachmentDBItem.type)
            {
                case AttachmentDBItemType.GUID:
                    {
                        // An attachment with no recorded location cannot be mapped to a backup
                        // file.
                        if (String.IsNullOrEmpty(attachmentDBItem.location))
                        {
                            return null;
                        }                        
                        // Turns the device path into the domain-prefixed form passed to
                        // IOSUtils.GetFileSHA1. Example:
                        // '/var/mobile/Library/SMS/Attachments/0a/x.jpg' becomes
                        // 'MediaDomain-Library/SMS/Attachments/0a/x.jpg'. Replace removes every
                        // occurrence of '/var/mobile/', not only a leading one.
                        string path = "MediaDomain-" + attachmentDBItem.location.Replace("/var/mobile/", string.Empty);
                        string fileSha1 = IOSUtils.GetFileSHA1(path);
                        if (!string.IsNullOrEmpty(fileSha1))
                        {
                            // The returned hash string is used directly as a file name inside the
                            // database's directory. A missing file leaves the stream null.
                            string file = System.IO.Path.Combine(tempDir, fileSha1);
                            if (File.Exists(file))
                            {
                                // Opened read-only with FileShare.Read, so other readers of the
                                // same backup file are not blocked while the stream is open.
                                fileStream = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.Read);
                            }
                        }
                        break;
                    }
                case AttachmentDBItemType.Pieces:
                    {
                        // Uses the DAO's database path, because msg_pieces lives in the same file
                        // as the messages.
                        SqliteHelper sqlite = new SqliteHelper(smsDBdao.SmsDBPath);
                        using (SqliteDataReader data = sqlite.ExecuteReader(SMSItemMsgPieces,
                            new SqliteParameter("@ROWID", attachmentDBItem.id)))
                        {
                            // A ROWID matches at most one row in SQLite, so this loop produces at
                            // most one blob stream.
                            while (data.Read())
                            {
                                // A NULL column comes back as DBNull, which passes this check. The
                                // as byte[] cast below then yields null, so no stream is made for
                                // it.
                                if (data["data"] != null)
                                {
                                    byte[] vals = data["data"] as byte[];
                                    if (vals != null)
                                    {
                                        fileStream = new MemoryStream(vals);
                                    }
                                }
                            }
                        }
                        break;
                    }
            }
            return fileStream;
        }
        /// <summary>
        /// Converts a stored count from an epoch into local time, and a count of zero yields
        /// DateTime.MinValue. The epoch is 2001-01-01 for the two iMessage/iOS 6 origin types and
        /// 1970-01-01 for every other type.
        /// </summary>
        public static DateTime GetEmailDateTime(long seconds, OriginType type)
        {
            DateTime originalDateTime = DateTime.Now;
            DateTime result;
            if (seconds != 0)
            {
                if (type == OriginType.iMessageOrIOS6) originalDateTime = emailOriginalDateTime2001;
                else if (type == OriginType.iMessageOrIOS60) originalDateTime = emailOriginalDateTime2001;
                else originalDateTime = emailOriginalDateTime1970;

                try
                {
                    // Values longer than ten digits are taken as milliseconds and scaled down to
                    // seconds. Example: 1300000000000 becomes 1300000000, which counted from 1970
                    // is a date in 2011.
                    if (seconds > 9999999999)
                    {
                        seconds /= 1000;
                    }
                    // The base dates have Kind Unspecified, which ToLocalTime treats as UTC. The
                    // stored value is therefore read as UTC and shifted into the machine's time
                    // zone.
                    DateTime currentTime = originalDateTime.AddSeconds(seconds);
                    result = currentTime.ToLocalTime();
                }
                catch (ArgumentOutOfRangeException)
                {
                    // When AddSeconds runs past the DateTime range, the value, already divided if
                    // it was large, is retried as milliseconds. Example: 300000000000000 becomes
                    // 300000000000 after the division. That is too many seconds for DateTime, but
                    // as milliseconds it gives about nine and a half years after the base.
                    result = originalDateTime.AddMilliseconds(seconds).ToLocalTime();
                }
            }
            else
            {
                return DateTime.MinValue;
            }

            return result;
        }
        /// <summary>
        /// Two email addresses match case-insensitively under the invariant culture. Two non-email
        /// strings are compared as phone numbers by PhoneNumberUtils.compare. An email compared
        /// with a number never matches.
        /// </summary>
        public static bool CompareEmailOrNumber(string a, string b)
        {
            bool isEmailA = IOSUtils.IsEmail(a);
            bool isEmailB = IOSUtils.IsEmail(b);
            if (isEmailA && isEmailB)
            {
                return string.Equals(a, b, StringComparison.InvariantCultureIgnoreCase);
            }
            else
            {
                if (!isEmailA && !isEmailB)
                {
                    return PhoneNumberUtils.compare(a, b);
                }
            }
            return false;
        }
        /// <summary>
        /// Reads the schema where chats, handles and messages are linked through chat_message_join
        /// and chat_handle_join. Every thread here has its chat ROWID as id, and every item is
        /// loaded by its message ROWID, so listing a thread's items costs one query per message.
        /// </summary>
        public class SMS5UpperDao : ISMSDBDao
        {
            /// <summary>
            /// Returns one row per chat with three values: the unread count (is_read = 0 and not
            /// from me), the total message count, and the highest message_id as the last message.
            /// All three come from left joins, so a chat with no messages still appears with NULLs
            /// in those columns. ParseSMSThread maps those NULLs to 0 or falls back to the
            /// properties column.
            /// </summary>
            public const string SMSThreadsQuerySql = "select [chat].[ROWID] as [chatid], [chat].[properties], [lastmsgidt].[lastmsgid],  [chat].[service_name] as [service], [megcountt].[msgcount], [msgunreadt].[unreadcount] from [chat]   " +
                     "left join  " +
                     "(" +
                      " select [chat_message_join].[chat_id] as [chatid],count(*) as [unreadcount] " +
                     " from [chat_message_join] " +
                     " left join  [message] msg " +
                    "  on [msg].[ROWID] =  [chat_message_join].[message_id]   " +
                  "      where [msg].[is_read] = 0  and [is_from_me] = 0  " +
                  "    group by  [chat_message_join].[chat_id] )" +
                  " [msgunreadt]   " +
                    "  on [msgunreadt].[chatid] = [chat].[ROWID]  left join    "+
                  "   (" +
                  "  select [chat_message_join].[chat_id] as [chatid], count(*) as [msgcount] " +
                 "    from [chat_message_join] " +
                 "    left join  [message] msg   " +
                 "     on [msg].[ROWID] =  [chat_message_join].[message_id] " +
                  "    group by  [chat_message_join].[chat_id] ) " +
                  "[megcountt]  " +
                  "    on [megcountt].[chatid] = [chat].[ROWID]   " +
                  "     left join   " +
                  "     (  select [chat_message_join].[chat_id] as [chatid], " +
                 "    max([chat_message_join].[message_id]) as [lastmsgid] " +
                 "    from [chat_message_join] group by [chat_message_join].[chat_id] ) " +
                  "[lastmsgidt]   " +
                  "    on [lastmsgidt].[chatid] = [chat].[ROWID] " ;

            public const string SMSThreadQuerySql = "select [chat].[ROWID] as [chatid], [chat].[properties], [lastmsgidt].[lastmsgid],  [chat].[service_name] as [service], [megcountt].[msgcount], [msgunreadt].[unreadcount] from [chat]   " +
            "left join  " +
            "(" +
             " select [chat_message_join].[chat_id] as [chatid],count(*) as [unreadcount] " +
            " from [chat_message_join] " +
            " left join  [message] msg " +
           "  on [msg].[ROWID] =  [chat_message_join].[message_id]   " +
         "      where [msg].[is_read] = 0  and [is_from_me] = 0  " +
         "    group by  [chat_message_join].[chat_id] )" +
         " [msgunreadt]   " +
           "  on [msgunreadt].[chatid] = [chat].[ROWID]  left join    " +
         "   (" +
         "  select [chat_message_join].[chat_id] as [chatid], count(*) as [msgcount] " +
        "    from [chat_message_join] " +
        "    left join  [message] msg   " +
        "     on [msg].[ROWID] =  [chat_message_join].[message_id] " +
         "    group by  [chat_message_join].[chat_id] ) " +
         "[megcountt]  " +
         "    on [megcountt].[chatid] = [chat].[ROWID]   " +
         "     left join   " +
         "     (  select [chat_message_join].[chat_id] as [chatid], " +
        "    max([chat_message_join].[message_id]) as [lastmsgid] " +
        "    from [chat_message_join] group by [chat_message_join].[chat_id] ) " +
         "[lastmsgidt]   " +
         "    on [lastmsgidt].[chatid] = [chat].[ROWID] " +
         " where [chat].[ROWID] = @groupid ";

            /// <summary>
            /// Message ids of one chat with no ORDER BY, so items come out in whatever order SQLite
            /// returns them.
            /// </summary>
            public const string SMSThreadItemsQuerySql = "select [message_id] as [msgid] from [chat_message_join] where [chat_message_join].[chat_id] = @groupid";
            public const string SMSItemAttachment = "select [filename] as [fileName] ,[mime_type] as [mimeType] from [attachment] where [guid]=@guid";
            /// <summary>
            /// Attachments of one message, found through message_attachment_join. The guid,
            /// filename and mime_type columns feed GetSmsAttachmentList, in query order.
            /// </summary>
            private static string SMSItemAttachmentFileName = "select guid, [filename] as [fileName] ,[mime_type] as [mimeType] from [message_attachment_join] a join [attachment] b On a.attachment_id=b.[Rowid] where [message_id]=@messageId";
            /// <summary>
            /// Participants of a chat. number is the stored handle id and numberex its
            /// uncanonicalized form, which ParseSMSThread prefers when it is non-empty.
            /// </summary>
            private string msgNumberSql = "select [chat_handle_join].[chat_id], [handle].[id] as [number], [handle].[uncanonicalized_id] as [numberex], [handle].[service] from [chat_handle_join] left join [handle]  on [chat_handle_join].[handle_id] = [handle].[ROWID] where [chat_handle_join].[chat_id] = @groupid";
            public static string SMSItemLowerAttachment;
            /// <summary>
            /// Loads one message with its sender handle. The left join keeps messages with no
            /// handle, leaving number and numberex NULL, so ParseSMSItem falls back to the account
            /// column.
            /// </summary>
            public const string SMSItemQuerySql = "select  [message].[ROWID] as id, [text] as [text], [date] as [time],[message].[attributedBody] as [attributedBody], [message].[cache_has_attachments],[message].[subject] as subject,[message].[account] as account,[message].[service], [error], [is_delivered] as [isdelivered],[handle].[id] as [number], [handle].[uncanonicalized_id] as [numberex] ,    [is_finished] as [isfinished],        [is_from_me] as [isfromme],        [is_sent] as [issent], [is_read] as [isread]    from [message] left join [handle]       on [message].[handle_id] = [handle].[ROWID] where [message].[ROWID] = @itemid";
            public const string SMSAllItemsQuerySql = "Select [ROWID],[text],[address],[date],[flags],[read]  from [message] msg";
            public const string MsgTotalCountQuerySql = "select count(*) as [count] from [chat] left join [chat_message_join]  " +
                    " on [chat_message_join].[chat_id] = [chat].[ROWID]";
            private string smsDBPath;
            /// <summary>
            /// Lock object shared with the caller. Each public method holds it for its whole query,
            /// so calls made through these methods run one at a time.
            /// </summary>
            private object syncRoot;
            /// <summary>
            /// Minor iOS version passed in by SMSDB. ParseSMSItem treats 0 as a special case when
            /// choosing the timestamp base.
            /// </summary>
            private int version;
            public SMS5UpperDao(string smsDBPath, int version, object syncRoot)
            {
                this.smsDBPath = smsDBPath;
                this.syncRoot = syncRoot;
                this.version = version;
            }

            #region ISMSDBDao Members

            /// <summary>
            /// Lets SMSDB open the same file for msg_pieces lookups.
            /// </summary>
            string ISMSDBDao.SmsDBPath
            {
                get
                {
                    return smsDBPath;
                }
            }
            /// <summary>
            /// Returns a new helper on each call, and the caller disposes it, so no connection
            /// outlives one public method.
            /// </summary>
            private SqliteHelper GetSMSSqliteHelper()
            {
                return new SqliteHelper(smsDBPath);
            }
            /// <summary>
            /// Takes the lock, opens a helper, delegates, and then disposes and releases in
            /// finally, the same pattern as every public method here. The helper is disposed before
            /// the lock is released.
            /// </summary>
            public int GetSMSCount()
            {
                SqliteHelper smsSqlite = null;
                List<SmsDBThread> smsthreadlist = new List<SmsDBThread>();
                try
                {
                    Monitor.Enter(syncRoot);
                    smsSqlite = GetSMSSqliteHelper();
                    return GetSMSCount(smsSqlite);
                }
                finally
                {
                    if (smsSqlite != null)
                    {
                        smsSqlite.Dispose();
                    }
                    Monitor.Exit(syncRoot);
                }
            }
            /// <summary>
            /// Counts by listing threads, so each chat's last message is loaded too. Chats whose
            /// parse returns null add nothing to the total.
            /// </summary>
            public int GetSMSCount(SqliteHelper msgSqlite)
            {
                int count = 0;
                foreach(SmsDBThread thread in GetThreads(msgSqlite))
                {
                    count += thread.messageCount;
                }
                return count;
            }
            /// <summary>
            /// The size of the database file on disk.
            /// </summary>
            public long GetSMSSize()
            {
                FileInfo smsDBFile = new FileInfo(smsDBPath);
                return smsDBFile.Length;
            }

            public SmsDBThread[] GetThreads()
            {
                SqliteHelper smsSqlite = null;
                try
                {
                    Monitor.Enter(syncRoot);
                    smsSqlite = GetSMSSqliteHelper();
                    return GetThreads(smsSqlite);
                }
                finally
                {
                    if (smsSqlite != null)
                    {
                        smsSqlite.Dispose();
                    }
                    Monitor.Exit(syncRoot);
                }
            }
            /// <summary>
            /// Parses each chat row. A row is dropped when it has no last message and its
            /// properties plist converts but holds no &lt;real&gt; element. The final order is
            /// whatever SmsThreadComparer defines.
            /// </summary>
            public SmsDBThread[] GetThreads(SqliteHelper msgSqlite)
            {
                List<SmsDBThread> threads = new List<SmsDBThread>();
                DataTable dataTable = msgSqlite.ExecuteQuery(SMSThreadsQuerySql);
                if (dataTable != null)
                {
                    List<NumberSmsDbThread> numberSmsDbThreadList = new List<NumberSmsDbThread>();
                    foreach (DataRow dataRow in dataTable.Rows)
                    {
                        SmsDBThread record = ParseSMSThread(msgSqlite, dataRow);
                        if (record == null) continue;
                        threads.Add(record);
                    }
                }
                threads.Sort(new SmsThreadComparer());
                return threads.ToArray();
            }
            /// <summary>
            /// Linear search that returns the first entry whose Number matches under
            /// CompareEmailOrNumber. When none matches it returns false and a null thread.
            /// </summary>
            private bool GetSmsDbThreadTryGetValue(List<NumberSmsDbThread> numberSmsDbThreadList, string number, out SmsDBThread tmpThread)
            {
                bool flag = false;
                tmpThread = null;
                foreach (NumberSmsDbThread ndt in numberSmsDbThreadList)
                {
                    if (SMSDB.CompareEmailOrNumber(ndt.Number, number))
                    {
                        flag = true;
                        tmpThread = ndt.SmsDBThread;
                        break;
                    }

                }
                return flag;
            }
            /// <summary>
            /// Only id reaches the query, so the chat is found by ROWID alone and roomName plays no
            /// part.
            /// </summary>
            public SmsDBThread GetThread(int id, string roomName, SmsDBServiceType threadType)
            {
                SqliteHelper smsSqlite = null;
                List<SmsDBThread> threads = new List<SmsDBThread>();
                try
                {
                    Monitor.Enter(syncRoot);
                    smsSqlite = GetSMSSqliteHelper();
                    return GetThread(id, threadType, smsSqlite);
                }
                finally
                {
                    if (smsSqlite != null)
                    {
                        smsSqlite.Dispose();
                    }
                    Monitor.Exit(syncRoot);
                }
            }
            /// <summary>
            /// Returns the thread for the first row, or null when the chat does not exist.
            /// ParseSMSThread can also return null for a chat that does exist.
            /// </summary>
            public SmsDBThread GetThread(int id, SmsDBServiceType threadType, SqliteHelper msgSqlite)
            {
                DataTable dataTable = msgSqlite.ExecuteDataTable(SMSThreadQuerySql,
                    new SqliteParameter("@groupid", id));
                if (dataTable != null)
                {
                    if (dataTable.Rows.Count > 0)
                    {
                        return ParseSMSThread(msgSqlite, dataTable.Rows[0]);
                    }
                    return null;
                }
                return null;
            }
            /// <summary>
            /// Lock-and-helper wrapper around the overload that does the work.
            /// </summary>
            public SmsDBItem[] GetThreadItems(int threadId, string roomname, SmsDBServiceType threadType)
            {
                SqliteHelper msgSqlite = null;
                try
                {
                    Monitor.Enter(syncRoot);
                    msgSqlite = GetSMSSqliteHelper();
                    return GetThreadItems(threadId, roomname, threadType, msgSqlite);
                }
                finally
                {
                    if (msgSqlite != null)
                    {
                        msgSqlite.Dispose();
                    }
                    Monitor.Exit(syncRoot);
                }
            }
            /// <summary>
            /// Loads the chat's message ids, then each message by id. Ids whose message row is
            /// missing produce null and are skipped.
            /// </summary>
            public SmsDBItem[] GetThreadItems(int threadId, string roomName, SmsDBServiceType threadType, SqliteHelper msgSqlite)
            {
                List<SmsDBItem> records = new List<SmsDBItem>();
                DataTable dataTable = msgSqlite.ExecuteDataTable(SMSThreadItemsQuerySql,
                     new SqliteParameter("@groupid", threadId));
                if (dataTable != null)
                {
                    foreach (DataRow dataRow in dataTable.Rows)
                    {
                        int msgid = Convert.ToInt32(dataRow["msgid"].ToString());
                        SmsDBItem record = GetItem(msgid, msgSqlite);
                       
                        if (record != null)
                        {
                            records.Add(record);
                        }
                    }
                }
                return records.ToArray();
            }

            /// <summary>
            /// Lock-and-helper wrapper around the helper overload below.
            /// </summary>
            public SmsDBItem[] GetItems()
            {
                SqliteHelper smsSqlite = null;
                try
                {
                    Monitor.Enter(syncRoot);
                    smsSqlite = GetSMSSqliteHelper();
                    return GetItems(smsSqlite);
                }
                finally
                {
                    if (smsSqlite != null)
                    {
                        smsSqlite.Dispose();
                    }
                    Monitor.Exit(syncRoot);
                }
            }
            /// <summary>
            /// Walks all threads and concatenates their items. A message joined to more than one
            /// chat is returned once per chat.
            /// </summary>
            public SmsDBItem[] GetItems(SqliteHelper msgSqlite)
            {
                List<SmsDBItem> records = new List<SmsDBItem>();
                foreach (SmsDBThread thread in GetThreads(msgSqlite))
                {
                    foreach (SmsDBItem item in GetThreadItems(thread.id, thread.ChatRoomName, thread.service, msgSqlite))
                    {
                        records.Add(item);
                    }
                }
                return records.ToArray();
            }

            /// <summary>
            /// Lock-and-helper wrapper for a single message lookup.
            /// </summary>
            public SmsDBItem GetItem(int id)
            {
                SqliteHelper smsSqlite = null;
                try
                {
                    Monitor.Enter(syncRoot);
                    smsSqlite = GetSMSSqliteHelper();
                    return GetItem(id, smsSqlite);
                }
                finally
                {
                    if (smsSqlite != null)
                    {
                        smsSqlite.Dispose();
                    }
                    Monitor.Exit(syncRoot);
                }
            }
            /// <summary>
            /// Single-row lookup that returns null when the message ROWID is absent.
            /// </summary>
            public SmsDBItem GetItem(int id, SqliteHelper msgSqlite)
            {
                DataTable dataTable = msgSqlite.ExecuteDataTable(SMSItemQuerySql,
                     new SqliteParameter("@itemid", id));
                if (dataTable != null)
                {
                    if (dataTable.Rows.Count > 0)
                    {
                        return ParseSMSItem(msgSqlite, dataTable.Rows[0]);
                    }
                    return null;
                }
                return null;
            }
            /// <summary>
            /// Builds a thread from one chat row. The snippet, time and last state come from
            /// loading the last message, and when there is no last message the time is read from
            /// the chat's properties plist instead.
            /// </summary>
            private SmsDBThread ParseSMSThread(SqliteHelper msgSqlite, DataRow row)
            {
                SmsDBThread record = new SmsDBThread();
                record.id = Convert.ToInt32(row["chatid"].ToString());
                object msgCount = row["msgcount"];
                // A chat with no messages gets NULL from the left join, and so a count of 0.
                record.messageCount = row["msgcount"] == DBNull.Value? 0:Convert.ToInt32(msgCount.ToString());
                // Only the exact string 'SMS' marks an SMS chat. Any other service name, including
                // NULL (read as an empty string), is treated as iMessage.
                record.service = Convert.ToString(row["service"]) == "SMS"?
                    SmsDBServiceType.SMS : SmsDBServiceType.IMeassage;
                record.unReadCount = row["unreadcount"] == DBNull.Value? 0 : Convert.ToInt32(row["unreadcount"]);
                record.allRead = (record.unReadCount == 0);                 
                // The highest message_id stands for the latest message. Its body, time and send
                // state fill the thread summary.
                if (row["lastmsgid"] != DBNull.Value)
                {
                    int lastMsgid = Convert.ToInt32(row["lastmsgid"].ToString());
                    SmsDBItem smsItem = GetItem(lastMsgid, msgSqlite);
                    if (smsItem != null)
                    {
                        record.snippet = smsItem.body;
                        record.time = smsItem.time;
                        record.lastState = smsItem.sendState;
                    }
                }
                else if (row["properties"] != DBNull.Value)
                {
                    // The properties blob is converted by PListHelper.Plist2XML into XML bytes,
                    // which are decoded with Encoding.Default before parsing.
                    byte[] buffer = row["properties"] as byte[];
                    byte[] resultbuffer;
                    if (PListHelper.Plist2XML(buffer, out resultbuffer))
                    { 
                        string result = Encoding.Default.GetString(resultbuffer);
                        XmlDocument xmldoc = new XmlDocument();
                        // With XmlResolver set to null, the document resolves no external entities
                        // or DTDs while it loads.
                        xmldoc.XmlResolver = null;
                        xmldoc.LoadXml(result);
                        XmlNodeList numberlist = xmldoc.GetElementsByTagName("real");
                        // A converted plist without any <real> value makes the whole thread null,
                        // and GetThreads then skips it.
                        if (numberlist.Count == 0) { return null; }

                        // The first <real> value is truncated to whole seconds and counted from
                        // 1970. Example: 412345678.9 becomes 412345678, a date in 1983.
                        long time = (long)Convert.ToDouble(numberlist[0].InnerText);
                        record.time = GetEmailDateTime(time, OriginType.SMS);
                    }
                }

                DataTable numberTable = null;
                // A failing participant query is logged, and the thread then gets an empty numbers
                // array instead of failing.
                try
                {
                    numberTable = msgSqlite.ExecuteDataTable(msgNumberSql, new SqliteParameter("@groupid", record.id));
                }
                catch (Exception e) {
                    Loger.WriteLine(e.Message, LogerLevel.Error);
                }
                if (numberTable == null || numberTable.Rows.Count == 0)
                {
                    record.numbers = new string[0];
                }
                else
                {
                    record.numbers = new string[numberTable.Rows.Count];
                    int n = 0;
                    foreach (DataRow numberRow in numberTable.Rows)
                    {
                        // numberex is used when it is non-empty. A NULL column reads as DBNull,
                        // whose ToString is empty, so the code falls back to number.
                        object numbersObj = numberRow["numberex"];
                        if (numbersObj == null ||
                            (numbersObj != null && string.IsNullOrEmpty(numbersObj.ToString())))
                        {
                            record.numbers[n++] = Convert.ToString(numberRow["number"]);
                        }
                        else
                        {
                            record.numbers[n++] = Convert.ToString(numbersObj);
                        }
                    }
                }
                return record;
            }

            /// <summary>
            /// Builds one message: its text and attachments, counterpart number, service, time and
            /// send state. The text is split at each U+FFFC character. Text runs become text/plain
            /// attachments, and each marker takes the next file attachment in query order.
            /// </summary>
            private SmsDBItem ParseSMSItem(SqliteHelper msgSqlite, DataRow row)
            {
                SmsDBItem record = new SmsDBItem();
                record.id = Convert.ToInt32(row["id"]);
                string subject = string.Empty;
                if (row["subject"] != DBNull.Value)
                {
                    subject = Convert.ToString(row["subject"]);
                    record.subject = subject;
                }                
                record.body = Convert.ToString(row["text"]);
                List<AttachmentDBItem> attachmentDBItems = new List<AttachmentDBItem>();
                List<AttachmentDBItem> smsAttachments = null;
                // A cache_has_attachments value of 1 marks the message as MMS and runs the
                // attachment query. The service check further down can replace this type.
                if (Convert.ToInt32(row["cache_has_attachments"]) == 1)
                {
                    record.smsType = SmsDBType.MMS;
                    smsAttachments = GetSmsAttachmentList(msgSqlite, record.id);
                }
                else
                {
                    record.smsType = SmsDBType.SMS;
                }
                string text = IOSUtils.SafeGetStr(row, "text");
                int lastIndex = -1;
                string strfile = string.Empty;
                StringBuilder sbatt = new StringBuilder(strfile);
                bool isSubjectWrapText = false;
                for (int i = 0; i < text.Length; i++)
                {
                    // (char)65532 is U+FFFC. The loop treats each one as the position of one
                    // attachment within the text.
                    if (text[i] == (char)65532)
                    {
                        if (sbatt.Length > 0)
                        {
                            string txtValue = string.Empty;
                            // The subject is prefixed, as '[subject]' plus a newline, to the first
                            // text run only. isSubjectWrapText records that the prefix has been
                            // used.
                            if (!string.IsNullOrEmpty(subject) && !isSubjectWrapText)
                            {
                                isSubjectWrapText = true;
                                txtValue = "[" + subject + "]\n" + sbatt.ToString();
                            }
                            else
                            {
                                txtValue = sbatt.ToString();
                            }
                            attachmentDBItems.Add(new AttachmentDBItem()
                            {
                                id = Guid.NewGuid(),
                                smsDBItemId = record.id,
                                mimeType = "text/plain",
                                value = txtValue,
                                type = AttachmentDBItemType.Text
                            });
                            // Clears the buffer so the next run starts empty.
                            sbatt.Remove(0, sbatt.Length);
                        }
                        // lastIndex counts the markers seen, so the nth marker takes attachment
                        // n-1 even when an earlier marker found nothing. Example: text 'Hi',
                        // U+FFFC, 'Bye' with subject 'S' and one attachment a.jpg gives Text
                        // '[S]\nHi', then file a.jpg, then Text 'Bye'.
                        lastIndex++;
                        if (smsAttachments != null)
                        {
                            // When there are more markers than attachments, the extra markers add
                            // nothing.
                            if (smsAttachments.Count - 1 >= lastIndex)
                            {
                                // The display filename is the last path segment with invalid
                                // characters replaced by '_'. location keeps the full path for
                                // GetAttachmentStream.
                                string[] splitPath = smsAttachments[lastIndex].filename.Split(new char[] { '/' });
                                attachmentDBItems.Add(new AttachmentDBItem()
                                {
                                    id = Guid.NewGuid(),
                                    smsDBItemId = record.id,
                                    filename = IOSUtils.ReplaceFileNameInvliadChars(splitPath[splitPath.Length - 1], '_'),
                                    location = smsAttachments[lastIndex].location,
                                    mimeType = smsAttachments[lastIndex].mimeType,
                                    type = AttachmentDBItemType.GUID
                                });
                            }
                        }
                    }
                    else
                    {
                        sbatt.Append(text[i]);
                    }
                }
                // Text after the last marker, or the whole text when there is no marker, becomes a
                // final text attachment. It gets the subject prefix if no earlier run used it.
                if (sbatt.Length > 0)
                {
                    string txtValue = string.Empty;
                    if (!string.IsNullOrEmpty(subject) && !isSubjectWrapText)
                    {
                        txtValue = "[" + subject + "]\n" + sbatt.ToString();
                    }
                    else
                    {
                        txtValue = sbatt.ToString();
                    }
                    attachmentDBItems.Add(new AttachmentDBItem()
                    {
                        id = Guid.NewGuid(),
                        smsDBItemId = record.id,
                        mimeType = "text/plain",
                        value = txtValue,
                        type = AttachmentDBItemType.Text
                    });
                    sbatt.Remove(0, sbatt.Length);
                }
                record.attachments = attachmentDBItems.ToArray();
                // numberex (the uncanonicalized handle) wins when it is non-empty. Otherwise the
                // canonical id is used.
                object numberobj = row["numberex"];
                if (numberobj == null || (numberobj != null && string.IsNullOrEmpty(numberobj.ToString())))
                {
                    record.number = Convert.ToString(row["number"]);
                }
                else
                {
                    record.number = Convert.ToString(numberobj);
                }
                // When there is no handle, the account column minus its first two characters is
                // used. Example: 'ab12345' gives '12345'.
                if (string.IsNullOrEmpty(record.number))
                {
                    string acountStr = Convert.ToString(row["account"]);
                    if (!string.IsNullOrEmpty(acountStr))
                    {
                        record.number = acountStr.Substring(2, acountStr.Length - 2);
                    }
                }
                // SMSItemQuerySql always selects service, so this branch runs. 'iMessage' in any
                // letter case gives IMessage. Anything else sets SMS for both type and service,
                // which replaces an MMS type set above.
                if (row.Table.Columns.Contains("service"))
                {
                    string service = Convert.ToString(row["service"]);
                    if (string.Compare(service, "iMessage", StringComparison.CurrentCultureIgnoreCase) == 0)
                    {
                        record.smsType = SmsDBType.IMessage;
                        record.service = SmsDBServiceType.IMeassage;
                    }
                    else
                    {
                        record.service = SmsDBServiceType.SMS;
                        record.smsType = SmsDBType.SMS;
                    }
                }
                else
                {
                    record.service = SmsDBServiceType.SMS;
                }
                long time;
                // A DataRow never returns null for a column, since NULL comes back as DBNull. The
                // real guard is TryParse, which fails on the empty text of DBNull and leaves time
                // unset.
                if (row["time"] != null)
                {
                    if (long.TryParse(row["time"].ToString(), out time))
                    {
                        // Minor version 0 always uses the 2001 base. Otherwise values above
                        // 1000000000 are read from 1970 and smaller ones from 2001. Example:
                        // 400000000 with minor 1 is read from 2001, giving a 2013 date, while
                        // 1500000000 is read from 1970, giving 2017.
                        if(version == 0) {
                    record.time = GetEmailDateTime(time, OriginType.iMessageOrIOS60);
                    }
                    else if (time > 1000000000)
                    {
                        record.time = GetEmailDateTime(time, OriginType.SMS);
                    }
                    else
                    {
                        record.time = GetEmailDateTime(time, OriginType.iMessageOrIOS6);
                    }
                    }
                }
                // An outgoing message is Sent only when is_sent is 1 and error is 0, and Fail
                // otherwise. An incoming message is InBox, with read taken from is_read.
                int isfromme = Convert.ToInt32(row["isfromme"].ToString());
                if (isfromme == 1)
                {
                    int issent = Convert.ToInt32(row["issent"].ToString());
                    int error = Convert.ToInt32(row["error"].ToString());
                    if (issent == 1 && error == 0) record.sendState = SmsDBSendState.Sent;
                    else record.sendState = SmsDBSendState.Fail;
                }
                else
                {
                    int isread = Convert.ToInt32(row["isread"].ToString());
                    record.sendState = SmsDBSendState.InBox;
                    record.@read = (isread == 1);
                }

                return record;
            }

            private string[] GetSmsAttachmentFileName(SqliteHelper msgSqlite, int messageId)
            {
                List<string> attachmentList = new List<string>();
                using (SqliteDataReader reader = msgSqlite.ExecuteReader(SMSItemAttachmentFileName,
                    new SqliteParameter("@messageId", messageId)))
                {
                    while (reader.Read())
                    {
                        string fileName = Convert.ToString(reader["filename"]);
                        if (!String.IsNullOrEmpty(fileName))
                        {
                            if (fileName.StartsWith("~"))
                            {
                                StringBuilder sb = new StringBuilder(fileName);
                                sb.Remove(0, 1);
                                sb.Insert(0, "/var/mobile");
                                fileName = sb.ToString();
                            }
                            attachmentList.Add(fileName);
                        }
                    }
                }
                return attachmentList.ToArray();
            }
            /// <summary>
            /// Returns one AttachmentDBItem per attachment row, in query order, which is the order
            /// ParseSMSItem pairs with U+FFFC markers. A leading '~' is expanded to '/var/mobile'
            /// so GetAttachmentStream can strip '/var/mobile/'. Example: '~/Library/SMS/x.jpg'
            /// becomes '/var/mobile/Library/SMS/x.jpg'.
            /// </summary>
            public List<AttachmentDBItem> GetSmsAttachmentList(SqliteHelper msgSqlite, int messageId)
            {
                List<AttachmentDBItem> attachmentList = new List<AttachmentDBItem>();
                using (SqliteDataReader reader = msgSqlite.ExecuteReader(SMSItemAttachmentFileName,
                    new SqliteParameter("@messageId", messageId)))
                {
                    while (reader.Read())
                    {
                        AttachmentDBItem attachmentDBItem = new AttachmentDBItem();
                        attachmentDBItem.smsDBItemId = messageId;
                        string fileName = Convert.ToString(reader["filename"]);
                        // An empty or NULL filename leaves location null and filename empty, so
                        // GetAttachmentStream later returns null for that attachment.
                        if (!String.IsNullOrEmpty(fileName))
                        {
                            if (fileName.StartsWith("~"))
                            {
                                StringBuilder sb = new StringBuilder(fileName);
                                sb.Remove(0, 1);
                                sb.Insert(0, "/var/mobile");
                                fileName = sb.ToString();
                            }
                            attachmentDBItem.location = fileName;
                        }
                        attachmentDBItem.mimeType = reader["mimeType"].ToString();
                        attachmentDBItem.filename = fileName;
                        // The guid text is parsed into a Guid, and the Guid constructor throws
                        // FormatException on text it cannot parse.
                        attachmentDBItem.id = new Guid(reader["guid"].ToString());
                        attachmentList.Add(attachmentDBItem);
                    }
                }
                return attachmentList;
            }

            #endregion
        }
        /// <summary>
        /// Reads the older schema. SMS messages belong to msg_group rows through group_id, and when
        /// readIMessage is set, iMessage conversations are found through the madrid_* columns and
        /// madrid_chat. SMS threads carry their group id, while iMessage threads carry id -1 and
        /// are addressed by ChatRoomName. GetThread and GetThreadItems therefore choose their query
        /// by service type.
        /// </summary>
        public class SMS5LowerDao : ISMSDBDao
        {
            // Get Address By Guid , Username , etc
            public const string AddressQuerySql = "select person.[ROWID] as id,person.[First] as first,person.[Last] as last,person.[Middle] as middle " +
                ",min([ROWID]) from (select * from ABMultiValue where[property] = @property and value = @value) propertis, ABPerson  person " +
                " where propertis.[record_id] = person.rowid  ";
            /// <summary>
            /// A union of two halves: one-to-one chats, which are madrid_chat rows with no
            /// room_name matched by a madrid_handle with no madrid_roomname, and group chats,
            /// matched by madrid_roomname. Each half returns the message count, the latest
            /// message's date, flags and text, the unread count (rows where madrid_flags equals
            /// MadridFlags.Unread), and the participants blob.
            /// </summary>
            public const string IMSGThreadsQuerySql = "SELECT b.madrid_handle as madrid,a.total as msg_count,b.date as lastTime, " +
                "    b.flags as flags, b. text as snippet,c.madrid_roomname as roomname,c.unReadCount as unread_count,d.participants as participants " +
                "    FROM (SELECT COUNT(*) as total, madrid_handle FROM message WHERE madrid_handle in " +
                "    (SELECT chat_identifier FROM madrid_chat WHERE room_name is null) AND madrid_roomname is null GROUP by madrid_handle) a LEFT JOIN " +
                "    (SELECT DISTINCT(date), flags, text, madrid_handle FROM message WHERE date in (SELECT MAX(date) FROM message WHERE madrid_handle in " +
                "    (SELECT chat_identifier FROM madrid_chat WHERE room_name is null) AND madrid_roomname is null GROUP by madrid_handle) " +
                "    AND madrid_roomname is null AND madrid_handle in (SELECT chat_identifier FROM madrid_chat WHERE room_name is null) GROUP by madrid_handle) b, " +
                " " +
                "    (SELECT madrid_roomname,madrid_handle, count(CASE WHEN madrid_flags == 4097 THEN 1 ELSE NULL END) as unreadCount FROM message WHERE madrid_handle in " +
                "    (SELECT chat_identifier FROM madrid_chat WHERE room_name is null) AND madrid_roomname is null GROUP by madrid_handle)c " +
                "    ,(SELECT chat_identifier,participants FROM madrid_chat WHERE room_name is null) d ON b.madrid_handle = a.madrid_handle " +
                "    AND a.madrid_handle = c.madrid_handle And c.madrid_handle = d.chat_identifier UNION " +
                "    SELECT b.madrid_handle,a.total as msg_count, b.date as lastTime,b.flags as flags, b. text as snippet, " +
                "    c.madrid_roomname as roomname,c.unReadCount as unReadCount,d.participants as participants FROM " +
                "    (SELECT COUNT(*) as total, madrid_roomname FROM message WHERE madrid_roomname in (SELECT chat_identifier FROM madrid_chat" +
                "    WHERE room_name is not null) GROUP by madrid_roomname) a LEFT JOIN (SELECT date, flags, madrid_handle,text,  madrid_roomname" +
                "    FROM message WHERE date in (SELECT MAX(date) FROM message WHERE madrid_roomname in " +
                "    (SELECT chat_identifier FROM madrid_chat WHERE room_name is not null) GROUP by madrid_roomname) AND madrid_roomname " +
                "    in (SELECT chat_identifier FROM madrid_chat WHERE room_name is not null) GROUP by madrid_roomname) b, " +
                "    (SELECT madrid_roomname, count(CASE WHEN madrid_flags == 4097 THEN 1 ELSE NULL END) as unreadCount FROM message WHERE madrid_roomname in" +
                "    (SELECT chat_identifier FROM madrid_chat WHERE room_name is not null) GROUP by madrid_roomname)c, " +
                "    (SELECT chat_identifier,participants FROM madrid_chat WHERE room_name is not null) d ON b.madrid_roomname = a.madrid_roomname" +
                "    AND a.madrid_roomname = c.madrid_roomname And c.madrid_roomname = d.chat_identifier";
            /// <summary>
            /// One row per msg_group with three parts: the message count, the unread count (rows
            /// where madrid_flags equals MadridFlags.Unread), and the text, date and flags of the
            /// message whose date is the group's maximum.
            /// </summary>
            public const string SMSThreadsQuerySql = "SELECT a.aid as id,a. unReadCount as unread_count,b.count as msg_count,c.text as snippet," +
            "  c.date as time,c.flags as flags FROM  (SELECT COUNT(*) as count,group_id as bid FROM message WHERE group_id in (SELECT ROWID FROM msg_group)" +
            "   Group BY group_id) b LEFT JOIN  (SELECT group_id as aid,count(CASE WHEN madrid_flags == 4097 THEN 1 ELSE NULL END) as unreadCount " +
            "    FROM message WHERE group_id in (SELECT ROWID FROM msg_group)" +
            "   GROUP BY group_id) a, (SELECT date,flags,text,group_id as cid FROM message WHERE date in (SELECT " +
            "   Max(cast(date as INTEGER)) FROM message WHERE group_id in " +
            "   (SELECT ROWID FROM msg_group) GROUP BY group_id) AND group_id in (SELECT ROWID FROM msg_group)" +
            "   GROUP BY group_id) c ON a.aid = b.bid AND a.aid = c.cid ";
            /// <summary>
            /// The same shape as SMSThreadsQuerySql, but with unread fixed at 0 and no madrid_flags
            /// reference. It is used for files where readIMessage is false.
            /// </summary>
            public const string iOS4_SMSThreadsQuerySql = "SELECT a.aid as id,a. unReadCount as unread_count,b.count as msg_count,c.text as snippet," +
            "  c.date as time,c.flags as flags FROM  (SELECT COUNT(*) as count,group_id as bid FROM message WHERE group_id in (SELECT ROWID FROM msg_group)" +
            "   Group BY group_id) b LEFT JOIN  (SELECT group_id as aid,0 as unreadCount " +
            "    FROM message WHERE group_id in (SELECT ROWID FROM msg_group)" +
            "   GROUP BY group_id) a, (SELECT date,flags,text,group_id as cid FROM message WHERE date in (SELECT " +
            "   Max(cast(date as INTEGER)) FROM message WHERE group_id in " +
            "   (SELECT ROWID FROM msg_group) GROUP BY group_id) AND group_id in (SELECT ROWID FROM msg_group)" +
            "   GROUP BY group_id) c ON a.aid = b.bid AND a.aid = c.cid ";
            public const string IMSGThreadQuerySql = "SELECT b.madrid_handle as madrid,a.total as msg_count,b.date as lastTime, " +
                "    b.flags as flags, b. text as snippet,c.madrid_roomname as roomname,c.unReadCount as unread_count,d.participants as participants " +
                "    FROM (SELECT COUNT(*) as total, madrid_handle FROM message WHERE madrid_handle in " +
                "    (SELECT chat_identifier FROM madrid_chat WHERE room_name is null) AND madrid_roomname is null GROUP by madrid_handle) a LEFT JOIN " +
                "    (SELECT DISTINCT(date), flags, text, madrid_handle FROM message WHERE date in (SELECT MAX(date) FROM message WHERE madrid_handle in " +
                "    (SELECT chat_identifier FROM madrid_chat WHERE room_name is null) AND madrid_roomname is null GROUP by madrid_handle) " +
                "    AND madrid_roomname is null AND madrid_handle in (SELECT chat_identifier FROM madrid_chat WHERE room_name is null) GROUP by madrid_handle) b, " +
                " " +
                "    (SELECT madrid_roomname,madrid_handle, count(CASE WHEN madrid_flags == 4097 THEN 1 ELSE NULL END) as unreadCount FROM message WHERE madrid_handle in " +
                "    (SELECT chat_identifier FROM madrid_chat WHERE room_name is null) AND madrid_roomname is null GROUP by madrid_handle)c " +
                "    ,(SELECT chat_identifier,participants FROM madrid_chat WHERE room_name is null) d ON b.madrid_handle = a.madrid_handle " +
                "    AND a.madrid_handle = c.madrid_handle And c.madrid_handle = d.chat_identifier where a.madrid_handle = @roomName UNION " +
                "    SELECT b.madrid_handle,a.total as msg_count, b.date as lastTime,b.flags as flags, b. text as snippet, " +
                "    c.madrid_roomname as roomname,c.unReadCount as unReadCount,d.participants as participants FROM " +
                "    (SELECT COUNT(*) as total, madrid_roomname FROM message WHERE madrid_roomname in (SELECT chat_identifier FROM madrid_chat" +
                "    WHERE room_name is not null) GROUP by madrid_roomname) a LEFT JOIN (SELECT date, flags, madrid_handle,text,  madrid_roomname" +
                "    FROM message WHERE date in (SELECT MAX(date) FROM message WHERE madrid_roomname in " +
                "    (SELECT chat_identifier FROM madrid_chat WHERE room_name is not null) GROUP by madrid_roomname) AND madrid_roomname " +
                "    in (SELECT chat_identifier FROM madrid_chat WHERE room_name is not null) GROUP by madrid_roomname) b, " +
                "    (SELECT madrid_roomname, count(CASE WHEN madrid_flags == 4097 THEN 1 ELSE NULL END) as unreadCount FROM message WHERE madrid_roomname in" +
                "    (SELECT chat_identifier FROM madrid_chat WHERE room_name is not null) GROUP by madrid_roomname)c, " +
                "    (SELECT chat_identifier,participants FROM madrid_chat WHERE room_name is not null) d ON b.madrid_roomname = a.madrid_roomname" +
                "    AND a.madrid_roomname = c.madrid_roomname And c.madrid_roomname = d.chat_identifier where a.madrid_roomname = @roomName";
            public const string SMSThreadQuerySql = "SELECT a.aid as id,a. unReadCount as unread_count,b.count as msg_count,c.text as snippet," +
            "  c.date as time,c.flags as flags FROM  (SELECT COUNT(*) as count,group_id as bid FROM message WHERE group_id in (SELECT ROWID FROM msg_group)" +
            "   Group BY group_id) b LEFT JOIN  (SELECT group_id as aid,count(CASE WHEN madrid_flags == 4097 THEN 1 ELSE NULL END) as unreadCount " +
            "    FROM message WHERE group_id in (SELECT ROWID FROM msg_group)" +
            "   GROUP BY group_id) a, (SELECT date,flags,text,group_id as cid FROM message WHERE date in (SELECT " +
            "   Max(cast(date as INTEGER)) FROM message WHERE group_id in " +
            "   (SELECT ROWID FROM msg_group) GROUP BY group_id) AND group_id in (SELECT ROWID FROM msg_group)" +
            "   GROUP BY group_id) c ON a.aid = b.bid AND a.aid = c.cid  where a.aid = @id";
            /// <summary>
            /// All msg_pieces rows of one message. ParseAttachmentList uses them for multimedia
            /// messages.
            /// </summary>
            private const string SMSItemMsgPieces = "select [ROWID] as [ROWID] ,[data] as [data],[content_loc] as [contentLoc] ,[content_type] as [mimeType] from [msg_pieces] where [message_id]=@messageId";
            private const string SMSItemMsgPiecesData = "select [data] as [data] from [msg_pieces] where [ROWID]=@ROWID";
            public const string SMSItemsFilesQuerySql = "Select [message].[ROWID] as id, [message].madrid_error as madridError, [message].[madrid_account] as madridAccount,[message].[text] as text, [message].[address] as address,[message].[madrid_handle] as madrid_handle,[message].[subject] as subject,[message].[date] as date, [message].[read] as read,[message].[madrid_attributedBody] as [attributedBody],   [message].[recipients] as [recipients],[message].[madrid_attachmentInfo] as [madrid_attachmentInfo],[message].[flags] as [flags]  from [message]";
            public const string IMSGItemsFilesQuerySql = "Select [message].[ROWID] as id,[message].[madrid_handle], [message].[madrid_account] as madridAccount,[message].[text], [message].[address] ,[message].[madrid_attributedBody] as [attributedBody],[message].madrid_error as madridError,[message].[subject] as subject, [message].[recipients] as [recipients],[message].[madrid_attachmentInfo] as [madrid_attachmentInfo],[message].[date], [message].[read] , [message].[madrid_service] as service, [message].[madrid_flags] as [flags]  from [message]";
            public const string iOS4_SMSItemsFilesQuerySql = "Select [message].[ROWID] as id, 0 as madridError, null as madridAccount,[message].[text] as text, [message].[address] as address,null as madrid_handle,[message].[subject] as subject,[message].[date] as date, [message].[read] as read,null as [attributedBody],   [message].[recipients] as [recipients],null as [madrid_attachmentInfo],[message].[flags] as [flags] from [message]";
            /// <summary>
            /// Messages of one group. Rows that share a non-zero association_id collapse to one row
            /// per association_id, unioned with all rows whose association_id is 0.
            /// </summary>
            public const string SMSThreadItemsQuerySql = "Select [message].[ROWID] as id, [message].madrid_error as madridError, [message].[madrid_account] as madridAccount,[message].[text] as text, [message].[address] as address,[message].[madrid_handle] as madrid_handle,[message].[subject] as subject,[message].[date] as date, [message].[read] as read,[message].[madrid_attributedBody] as [attributedBody],   [message].[recipients] as [recipients],[message].[madrid_attachmentInfo] as [madrid_attachmentInfo],[message].[flags] as [flags]  from [message] where [message].[group_id] = @groupId And association_id<>0 GROUP BY association_id UNION Select [message].[ROWID] as id, [message].madrid_error as madridError, [message].[madrid_account] as madridAccount,[message].[text] as text, [message].[address] as address,[message].[madrid_handle] as madrid_handle,[message].[subject] as subject,[message].[date] as date, [message].[read] as read,[message].[madrid_attributedBody] as [attributedBody],   [message].[recipients] as [recipients],[message].[madrid_attachmentInfo] as [madrid_attachmentInfo],[message].[flags] as [flags]  from [message] where [message].[group_id] = @groupId And association_id=0";
            /// <summary>
            /// The same query with NULL or 0 in place of the madrid_* columns, so ParseSMSItem can
            /// read identical column names either way.
            /// </summary>
            public const string iOS4_SMSThreadItemsQuerySql = "Select [message].[ROWID] as id, 0 as madridError, null as madridAccount,[message].[text] as text, [message].[address] as address,null as madrid_handle,[message].[subject] as subject,[message].[date] as date, [message].[read] as read,null as [attributedBody],   [message].[recipients] as [recipients],null as [madrid_attachmentInfo],[message].[flags] as [flags] from [message] where [message].[group_id] = @groupId And association_id<>0 GROUP BY association_id UNION Select [message].[ROWID] as id, 0 as madridError, null as madridAccount,[message].[text] as text, [message].[address] as address,null as madrid_handle,[message].[subject] as subject,[message].[date] as date, [message].[read] as read,null as [attributedBody],   [message].[recipients] as [recipients],null as [madrid_attachmentInfo],[message].[flags] as [flags] from [message] where [message].[group_id] = @groupId And association_id=0";
            public const string IMSGThreadItemsQuerySql = "Select [message].[ROWID] as id,[message].[madrid_handle], [message].[madrid_account] as madridAccount,[message].[text], [message].[address] ,[message].[madrid_attributedBody] as [attributedBody],[message].madrid_error as madridError,[message].[subject] as subject, [message].[recipients] as [recipients],[message].[madrid_attachmentInfo] as [madrid_attachmentInfo],[message].[date], [message].[read] , [message].[madrid_service] as service, [message].[madrid_flags] as [flags]  from [message] Where ([madrid_roomname] is null And  [madrid_handle] = @roomName) Or [madrid_roomname] = @roomName ";
            public const string SMSItemQuerySql = "Select [message].[ROWID] as id, [message].madrid_error as madridError, [message].[madrid_account] as madridAccount,[message].[text] as text, [message].[address] as address,[message].[madrid_handle] as madrid_handle,[message].[subject] as subject,[message].[date] as date, [message].[read] as read,[message].[madrid_attributedBody] as [attributedBody],   [message].[recipients] as [recipients],[message].[madrid_attachmentInfo] as [madrid_attachmentInfo],[message].[flags] as [flags]  from [message] where [message].[ROWID] = @id";
            /// <summary>
            /// File name and MIME type of one iMessage attachment, looked up by its guid in
            /// madrid_attachment.
            /// </summary>
            public const string SMSItemAttachment = "select [filename] as [fileName] ,[mime_type] as [mimeType] from [madrid_attachment] where [attachment_guid]=@guid";
            /// <summary>
            /// madrid_chat rows, both group rooms and one-to-one chats, that have no messages at
            /// all. It finds them by left joining message counts and keeping the rows whose count
            /// is NULL.
            /// </summary>
            private const string IMSGThreadsNullQuerySql = "Select chat_identifier,roomname,properties,participants from (select chat_identifier,roomname,properties,chatCount,participants from (SELECT chat_identifier,properties,room_name as roomname, participants FROM madrid_chat Where room_name  is not null) a left join (SELECT COUNT(*) as chatCount,madrid_roomname  FROM message GROUP BY madrid_roomname) b on b.madrid_roomname=a.roomname) where chatCount is null UNION Select chat_identifier,roomname,properties,participants from (select chat_identifier,roomname,properties,chatCount,participants from (SELECT chat_identifier,properties,room_name as roomname, participants FROM madrid_chat Where room_name  is  null) a left join (SELECT COUNT(*) as chatCount,madrid_handle  FROM message Where madrid_roomname is null GROUP BY madrid_handle) b on b.madrid_handle=a.chat_identifier) where chatCount is null";
            /// <summary>
            /// madrid_flags values that ParseIMessageThread and ParseSMSItem switch on to choose a
            /// send state.
            /// </summary>
            public enum MadridFlags
            {
                Read = 12289,
                ReadLink = 77825,
                Unread = 4097,
                UnreadLink = 69633,
                Send = 36869,
                SendError = 5,
                SendLinkError = 65541,
            }
            /// <summary>
            /// flags values of SMS rows that ParseSMSItem switches on. ParseSMSThread tests the
            /// literals 2 and 3, which equal Read and Send.
            /// </summary>
            public enum SMSFlags
            {
                Read = 2,
                Send = 3,
                SendError = 33,
            }
            private string smsDBPath;
            /// <summary>
            /// True only for major version 5. It selects the queries with madrid columns and turns
            /// on the iMessage thread queries.
            /// </summary>
            private bool readIMessage;
            private object syncRoot;
            /// <summary>
            /// Participants of an SMS group. ParseSMSThread reads their address column.
            /// </summary>
            private string msgNumberSql = "Select * from [group_member] g where g.[group_id] = @groupId";
            /// <summary>
            /// Dates of outgoing SMS rows already seen in the current thread. GetThreadItems clears
            /// it, and ParseSMSItem uses it to drop repeated rows. As instance state it is shared
            /// by every call on this DAO, and the public overloads run those calls under syncRoot.
            /// </summary>
            List<long> dateList = new List<long>();
            public SMS5LowerDao(string smsDBPath, bool readIMessage, object syncRoot)
            {
                this.smsDBPath = smsDBPath;
                this.readIMessage = readIMessage;
                this.syncRoot = syncRoot;
            }
            #region ISMSDBDao Members

            string ISMSDBDao.SmsDBPath
            {
                get
                {
                    return smsDBPath;
                }
            }
            private SqliteHelper GetSMSSqliteHelper()
            {
                return new SqliteHelper(smsDBPath);
            }
            /// <summary>
            /// The same lock, open, delegate and dispose pattern as the other public methods.
            /// </summary>
            public int GetSMSCount()
            {
                SqliteHelper smsSqlite = null;
                int count = 0;
                try
                {
                    Monitor.Enter(syncRoot);
                    smsSqlite = GetSMSSqliteHelper();
                    count = GetSMSCount(smsSqlite);
                    return count;
                }
                finally
                {
                    if (smsSqlite != null)
                    {
                        smsSqlite.Dispose();
                    }
                    Monitor.Exit(syncRoot);
                }
            }
            /// <summary>
            /// Sums messageCount over SMS threads and, when enabled, iMessage threads.
            /// Conversations without messages contribute 0.
            /// </summary>
            public int GetSMSCount(SqliteHelper msgSqlite)
            {
                int count = 0;
                foreach (SmsDBThread thread in GetThreads(msgSqlite))
                {
                    count += thread.messageCount;
                }
                return count;
            }
            public long GetSMSSize()
            {
                FileInfo smsDBFile = new FileInfo(smsDBPath);
                return smsDBFile.Length;
            }

            public SmsDBThread[] GetThreads()
            {
                SqliteHelper smsSqlite = null;
                try
                {
                    Monitor.Enter(syncRoot);
                    smsSqlite = GetSMSSqliteHelper();
                    return GetThreads(smsSqlite);
                }
                finally
                {
                    if (smsSqlite != null)
                    {
                        smsSqlite.Dispose();
                    }
                    Monitor.Exit(syncRoot);
                }
            }
            /// <summary>
            /// SMS threads come first, from the group query that matches readIMessage. When
            /// readIMessage is set, iMessage conversations with messages and those without are
            /// appended. Only the no-message parse can return null, and those rows are skipped. The
            /// combined list is then ordered by SmsThreadComparer.
            /// </summary>
            public SmsDBThread[] GetThreads(SqliteHelper msgSqlite)
            {
                List<SmsDBThread> threads = new List<SmsDBThread>();
                string ios4SqlStr = String.Empty;
                if (readIMessage)
                {
                    ios4SqlStr = SMSThreadsQuerySql;
                }
                else
                {
                    ios4SqlStr = iOS4_SMSThreadsQuerySql;
                }
                //iPhone SMS
                DataTable dataTable = msgSqlite.ExecuteQuery(ios4SqlStr);
                if (dataTable != null)
                {
                    foreach (DataRow dataRow in dataTable.Rows)
                    {
                        SmsDBThread record = ParseSMSThread(msgSqlite, dataRow);
                        threads.Add(record);
                    }
                }
                //iPhone IMsg
                if (readIMessage)
                {
                    List<NumberSmsDbThread> numberSmsDbThreadList = new List<NumberSmsDbThread>();
                    // Each conversation row becomes a thread with id -1 and its room name or
                    // handle in ChatRoomName, which GetThreadItems uses later.
                    dataTable = msgSqlite.ExecuteDataTable(IMSGThreadsQuerySql);
                    if (dataTable != null)
                    {
                        foreach (DataRow dataRow in dataTable.Rows)
                        {
                            SmsDBThread record = ParseIMessageThread(msgSqlite, dataRow);
                            threads.Add(record);
                        }
                    }
                    // Chats with no messages are included as empty threads.
                    dataTable = msgSqlite.ExecuteDataTable(IMSGThreadsNullQuerySql);
                    if (dataTable != null)
                    {
                        foreach (DataRow dataRow in dataTable.Rows)
                        {
                            SmsDBThread record = ParseIMessageNullThread(msgSqlite, dataRow);
                            if (record == null) continue;
                            threads.Add(record);
                        }
                    }
                }
                threads.Sort(new SmsThreadComparer());
                return threads.ToArray();
            }
            /// <summary>
            /// Returns the first entry whose Number matches under CompareEmailOrNumber, or false
            /// with a null thread when none does.
            /// </summary>
            private bool GetSmsDbThreadTryGetValue(List<NumberSmsDbThread> numberSmsDbThreadList, string number, out SmsDBThread tmpThread)
            {
                bool flag = false;
                tmpThread = null;
                foreach (NumberSmsDbThread ndt in numberSmsDbThreadList)
                {
                    if (SMSDB.CompareEmailOrNumber(ndt.Number, number))
                    {
                        flag = true;
                        tmpThread = ndt.SmsDBThread;
                        break;
                    }

                }
                return flag;
            }
            /// <summary>
            /// Builds an empty thread for a chat with no messages: id -1, zero counts, an empty
            /// snippet and no last state. The time comes from the first &lt;real&gt; in the
            /// properties plist, counted from 1970. If the plist converts but has no &lt;real&gt;,
            /// the chat is dropped.
            /// </summary>
            private SmsDBThread ParseIMessageNullThread(SqliteHelper msgSqlite, DataRow dataRow)
            {
                SmsDBThread record = new SmsDBThread();
                record.id = -1;
                record.messageCount = 0;
                record.snippet = String.Empty;
                if (dataRow["roomname"] != DBNull.Value)
                {
                    // Group rooms are keyed by room name and one-to-one chats by chat identifier.
                    // This is the same key GetThreadItems later binds to @roomName.
                    record.ChatRoomName = Convert.ToString(dataRow["roomname"]);
                }
                else
                {
                    record.ChatRoomName = Convert.ToString(dataRow["chat_identifier"]);
                }
                record.unReadCount = 0;
                record.allRead = (record.unReadCount == 0);
                if (dataRow["properties"] != DBNull.Value)
                {
                    byte[] buffer = dataRow["properties"] as byte[];
                    byte[] resultbuffer;
                    if (PListHelper.Plist2XML(buffer, out resultbuffer))
                    {
                        string result = Encoding.Default.GetString(resultbuffer);
                        XmlDocument xmldoc = new XmlDocument();
                        xmldoc.XmlResolver = null;
                        xmldoc.LoadXml(result);
                        XmlNodeList numberlist = xmldoc.GetElementsByTagName("real");
                        if (numberlist.Count == 0) { return null; }
                        string tmpStr = numberlist[0].InnerText;
                        long time = (long)Convert.ToDouble(tmpStr);
                        record.time = GetEmailDateTime(time, OriginType.SMS);
                    }
                }
                record.lastState = SmsDBSendState.None;
                // For a group room with a participants blob, every <string> in that plist becomes
                // a number. Otherwise the chat identifier is the only number.
                if (dataRow["roomname"] != DBNull.Value && dataRow["participants"] != DBNull.Value)
                {
                    byte[] resultbuffer;
                    byte[] buffer = dataRow["participants"] as byte[];
                    if (PListHelper.Plist2XML(buffer, out resultbuffer))
                    {
                        string result = Encoding.Default.GetString(resultbuffer);
                        XmlDocument xmldoc = new XmlDocument();
                        xmldoc.XmlResolver = null;
                        xmldoc.LoadXml(result);
                        XmlNodeList numberlist = xmldoc.GetElementsByTagName("string");
                        int i = 0;
                        record.numbers = new string[numberlist.Count];
                        foreach (XmlNode number in numberlist)
                        {
                            record.numbers[i++] = number.InnerText;
                        }
                    }
                }
                else
                {
                    record.numbers = new string[] { Convert.ToString(dataRow["chat_identifier"]) };
                }
                record.service = SmsDBServiceType.IMeassage;
                return record;
            }
            /// <summary>
            /// Lock-and-helper wrapper. The service type decides whether id or roomName identifies
            /// the thread.
            /// </summary>
            public SmsDBThread GetThread(int id, SmsDBServiceType threadType, string roomName)
            {
                SqliteHelper smsSqlite = null;
                List<SmsDBThread> threads = new List<SmsDBThread>();
                try
                {
                    Monitor.Enter(syncRoot);
                    smsSqlite = GetSMSSqliteHelper();
                    return GetThread(id, threadType, smsSqlite, roomName);
                }
                finally
                {
                    if (smsSqlite != null)
                    {
                        smsSqlite.Dispose();
                    }
                    Monitor.Exit(syncRoot);
                }
            }
            /// <summary>
            /// SMS threads are looked up by group id and iMessage threads by room name or handle,
            /// and the same service type then picks the parser. Returns null when the query returns
            /// no row.
            /// </summary>
            public SmsDBThread GetThread(int id, SmsDBServiceType threadType, SqliteHelper msgSqlite, string roomName)
            {
                DataTable dataTable = null;
                if (threadType == SmsDBServiceType.SMS)
                {
                    dataTable = msgSqlite.ExecuteDataTable(SMSThreadQuerySql,
                    new SqliteParameter("@id", id));
                }
                else
                {
                    dataTable = msgSqlite.ExecuteDataTable(IMSGThreadQuerySql,
                    new SqliteParameter("@roomName", roomName));
                }
                if (dataTable != null && dataTable.Rows.Count > 0)
                {
                    DataRow dataRow = dataTable.Rows[0];
                    if (threadType == SmsDBServiceType.SMS)
                    {
                        return ParseSMSThread(msgSqlite, dataRow);
                    }
                    else
                    {
                        return ParseIMessageThread(msgSqlite, dataRow);
                    }
                }
                return null;
            }
            /// <summary>
            /// Lock-and-helper wrapper around the overload that picks the item query.
            /// </summary>
            public SmsDBItem[] GetThreadItems(int threadId, string roomName, SmsDBServiceType threadType)
            {
                SqliteHelper msgSqlite = null;
                try
                {
                    Monitor.Enter(syncRoot);
                    msgSqlite = GetSMSSqliteHelper();
                    return GetThreadItems(threadId, roomName, threadType, msgSqlite);
                }
                finally
                {
                    if (msgSqlite != null)
                    {
                        msgSqlite.Dispose();
                    }
                    Monitor.Exit(syncRoot);
                }
            }
            /// <summary>
            /// iMessage uses the conversation key in roomName, and SMS uses the group id with the
            /// query that matches readIMessage. Rows for which ParseSMSItem returns null are left
            /// out.
            /// </summary>
            public SmsDBItem[] GetThreadItems(int threadId, string roomName, SmsDBServiceType threadType, SqliteHelper msgSqlite)
            {
                List<SmsDBItem> records = new List<SmsDBItem>();
                DataTable dataTable;
                if (threadType == SmsDBServiceType.IMeassage)
                {
                    dataTable = msgSqlite.ExecuteDataTable(IMSGThreadItemsQuerySql,
                    new SqliteParameter("@roomName", roomName));
                }
                else
                {
                    if (readIMessage)
                    {
                        dataTable = msgSqlite.ExecuteDataTable(SMSThreadItemsQuerySql,
                            new SqliteParameter("@groupId", threadId));
                    }
                    else
                    {
                        dataTable = msgSqlite.ExecuteDataTable(iOS4_SMSThreadItemsQuerySql,
                            new SqliteParameter("@groupId", threadId));
                    }
                }
                if (dataTable != null)
                {
                    // dateList is cleared for each thread, so the duplicate-date check in
                    // ParseSMSItem compares only messages of this thread.
                    dateList.Clear();
                    foreach (DataRow dataRow in dataTable.Rows)
                    {
                        SmsDBItem record = ParseSMSItem(msgSqlite, dataRow, threadType);
                        if (record != null)
                        {
                            records.Add(record);
                        }
                    }
                }
                return records.ToArray();
            }

            public SmsDBItem[] GetItems()
            {
                SqliteHelper smsSqlite = null;
                try
                {
                    Monitor.Enter(syncRoot);
                    smsSqlite = GetSMSSqliteHelper();
                    return GetItems(smsSqlite);
                }
                finally
                {
                    if (smsSqlite != null)
                    {
                        smsSqlite.Dispose();
                    }
                    Monitor.Exit(syncRoot);
                }
            }
            /// <summary>
            /// Walks all threads and concatenates their items. iMessage threads are passed by
            /// ChatRoomName, since their id is -1.
            /// </summary>
            public SmsDBItem[] GetItems(SqliteHelper msgSqlite)
            {
                List<SmsDBItem> records = new List<SmsDBItem>();
                foreach (SmsDBThread thread in GetThreads(msgSqlite))
                {
                    foreach (SmsDBItem item in GetThreadItems(thread.id, thread.ChatRoomName, thread.service, msgSqlite))
                    {
                        records.Add(item);
                    }
                }
                return records.ToArray();
            }

            public SmsDBItem GetItem(int id)
            {
                SqliteHelper smsSqlite = null;
                try
                {
                    Monitor.Enter(syncRoot);
                    smsSqlite = GetSMSSqliteHelper();
                    return GetItem(id, smsSqlite);
                }
                finally
                {
                    if (smsSqlite != null)
                    {
                        smsSqlite.Dispose();
                    }
                    Monitor.Exit(syncRoot);
                }
            }
            public SmsDBItem GetItem(int id, SqliteHelper msgSqlite)
            {
                return null;
            }
            /// <summary>
            /// Builds an SMS thread from a group row. The time uses the 1970 base for values above
            /// 1000000000 and the 2001 base otherwise. Participants come from group_member.address,
            /// and the flags of the latest message set the last state: 2 gives InBox, 3 gives Sent,
            /// and anything else gives None.
            /// </summary>
            private SmsDBThread ParseSMSThread(SqliteHelper msgSqlite, DataRow dataRow)
            {
                SmsDBThread record = new SmsDBThread();
                record.id = Convert.ToInt32(dataRow["id"].ToString());
                record.messageCount = Convert.ToInt32(dataRow["msg_count"].ToString());
                record.snippet = Convert.ToString(dataRow["snippet"]);
                record.allRead = (Convert.ToInt32(dataRow["unread_count"]) == 0);
                record.unReadCount = Convert.ToInt32(dataRow["unread_count"]);
                long time;
                if (dataRow["time"] != null)
                {
                    if (long.TryParse(dataRow["time"].ToString(), out time))
                    {
                        if (time > 1000000000)
                        {
                            record.time = GetEmailDateTime(time, OriginType.SMS);
                        }
                        else
                        {
                            record.time = GetEmailDateTime(time, OriginType.iMessageOrIOS6);
                        }
                    }
                }
                DataTable numberTable = null;
                try
                {
                    numberTable = msgSqlite.ExecuteDataTable(msgNumberSql, new SqliteParameter("@groupId", record.id));
                }
                catch (Exception e) {
                    Loger.WriteLine(e.Message, LogerLevel.Error);
                }
                if (numberTable == null || numberTable.Rows.Count == 0)
                {
                    record.numbers = new string[0];
                }
                else
                {
                    record.numbers = new string[numberTable.Rows.Count];
                    int n = 0;
                    foreach (DataRow numberRow in numberTable.Rows)
                    {
                        record.numbers[n++] = Convert.ToString(numberRow["address"]);
                    }
                }
                switch (Convert.ToInt32(dataRow["flags"].ToString()))
                {
                    case 2:
                        record.lastState = SmsDBSendState.InBox;
                        break;
                    case 3:
                        record.lastState = SmsDBSendState.Sent;
                        break;
                    default:
                        record.lastState = SmsDBSendState.None;
                        break;
                }
                record.service = SmsDBServiceType.SMS;
                return record;
            }
            /// <summary>
            /// Builds an iMessage conversation thread with id -1. ChatRoomName is the room name for
            /// groups and the handle otherwise.
            /// </summary>
            private SmsDBThread ParseIMessageThread(SqliteHelper msgSqlite, DataRow dataRow)
            {
                SmsDBThread record = new SmsDBThread();
                record.id = -1;
                record.messageCount = Convert.ToInt32(dataRow["msg_count"].ToString());
                record.snippet = Convert.ToString(dataRow["snippet"]);

                object tmpObj = dataRow["unread_count"];
                if (dataRow["roomname"] != DBNull.Value)
                {
                    record.ChatRoomName = Convert.ToString(dataRow["roomname"]);
                }
                else
                {
                    record.ChatRoomName = Convert.ToString(dataRow["madrid"]);
                }
                int tmpInt;
                // A NULL unread count reads as empty text, fails TryParse and becomes 0.
                if (tmpObj != null && int.TryParse(tmpObj.ToString(), out tmpInt))
                {
                    record.unReadCount = tmpInt;
                }
                else
                {
                    record.unReadCount = 0;
                }
                record.allRead = (record.unReadCount == 0);
                long time;
                if (dataRow["lastTime"] != null)
                {
                    if (long.TryParse(dataRow["lastTime"].ToString(), out time))
                    {
                        // lastTime always uses the 2001 base here, while SMS threads choose their
                        // base by the value's size.
                        record.time = GetEmailDateTime(time, OriginType.iMessageOrIOS6);
                    }
                }
                object lastStaeObj = dataRow["flags"];
                // A NULL flags value is reported as Fail. Known MadridFlags values map as listed
                // below, and any other value gives None.
                if (lastStaeObj is DBNull)
                {
                    record.lastState = SmsDBSendState.Fail;
                }
                else
                {
                    switch (Convert.ToInt32(lastStaeObj.ToString()))
                    {
                        case (int)MadridFlags.Unread:
                        case (int)MadridFlags.Read:
                        case (int)MadridFlags.UnreadLink:
                        case (int)MadridFlags.ReadLink:
                            record.lastState = SmsDBSendState.InBox;
                            break;
                        case (int)MadridFlags.Send:
                            record.lastState = SmsDBSendState.Sent;
                            break;
                        case (int)MadridFlags.SendError:
                        case (int)MadridFlags.SendLinkError:
                            record.lastState = SmsDBSendState.Fail;
                            break;
                        default:
                            record.lastState = SmsDBSendState.None;
                            break;
                    }
                }
                if (dataRow["roomname"] != DBNull.Value && dataRow["participants"] != DBNull.Value)
                {
                    byte[] resultbuffer;
                    byte[] buffer = dataRow["participants"] as byte[];
                    if (PListHelper.Plist2XML(buffer, out resultbuffer))
                    {
                        string result = Encoding.Default.GetString(resultbuffer);
                        XmlDocument xmldoc = new XmlDocument();
                        xmldoc.XmlResolver = null;
                        xmldoc.LoadXml(result);
                        XmlNodeList numberlist = xmldoc.GetElementsByTagName("string");
                        int i = 0;
                        record.numbers = new string[numberlist.Count];
                        foreach (XmlNode number in numberlist)
                        {
                            record.numbers[i++] = number.InnerText;
                        }
                    }
                }
                else
                {
                    record.numbers = new string[] { Convert.ToString(dataRow["madrid"]) };
                }
                record.service = SmsDBServiceType.IMeassage;
                return record;
            }
            /// <summary>
            /// Turns one message row into an SmsDBItem, or returns null to drop it. SMS rows with
            /// flags 129 are dropped, as are outgoing SMS rows whose date was already seen.
            /// Otherwise it fills body, number, type, read flag, send state, time and attachments.
            /// </summary>
            private SmsDBItem ParseSMSItem(SqliteHelper msgSqlite, DataRow row, SmsDBServiceType threadType)
            {
                SmsDBItem record = new SmsDBItem();
                record.id = IOSUtils.SafeGetInt(row, "id");
                // When text is present it overwrites the '[subject]' body set here, so the
                // prefixed form survives only for rows with NULL text. Example: subject 'S' with
                // text 'hi' gives 'hi', and subject 'S' with NULL text gives '[S]'.
                if (row["subject"] != DBNull.Value)
                {
                    string subject = Convert.ToString(row["subject"]);
                    if (!string.IsNullOrEmpty(subject))
                    {
                        record.body = "[" + subject + "]" + ((row["text"] != DBNull.Value) ? Convert.ToString(row["text"]) : string.Empty);
                    }
                    else
                    {
                        record.body = (row["text"] == DBNull.Value) ? string.Empty : Convert.ToString(row["text"]);
                    }

                }
                if (row["text"] != DBNull.Value)
                {
                    record.body = (row["text"] == DBNull.Value) ? string.Empty : Convert.ToString(row["text"]);
                }
                // address is used when present, otherwise the iMessage handle. An empty result
                // falls back to madridAccount without its first two characters.
                if (row["address"] != DBNull.Value)
                {
                    record.number = Convert.ToString(row["address"]);
                }
                else
                {
                    record.number = Convert.ToString(row["madrid_handle"]);
                }

                if (string.IsNullOrEmpty(record.number))
                {
                    string acountStr = Convert.ToString(row["madridAccount"]);
                    if (!string.IsNullOrEmpty(acountStr))
                    {
                        record.number = acountStr.Substring(2, acountStr.Length - 2);
                    }
                }

                if (threadType == SmsDBServiceType.IMeassage)
                {
                    record.smsType = SmsDBType.IMessage;
                }
                else
                {
                    record.smsType = SmsDBType.SMS;
                }
                // read starts from the read column. The iMessage flags below then override it for
                // Unread, Read and ReadLink.
                record.read = Convert.ToBoolean(row["read"]);
                int sendState = IOSUtils.SafeGetInt(row, "flags");
                if (threadType == SmsDBServiceType.IMeassage)
                {
                    // For iMessage, Unread, Read and ReadLink are incoming. Send and the literal
                    // values 45069 and 102405 are sent. Anything else gives None.
                    switch (sendState)
                    {
                        case (int)MadridFlags.Unread:
                            record.sendState = SmsDBSendState.InBox;
                            record.read = false;
                            break;
                        case (int)MadridFlags.Read:
                        case (int)MadridFlags.ReadLink:
                            record.sendState = SmsDBSendState.InBox;
                            record.read = true;
                            break;
                        case (int)MadridFlags.Send:
                        case 45069:
                        case 102405:
                            record.sendState = SmsDBSendState.Sent;
                            break;
                        default:
                            record.sendState = SmsDBSendState.None;
                            break;
                    }
                }
                else if (threadType == SmsDBServiceType.SMS)
                {
                    // Follows SMSFlags: 2 gives InBox, 3 gives Sent and 33 gives Fail. A flags
                    // value of 129 drops the message entirely, and any other value gives None.
                    switch (sendState)
                    {
                        case (int)SMSFlags.Read://2
                            record.sendState = SmsDBSendState.InBox;
                            break;
                        case (int)SMSFlags.Send://3
                            record.sendState = SmsDBSendState.Sent;
                            break;
                        case (int)SMSFlags.SendError://33
                            record.sendState = SmsDBSendState.Fail;
                            break;
                        case 129:
                            return null;
                        default:
                            record.sendState = SmsDBSendState.None;
                            break;
                    }
                }
                long time;
                if (row["date"] != null)
                {
                    if (long.TryParse(row["date"].ToString(), out time))
                    {
                        // SMS rows not in InBox are dropped when their date matches one already
                        // seen in this thread, while incoming rows are never filtered. Example:
                        // two sent rows both dated 300000000 keep only the first.
                        if (threadType == SmsDBServiceType.SMS && record.sendState != SmsDBSendState.InBox)
                        {
                            if (!dateList.Contains(time))
                            {
                                dateList.Add(time);
                            }
                            else
                            {
                                return null;
                            }
                        }
                        
                        // Chooses the base by size, as in ParseSMSThread: above 1000000000 counts
                        // from 1970, and anything else from 2001.
                        if (time > 1000000000)
                        {
                            record.time = GetEmailDateTime(time, OriginType.SMS);
                        }
                        else
                        {
                            record.time = GetEmailDateTime(time, OriginType.iMessageOrIOS6);
                        }

                    }
                }
                // A non-zero madrid error overrides any state chosen from flags with Fail.
                int madridError = IOSUtils.SafeGetInt(row, "madridError");
                if (madridError != 0)
                {
                    record.sendState = SmsDBSendState.Fail;
                }
                record.attachments = ParseAttachmentList(msgSqlite, row, record);
                return record;
            }

            /// <summary>
            /// Chooses one of three sources for a message's parts. Plain text is used when there is
            /// neither an attributedBody nor recipients. For iMessage rows, the attributedBody is
            /// paired with madrid_attachmentInfo. All other rows are read from msg_pieces.
            /// </summary>
            private AttachmentDBItem[] ParseAttachmentList(SqliteHelper msgSqlite,
                    DataRow row, SmsDBItem record)
            {

                List<AttachmentDBItem> attachmentDBItems = new List<AttachmentDBItem>();
                string subject = string.Empty;
                if (row["subject"] != DBNull.Value)
                {
                    subject = Convert.ToString(row["subject"]);
                }
                // recipients counts as empty when it is NULL, an empty string or an empty byte
                // array. With no attributedBody as well, the message is plain text and becomes one
                // text part.
                if (row["attributedBody"] == DBNull.Value &&
                    (row["recipients"] == DBNull.Value || (row["recipients"] != DBNull.Value && ((row["recipients"] is String && ((string)row["recipients"]).Length == 0) ||
                    (row["recipients"] is byte[] && ((byte[])row["recipients"]).Length == 0)))))
                {
                    string txtValue = IOSUtils.SafeGetStr(row, "text");
                    if (!string.IsNullOrEmpty(subject))
                    {
                        txtValue = "[" + subject + "]\n" + txtValue;
                    }
                    attachmentDBItems.Add(new AttachmentDBItem()
                   {
                       id = Guid.NewGuid(),
                       smsDBItemId = record.id,
                       mimeType = "text/plain",
                       value = txtValue,
                       type = AttachmentDBItemType.Text
                   });
                }
                else if (row["attributedBody"] != DBNull.Value)
                {
                    // An attributed body without attachment info is also plain text, and this
                    // branch returns at once.
                    if (row["madrid_attachmentInfo"] == DBNull.Value)
                    {
                        string txtValue = IOSUtils.SafeGetStr(row, "text");
                        if (!string.IsNullOrEmpty(subject))
                        {
                            txtValue = "[" + subject + "]\n" + txtValue;
                        }
                        attachmentDBItems.Add(new AttachmentDBItem()
                        {
                            id = Guid.NewGuid(),
                            smsDBItemId = record.id,
                            mimeType = "text/plain",
                            value = txtValue,
                            type = AttachmentDBItemType.Text
                        });
                        return attachmentDBItems.ToArray();
                    }
                    else
                    {
                        // Each byte equal to 36 starts a 36-byte run that is copied and decoded as
                        // UTF-8. The runs, in order, are the guids later passed to
                        // GetSmsAttachmentFileName.
                        byte[] buffer = row["madrid_attachmentInfo"] as byte[];
                        List<String> extLs = new List<string>();
                        for (int i = 0; i < buffer.Length; i++)
                        {
                            if (buffer[i] == 36)
                            {
                                byte[] tmpbf = new byte[36];
                                Array.ConstrainedCopy(buffer, i + 1, tmpbf, 0, tmpbf.Length);
                                string ext = Encoding.UTF8.GetString(tmpbf);
                                extLs.Add(ext);
                            }
                        }
                        string text = IOSUtils.SafeGetStr(row, "text");
                        byte[] bfAttachment = row["attributedBody"] as byte[];
                        String attrBodyStr = String.Empty;
                        // The byte at offset 121 is a length. Unless it equals 0x81, the body text
                        // is that many bytes starting at offset 122. Example: 5 at offset 121
                        // reads bytes 122 through 126.
                        int length = bfAttachment[121];
                        if (length != 0x81)
                        {
                            byte[] buffer2 = new byte[length];
                            Array.Copy(bfAttachment, 122, buffer2, 0, length);
                            attrBodyStr = Encoding.UTF8.GetString(buffer2);
                        }
                        else
                        {
                            UTF8Encoding encoding = new UTF8Encoding();
                            byte[] buffer2 = encoding.GetBytes(text);
                            // When the length byte is 0x81 and the text is exactly 0x81 characters
                            // long, 0x81 bytes are read from offset 122. Otherwise BitConverter
                            // reads a 16-bit length at 122 in machine byte order, giving the byte
                            // count to read from 124. Example: 0x2C 0x01 at 122 on a little-endian
                            // machine gives 300 bytes from 124.
                            if (text.Length == 0x81)
                            {
                                byte[] buffer3 = new byte[length];
                                Array.Copy(bfAttachment, 122, buffer3, 0, length);
                                attrBodyStr = Encoding.UTF8.GetString(buffer3);
                            }
                            else
                            {
                                byte[] bfLength = new byte[2];
                                Array.Copy(bfAttachment, 122, bfLength, 0, 2);
                                int attrLength = BitConverter.ToInt16(bfLength, 0x00);
                                byte[] buffer3 = new byte[attrLength];
                                Array.Copy(bfAttachment, 124, buffer3, 0, attrLength);
                                attrBodyStr = Encoding.UTF8.GetString(buffer3);
                            }
                        }

                        // attrStrSb is consumed from the front as the text is walked, so its head
                        // always stands for the next unmatched part of the body.
                        StringBuilder attrStrSb = new StringBuilder(attrBodyStr);
                        string[] extArr = extLs.ToArray();
                        int lastIndex = -1;
                        string strfile = String.Empty;
                        StringBuilder sbatt = new StringBuilder(strfile);
                        bool isSubjectWrapText = false;
                        // Walks the text like SMS5UpperDao.ParseSMSItem does, with two conditions.
                        // A text run is emitted only if the body string starts with that same run,
                        // and a marker takes a guid only if the body string then starts with
                        // U+FFFC. Example: text and body both 'ab', U+FFFC, 'cd' with one guid
                        // gives Text 'ab', then the attachments found for that guid, then Text
                        // 'cd'.
                        for (int i = 0; i < text.Length; i++)
                        {
                            if (text[i] == (char)65532)
                            {
                                if (sbatt.Length > 0)
                                {
                                    string txtValue = string.Empty;
                                    // isSubjectWrapText is not set in this method, so every
                                    // emitted run gets the '[subject]' prefix when there is a
                                    // subject.
                                    if (!string.IsNullOrEmpty(subject) && !isSubjectWrapText)
                                    {
                                        txtValue = "[" + subject + "]\n" + sbatt.ToString();
                                    }
                                    else
                                    {
                                        txtValue = sbatt.ToString();
                                    }
                                    if (attrStrSb.Length >= sbatt.Length)
                                    {
                                        char[] attrCharArr = new char[sbatt.Length];
                                        attrStrSb.CopyTo(0, attrCharArr, 0, attrCharArr.Length);
                                        string result = new string(attrCharArr);
                                        if (result == sbatt.ToString())
                                        {
                                            attachmentDBItems.Add(new AttachmentDBItem()
                                            {
                                                id = Guid.NewGuid(),
                                                smsDBItemId = record.id,
                                                mimeType = "text/plain",
                                                value = txtValue,
                                                type = AttachmentDBItemType.Text
                                            });
                                            attrStrSb.Remove(0, sbatt.ToString().Length);
                                        }
                                    }
                                    sbatt.Remove(0, sbatt.Length);
                                }
                                if (attrStrSb.Length > 0)
                                {
                                    if (attrStrSb.ToString()[0] == (char)65532)
                                    {
                                        // lastIndex advances only when a marker is matched in the
                                        // body, so guids pair with matched markers in order.
                                        lastIndex++;
                                        GetSmsAttachmentFileName(msgSqlite, extArr[lastIndex], record.id, attachmentDBItems);
                                        attrStrSb.Remove(0, 1);
                                    }
                                }
                            }
                            else
                            {
                                sbatt.Append(text[i]);
                            }
                        }

                        if (sbatt.Length > 0)
                        {
                            string txtValue = string.Empty;
                            if (!string.IsNullOrEmpty(subject) && !isSubjectWrapText)
                            {
                                txtValue = "[" + subject + "]\n" + sbatt.ToString();
                            }
                            else
                            {
                                txtValue = sbatt.ToString();
                            }
                            if (attrStrSb.Length >= sbatt.Length)
                            {
                                char[] attrCharArr = new char[sbatt.Length];
                                attrStrSb.CopyTo(0, attrCharArr, 0, attrCharArr.Length);
                                string result = new string(attrCharArr);
                                if (result == sbatt.ToString())
                                {
                                    attachmentDBItems.Add(new AttachmentDBItem()
                                    {
                                        id = Guid.NewGuid(),
                                        smsDBItemId = record.id,
                                        mimeType = "text/plain",
                                        value = txtValue,
                                        type = AttachmentDBItemType.Text
                                    });
                                    attrStrSb.Remove(0, sbatt.ToString().Length);
                                }
                            }
                            sbatt.Remove(0, sbatt.Length);
                        }

                    }
                }
                else
                {
                    //Multimedia Message
                   
                    using (SqliteDataReader reader = msgSqlite.ExecuteReader(SMSItemMsgPieces,
                        new SqliteParameter("@messageId", record.id)))
                    {
                        // Each msg_pieces row with a content location becomes a part, and rows
                        // without one are skipped.
                        int id = 0;
                        while (reader.Read())
                        {
                            id = Convert.ToInt32(reader["ROWID"]);
                            if (reader["contentLoc"] != DBNull.Value)
                            {
                                String mime = reader["mimeType"] as String;
                                // text/plain pieces become text parts decoded as UTF-8 and
                                // prefixed with '[subject]' and a newline. This happens even when
                                // the subject is empty, which gives '[]\n' before the text.
                                if (String.Compare(mime, "text/plain", StringComparison.CurrentCulture) == 0)
                                {
                                    byte[] bf = reader["data"] as byte[];
                                    UTF8Encoding encoding = new UTF8Encoding();
                                    string txtValue = "[" + subject + "]\n" + encoding.GetString(bf);
                                    attachmentDBItems.Add(new AttachmentDBItem()
                                    {
                                        id = id,
                                        smsDBItemId = record.id,
                                        mimeType = "text/plain",
                                        value = txtValue,
                                        type = AttachmentDBItemType.Text
                                    });
                                }
                                else
                                {
                                    // Other pieces keep their msg_pieces ROWID as id and the type
                                    // Pieces, so GetAttachmentStream later reads the blob by that
                                    // ROWID. contentLoc serves as both location and filename.
                                    attachmentDBItems.Add(new AttachmentDBItem()
                                    {
                                        id = id,
                                        mimeType = mime,
                                        type = AttachmentDBItemType.Pieces,
                                        smsDBItemId = record.id,
                                        location = reader["contentLoc"] as String,
                                        filename = reader["contentLoc"] as String,
                                    });
                                }
                            }
                        }
                    }
                }
                return attachmentDBItems.ToArray();
            }

            /// <summary>
            /// Appends to attachmentList one GUID attachment for each madrid_attachment row of this
            /// guid that has a file name. The stored path is kept whole as location, and its last
            /// segment, with invalid characters replaced by '_', becomes the filename.
            /// </summary>
            private void GetSmsAttachmentFileName(SqliteHelper msgSqlite, string guid, int parentId, List<AttachmentDBItem> attachmentList)
            {
                string fileName = string.Empty;
                string mimeType = string.Empty;
                using (SqliteDataReader reader = msgSqlite.ExecuteReader(SMSItemAttachment,
                    new SqliteParameter("@guid", guid)))
                {
                    while (reader.Read())
                    {
                        fileName = reader["filename"] as String;
                        mimeType = reader["mimeType"] as String;

                        if (!string.IsNullOrEmpty(fileName))
                        {
                            string[] splitPath = fileName.Split(new char[] { '/' });
                            attachmentList.Add(new AttachmentDBItem()
                            {
                                id = guid,
                                filename = IOSUtils.ReplaceFileNameInvliadChars(splitPath[splitPath.Length - 1], '_'),
                                location = fileName,
                                smsDBItemId = parentId,
                                type = AttachmentDBItemType.GUID,
                                mimeType = mimeType,
                            });
                        }
                    }
                }
            }

            #endregion

            /// <summary>
            /// An SMS thread is found by its id, an iMessage thread (id -1) by its room name or
            /// handle.
            /// </summary>
            public SmsDBThread GetThread(int id, string roomname, SmsDBServiceType service)
            {
                // The argument order differs from the other overload, so this call swaps service
                // and roomname into place.
                return GetThread(id, service, roomname);
            }
        }

    }
}
