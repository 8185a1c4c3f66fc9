/*
 * Reads messaging conversations from two SQLite databases in an extracted device file tree and
 * turns them into ThreadRecord lists, each holding SmsRecord items and file attachments. The
 * constructor chooses the data folder from the root path and the VersionKind, opens master.db and
 * bbgroups.db through SqliteHelper, and reads the device owner's user id. That id later decides
 * whether a message counts as sent or received, and which number a draft gets. GetThreads builds
 * group threads from bbgroups.db and one-to-one threads from master.db; each pass queries rows
 * into small private item classes, parses them into records and maps device paths to files under
 * the root. The version kind picks which SQL variant and which folder layout each step uses.
 */
using System;
using System.Collections.Generic;
using System.IO;

using System.Diagnostics;
using System.Reflection;
using System.Data;
using System.Data.SQLite;
using ZALRELIN.Common.Data;

namespace ZALRELIN.Device.BlackBerry
{
    /// <summary>
    /// Holds the two database helpers and the path, version and owner state that every query and
    /// path mapping reads. All of it is set in the constructor and not changed afterwards.
    /// </summary>
    public class BBMDB
    {
        /// <summary>
        /// Extraction root; media, transfer and shared-with folders are resolved beneath it.
        /// </summary>
        private string rootPath;
        /// <summary>
        /// Folder holding master.db and bbgroups.db. It is also the base for attachment and photo
        /// paths in the 10.2 layout.
        /// </summary>
        private string dbDir;
        /// <summary>
        /// Helper over master.db, which holds users, conversations, text messages and file
        /// transfers.
        /// </summary>
        private SqliteHelper masterHelper;
        /// <summary>
        /// Helper over bbgroups.db, which holds groups and their BBGRecords rows.
        /// </summary>
        private SqliteHelper groupHelper;
        /// <summary>
        /// Lowest UserId in Users, taken as the device owner. It is 0 when the query result does
        /// not parse as an integer.
        /// </summary>
        private int defaultUserId;
        /// <summary>
        /// Subfolder of dbDir that holds one photo folder per group id in the 10.2 layout.
        /// </summary>
        private const string PhotoDirName_10_2_0 = "photos";
        /// <summary>
        /// Invalid and V10_2_1 select the 10_2_0 queries and folders in most branches; any other
        /// kind selects the 10_3_0 ones.
        /// </summary>
        private VersionKind kind = VersionKind.Invalid;

        /// <summary>
        /// Row of the Groups table; its Id becomes the group thread id and the ThreadId of its
        /// messages.
        /// </summary>
        private class GroupDBItem
        {
            [Obfuscation]
            public int Id = -1;
            [Obfuscation]
            public string DisplayName = string.Empty;
        }
        /// <summary>
        /// One raw BBGRecords row as returned by GetRecods, with Value kept as undecoded bytes.
        /// </summary>
        public class BBGRecord
        {
            [Obfuscation]
            public int GroupId;
            [Obfuscation]
            public int TableId;
  
            [Obfuscation]
            public long Time;
            [Obfuscation]
            public long TimeReceived;
            [Obfuscation]
            public int Deleted;
            [Obfuscation]
            public string PinAuthor;
            [Obfuscation]
            public string PinCreator;
            [Obfuscation]
            public string Key;
            [Obfuscation]
            public byte[] Value;
            /// <summary>
            /// Renders GroupId, TableId, Key and Value decoded as UTF-8, for inspection only.
            /// </summary>
            public override string ToString()
            {
                string strvalue = string.Empty;
                try
                {
                    // GetString throws on a null array. The catch then leaves the value empty,
                    // because the length check also fails on null.
                    strvalue = System.Text.Encoding.UTF8.GetString(Value);
                }
                catch
                {
                    if (Value != null && Value.Length > 0)
                    {
                        strvalue = "有数据但解不出来";
                    }
                }
                return string.Format("{0}_{1}_Key{2}_Value:{3}", this.GroupId, this.TableId, this.Key, strvalue);
            }
        }
        /// <summary>
        /// Group message row from BBGRecords. rowid becomes the message id, and Time is in
        /// milliseconds.
        /// </summary>
        private class GSmsDBItem
        {
            public int rowid = -1;
            [Obfuscation]
            public int TableId = -1;
            [Obfuscation]
            public int GroupId = -1;
            [Obfuscation]
            public long Time = -1;
            [Obfuscation]
            public long TimeReceived = -1;
            [Obfuscation]
            public string PinAuthor = string.Empty;
            [Obfuscation]
            public string Key = string.Empty;
            [Obfuscation]
            public byte[] Value = new byte[0];
        }
        /// <summary>
        /// Contact row filled by every contact query. Its pin is matched against PinAuthor in group
        /// threads and is used as the message number.
        /// </summary>
        private class ContactDBItem
        {
            [Obfuscation]
            public int userId = -1;
            [Obfuscation]
            public string name = string.Empty;
            [Obfuscation]
            public string nickName = string.Empty;
            [Obfuscation]
            public string email = string.Empty;
            [Obfuscation]
            public string pin = string.Empty;
        }
        /// <summary>
        /// Conversations row. MessageTimestamp is in seconds, and a MessageCount of 0 makes
        /// GetNGThreads skip the thread.
        /// </summary>
        private class ThreadDBItem
        {
            [Obfuscation]
            public int ConversationId = -1;
            [Obfuscation]
            public string UriId = string.Empty;
            [Obfuscation]
            public string ExternalId = string.Empty;
            [Obfuscation]
            public int OwnerId = -1;
            [Obfuscation]
            public int IsPrivate = -1;
            [Obfuscation]
            public int InvitorId = -1;
            [Obfuscation]
            public string Subject = string.Empty;
            [Obfuscation]
            public int IsConference = -1;
            [Obfuscation]
            public string DraftMessage = string.Empty;
            [Obfuscation]
            public long MessageTimestamp = -1;
            [Obfuscation]
            public long Timestamp = -1;
            [Obfuscation]
            public int MessageCount = -1;
        }
        /// <summary>
        /// FileTransfers row. Path is the on-device path that ParseToAttach maps into the
        /// extraction tree.
        /// </summary>
        private class AttachDBItem
        {
            [Obfuscation]
            public int attachId = -1;
            [Obfuscation]
            public int threadId = -1;
            [Obfuscation]
            public int UserId = -1;
            [Obfuscation]
            public int Incoming = -1;
            [Obfuscation]
            public int State = -1;
            [Obfuscation]
            public string Path = string.Empty;
            [Obfuscation]
            public string ContentType = string.Empty;
            [Obfuscation]
            public string name = string.Empty;
            [Obfuscation]
            public long TotalSize = -1;
            [Obfuscation]
            public string Description = string.Empty;
        }
        /// <summary>
        /// TextMessages row. A value of -1 in fileAttachId or imgAttachId is read as no attachment,
        /// and ParseToSms drops rows with Type 5 or higher.
        /// </summary>
        private class NGSMSDBItem
        {
            [Obfuscation]
            public int msgId = -1;
            [Obfuscation]
            public int ordinal = -1;
            [Obfuscation]
            public int packetId = -1;
            [Obfuscation]
            public int threadId = -1;
            [Obfuscation]
            public int participantid = -1;
            [Obfuscation]
            public int isInbound = -1;
            [Obfuscation]
            public long Timestamp = -1;
            [Obfuscation]
            public string Content = string.Empty;
            [Obfuscation]
            public int fileAttachId = -1;
            [Obfuscation]
            public int imgAttachId = -1;
            [Obfuscation]
            public int Type = -1;
            [Obfuscation]
            public int State = -1;
        }

        #region SQLStatement

        private static string GetContactPinList_10_2_0 = "SELECT DISTINCT PinAuthor FROM BBGRecords WHERE GroupId = @id";
        private static string GetGroups_10_2_0 = "SELECT * FROM Groups";
        /// <summary>
        /// Returns the group's own text table rows plus every table 106 row, oldest first;
        /// ParseToGroupSms treats table 106 rows as picture messages.
        /// </summary>
        private static string GetTextMsgByGroupId_10_2_0 = "SELECT rowid, GroupId, TableId, Time, TimeReceived, PinAuthor, Key, Value FROM BBGRecords WHERE (TableId = @tableId OR TableId = 106) AND GroupId = @id ORDER BY Time";
        private static string GetTableIdByGroupId_10_2_0 = "SELECT TableId FROM BBGTableIndex WHERE Name LIKE 'IM:%' AND GroupId=@id";
        private static string GetALLThread_10_2_0 = "SELECT * FROM Conversations ORDER BY MessageTimestamp DESC";
        private readonly string GetAllBBGRecords = "SELECT * FROM BBGRecords ORDER by TableId";
        /// <summary>
        /// The left join keeps users that have no UserPins row; such users get a null pin.
        /// </summary>
        private static string GetALLContacts_10_2_0 = "SELECT a.UserId as userId, a.DisplayName as name, a.Nickname as nickName, a.EmailAddress as email, b.Pin as pin FROM Users a LEFT JOIN UserPins b ON a.UserId=b.userId";
        private static string GetContactsByThreadId_10_2_0 = GetALLContacts_10_2_0 + " WHERE a.UserId in (SELECT UserId FROM Participants WHERE ConversationId = @id)";
        private static string GetAllSMS_10_2_0 = "SELECT TextMessageId as msgId, Ordinal as ordinal, PacketId as packetId, ConversationId as threadId, ParticipantId as participantid, Type, IsInbound, State, Content, FileTransferId as fileAttachId, PictureTransferId as imgAttachId, Timestamp FROM TextMessages ";
        private static string GetSmsByThreadId_10_2_0 = GetAllSMS_10_2_0 + " WHERE ConversationId = @id ORDER BY Timestamp";
        /// <summary>
        /// Maps a participant id to its user, which gives the author of a text message.
        /// </summary>
        private static string GetUserId_10_2_0 = GetALLContacts_10_2_0 + " WHERE a.UserId = (SELECT UserId FROM Participants WHERE ParticipantId = @id)";
        private static string GetFileAttachments_10_2_0 = "SELECT FileTransferId as attachId, Description, ConversationId as threadId, UserId, Incoming, State, Path, ContentType, SuggestedFilename as name, TotalSize FROM FileTransfers";
        /// <summary>
        /// Maps a picture transfer to the FileTransfers row of its small file, so picture and file
        /// messages can share one attachment lookup.
        /// </summary>
        private static string GetFileTransItemId = "SELECT SmallFileTransferId FROM PictureTransfers WHERE PictureTransferId = @id";
        /// <summary>
        /// The 10.2 form also requires the conversation and the participant to match, not only the
        /// transfer id.
        /// </summary>
        private static string GetAttachById_10_2_0 = GetFileAttachments_10_2_0 + " WHERE ConversationId = @threadId AND ParticipantId = @participantId AND FileTransferId=@id";
        private static string GetAttachById_10_3_0 = GetFileAttachments_10_2_0 + " WHERE FileTransferId=@id";
        /// <summary>
        /// In this layout the pin is a Users column, and users without a pin are left out of every
        /// derived query.
        /// </summary>
        private static string GetAllContacts_10_3_0 = "SELECT UserId as userId, DisplayName as name, Nickname as nickName,EmailAddress as email, Pin as pin FROM Users WHERE Pin is not null";
        private static string GetContactsByThreadId_10_3_0 = GetAllContacts_10_3_0 + " AND UserId in (SELECT UserId FROM Participants WHERE ConversationId = @id)";
        private static string GetUserId_10_3_0 = GetAllContacts_10_3_0 + " AND UserId = (SELECT UserId FROM Participants WHERE ParticipantId = @id)";
        #endregion
        /// <summary>
        /// Uses the appdata\data folder when it exists, and otherwise the _startup_data\data
        /// folder; V10_3_1 always uses _startup_data. Both helpers point at files inside the chosen
        /// folder.
        /// </summary>
        public BBMDB(string rootPath, VersionKind kind)
        {
            this.kind = kind;
            this.dbDir = Path.Combine(rootPath, @"A\app\sys.bbm.gYABgLOJBR2Vz7FzS.kdgJchuag\appdata\data");
            if (!Directory.Exists(dbDir))
            {
                dbDir = Path.Combine(rootPath, @"A\app\sys.bbm.gYABgLOJBR2Vz7FzS.kdgJchuag\appdata\data");
            }
            if(!Directory.Exists(dbDir) || kind == VersionKind.V10_3_1)
            {
                dbDir = Path.Combine(rootPath, @"A\app\sys.bbm.gYABgLOJBR2Vz7FzS.kdgJchuag\_startup_data\data");
            }
            this.rootPath = rootPath;
            string masterDBPath = Path.Combine(this.dbDir, "master.db");
            string groupDBPath = Path.Combine(this.dbDir, "bbgroups.db");

            masterHelper = new SqliteHelper(masterDBPath);
            groupHelper = new SqliteHelper(groupDBPath);

            // Has to come after the helpers are built, because it queries master.db.
            this.GetCurDevUserId();
        }

        #region public function
        /// <summary>
        /// Group threads come first in the result, then one-to-one threads. The two sets are not
        /// sorted against each other.
        /// </summary>
        public List<ThreadRecord> GetThreads()
        {
            List<ThreadRecord> list = new List<ThreadRecord>();
            list.AddRange(GetGThreads());
            list.AddRange(GetNGThreads());
            return list;
        }
        #endregion

        #region private 

        #region Non-Group   

        /// <summary>
        /// For each conversation that has messages, gathers the participants and parses the text
        /// messages. A saved draft is added as one more item.
        /// </summary>
        private List<ThreadRecord> GetNGThreads()
        {
            List<ThreadRecord> list = new List<ThreadRecord>();
            List<ThreadDBItem> records = QueryNGThreads();

            foreach (var thread in records)
            {
                if (thread.MessageCount == 0)
                {
                    continue;
                }
                ThreadRecord record = new ThreadRecord();
                record.AllRead = true;
                record.UnReadCount = 0;
                // Conversation times are seconds since the Unix epoch.
                record.Time = this.ConvertTimeStamp(thread.MessageTimestamp, false);
                record.Id = thread.ConversationId;
                record.AccountId = "BBM";
                string defaultNumber = string.Empty;
                List<ContactDBItem> relationContacts = QueryNGContacts(record.Id);
                record.NameArray = new SmsContactName[relationContacts.Count];
                List<string> numberList = new List<string>();
                for (int i = 0; i < relationContacts.Count; i++)
                {
                    ContactDBItem bc = relationContacts[i];
                    // The nickname is used as the contact name when it is set; otherwise the
                    // display name is used.
                    SmsContactName scn = new SmsContactName()
                    {
                        ContactId = bc.userId,
                        ContactName = string.IsNullOrEmpty(bc.nickName) ? bc.name : bc.nickName,
                        Number = bc.pin,
                    };
                    // Names are joined with ", ", so participants Ann and Bob give "Ann, Bob".
                    if (!string.IsNullOrEmpty(record.DisplayName))
                    {
                        record.DisplayName += ", ";
                    }
                    record.DisplayName += scn.ContactName;
                    numberList.Add(scn.Number);
                    record.NameArray[i] = scn;
                    // If the owner is a participant, the owner's pin is kept here and later given
                    // to the draft item.
                    if (this.defaultUserId == bc.userId)
                    {
                        defaultNumber = bc.pin;
                    }
                }
                record.Numbers = numberList.ToArray();
                // Messages arrive in Timestamp order, so the snippet ends up as the newest
                // non-empty content.
                List<NGSMSDBItem> smsRecords = QueryNGSmses(record.Id);
                List<SmsRecord> smsList = new List<SmsRecord>();
                foreach (var sms in smsRecords)
                {
                    SmsRecord item = ParseToSms(sms);
                    if (item != null)
                    {
                        smsList.Add(item);
                        if (record.Ids == null)
                        {
                            record.Ids = new List<int>();
                        }
                        record.Ids.Add(item.Id);
                        if (!string.IsNullOrEmpty(item.Content))
                        {
                            record.Snippet = item.Content;
                        }
                    }
                }
                // The draft is appended after all parsed messages and replaces the snippet.
                if (!string.IsNullOrEmpty(thread.DraftMessage))
                {
                    SmsRecord item = new SmsRecord();
                    item.SmsType = SmsType.Sms;
                    item.Content = thread.DraftMessage;
                    // The draft id is the conversation id plus 100000, so conversation 7 gives
                    // 100007.
                    item.Id = 100000 + record.Id;
                    item.SendState = SmsSendState.Draft;
                    item.ThreadId = record.Id;
                    item.Time = record.Time;
                    item.Number = defaultNumber;
                    item.ContactId = defaultUserId.ToString();
                    record.Snippet = item.Content;
                    smsList.Add(item);
                }
                // The count includes the draft, not only the parsed messages.
                record.MessageCount = smsList.Count;
                record.Items = smsList.ToArray();
                list.Add(record);
            }
            return list;
        }

        /// <summary>
        /// Turns one TextMessages row into an SmsRecord with its sender, direction and attachments.
        /// Returns null for Type 5 or higher, or when any step throws.
        /// </summary>
        private SmsRecord ParseToSms(NGSMSDBItem oldSms)
        {
            //如果短信类型不是发送或者接收的话,跳过，目前只支持普通短信和彩信.
            if (oldSms.Type >= 5)
            {
                return null;
            }
            try
            {
                SmsRecord smsItem = new SmsRecord();
                smsItem.Id = oldSms.msgId;
                smsItem.Time = ConvertTimeStamp(oldSms.Timestamp, false);
                smsItem.ThreadId = oldSms.threadId;
                smsItem.Locked = false;
                smsItem.Subject = string.Empty;
                smsItem.Read = true;
                smsItem.SendState = SmsSendState.Received;
                ContactDBItem details;
                // Looks up the author by participant id with the version's SQL. If no row matches,
                // ContactId and Number stay unset.
                if (this.kind == VersionKind.Invalid || kind == VersionKind.V10_2_1)
                {
                    details = masterHelper.ExecuteDataItem<ContactDBItem>(BBMDB.GetUserId_10_2_0, new SQLiteParameter("@id", oldSms.participantid));
                }
                else
                {
                    details = masterHelper.ExecuteDataItem<ContactDBItem>(BBMDB.GetUserId_10_3_0, new SQLiteParameter("@id", oldSms.participantid));
                }

                if (details != null)
                {
                    smsItem.ContactId = details.userId.ToString();
                    smsItem.Number = details.pin;
                }
                // Any isInbound value other than 1, including the -1 default, counts as sent.
                if (oldSms.isInbound == 1)
                {
                    smsItem.SendState = SmsSendState.Received;
                }
                else
                {
                    smsItem.SendState = SmsSendState.Sended;
                }
                smsItem.Content = oldSms.Content;
                if (oldSms.imgAttachId != -1 || oldSms.fileAttachId != -1)
                {
                    int attachId = oldSms.fileAttachId;
                    if (oldSms.imgAttachId != -1)
                    {
                        // For a picture message, the PictureTransfers row gives its
                        // SmallFileTransferId. That id replaces attachId so the FileTransfers
                        // lookup below finds the file.
                        attachId = Convert.ToInt32(masterHelper.ExecuteScalar(BBMDB.GetFileTransItemId, new SQLiteParameter("@id", oldSms.imgAttachId)));
                    }
                    // Only when kind is Invalid does the lookup also filter by conversation and
                    // participant.
                    List<AttachDBItem> attachList = QueryNGAttach(oldSms.threadId, oldSms.participantid, attachId);
                    if (attachList != null && attachList.Count > 0)
                    {
                        List<BB10SmsAttachRecord> records = new List<BB10SmsAttachRecord>();
                        foreach (var attach in attachList)
                        {
                            BB10SmsAttachRecord record = ParseToAttach(attach, smsItem.Time);
                            if (record != null)
                            {
                                records.Add(record);
                            }
                            // For any kind except Invalid, empty message text takes the attachment
                            // description. Once the text is non-empty, later attachments do not
                            // change it.
                            if (this.kind != VersionKind.Invalid && string.IsNullOrEmpty(smsItem.Content))
                            {
                                smsItem.Content = attach.Description;
                            }
                        }
                        smsItem.Attachments = records.ToArray();
                        // The message becomes Mms only if at least one attachment resolved to an
                        // existing file. Otherwise it is Sms with an empty Attachments array.
                        smsItem.SmsType = records.Count > 0 ? SmsType.Mms : SmsType.Sms;
                    }
                    else
                    {
                        smsItem.SmsType = SmsType.Sms;
                    }
                }
                else
                {
                    smsItem.SmsType = SmsType.Sms;
                }
                return smsItem;
            }
            catch (Exception ex)
            {
                Trace.WriteLine("<MT_BB> BBMDB ParseToSms Error: " + ex.Message);
            }
            return null;
        }
        /// <summary>
        /// Builds an attachment record from a FileTransfers row and maps its device path to a file
        /// in the extraction tree. Returns null when no file is found or a step throws; both times
        /// are taken from the owning message.
        /// </summary>
        private BB10SmsAttachRecord ParseToAttach(AttachDBItem oldAttach, DateTime ownerTime)
        {
            try
            {
                BB10SmsAttachRecord record = new BB10SmsAttachRecord();
                record.AddedTime = record.ModifiedTime = ownerTime;
                record.Thumbnail = null;
                // The suggested file name is used when present; otherwise the last segment of the
                // device path supplies the name, extension and title.
                if (string.IsNullOrEmpty(oldAttach.name))
                {
                    record.Extension = Path.GetExtension(oldAttach.Path);
                    record.FileName = Path.GetFileName((oldAttach.Path));
                    record.Title = Path.GetFileNameWithoutExtension(oldAttach.Path);
                }
                else
                {
                    record.Extension = Path.GetExtension(oldAttach.name);
                    record.FileName = Path.GetFileName(oldAttach.name);
                    record.Title = Path.GetFileNameWithoutExtension(oldAttach.name);
                }
                record.StoreMedium = StoreMedium.Device;
                record.Id = oldAttach.attachId;
                record.MimeType = record.Type = oldAttach.ContentType;
                record.MediaType = this.GetAttachType(oldAttach.ContentType);
                if (this.kind == VersionKind.Invalid || kind == VersionKind.V10_2_1)
                {
                    string target = string.Empty;
                    // Paths inside the app's data folder map to the same relative path under
                    // dbDir, with slashes turned into backslashes.
                    if (oldAttach.Path.Contains(@"/accounts/1000/appdata/sys.bbm.gYABgLOJBR2Vz7FzS.kdgJchuag/data/"))
                    {
                        target = oldAttach.Path.Replace(@"/accounts/1000/appdata/sys.bbm.gYABgLOJBR2Vz7FzS.kdgJchuag/data/", string.Empty);
                        target = target.Replace('/', '\\');
                        target = Path.Combine(dbDir, target);
                    }
                    else if (oldAttach.Path.Contains(@"/accounts/1000/shared/"))
                    {
                        // Only the first folder after shared/ is kept. For example,
                        // "/accounts/1000/shared/camera/a.jpg" gives "camera", and a.jpg is then
                        // searched for under rootPath\M\media\camera. With no slash after that
                        // folder, Substring throws and the catch returns null.
                        string sss = oldAttach.Path.Replace(@"/accounts/1000/shared/", string.Empty);

                        sss = sss.Substring(0, sss.IndexOf(@"/"));
                        target = Path.Combine(this.rootPath, @"M\media");
                        target = Path.Combine(target, sss);
                        target = BlackBerry10Utils.FindFile(target, Path.GetFileName(oldAttach.Path));
                    }
                    else
                    {
                        Trace.WriteLine("<MT_BB> Get 1020 Attach Path , unknown path: " + oldAttach.Path);
                    }
                    // An unknown path leaves target empty, which fails this check, so the method
                    // returns null.
                    if (File.Exists(target))
                    {
                        string tgt = Path.Combine(Path.GetDirectoryName(target), oldAttach.attachId.ToString());
                        string tgd = Path.Combine(tgt, record.FileName);
                        // The file is copied into a folder named by the transfer id beside the
                        // source, under the display file name, so the export carries a readable name.
                        if (Path.GetFileName(target) != record.FileName)
                        {
                            Directory.CreateDirectory(tgt);
                            File.Copy(target, tgd, true);

                            record.Path = tgd;
                        }
                        else
                        {
                            record.Path = target;
                        }
                        // The size comes from the database, not from the file on disk.
                        record.Size = oldAttach.TotalSize;
                        return record;
                    }
                }
                else
                {
                    // This layout searches by the device file name, not by the suggested name.
                    string oriFileName = Path.GetFileName(oldAttach.Path);
                    string target = string.Empty;
                    if (oldAttach.Path.Contains(@"/accounts/1000/shared/"))
                    {
                        string sss = oldAttach.Path.Replace(@"/accounts/1000/shared/", string.Empty);

                        sss = sss.Substring(0, sss.IndexOf(@"/"));
                        target = Path.Combine(this.rootPath, @"M\media");
                        target = Path.Combine(target, sss);
                        target = BlackBerry10Utils.FindFile(target, oriFileName);
                    }
                    else if (oldAttach.Path.Contains(@"/accounts/1000/appdata/sys.bbm.gYABgLOJBR2Vz7FzS.kdgJchuag/data/tmp/transfer/"))
                    {
                        // The transfer folder is looked up under rootPath, whichever data folder
                        // the constructor chose.
                        string sss = Path.Combine(this.rootPath, @"A\app\sys.bbm.gYABgLOJBR2Vz7FzS.kdgJchuag\appdata\data\tmp\transfer");
                        target = BlackBerry10Utils.FindFile(sss, oriFileName);
                    }
                    else if (oldAttach.Path.Contains(@"/accounts/1000/sharewith/bbmDataConsumers/sys.bbm.gYABgLOJBR2Vz7FzS.kdgJchuag/files")
                            || oldAttach.Path.Contains(@"/accounts/1000/_startup_data/sharewith/bbmDataConsumers/sys.bbm.gYABgLOJBR2Vz7FzS.kdgJchuag/files/"))
                    {
                        //路径找到文件 拷贝到导出目录.
                        string dir = Path.Combine(this.rootPath, @"A\app\sys.bbm.gYABgLOJBR2Vz7FzS.kdgJchuag\sharewith\bbmDataConsumers\files");
                        // For example, attachment 12 with display name "photo.jpg" is copied to
                        // files\12\photo.jpg. If the source is missing, target stays empty and the
                        // method returns null.
                        string src = Path.Combine(dir, oriFileName);
                        if (File.Exists(src))
                        {
                            string dstDir = Path.Combine(dir, oldAttach.attachId.ToString());
                            Directory.CreateDirectory(dstDir);
                            target = Path.Combine(dstDir, record.FileName);
                            File.Copy(src, target, true);
                        }
                    }
                    else
                    {
                        Trace.WriteLine("<MT_BB> Get 1030 Attach Path , unknown path: " + oldAttach.Path);
                    }
                    if (File.Exists(target))
                    {
                        record.Path = target;
                        record.Size = oldAttach.TotalSize;
                        return record;
                    }
                }

            }
            catch (Exception ex)
            {
                Trace.WriteLine("<MT_BB> ParseToAttach BBMDB Error: " + ex.Message);
            }
            return null;
        }

        #endregion

        #region SQLItems

        /// <summary>
        /// All conversations, newest message first. Every version uses the same SQL.
        /// </summary>
        private List<ThreadDBItem> QueryNGThreads()
        {
            return this.masterHelper.ExecuteDataList<ThreadDBItem>(GetALLThread_10_2_0);
        }

        /// <summary>
        /// Text messages of one conversation, oldest first, with the same SQL for every version.
        /// </summary>
        private List<NGSMSDBItem> QueryNGSmses(int threadId)
        {
            return this.masterHelper.ExecuteDataList<NGSMSDBItem>(GetSmsByThreadId_10_2_0, new SQLiteParameter("@id", threadId));
        }

        /// <summary>
        /// Participants of one conversation, using the contact query that matches the version.
        /// </summary>
        private List<ContactDBItem> QueryNGContacts(int threadId)
        {
            if (this.kind == VersionKind.Invalid || kind == VersionKind.V10_2_1)
            {
                return masterHelper.ExecuteDataList<ContactDBItem>(GetContactsByThreadId_10_2_0, new SQLiteParameter("@id", threadId));
            }
            else
            {
                return masterHelper.ExecuteDataList<ContactDBItem>(GetContactsByThreadId_10_3_0, new SQLiteParameter("@id", threadId));
            }
        }

        /// <summary>
        /// Only Invalid uses the 10.2 form with three parameters. V10_2_1 and later kinds match by
        /// transfer id alone.
        /// </summary>
        private List<AttachDBItem> QueryNGAttach(int threadId, int participantId, int attachId)
        {
            List<SQLiteParameter> query = new List<SQLiteParameter>();
            query.Add(new SQLiteParameter("@id", attachId));

            if (this.kind == VersionKind.Invalid)
            {
                query.Add(new SQLiteParameter("@threadId", threadId));
                query.Add(new SQLiteParameter("@participantId", participantId));
                return masterHelper.ExecuteDataList<AttachDBItem>(GetAttachById_10_2_0, query.ToArray());
            }
            else
            {
                return masterHelper.ExecuteDataList<AttachDBItem>(GetAttachById_10_3_0, query.ToArray());
            }
        }


        #endregion

        #region private function

        /// <summary>
        /// For example, 86400 with isMillisecond false gives 1970-01-02 00:00 UTC, returned in the
        /// machine's local time zone.
        /// </summary>
        private DateTime ConvertTimeStamp(long timeStamp, bool isMillisecond)
        {
            // The offset is added to the UTC epoch, and the result is converted to local time.
            // Values are seconds unless isMillisecond is set.
            DateTime startTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            if (isMillisecond)
            {
                return startTime.AddMilliseconds(timeStamp).ToLocalTime();
            }
            return startTime.AddSeconds(timeStamp).ToLocalTime();
        }


        /// <summary>
        /// Takes the smallest UserId as the owner. If the result does not parse, TryParse sets
        /// defaultUserId to 0.
        /// </summary>
        private void GetCurDevUserId()
        {
            int.TryParse(masterHelper.ExecuteStringScalar("SELECT MIN(UserId) FROM Users"), out defaultUserId);
        }

        /// <summary>
        /// Maps a MIME type to a MediaType. The audio, image and video checks ignore case and match
        /// anywhere in the string; the two text types need an exact, case-sensitive match.
        /// </summary>
        private MediaType GetAttachType(string type)
        {
            if (string.IsNullOrEmpty(type))
            {
                return MediaType.Unknow;
            }
            if (type.ToLower().Contains("audio/"))
            {
                return MediaType.Audio;
            }
            if (type.ToLower().Contains("image/"))
            {
                return MediaType.Picture;
            }
            if (type.ToLower().Contains("video/"))
            {
                return MediaType.Video;
            }
            // Because the switch is case-sensitive, "TEXT/PLAIN" ends in Unknow.
            switch (type)
            {
                case "text/plain":
                    return MediaType.TextText;
                case "text/x-vcard":
                    return MediaType.VCard;
                case "text/x-vcalendar":
                // These listed types fall through to Unknow, like any type not matched.
                case "application/bb.location":
                default:
                    return MediaType.Unknow;
            }
        }
        #endregion

        #region Group

        /// <summary>
        /// Builds one thread per group. Participants come from the distinct author pins, messages
        /// come from the group's text table and table 106, and the thread time is that of the
        /// newest kept message.
        /// </summary>
        List<ThreadRecord> GetGThreads()
        {
            List<GroupDBItem> groups = QueryGroups();
            List<ThreadRecord> list = new List<ThreadRecord>();
            string defaultNumber = string.Empty;
            foreach (var group in groups)
            {
                ThreadRecord thread = new ThreadRecord();
                thread.Id = group.Id;
                thread.DisplayName = group.DisplayName;
                thread.AllRead = true;
                thread.UnReadCount = 0;
                thread.AccountId = "BBM";
                List<string> pins = new List<string>();
                // Distinct pins of everyone who authored a row in this group.
                DataTable dt = groupHelper.ExecuteDataTable(GetContactPinList_10_2_0, new SQLiteParameter("@id", thread.Id));
                foreach (DataRow row in dt.Rows)
                {
                    pins.Add(row["PinAuthor"].ToString());
                }
                // The full contact list is reloaded for every group and is also passed to
                // ParseToGroupSms to resolve authors.
                List<ContactDBItem> contacts = QueryContacts();
                // Both arrays are sized by the pin count and filled in contact order. A pin with
                // no matching contact leaves a null slot at the end.
                thread.NameArray = new SmsContactName[pins.Count];
                thread.Numbers = new string[pins.Count];
                int count = 0;
                foreach (var contact in contacts)
                {
                    if (pins.Contains(contact.pin))
                    {
                        if (contact.userId == defaultUserId)
                        {
                            defaultNumber = contact.pin;
                        }
                        SmsContactName scn = new SmsContactName()
                        {
                            Number = contact.pin,
                            ContactId = contact.userId,
                            ContactName = string.IsNullOrEmpty(contact.nickName) ? contact.name : contact.nickName,
                        };
                        thread.NameArray[count] = scn;
                        thread.Numbers[count] = scn.Number;
                        count++;
                    }
                }
                // Id of the group's "IM:" table, used with table 106 to select its messages.
                int tableId = Convert.ToInt32(groupHelper.ExecuteScalar(GetTableIdByGroupId_10_2_0, new SQLiteParameter("@id", thread.Id)));
                List<GSmsDBItem> smses = QueryGSmsList(thread.Id, tableId);
                List<SmsRecord> smsList = new List<SmsRecord>();
                foreach (var sms in smses)
                {
                    SmsRecord item = ParseToGroupSms(sms, contacts);
                    if (item != null)
                    {
                        smsList.Add(item);
                        if (thread.Ids == null)
                        {
                            thread.Ids = new List<int>();
                        }
                        thread.Ids.Add(item.Id);
                        if (!string.IsNullOrEmpty(item.Content))
                        {
                            thread.Snippet = item.Content;
                        }
                    }
                }
                thread.Items = smsList.ToArray();
                if (smsList.Count > 0)
                {
                    // Rows are ordered by Time, so the last kept message is the newest. With no
                    // messages, Time keeps its default.
                    thread.Time = smsList[smsList.Count - 1].Time;
                }
                thread.MessageCount = smsList.Count;
                list.Add(thread);
            }
            return list;
        }

        /// <summary>
        /// Turns a BBGRecords row into a message. Returns null for rows that are not kept, for
        /// picture rows with no photo file, or when a step throws.
        /// </summary>
        private SmsRecord ParseToGroupSms(GSmsDBItem oldSms, List<ContactDBItem> contacts)
        {
            //暂时认为自己的那条数据为主记录。
            if (!oldSms.Key.EndsWith("/" + oldSms.PinAuthor) && oldSms.TableId != 106)
            {
                return null;
            }
            try
            {
                SmsRecord smsItem = new SmsRecord();
                // The rowid serves as the message id and also as the picture attachment id.
                smsItem.Id = oldSms.rowid;
                smsItem.Locked = false;
                smsItem.Read = true;
                smsItem.Subject = string.Empty;
                smsItem.ThreadId = oldSms.GroupId;
                smsItem.Number = oldSms.PinAuthor;
                // Group times are in milliseconds, unlike conversation times, which are in
                // seconds.
                smsItem.Time = ConvertTimeStamp(oldSms.Time, true);
                string text = System.Text.Encoding.UTF8.GetString(oldSms.Value);
                // A leading byte 4 is dropped before decoding, so {4, 0x68, 0x69} gives "hi". Any
                // other Value, including an empty one, keeps the first decoding.
                if (oldSms.Value.Length > 0 && oldSms.Value[0] == 4)
                {
                    byte[] tmpBuffer = new byte[oldSms.Value.Length - 1];
                    Array.Copy(oldSms.Value, 1, tmpBuffer, 0, tmpBuffer.Length);
                    text = System.Text.Encoding.UTF8.GetString(tmpBuffer);
                }
                smsItem.Content = text;
                if (oldSms.TableId == 106)
                {
                    // The picture is the file in the group's photo folder whose name without
                    // extension equals the row's Key.
                    string pic = GetGroupImgAttach(oldSms.GroupId, oldSms.Key);
                    if (string.IsNullOrEmpty(pic))
                    {
                        // 目前认为图片不存在则会话也不存在，后期实际中如果发现存在会话的话做调整。
                        return null;
                    }
                    BB10SmsAttachRecord record = new BB10SmsAttachRecord();
                    record.AddedTime = record.ModifiedTime = smsItem.Time;
                    record.Extension = Path.GetExtension(pic);
                    record.FileName = Path.GetFileName(pic);
                    record.Id = smsItem.Id;
                    record.MediaType = MediaType.Picture;
                    record.Path = pic;
                    // The size is read from the file itself, which exists because its path came
                    // from the directory listing.
                    record.Size = new FileInfo(pic).Length;
                    record.StoreMedium = StoreMedium.Device;
                    record.Thumbnail = null;
                    record.Title = Path.GetFileNameWithoutExtension(pic);
                    smsItem.Attachments = new BB10SmsAttachRecord[] { record };
                    smsItem.SmsType = SmsType.Mms;
                }
                else
                {
                    smsItem.SmsType = SmsType.Sms;
                }
                // The author is matched by pin: the owner's pin marks the message as sent, and any
                // other pin as received. With no match, ContactId and SendState are not set here.
                ContactDBItem record2 = contacts.Find((ContactDBItem a) =>
                {
                    return a.pin == smsItem.Number;
                }
                );
                if (record2 != null)
                {
                    smsItem.ContactId = record2.userId.ToString();
                    if (record2.userId == this.defaultUserId)
                    {
                        smsItem.SendState = SmsSendState.Sended;
                    }
                    else
                    {
                        smsItem.SendState = SmsSendState.Received;
                    }
                }
                return smsItem;
            }
            catch (Exception ex)
            {
                Trace.WriteLine("<MT_BB> ParseToGroupSms BBMDB Error: " + ex.Message);
            }
            return null;
        }

        /// <summary>
        /// Returns the full path of the first file in the group's photo folder whose name without
        /// extension equals key in an ordinal, case-sensitive comparison. Returns an empty string
        /// when the folder or file is missing.
        /// </summary>
        private string GetGroupImgAttach(int threadId, string key)
        {
            string threadDir = string.Empty;
            if (this.kind == VersionKind.Invalid || kind == VersionKind.V10_2_1)
            {
                // In the 10.2 layout photos sit under dbDir; otherwise they sit under the
                // shared-with folder of the root.
                threadDir = Path.Combine(dbDir, PhotoDirName_10_2_0);
                threadDir = Path.Combine(threadDir, threadId.ToString());
            }
            else
            {
                threadDir = Path.Combine(this.rootPath, @"A\app\sys.bbm.gYABgLOJBR2Vz7FzS.kdgJchuag\sharewith\bbmDataConsumers\bbgroups\photos");
                threadDir = Path.Combine(threadDir, threadId.ToString());
            }
            if (System.IO.Directory.Exists(threadDir))
            {
                DirectoryInfo folder = new DirectoryInfo(threadDir);
                FileInfo[] files = folder.GetFiles("*", SearchOption.TopDirectoryOnly);
                foreach (var file in files)
                {
                    string fileSName = Path.GetFileNameWithoutExtension(file.Name);
                    if (fileSName == key)
                    {
                        return file.FullName;
                    }
                }
            }
            return string.Empty;
        }

        #endregion

        #region SQLItems

        /// <summary>
        /// All groups, with the same SQL for every version.
        /// </summary>
        List<GroupDBItem> QueryGroups()
        {
            return groupHelper.ExecuteDataList<GroupDBItem>(GetGroups_10_2_0);
        }

        /// <summary>
        /// Every contact, using the query that matches the version; group threads match these by
        /// pin.
        /// </summary>
        private List<ContactDBItem> QueryContacts()
        {
            if (this.kind == VersionKind.Invalid || kind == VersionKind.V10_2_1)
            {
                return masterHelper.ExecuteDataList<ContactDBItem>(GetALLContacts_10_2_0);
            }
            else
            {
                return masterHelper.ExecuteDataList<ContactDBItem>(GetAllContacts_10_3_0);
            }
        }

        /// <summary>
        /// Binds both the group id and the table id. Table 106 is fixed in the SQL itself.
        /// </summary>
        List<GSmsDBItem> QueryGSmsList(int groupId, int tableId)
        {
            List<SQLiteParameter> query = new List<SQLiteParameter>();
            query.Add(new SQLiteParameter("@tableId", tableId));
            query.Add(new SQLiteParameter("@id", groupId));

            return groupHelper.ExecuteDataList<GSmsDBItem>(GetTextMsgByGroupId_10_2_0, query.ToArray());
        }

        #endregion

        // Test 
        public List<BBGRecord> GetRecods()
        {
            // Maps every BBGRecords row to a BBGRecord, ordered by TableId, with no filtering or
            // decoding.
            List<BBGRecord> list = groupHelper.ExecuteDataList<BBGRecord>(GetAllBBGRecords);
            return list;
        }
        #endregion
    }
}
