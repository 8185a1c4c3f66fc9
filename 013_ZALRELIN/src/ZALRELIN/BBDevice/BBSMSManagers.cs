/*
 * Reads SMS and MMS messages from a BlackBerry backup through two SQLite databases, "dbase" and
 * "attach", in a datastore folder under the backup path, and turns their rows into SmsRecord
 * objects whose attachments point at files on disk. The constructor picks the folder from the
 * DbType, opens both readers and loads the owner id, which later decides whether a blob message
 * counts as sent or received. Row messages go through ConvertDBSMS, which looks up the
 * participant, fetches part rows with GetMMSAttachRecords and resolves each file with
 * GetSmsAttach. Key-value blob messages go through ConvertBlobMMSRecord and GetBlobImagePath.
 * Queries and path rules differ between Legacy or BlackBerry10 and the other DbType values, so
 * bbType is set before anything is read.
 */
using System;
using ZALRELIN;
using ZALRELIN.Device;
using ZALRELIN.Device.BlackBerry;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Diagnostics;
using System.IO;
using System.Text;

namespace ZALRELIN.BBDevice
{
    public partial class BBSmsManager
    {
        /// <summary>
        /// Backup root given to the constructor; jail, cache and sups attachment paths are built
        /// under it.
        /// </summary>
        private string mediapath;
        /// <summary>
        /// Datastore folder chosen by the constructor; the two database files and the
        /// Legacy/BlackBerry10 blob folder sit under it.
        /// </summary>
        private string databasePath;
        /// <summary>
        /// Reader over "dbase": messages, users, message parts and addressbook_mapping.
        /// </summary>
        private DatabaseReader smsDbManage;
        /// <summary>
        /// Reader over "attach": the messageKeyValue tables behind blob messages and conversation
        /// heads.
        /// </summary>
        private DatabaseReader smsAttachManage;
        /// <summary>
        /// Set once by GetConversationOwnerId; it stays 0 when no id is found or the text is not an
        /// integer, because int.TryParse writes 0 on failure.
        /// </summary>
        private int ownerId;
        private const string PhotosFolderName = "photos";
        /// <summary>
        /// Selects the participant query, the attachment query and the file path rules in every
        /// helper below.
        /// </summary>
        private DbType bbType;
        /// <summary>
        /// Rows of messageKeyValue with tableId above 1 and b_m_type 1 or 2; GetallMessages maps
        /// them to MessageInfo.
        /// </summary>
        private readonly string messageKeyValueSql = "select _id as id,timestamp as time,value,key,pinAuthor,groupid as threadId from messageKeyValue where tableId>1 and b_m_type in (1,2)";

        /// <summary>
        /// Field order matters: bbType and databasePath must be set and both readers opened before
        /// GetConversationOwnerId queries smsDbManage.
        /// </summary>
        public BBSmsManager(string backupPath ,DbType btype)
        {
            bbType = btype;
            databasePath = Path.Combine(backupPath, "datastore");
            if(!Directory.Exists(databasePath)){
                databasePath = Path.Combine(backupPath, "datastore");            
            }
            // Sms04 always uses the other folder name, as does any type whose backup has no
            // "datastore" folder; the other folder's existence is not checked, so a missing folder
            // only shows up when the readers are used.
            if(!Directory.Exists(databasePath) || btype == DbType.Sms04){
                databasePath = Path.Combine(backupPath, FileNames.Sms04DatastoreFolderName);            
            }
            this.mediapath = backupPath;
                        
            string smsdbpath = Path.Combine(databasePath, "dbase");
            string smsattachpath = Path.Combine(databasePath, "attach");
            smsDbManage = new DatabaseReader(smsdbpath);            
            smsAttachManage = new DatabaseReader(smsattachpath);
            GetConversationOwnerId();
        }

        static string messagePartSql = @"SELECT _id as msgId,ordinal,packetId,threadId,participantId,
                                    isInbound,timestamp,content,fileAttachmentId, imageAttachmentId,
                                    type,state 
                                    FROM MessagePart where type > 0 and threadId = @0"; 

        /// <summary>
        /// One row per SMS conversation: the head row of messageKeyValue with tableId 1 and
        /// pinAuthor 'SMS' is joined through messageCompoundKeyMapping to its linked head rows, and
        /// their authors are joined into one comma-separated participants column, ordered by
        /// conversation id.
        /// </summary>
        static string smsConversationsColumnSql = @" select  
                                ConversationTable._id as conversationId,
                                group_concat(ConversationTable.pp_pin) as participants
                                FROM
                                (
                                    SELECT 
		                                Conversations._id,
		                                MessageKeyValue.pinAuthor as pp_pin
	                                FROM 
	                                (
		                                --select list of conversations for SMS messaging
		                                SELECT 
			                                messageKeyValue._id 
		                                FROM 
			                                messageKeyValue  --from this table
		                                WHERE
			                                messageKeyValue.tableId = 1 --only EMail messages, instant messages and sms messages
			                                --AND length(messageKeyValue.value)>1  --that are not empty
			                                AND messageKeyValue.pinAuthor = 'SMS'
	                                )  as Conversations
	                                INNER JOIN messageCompoundKeyMapping ON Conversations._id = messageCompoundKeyMapping.id--join to mapping table
	                                INNER JOIN MessageKeyValue ON messageCompoundKeyMapping.id2 = MessageKeyValue._id --join to complete key information messages table
	                                WHERE
        			                    MessageKeyValue._id = MessageKeyValue.groupid --take only conversation head
                        				--MessageKeyValue.b_m_type IN (1,2) --
			                        AND MessageKeyValue.tableId > 1
			                        AND MessageKeyValue.pinAuthor != 'SMS'
                                )
                                as ConversationTable
                                GROUP BY 
                                ConversationTable._id 
                                ORDER BY conversationId";

        static string getBlobMessagesqlNoTombStone = "select TableId,_id as id,timestamp as time,value,pinAuthor,groupid as threadId from messageKeyValue where tableId>1 and b_m_type in (1,2) and groupid=@0 and pinAuthor=@1";

		/// <summary>
		/// All tableId 1 rows except those by 'BBBuddyChat', with the Archived flag as an extra
		/// column.
		/// </summary>
		static string getBlobMessagesql = "select TableId,_id as id,timestamp as time,value,pinAuthor,groupid as threadId,Archived as archived from messageKeyValue where  (pinAuthor!='BBBuddyChat') AND tableId=1";

        /// <summary>
        /// Private conversations that hold at least one message.
        /// </summary>
        static string getConversationsSql = @"SELECT c._id,c.uriId,c.externalId,c.ownerId,c.isPrivate,
                                        c.invitorId,c.subject,c.isConference,c.draftMessage,
                                        c.messageTimestamp,c.timestamp,c.messageCount
                                         FROM conversations AS c 
                                         WHERE c.messageCount>0 AND c.isPrivate=1";

        /// <summary>
        /// Participant query for Legacy and BlackBerry10, where the pin comes from replicaPin; the
        /// "04" variant below reads the pin column.
        /// </summary>
        static string getParticipantsSql = @"SELECT u._id as userId,u.name,u.nickname,u.email,
                                     u.replicaPin as pin                                
                                    FROM users AS u";

        static string getParticipantsByIdSql = getParticipantsSql + FileNames.ParticipantsCondition;

        static string smsSql = @"SELECT m._id as id,m.threadId as threadId,m.participantId as participantId,m.isInbound as isInbound,
                            m.timestamp as time,m.size as size,m.attachmentCount as threadCount,m.type as type,m.subject as subject,
                            m.plainTextContent as content,m.rawContent as rawContent,m.subject as subject,m.packetId as packetId,
                            m.fileAttachmentId as fileId,m.imageAttachmentId as imageId,m.state as state,m.isRead as isRead
                            FROM messages as m 
                            WHERE ( (m.isInbound = 0 and m.fileAttachmentId > 0) or ( m.isInbound=1 and m.imageAttachmentId > 0 ))
                            and m.Type >1  ORDER BY m.timestamp DESC ";

        static string smsByOwnerSql = smsSql + FileNames.SmsOwnerCondition;

        static string getParticipantSql = getParticipantsSql + FileNames.ParticipantCondition;

        static string getMMSAttachSql = @"SELECT part._id as msgId,part._id as attachId,part.threadId as threadId, part.participantId as UserId,
                                                    part.isInbound as Incoming, part.path as Path,
                                                    part.contentType as ContentType, part.name as name,
                                                    part.totalSize as TotalSize,
                                                    part.state as State,part.description as Description
                                                    FROM MessagePart_ct as part  
                                                    WHERE  part.threadId=@0 ";

        /// <summary>
        /// Part rows of type 0 for one image attachment id; ConvertDBSMS reads a single value from
        /// this result and uses it as the attachment id.
        /// </summary>
        static string getMMTypesql = "SELECT * FROM MessagePart where type = 0 and imageAttachmentId = @0 ";

        static string getMMSAttachSqlByThread = getMMSAttachSql + FileNames.MMSDT;

        static string getMMSAttachSql04 = getMMSAttachSql + FileNames.MMSDT04;

        /// <summary>
        /// Same user columns as the Legacy query, but the pin is read from users.pin for the other
        /// DbType values.
        /// </summary>
        static string getParticipantsSql04 = @"SELECT u._id as userId,u.name,u.nickname,u.email,
                                     u.pin as pin                                
                                    FROM users AS u";

        static string getParticipantsByIdSql04 = getParticipantsSql04 + FileNames.ParticipantsCondition04;

        static string getParticipantSql04 = getParticipantsSql04 + FileNames.ParticipantCondition04;

        /// <summary>
        /// MMS threads come first in the result, followed by SMS threads.
        /// </summary>
        public List<SmsThread> GetSMSMMSRecords()
        {
			List<SmsThread> list = new List<SmsThread>();
			list.AddRange(GetBlobMMSRecords());
			list.AddRange(GetBlobSMSRecords());
			return list;
        }

        #region helper
       
        /// <summary>
        /// Returns null for a message type of 5 or above and for any exception, which is traced.
        /// The kind is MMS only when at least one attachment resolves to an existing file;
        /// otherwise it stays SMS.
        /// </summary>
        private SmsRecord ConvertDBSMS(BBSMSRecord sms)
        {
            if (sms.Type >= 5)
            {
                return null;
            }
            SmsRecord record;
            try
            {
                record = new SmsRecord();
                record.Id = sms.msgId;
                // Row timestamps are in seconds, unlike blob messages, which are passed as
                // milliseconds.
                record.Time = GetDateTime(sms.Timestamp,false);
                record.ThreadId = sms.threadId;
                record.Locked = false;
                record.Subject = string.Empty;
                record.Read = true;
                record.SendState = MessageStatus.Received;
                UserInfo userInfo = null;
                // When no user matches the participant id, ContactId and Number keep their
                // defaults.
                if (bbType == DbType.Legacy || bbType == DbType.BlackBerry10)
                {
                    userInfo = smsDbManage.ReadDataRow<UserInfo>(getParticipantSql, new SQLiteParameter("@0", sms.participantid));
                }
                else {
                     userInfo = smsDbManage.ReadDataRow<UserInfo>(getParticipantSql04, new SQLiteParameter("@0", sms.participantid));                
                }
                  if (userInfo != null)
                {
                    record.ContactId = userInfo.userId.ToString();
                    record.Number = userInfo.pin;
                }
                // This replaces the Received default set above, so only isInbound decides the
                // state.
                if (sms.isInbound == 1)
                {
                    record.SendState = MessageStatus.Received;
                }
                else
                {
                    record.SendState = MessageStatus.Sent;
                }
                record.Content = sms.Content;
                // -1 is the field default and means no attachment. With imgAttachId 7 the id is
                // looked up through getMMTypesql with @0 = 7; with only fileAttachId 12 the id 12
                // is used directly; with both -1 the record is plain SMS.
                if (sms.imgAttachId!=-1||sms.fileAttachId!=-1)
                {
                    int attachid = sms.fileAttachId;
                    if (sms.imgAttachId!=-1)
                    {
                        attachid = Convert.ToInt32(smsDbManage.ReadValue<object>(getMMTypesql, new SQLiteParameter("@0", sms.imgAttachId)));
                    }
                    List<BBSMSAttachRecord> sarecords = GetMMSAttachRecords(sms.threadId, sms.participantid, attachid);

                    if (sarecords != null)
                    {
                        if (sarecords.Count > 0)
                        {
                            List<BB10SmsAttachRecord> ab1 = new List<BB10SmsAttachRecord>();
                            foreach (BBSMSAttachRecord ab in sarecords)
                            {
                                // An attachment whose file cannot be found comes back null and is
                                // left out, but its Description can still fill empty content
                                // below.
                                BB10SmsAttachRecord attach = GetSmsAttach(ab, record.Time);
                                if (attach != null)
                                {
                                    ab1.Add(attach);
                                }
                                // For non-Legacy types the first attachment with a non-empty
                                // Description fills a message with no text.
                                if(bbType!= DbType.Legacy){
                                    if (string.IsNullOrEmpty(record.Content))
                                    {
                                        record.Content = ab.Description;
                                    }
                                }
                            }
                            record.Attachments = ab1.ToArray();
                            if (ab1.Count > 0)
                            {
                                record.SmsType = SmsType.MMS;
                            }
                            else
                            {
                                record.SmsType = SmsType.SMS;
                            }
                        }
                        else
                        {
                            record.SmsType = SmsType.SMS;

                        }
                    }
                    else
                    {
                        record.SmsType = SmsType.SMS;
                    }
                }
                else
                {
                    record.SmsType = SmsType.SMS;
                }                
            
            }
            catch (Exception ee)
            {
                Trace.WriteLine(MyDebug.GetDebugString(-768517) + ee.Message);
                return null;
            }
            return record;
        }

        /// <summary>
        /// Builds one attachment record and returns it only when its file exists; an unrecognised
        /// path, a missing file or any exception gives null. The display name comes from the stored
        /// name without directories, or from the stored path when the name is empty.
        /// </summary>
        private BB10SmsAttachRecord GetSmsAttach(BBSMSAttachRecord ab,DateTime wrtime)
        {
            try
            {
                BB10SmsAttachRecord record = new BB10SmsAttachRecord();
                record.AddedTime = wrtime;
                record.ModifiedTime = wrtime;
                record.Thumbnail =  AppResource.ImgEmpty;
                string attachName = string.IsNullOrEmpty(ab.name) ? string.Empty : Path.GetFileName(ab.name);
                if (string.IsNullOrEmpty(attachName))
                {
                    record.Extension = Path.GetExtension(ab.Path);
                    record.FileName = Path.GetFileName(ab.Path);
                    record.Title = Path.GetFileNameWithoutExtension(ab.Path);
                }
                else
                { 
                    record.Extension = Path.GetExtension(attachName);
                    record.FileName = attachName;
                    record.Title = Path.GetFileNameWithoutExtension(attachName);

                }
                record.StoreMedium = StoreMedium.Jails;
                record.Id = ab.attachId;
                // MimeType and Type both take the raw content type, which GetMediaType also maps
                // to a media kind.
                record.MimeType = record.Type = ab.ContentType;
                record.MediaType = GetMediaType(ab.ContentType);
                if (bbType == DbType.Legacy || bbType == DbType.BlackBerry10)
                {
                    string path = string.Empty;
                    // The phone backup prefix is removed, the rest is turned from '/' to '\' and
                    // resolved under databasePath; for example a remainder of "a/b.jpg" becomes
                    // databasePath\a\b.jpg.
                    if (ab.Path.Contains(FileNames.BackupPathOnPhone))
                    {
                        path = ab.Path.Replace(FileNames.BackupPathOnPhone, string.Empty);
                        path = path.Replace('/', '\\');
                        path = Path.Combine(databasePath, path);
                    }
                    else if (ab.Path.Contains(FileNames.JailPath))
                    {
                        // The text after the jail prefix up to the first backslash names the jail
                        // folder and only the file name is kept, so "j1\x\p.jpg" resolves to
                        // mediapath, the jails folder, j1, p.jpg. With no backslash IndexOf gives
                        // -1, Substring throws and the catch below returns null.
                        string jname = ab.Path.Replace(FileNames.JailPath, string.Empty);
                        jname = jname.Substring(0, jname.IndexOf(@"\"));
                        path = Path.Combine(mediapath, FileNames.JailsFolder);
                        path = Path.Combine(path, jname);
                        path = AppTools.CombinePath(path, Path.GetFileName(ab.Path));

                    }
                    else
                    {
                        Trace.WriteLine(MyDebug.GetDebugString(-951677) + ab.Path);
                    }
                    if (File.Exists(path))
                    {
                        // File.Copy overwrites, so running again over the same backup reuses the
                        // same copy.
                        string pdir = Path.Combine(Path.GetDirectoryName(path), ab.attachId.ToString());
                        string npath = Path.Combine(pdir, record.FileName);
                        // The file is copied into a folder named by the attachment id beside it,
                        // under its display name, so it can be opened with the right extension.
                        if (DataTools.CompareString(Path.GetFileName(path), record.FileName) == false)
                        {
                            Directory.CreateDirectory(pdir);
                            File.Copy(path, npath, true);
                            record.Path = npath;
                        }
                        else
                        {
                            record.Path = path;
                        }
                        // Size is the TotalSize recorded in the database, not the length of the
                        // file on disk.
                        record.Size = ab.TotalSize;
                        return record;
                    }
                }
                else
                {
                    // Non-Legacy, non-BlackBerry10 types resolve jail paths as above, cache paths
                    // by file name in the removable cache folder, and sups paths by copying the
                    // file into a folder named by the attachment id under its display name.
                    string filename = Path.GetFileName(ab.Path);
                    string fullpath = string.Empty;
                    if (ab.Path.Contains(FileNames.JailPath))
                    {
                        string jname = ab.Path.Replace(FileNames.JailPath, string.Empty);
                        jname = jname.Substring(0, jname.IndexOf(@"\"));
                        fullpath = Path.Combine(mediapath, FileNames.JailsFolder);
                        fullpath = Path.Combine(fullpath, jname);
                        fullpath = AppTools.CombinePath(fullpath, filename);
                    }
                    else if (ab.Path.Contains(FileNames.Cache))
                    {
                        string jname = Path.Combine(mediapath, FileNames.RemovableCache);                              
                        fullpath = AppTools.CombinePath(jname, filename);
                    }
                    else if(ab.Path.Contains(FileNames.Id_Sups)||ab.Path.Contains(FileNames.File_V2_Sups))
                    {
                        string jname = Path.Combine(mediapath, FileNames.SupsFolder);
                        string fpatn = Path.Combine(jname, filename);
                        // When the sups file is missing, fullpath stays empty, File.Exists is
                        // false for it and the method returns null.
                        if (File.Exists(fpatn))
                        {
                            string dstDir = Path.Combine(jname, ab.attachId.ToString());
                            Directory.CreateDirectory(dstDir);
                            fullpath = Path.Combine(dstDir, record.FileName);
                            File.Copy(fpatn, fullpath, true);
                        }

                    }
                    else
                    {
                        Trace.WriteLine(MyDebug.GetDebugString(-951677) + ab.Path);
                    }
                    if (File.Exists(fullpath))
                    {
                        record.Path = fullpath;
                        record.Size = ab.TotalSize;                                
                        return record;
                    }
                }
            }
            catch (Exception ee)
            {
                Trace.WriteLine(MyDebug.GetDebugString(16) + ee.Message);
            }
            return null;

        }

        private List<ConversationInfo> GetConversationInfos()
        {
            return smsDbManage.ReadDataRows<ConversationInfo>(getConversationsSql);
        }

        private List<BBSMSRecord> getConversations(int ownerId)
        {            
            // Binds the owner id to @0 of the owner condition appended to smsSql.
            return smsDbManage.ReadDataRows<BBSMSRecord>(smsByOwnerSql, new SQLiteParameter("@0", ownerId)); 
        }

        private List<UserInfo> getParticipants(int id)
        {
            if (bbType == DbType.Legacy || bbType == DbType.BlackBerry10)
            {
                return smsDbManage.ReadDataRows<UserInfo>(getParticipantsByIdSql, new SQLiteParameter("@0", id));
            }
            return smsDbManage.ReadDataRows<UserInfo>(getParticipantsByIdSql04, new SQLiteParameter("@0", id));
        }

        private List<BBSMSAttachRecord> GetMMSAttachRecords(int threadid, int participantid, int attachId)
        {
            List<SQLiteParameter> sqlitParam = new List<SQLiteParameter>();
            sqlitParam.Add(new SQLiteParameter("@0", attachId));
            if (bbType == DbType.Legacy)
            {                
                sqlitParam.Add(new SQLiteParameter("@1", threadid));
                sqlitParam.Add(new SQLiteParameter("@2", participantid));
                return smsDbManage.ReadDataRows<BBSMSAttachRecord>(getMMSAttachSqlByThread, sqlitParam.ToArray()); 
            }
            return smsDbManage.ReadDataRows<BBSMSAttachRecord>(getMMSAttachSql04, sqlitParam.ToArray());
        }
        /// <summary>
        /// Converts Unix epoch time to local time. The offset is added to the UTC epoch and the
        /// result is shifted to local time with the rules for that date. Example: 86400 seconds
        /// gives one day after the epoch.
        /// </summary>
        private DateTime GetDateTime(long seconds,bool miliSeconds)
        {
            DateTime dt = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            // ConvertDBSMS passes seconds and ConvertBlobMMSRecord passes milliseconds, so the
            // flag must match the source column.
            if (miliSeconds)
            {
                return dt.AddMilliseconds(seconds).ToLocalTime();
            }
            else {
                return dt.AddSeconds(seconds).ToLocalTime();
            }
            
        }

        private void GetConversationOwnerId()
        {
                // int.TryParse gives 0 for a null or non-numeric value, and 0 is then the owner id
                // compared in ConvertBlobMMSRecord.
                var strid = smsDbManage.ReadValue<string>(" SELECT DISTINCT m__dataSetID from addressbook_mapping where localScope=1");
                int.TryParse(strid, out ownerId);

        }
        /// <summary>
        /// Substring tests run on the lowercased type in the order image, video, audio, so a type
        /// containing both the image and the video text maps to Image. The file and ringtone checks
        /// then compare the whole, unlowered value, and anything else, including null or empty, is
        /// Unknown.
        /// </summary>
        private MediaType GetMediaType(string cType)
        {
            if (string.IsNullOrEmpty(cType))
            {
                return MediaType.Unknown;
            }
            if (cType.ToLower().Contains(FileNames.Image))
            {
                return MediaType.Image;
            }
            if (cType.ToLower().Contains(FileNames.Video))
            {
                return MediaType.Video;
            }
            if(cType.ToLower().Contains(FileNames.Audio))
            {
                return MediaType.Sound;
            }
            if (cType != null)
            {
                if (DataTools.CompareString(cType, FileNames.FileExtCondition) == true)
                {
                    return MediaType.File;
                }
                else if (DataTools.CompareString(cType, FileNames.RingtoneExtCondition) == true)
                {
                    return MediaType.Ringtone;
                }
            }
            return MediaType.Unknown;
        }

        /// <summary>
        /// Returns null when the key does not end with a backslash and the author pin, unless
        /// TableId is 106; for example author "123" and key "x\123" pass. A TableId 106 row also
        /// needs a file from GetBlobImagePath or it is dropped, and any exception is traced and
        /// gives null.
        /// </summary>
        private SmsRecord ConvertBlobMMSRecord(ChatMesageInfo cmi,List<UserInfo> userInfos)
        {
            if (!cmi.Key.EndsWith(@"\" + cmi.PinAuthor))
            {
                if (cmi.TableId != 106)
                {
                    return null;
                }
            }
            try
            {
                SmsRecord record = new SmsRecord();
                record.Id = cmi.Id;
                record.Locked = false;
                record.Read = true;
                record.Subject = string.Empty;
                record.ThreadId = cmi.GroupId;
                record.Number = cmi.PinAuthor;
                record.Time = GetDateTime(cmi.Time,true);
                string content = System.Text.Encoding.UTF8.GetString(cmi.Value);
                // When the first byte is 4 it is dropped before decoding, so bytes {4, 72, 105}
                // give "Hi"; an empty value decodes to empty text.
                if (cmi.Value.Length > 0 && cmi.Value[0] == 4)
                {
                    byte[] value = new byte[cmi.Value.Length - 1];
                    Array.Copy(cmi.Value, 1, value, 0, value.Length);
                    content = System.Text.Encoding.UTF8.GetString(value);
                }
                record.Content = content;
                if (cmi.TableId == 106)
                {
                    var imgpath = GetBlobImagePath(cmi.GroupId, cmi.Key);
                    if (string.IsNullOrEmpty(imgpath))
                    {
                        return null;
                    }
                    BB10SmsAttachRecord attachRecord = new BB10SmsAttachRecord();
                    attachRecord.AddedTime = attachRecord.ModifiedTime = record.Time;
                    attachRecord.Extension = Path.GetExtension(imgpath);
                    attachRecord.FileName = Path.GetFileName(imgpath);
                    attachRecord.Id = record.Id;
                    // The attachment kind is fixed to Video for every such file, whatever its
                    // content.
                    attachRecord.MediaType = MediaType.Video;
                    attachRecord.Path = imgpath;
                    attachRecord.Size = new FileInfo(imgpath).Length;
                    attachRecord.StoreMedium = StoreMedium.Jails;
                    attachRecord.Thumbnail = AppResource.ImgEmpty;
                    attachRecord.Title = Path.GetFileNameWithoutExtension(imgpath);
                    record.Attachments = new BB10SmsAttachRecord[] { attachRecord };
                    record.SmsType = SmsType.MMS;
                }
                else
                {
                    record.SmsType = SmsType.SMS;
                }
                // SendState is set only when a user's pin matches the author: Sent for the owner
                // id, Received for others; with no match it keeps the SmsRecord default.
                var cuserInfo = userInfos.Find((a) => DataTools.CompareString(a.pin, record.Number));
                if (cuserInfo != null)
                {
                    record.ContactId = cuserInfo.userId.ToString();
                    if (cuserInfo.userId == ownerId)
                    {
                        record.SendState = MessageStatus.Sent;
                    }
                    else
                    {
                        record.SendState = MessageStatus.Received;
                    }
                }


                return record;
            }
            catch (Exception ee)
            {
                Trace.WriteLine(MyDebug.GetDebugString(-1) + ee.Message);
            }
            return null;
        }

        /// <summary>
        /// Looks in a folder named by the group id, under databasePath for Legacy and BlackBerry10
        /// and under the backup root otherwise; group 42 gives a folder "42". The first top-level
        /// file matching FileNames.ArjObject whose name without extension equals the key wins, and
        /// an empty string means no match or no folder.
        /// </summary>
        private string GetBlobImagePath(int groupid,string key)
        {
            
            string path = string.Empty;
            if ( bbType == DbType.Legacy || bbType == DbType.BlackBerry10 )
            {
                path = Path.Combine(databasePath, FileNames.BlobIDS);
                path = Path.Combine(path, groupid.ToString());
            }
            else {
                path = Path.Combine(mediapath, FileNames.CacheFolder);
                path = Path.Combine(path, groupid.ToString());
            }
           
            if (Directory.Exists(path))
            {
                DirectoryInfo dInfo = new DirectoryInfo(path);
                FileInfo[] fInfos = dInfo.GetFiles(FileNames.ArjObject, SearchOption.TopDirectoryOnly);
                foreach (var fInfo in fInfos)
                {
                    string fileName = Path.GetFileNameWithoutExtension(fInfo.Name);
                    if (DataTools.CompareString(fileName, key))
                    {
                        return fInfo.FullName;
                    }
                }
            }
            return string.Empty;
        }



        private List<ConversationColumnInfo> getConversations_blob()
        {            
            return smsAttachManage.ReadDataRows<ConversationColumnInfo>(smsConversationsColumnSql);            
        }

        private List<UserInfo> getParticipants()
        {
            if (bbType == DbType.Legacy || bbType == DbType.BlackBerry10)
            {
                return smsDbManage.ReadDataRows<UserInfo>(getParticipantsSql );
            }
            else
            {
                return smsDbManage.ReadDataRows<UserInfo>(getParticipantsSql04);
            }

        }
        private List<ChatMesageInfo> getChatMesageInfos(int groupId, int pin)
        {
            List<SQLiteParameter> sqlitParam = new List<SQLiteParameter>();
            sqlitParam.Add(new SQLiteParameter("@1", pin));
            sqlitParam.Add(new SQLiteParameter("@0", groupId));
            return smsAttachManage.ReadDataRows<ChatMesageInfo>(getBlobMessagesqlNoTombStone, sqlitParam.ToArray()); 
            
        }

        public List<MessageInfo> GetallMessages() {
            var grlist = smsAttachManage.ReadDataRows<MessageInfo>(messageKeyValueSql);
            return grlist;
        }


        #endregion

        private class ConversationColumnInfo
        {
            /// <summary>
            /// Result row of smsConversationsColumnSql, read by getConversations_blob.
            /// </summary>
            public int Id = -1;
            public string DisplayName = string.Empty;
        }

        /// <summary>
        /// Blob row consumed by ConvertBlobMMSRecord; Value starts as an empty array rather than
        /// null.
        /// </summary>
        private class ChatMesageInfo
        {
            public int Id = -1;
            public int TableId = -1;
            public int GroupId = -1;
            public long Time = -1L;
            public long TimeReceived = -1L;
            public string PinAuthor = string.Empty;
            public string Key = string.Empty;
            public byte[] Value = new byte[0];
        }

        /// <summary>
        /// Row of the participant queries; pin is what blob authors and row numbers are matched
        /// against.
        /// </summary>
        private class UserInfo
        {
            public int userId = -1;
            public string name = string.Empty;
            public string nickName = string.Empty;
            public string email = string.Empty;
            public string pin = string.Empty;
        }

        private class ConversationInfo
        {
            public int ConversationId = -1;
            public string UriId = string.Empty;
            public string ExternalId = string.Empty;
            public int OwnerId = -1;
            public int IsPrivate = -1;
            public int InvitorId = -1;
            public string Subject = string.Empty;
            public int IsConference = -1;
            public string DraftMessage = string.Empty;
            public long MessageTimestamp = -1L;
            public long Timestamp = -1L;
            public int MessageCount = -1;
        }

        /// <summary>
        /// Part row from the attachment queries that GetSmsAttach turns into a BB10SmsAttachRecord;
        /// Path and name are the phone-side values resolved against the backup.
        /// </summary>
        private class BBSMSAttachRecord
        {
            public int attachId = -1;
            public int threadId = -1;
            public int UserId = -1;
            public int Incoming = -1;
            public int State = -1;
            public string Path = string.Empty;
            public string ContentType = string.Empty;
            public string name = string.Empty;
            public long TotalSize = -1L;
            public string Description = string.Empty;
        }

        /// <summary>
        /// Message row read by ConvertDBSMS, where the -1 defaults of the attachment ids mean no
        /// attachment.
        /// </summary>
        private class BBSMSRecord
        {
            public int msgId = -1;
            public int ordinal = -1;
            public int packetId = -1;
            public int threadId = -1;
            public int participantid = -1;
            public int isInbound = -1;
            public long Timestamp = -1L;
            public string Content = string.Empty;
            public int fileAttachId = -1;
            public int imgAttachId = -1;
            public int Type = -1;
            public int State = -1;
        }

        /// <summary>
        /// Public row type returned by GetallMessages; its fields have no defaults, so Value can be
        /// null.
        /// </summary>
        public class MessageInfo
        {
            public int GroupId;
            public int TableId;
            public long Time;
            public long TimeReceived;
            public int Deleted;
            public string PinAuthor;
            public string PinCreator;
            public string Key;
            public byte[] Value;

            /// <summary>
            /// A null Value makes GetString throw; the catch then leaves the text empty before it
            /// is formatted with the group, table and key.
            /// </summary>
            public override string ToString()
            {
                string value = string.Empty;
                try
                {
                    value = Encoding.UTF8.GetString(Value);
                }
                catch
                {
                    if (Value != null)
                    {
                        if (Value.Length > 0)
                        {
                            value = FileNames.BinaryValueText;
                        }
                    }
                }
                return string.Format(FileNames.MessageInfoFormat, GroupId, TableId, Key, value);
            }
        }
    }

 
}
