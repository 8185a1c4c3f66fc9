/*
 * Reads the messages.db SQLite file from an unpacked backup directory and turns it into
 * ThreadRecord, SmsRecord and BB10SmsAttachRecord objects. The constructor settles the database,
 * media and output paths. GetSimThreadList then queries conversations, and for each one its
 * messages and contacts. For each message it queries the attachment rows and maps them through
 * ParseSmsItem and ParseAttachItem. GetLocalPath and the GetAttachFile search map device-side file
 * paths onto files in the backup. Files that need a new name, or text parts that have no file, are
 * written under newAttachDir. SimSmsArray only has data after GetSimThreadList has run, because
 * the flat message list is created there.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using ZALRELIN.Common.Data;
using System.Data.SQLite;
using ZALRELIN.Common;
using System.Drawing;
using System.Diagnostics;

namespace ZALRELIN.Device.BlackBerry
{
    public class SimSmsDB
    {
        string rootDir;      //backup root path
        string textSmsDir;  //root path for sqlite files.
        string osVersion;

        /// <summary>
        /// Full path of messages.db inside textSmsDir; GetSimThreadList checks that it exists
        /// before running any query.
        /// </summary>
        string dbPath;

        private const string DBNAME_10_2_0 = "messages.db";

        string mediaRootDir;

        /// <summary>
        /// Runs every query in this class against dbPath.
        /// </summary>
        SqliteHelper helper;

        /// <summary>
        /// Flat list of every parsed message across all threads. It is rebuilt only when
        /// GetSimThreadList finds the database; until then it is null.
        /// </summary>
        List<SmsRecord> smsRecordList;

        /// <summary>
        /// Output folder (textSmsDir/NewAttachFiles) for renamed copies and generated text files,
        /// with one subfolder per attachment row id.
        /// </summary>
        string newAttachDir;

        /// <summary>
        /// A null or empty root throws ArgumentException. The var/db layout is tried first, and the
        /// accounts/1000 layout is used whenever the first folder is missing, without checking that
        /// the second one exists.
        /// </summary>
        public SimSmsDB(string rootBackupDir)
        {
            if (string.IsNullOrEmpty(rootBackupDir))
            {
                throw new ArgumentException("Root Path doesn't exist!");
            }
            rootDir = rootBackupDir;
            // The relative part uses forward slashes, so on Windows the combined path mixes
            // separators. GetLocalPath later normalises its own results.
            textSmsDir = Path.Combine(rootBackupDir, "S/settings/var/db/text_messaging");

            if (!Directory.Exists(textSmsDir))
            {
                textSmsDir = Path.Combine(rootBackupDir, "S/settings/accounts/1000/_startup_data/sysdata/text_messaging");
            }

            dbPath = Path.Combine(textSmsDir, DBNAME_10_2_0);
            mediaRootDir = Path.Combine(rootDir, "M/media");

            // Backups read on other hosts may carry Windows separators in the root, and those
            // would break the Directory and File calls.
            if (!OSUtils.IsWindows)
            {
                rootDir = rootDir.Replace("\\", "/");
                textSmsDir = textSmsDir.Replace("\\", "/");
                dbPath = dbPath.Replace("\\", "/");
                mediaRootDir = mediaRootDir.Replace("\\", "/");
            }

            helper = new SqliteHelper(dbPath);

            // newAttachDir has no value yet at this point, so Directory.Exists(null) returns false
            // and the folder is set and created on every construction. CreateDirectory does
            // nothing if the folder already exists.
            if (!Directory.Exists(newAttachDir))
            {
                newAttachDir = Path.Combine(textSmsDir, "NewAttachFiles");
                Directory.CreateDirectory(newAttachDir);
            }
        }

        /// <summary>
        /// When addNullThread is false, conversations with no message that parsed are left out. If
        /// messages.db is missing, an empty list comes back and smsRecordList keeps its earlier
        /// value, or stays null.
        /// </summary>
        public List<ThreadRecord> GetSimThreadList(bool addNullThread)
        {
            Trace.WriteLine("<MT_BB> Start Load Sms...");
            List<ThreadRecord> threadList = new List<ThreadRecord>();
            if (!File.Exists(dbPath))
            {
                Trace.WriteLine("<MT_BB>  simdb path does not exist!");
                return threadList;
            }
            List<DBThreadItem> dbThreadList = QueryAllDBThreads();
            this.smsRecordList = new List<SmsRecord>();
            foreach (DBThreadItem item in dbThreadList)
            {
                ThreadRecord threadRecord = new ThreadRecord();
                threadRecord.Id = item.threadId;
                threadRecord.Time = ConvertTimeStamp(item.timeStamp);
                List<DBSmsItem> smsItems = QuerySmsById(threadRecord.Id);
                // Counts every message row, including ones ParseSmsItem rejects, so MessageCount
                // can be larger than Items.Length.
                threadRecord.MessageCount = smsItems.Count;
                List<DBContactItem> contacts = QueryContactById(threadRecord.Id);
                List<SmsContactName> contactNames = new List<SmsContactName>();
                threadRecord.Numbers = new string[contacts.Count];
                // DisplayName starts out null, and appending to a null string works like appending
                // to an empty one. Contacts "Ann" and "Bob" give "Ann, Bob". With no contacts it
                // stays null unless the conversation has a name.
                for (int i = 0; i < contacts.Count; i++)
                {
                    DBContactItem c = contacts[i];
                    SmsContactName c1 = new SmsContactName()
                    {
                        ContactId = c.contactId,
                        ContactName = c.name,
                        Number = c.address
                    };
                    contactNames.Add(c1);
                    threadRecord.Numbers[i] = c.address;
                    if (i == contacts.Count - 1)
                    {
                        threadRecord.DisplayName += c.name;
                    }
                    else
                    {
                        threadRecord.DisplayName += c.name + ", ";
                    }

                }
                // A non-empty conversation name replaces the joined contact names.
                if (!string.IsNullOrEmpty(item.name))
                {
                    threadRecord.DisplayName = item.name;
                }
                threadRecord.NameArray = contactNames.ToArray();
                List<SmsRecord> itemList = new List<SmsRecord>();
                // Messages arrive ordered by timeStamp, so Snippet ends up as the latest message
                // with non-empty Content. Ids stays null if no message parsed.
                foreach (DBSmsItem smsItem in smsItems)
                {
                    SmsRecord smsRecord = ParseSmsItem(smsItem);
                    if (smsRecord != null)
                    {
                        if (!smsRecord.Read)
                        {
                            threadRecord.UnReadCount++;
                        }
                        if (threadRecord.Ids == null)
                        {
                            threadRecord.Ids = new List<int>();
                        }
                        threadRecord.Ids.Add(smsRecord.Id);
                        if (!string.IsNullOrEmpty(smsRecord.Content))
                        {
                            threadRecord.Snippet = smsRecord.Content;
                        }
                        itemList.Add(smsRecord);
                        smsRecordList.Add(smsRecord);
                    }
                }
                threadRecord.Items = itemList.ToArray();
                threadRecord.AllRead = (threadRecord.UnReadCount == 0);

                // Same as addNullThread || itemList.Count > 0.
                if (addNullThread || !addNullThread && itemList.Count > 0)
                {
                    threadList.Add(threadRecord);
                }
            }
            Trace.WriteLine("<MT_BB> end load sms...");
            return threadList;
        }

        /// <summary>
        /// Each read returns a new array copy. Reading it before GetSimThreadList has found the
        /// database throws, because smsRecordList is still null.
        /// </summary>
        public SmsRecord[] SimSmsArray
        {
            get { return this.smsRecordList.ToArray();}
        }

        /// <summary>
        /// Returns null on any exception, and the caller then skips the message. Number is only set
        /// when a sender address exists. ContactId is "-1" when the row has no sendersId. A type
        /// other than the two known MIME strings leaves SmsType at its default.
        /// </summary>
        private SmsRecord ParseSmsItem(DBSmsItem smsItem)
        {
            try
            {
                SmsRecord smsRecord = new SmsRecord();
                smsRecord.Id = smsItem.id;
                smsRecord.Time = ConvertTimeStamp(smsItem.timeStamp);
                 
                smsRecord.Locked = false;

                if (!string.IsNullOrEmpty(smsItem.sendersAddress))
                {
                    smsRecord.Number = smsItem.sendersAddress;
                }

                smsRecord.ContactId = smsItem.sendersId.ToString();
                
                switch (smsItem.type)
                {
                    case "application/vnd.blackberry.sms":
                        smsRecord.SmsType = SmsType.Sms;
                        break;
                    case "application/vnd.blackberry.mms":
                        smsRecord.SmsType = SmsType.Mms;
                        break;
                }
                smsRecord.ThreadId = smsItem.threadId;
 
                // Text/plain rows with no file path and attIndex 0 are body text, and several of
                // them are joined with "\n". Every other row is handed to ParseAttachItem, and a
                // null result is dropped.
                List<DBAttachItem> attachs = QueryAttachById(smsItem.id);
                List<BB10SmsAttachRecord> attachmentList = new List<BB10SmsAttachRecord>();
                foreach (DBAttachItem att in attachs)
                {
                    if (att.type == "text/plain" && string.IsNullOrEmpty(att.path)
                        && att.attIndex == 0)
                    {
                        if (!string.IsNullOrEmpty(smsRecord.Content))
                        {
                            smsRecord.Content += "\n";
                        }
                        smsRecord.Content += att.bodyBytes;
                        continue;
                    }
                    BB10SmsAttachRecord sar = ParseAttachItem(att, smsRecord.Time);
                    if (sar != null)
                    {
                        attachmentList.Add(sar);
                    }
                }
                smsRecord.Attachments = attachmentList.ToArray();

                // When there are attachments, the body text moves into Subject and Content is
                // cleared. Without attachments the message is treated as SMS even if its row type
                // said MMS.
                if (smsRecord.Attachments.Length != 0)
                {
                    smsRecord.Subject = smsRecord.Content;
                    smsRecord.Content = string.Empty;
                }
                else
                {
                    smsRecord.SmsType = SmsType.Sms;
                }

                // Folders outside 1 to 4 leave SendState and Read at their defaults; received
                // messages take Read from the status and outgoing ones count as read.
                switch (smsItem.folderId)
                {
                    case 1:
                        smsRecord.SendState = SmsSendState.Received;
                        smsRecord.Read = (smsItem.status == 1);
                        break;
                    case 2:
                        smsRecord.SendState = SmsSendState.Failed;
                        smsRecord.Read = true;
                        break;
                    case 3:
                        smsRecord.SendState = SmsSendState.Queued;
                        smsRecord.Read = true;
                        break;
                    case 4:
                        smsRecord.SendState = SmsSendState.Sent;
                        smsRecord.Read = true;
                        break;
                }
                
                return smsRecord;
            }
            catch (Exception ex)
            {
                Trace.WriteLine("<MT_BB> ParseSmsItem SimDB Error: " + ex.Message);
            }

            return null;
        }

        /// <summary>
        /// AddedTime and ModifiedTime both take the owning message's time, and StoreMedium is
        /// always SDCard. MimeType is looked up from the file extension first, and the stored type
        /// is used only when that lookup gives nothing. The result is null when no local file could
        /// be found or written, which makes ParseSmsItem drop the attachment.
        /// </summary>
        private BB10SmsAttachRecord ParseAttachItem(DBAttachItem dbAttach, DateTime ownerTime)
        {
            try
            {
                BB10SmsAttachRecord att = new BB10SmsAttachRecord();
                att.AddedTime = att.ModifiedTime = ownerTime;
                att.Extension = Path.GetExtension(dbAttach.name).TrimStart(new char[] { '.' });
                att.FileName = dbAttach.name;
                att.Id = dbAttach.rowId;
                att.MediaType = GetAttachType(dbAttach.type);
                att.MimeType = MimeTypes.MimeTypeByExtension(att.Extension);
                if (string.IsNullOrEmpty(att.MimeType))
                {
                    att.MimeType = dbAttach.type;
                }
                att.StoreMedium = StoreMedium.SDCard;
                att.Title = dbAttach.name;
                att.Type = dbAttach.type;

                // A device path is first mapped into the backup. If that gives no existing file,
                // the media folders are searched by title and extension.
                if (!string.IsNullOrEmpty(dbAttach.path))
                {
                    string localPath = GetLocalPath(dbAttach.path);
                    if (!string.IsNullOrEmpty(localPath) && File.Exists(localPath))
                    {
                        string fileName = Path.GetFileName(localPath);
                        // When the stored file name differs from the attachment name, a copy under
                        // the attachment name is made in a folder named after the attachment row id.
                        if (fileName != dbAttach.name && !string.IsNullOrEmpty(att.Extension))
                        {
                            // The copy overwrites any earlier one, so parsing the same row twice
                            // reuses the same file.
                            string targetDir = Path.Combine(newAttachDir, dbAttach.rowId.ToString());
                            Directory.CreateDirectory(targetDir);
                            string targetPath = Path.Combine(targetDir, Path.GetFileName(dbAttach.name));
                            File.Copy(localPath, targetPath, true);
                            att.Path = targetPath;
                        }
                        else
                        {
                            att.Path = localPath;
                        }
                        
                        FileInfo info = new FileInfo(att.Path);
                        att.Size = info.Length;
                    }
                    else
                    {
                        Trace.WriteLine("<MT_BB>Sim Attach can't find path: " + dbAttach.path);
                        // When GetLocalPath returned an empty string, the "/media/" check in
                        // GetAttachFile returns null at once.
                        FileInfo file = GetAttachFile(localPath, att.Title, att.Extension);
                        if (file != null)
                        {
                            att.Path = file.FullName;
                            att.Size = file.Length;
                        }
                        else
                        {
                            Trace.WriteLine("<MT_BB>Sim Attach still can't find path: " + dbAttach.path);
                        }
                    }
                }

                // Text parts with no file are written out from the body text as UTF-8.
                if (string.IsNullOrEmpty(dbAttach.path) && att.MediaType == MediaType.Text)
                {
                    try
                    {
                        byte[] bytes = Encoding.UTF8.GetBytes(dbAttach.bodyBytes);
                        string attachDir = Path.Combine(newAttachDir, dbAttach.rowId.ToString());
                        Directory.CreateDirectory(attachDir);
                        string attachPath = Path.Combine(attachDir, Path.GetFileName(dbAttach.name));

                        // For example, "report.xls.txt" is written as "report.xls", and Title,
                        // FileName and Extension ("xls") follow the shortened name.
                        if (dbAttach.name.EndsWith(".cs.txt") || dbAttach.name.EndsWith(".xls.txt"))
                        {
                            //change file name, remove last 4 chars
                            attachPath = attachPath.Substring(0, attachPath.Length - 4);
                            dbAttach.name = dbAttach.name.Substring(0, dbAttach.name.Length - 4);
                            att.Title = dbAttach.name;
                            att.Extension = Path.GetExtension(dbAttach.name).TrimStart(new char[] { '.' });
                            att.FileName = dbAttach.name;
                        }
                        
                        // FileMode.Create replaces an existing file. If writing fails, the
                        // exception is swallowed and Path stays empty, so the attachment is
                        // dropped below.
                        using (FileStream tmp = new FileStream(attachPath, FileMode.Create, FileAccess.ReadWrite))
                        {
                            tmp.Write(bytes, 0, bytes.Length);
                            tmp.Close();
                        }
                        FileInfo info = new FileInfo(attachPath);
                        att.Path = info.FullName;
                        att.Size = info.Length;
                    }
                    catch
                    {
                    }
                }

                // A name with no extension takes the extension of the file that was found. For
                // example, name "photo" with path ".../IMG_1.jpg" becomes "photo.jpg".
                if (string.IsNullOrEmpty(att.Extension) && !string.IsNullOrEmpty(att.Path))
                {
                    att.Extension = Path.GetExtension(att.Path).TrimStart(new char[] { '.' });
                    if (!string.IsNullOrEmpty(att.Extension))
                    {
                        att.FileName = att.Title = dbAttach.name + "." + att.Extension;
                    }
                }
                att.Thumbnail = null;
                if (string.IsNullOrEmpty(att.Path))
                {
                    return null;
                }
                else
                {
                    return att;
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine("<MT_BB> SimDB ParseAttachItem Error: " + ex.Message);
            }
            return null;
        }

        /// <summary>
        /// Only paths containing "/media/" are searched. The search covers every file below the
        /// folder chosen by GetPath. Names are compared as stored first, then after re-decoding.
        /// </summary>
        private FileInfo GetAttachFile(string path, string title, string extension)
        {
            path = path.Replace("\\", "/");
            if (!path.Contains("/media/"))
            {
                return null;
            }
            string rootPath = GetPath(path);
            FileInfo info = null;
            if (Directory.Exists(rootPath))
            {
                DirectoryInfo dirInfo = new DirectoryInfo(rootPath);
                FileInfo[] files = dirInfo.GetFiles("*", SearchOption.AllDirectories);
                info = GetAttachFile(files, title, extension, false);
                if (info == null)
                {
                    //Try changeencoding
                    info = GetAttachFile(files, title, extension, true);
                }
            }
            return info;
        }

        /// <summary>
        /// Returns the path one level below the nearest ancestor whose name ends in "media"
        /// (case-insensitive). For example, ".../M/media/photos/x.jpg" gives ".../M/media/photos".
        /// The "/media/" check in the caller makes sure such an ancestor exists.
        /// </summary>
        private string GetPath(string path)
        {
            string dirPath = Path.GetDirectoryName(path);
            if (dirPath.ToLower().EndsWith("media"))
            {
                return path;
            }
            return GetPath(dirPath);
        }

        /// <summary>
        /// When an extension is given, files are filtered by it case-insensitively. The file name
        /// must contain the title (case-sensitive), and the largest match wins, with the first one
        /// found kept on a tie. When changeEncode is true, each name is re-encoded with
        /// Encoding.Default and decoded as UTF-8 before the comparison. On an exception, the best
        /// match found so far is returned.
        /// </summary>
        private FileInfo GetAttachFile(FileInfo[] files, string title, string extension, bool changeEncode)
        {
            FileInfo maxSizeFile = null;
            try
            {
                foreach (FileInfo file in files)
                {
                    if (!string.IsNullOrEmpty(extension) && file.Extension.TrimStart('.').ToLower() != extension.ToLower())
                    {
                        continue;
                    }

                    string fileName = file.Name;
                    if (changeEncode)
                    {
                        byte[] bytes = Encoding.Default.GetBytes(fileName);
                        fileName = Encoding.UTF8.GetString(bytes);
                    }
                    if (fileName.Contains(title))
                    {
                        if (maxSizeFile == null)
                        {
                            maxSizeFile = file;
                        }
                        else if (maxSizeFile.Length < file.Length)
                        {
                            maxSizeFile = file;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine("<MT_BB> GetAttachFile Error: " + ex.Message);
            }
            return maxSizeFile;
        }

        /// <summary>
        /// Audio, image and video prefixes match case-insensitively anywhere in the string, but the
        /// vCard and text types must match exactly. So "IMAGE/JPEG" gives Picture while
        /// "Text/Plain" gives Unknown.
        /// </summary>
        private MediaType GetAttachType(string type)
        {
            if (string.IsNullOrEmpty(type))
            {
                return MediaType.Unknown;
            }
            if (type.ToLower().Contains("audio/"))
            {
                return MediaType.Audio;
            }
            else if (type.ToLower().Contains("image/"))
            {
                return MediaType.Picture;
            }
            else if (type.ToLower().Contains("video/"))
            {
                return MediaType.Video;
            }
            else
            {
                switch (type)
                {
                    case "text/x-vcard":
                        return MediaType.VCard;
                    case "text/plain":
                        return MediaType.Text;
                    default:
                        break;
                }
            }

            return MediaType.Unknown;
        }

        /// <summary>
        /// Returns an empty string for an unknown prefix or on any exception.
        /// </summary>
        private string GetLocalPath(string devPath)
        {
            string localPath = string.Empty;
            try
            {
                if (devPath.StartsWith("/accounts/1000/shared/"))
                {
                    // The zone is the first folder after the shared prefix. For example,
                    // "/accounts/1000/shared/photos/a.jpg" searches rootDir/M/media/photos for
                    // "a.jpg". A file placed directly under shared has no further "/", so
                    // Substring throws and the result stays empty.
                    string fileName = Path.GetFileName(devPath);
                    string zone = devPath.Replace("/accounts/1000/shared/", string.Empty);
                    zone = zone.Substring(0, zone.IndexOf("/"));
                    localPath = Path.Combine(rootDir, "M/media");
                    localPath = Path.Combine(localPath, zone);

                    if (!OSUtils.IsWindows)
                    {
                        localPath = localPath.Replace('\\', '/');
                    }
                    else
                    {
                        localPath = localPath.Replace('/', '\\');
                    }
                    localPath = BlackBerry10Utils.FindFile(localPath, fileName);
                }
                else if (devPath.StartsWith("/var/db/text_messaging/"))
                {
                    // The text_messaging prefixes map straight onto textSmsDir. For example,
                    // "/var/db/text_messaging/att/1.jpg" becomes textSmsDir/att/1.jpg.
                    localPath = devPath.Replace("/var/db/text_messaging/", string.Empty);
                    localPath = Path.Combine(textSmsDir, localPath);
                }
                else if (devPath.StartsWith("/accounts/1000/_startup_data/sysdata/text_messaging/"))
                {
                    localPath = devPath.Replace("/accounts/1000/_startup_data/sysdata/text_messaging/", string.Empty);
                    localPath = Path.Combine(textSmsDir, localPath);
                }
                else
                {
                    Trace.WriteLine("BlackBerry Unknown Path: " + devPath);
                }

                if (!OSUtils.IsWindows)
                {
                    localPath = localPath.Replace('\\', '/');
                }
                else
                {
                    localPath = localPath.Replace('/', '\\');
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine("<MT_BB> GetLocalPath Error: " + ex.Message);
            }
            return localPath;
        }

        /// <summary>
        /// The timestamp counts milliseconds from 1970 and is shifted to the local time zone with
        /// the rules for that date.
        /// </summary>
        private DateTime ConvertTimeStamp(long timeStamp)
        {
            // Despite its name, now holds the Unix epoch. A timestamp of 1500 gives 00:00:01.5 UTC
            // on 1 January 1970, which is then shifted to local time.
            DateTime now = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            return now.AddMilliseconds(timeStamp).ToLocalTime();
        }

        #region Old db table proc

        /// <summary>
        /// Aliases such as "body as bodyBytes" rename columns to the field names of DBAttachItem.
        /// </summary>
        static string GetAllAttah_10_2_0 =
        "SELECT rowId, name, type, path, iconPath, msgId, " +
        "encoding, body as bodyBytes, attIndex from Attachments ";

        /// <summary>
        /// Ordering by attIndex keeps body parts and attachments in their stored order.
        /// </summary>
        static string GetAttahById_10_2_0 = GetAllAttah_10_2_0 +
        " where msgId = @id order by attIndex";

        static string GetAllContact_10_2_0 =
        "SELECT contactId, conversationKey as threadId, " +
        "name, address from Contacts ";
        static string GetContactById_10_2_0 = GetAllContact_10_2_0 +
        " where conversationKey = @threadId";

        static string GetAllSms_10_2_0 =
        "SELECT id, type, accountId, folderId, conversationId as threadId, " +
        "subject, timeStamp, status, transmissionStatus, inbound, sourceId, " +
        "sendersName, sendersAddress, sendersId from Messages ";
        /// <summary>
        /// Ordering by timeStamp decides which message becomes the thread's Snippet.
        /// </summary>
        static string GetSmsById_10_2_0 = GetAllSms_10_2_0
        + "where conversationId = @threadId order by timeStamp";

        /// <summary>
        /// No ORDER BY, so threads come back in whatever order SQLite returns them.
        /// </summary>
        static string GetAllThread_10_2_0 =
        "SELECT conversationId as threadId, accountId, status, subject, " +
        "name, timeStamp from Conversations ";
        #endregion

        #region Query Items

        private List<DBThreadItem> QueryAllDBThreads()
        {
            return this.helper.ExecuteDataList<DBThreadItem>(GetAllThread_10_2_0);
        }

        /// <summary>
        /// The id goes in as an SQLite parameter and is not pasted into the SQL text; the other
        /// query methods here do the same.
        /// </summary>
        private List<DBAttachItem> QueryAttachById(int msgId)
        {
            return this.helper.ExecuteDataList<DBAttachItem>(GetAttahById_10_2_0,
                new[]{
                        new SQLiteParameter("@id", msgId)});
        }

        private List<DBSmsItem> QuerySmsById(int threadId)
        {
            return this.helper.ExecuteDataList<DBSmsItem>(GetSmsById_10_2_0,
                new[]{
                        new SQLiteParameter("@threadId", threadId)});
        }

        private List<DBContactItem> QueryContactById(int threadId)
        {
            return this.helper.ExecuteDataList<DBContactItem>(GetContactById_10_2_0,
                new[]{
                        new SQLiteParameter("@threadId", threadId)});
        }

        #endregion

        #region Query Classes

        /// <summary>
        /// Row shape of the Attachments query. bodyBytes holds the body as text, which is used both
        /// as message content and as the contents of generated text files.
        /// </summary>
        private class DBAttachItem
        {
            [System.Reflection.Obfuscation]
            public int rowId = -1;
            [System.Reflection.Obfuscation]
            public string name = string.Empty;
            [System.Reflection.Obfuscation]
            public string type = string.Empty;
            [System.Reflection.Obfuscation]
            public string path = string.Empty;
            [System.Reflection.Obfuscation]
            public string iconPath = string.Empty;
            [System.Reflection.Obfuscation]
            public int msgId = -1;
            [System.Reflection.Obfuscation]
            public string encoding = string.Empty;
            [System.Reflection.Obfuscation]
            public string bodyBytes = string.Empty;
            [System.Reflection.Obfuscation]
            public int attIndex = -1;
        }
        /// <summary>
        /// Row shape of the Contacts query, where threadId is the aliased conversationKey.
        /// </summary>
        private class DBContactItem
        {
            [System.Reflection.Obfuscation]
            public int contactId = -1;
            [System.Reflection.Obfuscation]
            public int threadId = -1;
            [System.Reflection.Obfuscation]
            public string name = string.Empty;
            [System.Reflection.Obfuscation]
            public string address = string.Empty;
        }
        /// <summary>
        /// Row shape of the Conversations query. Only threadId, name and timeStamp are read by
        /// GetSimThreadList.
        /// </summary>
        private class DBThreadItem
        {
            [System.Reflection.Obfuscation]
            public int threadId = -1;
            [System.Reflection.Obfuscation]
            public int accountId = -1;
            [System.Reflection.Obfuscation]
            public int status = -1;
            [System.Reflection.Obfuscation]
            public string subject = string.Empty;
            [System.Reflection.Obfuscation]
            public string name = string.Empty;
            [System.Reflection.Obfuscation]
            public long timeStamp = -1;
        }
        /// <summary>
        /// Row shape of the Messages query. folderId and status drive SendState and Read in
        /// ParseSmsItem.
        /// </summary>
        private class DBSmsItem
        {
            [System.Reflection.Obfuscation]
            public int id = -1;
            [System.Reflection.Obfuscation]
            public string type = string.Empty;
            [System.Reflection.Obfuscation]
            public int accountId = -1;
            [System.Reflection.Obfuscation]
            public int folderId = -1;
            [System.Reflection.Obfuscation]
            public int threadId = -1;
            [System.Reflection.Obfuscation]
            public string subject = string.Empty;
            [System.Reflection.Obfuscation]
            public long timeStamp = -1;
            [System.Reflection.Obfuscation]
            public int status = -1;
            [System.Reflection.Obfuscation]
            public int transmissionStatus = -1;
            [System.Reflection.Obfuscation]
            public int inbound = -1;
            [System.Reflection.Obfuscation]
            public string sendersName = string.Empty;
            [System.Reflection.Obfuscation]
            public string sendersAddress = string.Empty;
            [System.Reflection.Obfuscation]
            public int sendersId = -1;
        }

        #endregion
    }
}
