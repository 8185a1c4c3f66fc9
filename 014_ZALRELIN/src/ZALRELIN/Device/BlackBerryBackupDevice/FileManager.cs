using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Diagnostics;
using System.Drawing;
using System.Xml;
using System.Net;

using DORLAVIO.Zip;
using ZALRELIN.Device.BlackBerryBackupDevice.Serialization;

namespace ZALRELIN.Device.BlackBerryBackupDevice 
{
    /// <summary>
    /// Reads one backup zip at construction; the XML summary lists each database's record count,
    /// and the IPD entry supplies the database name table and the record stream that LoadContent
    /// walks.
    /// </summary>
    internal class FileManager: IFileManager
    {
        #region fields
        private BlackBerryDevice device;
        //the index when parsing the device, is the start location of the backup body
        private int parseStart = 0;
        //knowing database names
        private IList<string> databaseNames = new List<string>();
        //just a variable
        private string databaseName = string.Empty;
        //file path
        private string filePath;
        //summary information
        private IList<DataDetail> DataDetails = new List<DataDetail>();
        //backup file entrys
        private IList<ZipEntry> entrys = new List<ZipEntry>();
        //backup header
        private const string backupHeader = "Inter@ctive Pager Backup/Restore File";
        //backup content -- bytes array
        private byte[] parseDatas = null;
        //backup content -- a bbb file
        private ZipFile bbbFile = null;
        //contact group -- READ FROM BBB
        private List<ContactGroupRecord> contactGroups = new List<ContactGroupRecord>();
        //contact group id
        private int groupID = 0;
        //lock
        private object SyncObj=new object();
        //is encrypted
        private bool isEncryption = false;
        #endregion

        #region constructor
        /// <summary>
        /// Construct a FileManager
        /// </summary>
        public FileManager(BlackBerryDevice device,string filePath)
        {
            this.device = device;
            this.filePath = filePath;
            // Any failure while loading is only traced, so a bad path or corrupt zip leaves
            // bbbFile or parseDatas null and LoadContent then returns an empty array.
            LoadBackupFile();
        }
        #endregion
        public bool IsEncryption
        {
            get { return isEncryption; }
        }
        #region functions
        /// <summary>
        /// Load backup file content
        /// </summary>
        void LoadBackupFile()
        {
            try
            {
                // The zip stays open after loading because FileRecord reads its Content Store
                // entry later; Close releases it.
                bbbFile = new ZipFile(filePath);
                foreach (ZipEntry entry in bbbFile)
                {
                    entrys.Add(entry);
                    // Entries are handled in zip order, so when the XML summary follows the IPD
                    // entry the summary's encryption flag is set only after the IPD has been
                    // parsed.
                    switch (entry.Name)
                    {
                        case "BlackBerry_Backup.xml":
                            ParseXmlSummary(bbbFile.GetInputStream(entry));
                            break;
                        case "Databases/Databases.ipd":
                            GetBackupData(bbbFile.GetInputStream(entry));
                            break;
                        default:
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message);
            }
        }
        /// <summary>
        /// Re-gain the backup file content as bytes
        /// </summary>
        /// <param name="stream">inputstream of a entry in bbb</param>
        void GetBackupData(Stream stream)
        {
            // A single Read may return fewer bytes than the stream length, and the shortfall is
            // not checked, so the tail of the buffer can stay zero.
            parseDatas = new byte[stream.Length];
            int readDataLength = stream.Read(parseDatas, 0, (int)stream.Length);
            // 42 bytes cover the fixed header: header text, major version at 37, minor at 38,
            // database count at 39 and 40, transport at 41.
            if (parseDatas.Length < 42)
            {
                Trace.WriteLine("The backup is not BlackBerry Backup! ");
                return;
            }
            string backupHead = Encoding.UTF8.GetString(parseDatas, 0, backupHeader.Length);
            if (backupHead.CompareTo(backupHeader) != 0)
            {
                Trace.WriteLine("The backup is not BlackBerry Backup! ");
                return;
            }
            //major
            string major = Encoding.UTF8.GetString(parseDatas, 37, 1);
            // A space at offset 37 marks an encrypted backup; the name table is then skipped and
            // parseStart stays where it was.
            if (major == " ") ///Encrypted backup.
            {
                isEncryption = true;
                Trace.WriteLine("The backup is encrypt, not support! ");
                return;
            }
            byte minor = parseDatas[38];
            // The database count is stored big-endian, so it is swapped to host order; bytes 00 03
            // give 3.
            short databaseCount = IPAddress.NetworkToHostOrder(BitConverter.ToInt16(parseDatas, 39));
            string transport = Encoding.UTF8.GetString(parseDatas, 41, 1);
            parseStart = 42;
            for (int i = 0; i < databaseCount; i++)
            {
                if (!IsBlockInRange(parseStart, 2))
                {
                    break;
                }
                // Unlike the count, each name length is read in host (little-endian) order and
                // includes a trailing terminator byte, which is why length - 1 bytes become the
                // name.
                short length = BitConverter.ToInt16(parseDatas, parseStart);
                parseStart += 2;
                // A short or out-of-range name stops the table early, so databaseNames can hold
                // fewer names than databaseCount and later type indexes may find no match.
                if (length < 1 || !IsBlockInRange(parseStart, length))
                {
                    break;
                }
                databaseName = Encoding.UTF8.GetString(parseDatas, parseStart, length - 1);
                // The position in this list is the record's type number in the body, so names must
                // be added in file order.
                databaseNames.Add(databaseName);
                // parseStart ends on the first record of the body, which LoadContent starts from.
                parseStart += length;
            }
            stream.Flush();
            stream.Close();
        }
        /// <summary>
        /// Parse the PkgInfo information
        /// </summary>
        /// <param name="stream">inputstream of a entry in bbb</param>
        void ParsePkgInfo(Stream stream)
        {
            // Reads and discards the entry; nothing is kept from it.
            byte[] datas = new byte[stream.Length];
            int readDataLength = stream.Read(datas, 0, datas.Length);
            stream.Flush();
            stream.Close();
        }
        /// <summary>
        /// Parse the document in xml
        /// </summary>
        /// <param name="stream">inputstream of a entry in bbb</param>
        void ParseXmlSummary(Stream stream)
        {
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.Load(stream);
            XmlElement root = xmlDoc.DocumentElement;
            string version = string.Empty;
            string platform = string.Empty;
            string encrytography = string.Empty;
            // Casting every child to XmlElement throws on comments or text nodes under the root,
            // and the exception is caught and traced in LoadBackupFile.
            foreach (XmlElement element in root.ChildNodes)
            {
                switch (element.Name)
                {
                    case "Version":
                        version = element.InnerText;
                        break;
                    case "Platform":
                        platform = element.InnerText;
                        break;
                    case "Databases":
                        ParseDataDetail(element);
                        break;
                    case "Encryption":
                        // Any non-empty text in the first child of Encryption marks the backup
                        // encrypted and makes LoadContent return nothing.
                        XmlNode node = element.FirstChild;
                        if (node != null)
                        {
                            encrytography = node.InnerText;
                            if (!string.IsNullOrEmpty(encrytography))
                            {
                                isEncryption = true;
                            }
                        }
                        break;
                    default:
                        break;
                }
            }
            stream.Flush();
            stream.Close();
        }
        /// <summary>
        /// Parse the databases (filename, datapath, count)
        /// </summary>
        /// <param name="element">databases</param>
        void ParseDataDetail(XmlElement element)
        {
            // UID is left empty for every entry, so GetEntryByName's int.Parse of it throws
            // whenever a description matches.
            DataDetails.Clear();
            foreach (XmlElement xmlElement in element.ChildNodes)
            {
                DataDetail detail = new DataDetail();
                detail.UID = string.Empty;
                // A child without a count attribute throws a NullReferenceException, which ends
                // the whole load.
                detail.DataCount = xmlElement.Attributes["count"].Value;
                detail.Description = xmlElement.InnerText;
                DataDetails.Add(detail);
            }
        }
        /// <summary>
        /// Get size of a datatype by name
        /// </summary>
        /// <param name="name">such as "Phone Call Logs" </param>
        /// <returns>count of this datatype</returns>
        private int GetRecordCountByName(string name)
        {
            int count = 0;
            foreach (DataDetail detail in DataDetails)
            {
                if (detail.Description == name)
                {
                    // DataCount must be a decimal integer string; anything else throws
                    // FormatException.
                    count = int.Parse(detail.DataCount);
                    break;
                }
            }
            return count;
        }
        /// <summary>
        /// Get an entry by database name 
        /// </summary>
        /// <param name="name">such as "Phone Call Logs"</param>
        /// <returns>the entry with that database name</returns>
        private ZipEntry GetEntryByName(string name,out int count)
        {
            string filename = string.Empty;
            count = 0;
            foreach (DataDetail detail in DataDetails)
            {
                if (detail.Description == name)
                {
                    // int.Parse drops leading zeros, so a UID of "007" maps to "7.dat".
                    filename = int.Parse(detail.UID) + ".dat";
                    count = int.Parse(detail.DataCount);
                    break;
                }
            }
            ZipEntry entry = null;
            //add path information
            filename = "Databases/" + filename;
            foreach (var e in entrys)
            {
                if (e.Name == filename)
                {
                    entry = e;
                    break;
                }
            }
            return entry;
        }

        ///<summary>
        ///construct the msgrecord list
        /// /// </summary>
        private MsgItemRecord ConstructMsgRecord(MsgItemRecord each,string num)
        {
            // Copies one message so that each recipient of a comma-separated number list gets its
            // own item.
            return new  MsgItemRecord()
            {
                Time = each.Time,
                Number = num,
                SendState = each.SendState,
                Content = each.Content,
                ContactId = each.ContactId,
                ThreadId = each.ThreadId,
                SmsType = each.SmsType
            };
        }

        /// <summary>
        /// Check that a block of the given length starting at offset lies within the backup content
        /// </summary>
        private bool IsBlockInRange(int offset, int length)
        {
            // Written as length <= Length - offset rather than offset + length <= Length so the
            // sum cannot overflow for large lengths.
            return offset >= 0 && length >= 0 && offset <= parseDatas.Length && length <= parseDatas.Length - offset;
        }
        #endregion

        #region IFileManager members
        /// <summary>
        /// load content from backup
        /// </summary>
        /// <typeparam name="T">the content type in BlackBerryBackupDevice.Serialization</typeparam>
        /// <returns>array of T,each T is content </returns>
        public T[] LoadContent<T>() where T:class
        {
            // Encrypted, unreadable or non-backup files give an empty array rather than an
            // exception.
            if (isEncryption || bbbFile == null || parseDatas == null)
            {
                return new T[] { };
            }
            // parseStart, databaseName and the contact groups are shared state changed during
            // parsing, so loads are serialized.
            lock (SyncObj)
            {
                List<T> loadall = new List<T>();
                string typeName = typeof(T).Name;
                Trace.WriteLine("Start to Parse BBB");
                IList<InnerSMSRecord> smss = new List<InnerSMSRecord>();
                // Each record starts with a 2-byte type and a 4-byte length; the loop stops when
                // 14 or fewer bytes remain.
                for (int parseIndex = parseStart; parseIndex < parseDatas.Length - 1 && (parseDatas.Length - parseIndex - 1) > 13; )
                {
                    int interVerse = 0;
                    bool shouldBreak = false;
                    bool endOfData = false;
                    short type = BitConverter.ToInt16(parseDatas, parseIndex);
                    interVerse += 2;
                    switch (typeName)
                    {
                        case "CalllogRecord":
                            {
                                string databaseNameCalllog = "Phone Call Logs";
                                string databaseNameCalllog2 = "Phone History";
                                if (type >= 0)
                                {
                                    // Call logs are only taken when a call-log database is
                                    // listed, at any index.
                                    if (databaseNames.IndexOf(databaseNameCalllog) >= 0 || databaseNames.IndexOf(databaseNameCalllog2) >= 0)
                                    {
                                        shouldBreak = true;
                                        int length = BitConverter.ToInt32(parseDatas, parseIndex + interVerse);
                                        interVerse += 4;
                                        if (!IsBlockInRange(parseIndex + interVerse, length))
                                        {
                                            endOfData = true;
                                            break;
                                        }
                                        byte[] datas = new byte[interVerse + length];
                                        Buffer.BlockCopy(parseDatas, parseIndex, datas, 0, interVerse + length);
                                        //move to next
                                        interVerse += length;
                                        // When neither name matches the type the record is still
                                        // consumed, because shouldBreak already set the advance to
                                        // 6 + length.
                                        if (databaseNames.IndexOf(databaseNameCalllog) == type)
                                        {
                                            databaseName = databaseNameCalllog;
                                            BaseLoadBlock<CalllogRecord> loadCalllog = new LoadCallLogBlock<CalllogRecord>(databaseName);
                                            loadCalllog.ParseBlock(datas, 0);
                                            if (!string.IsNullOrEmpty(loadCalllog.Data.Number))
                                            {
                                                loadall.Add(loadCalllog.Data as T);
                                            }
                                        }
                                        else if (databaseNames.IndexOf(databaseNameCalllog2) == type)
                                        {
                                            databaseName = databaseNameCalllog2;
                                            BaseLoadBlock<CalllogRecord> loadCalllog = new LoadCallHistoryBlock<CalllogRecord>(databaseName);
                                            // Parse errors in call history are swallowed, so a
                                            // partly filled record can still be returned if it has
                                            // a number.
                                            try { loadCalllog.ParseBlock(datas, 0); }
                                            catch { }
                                            if (!string.IsNullOrEmpty(loadCalllog.Data.Number))
                                            {
                                                loadall.Add(loadCalllog.Data as T);
                                            }
                                        }
                                    }
                                }
                                break;
                            }
                        case "ContactRecord":
                            {
                                string databaseNameContact = "Address Book - All";
                                int index = databaseNames.IndexOf(databaseNameContact);
                                if (index >= 0)
                                {
                                    if (index == type)
                                    {
                                        shouldBreak = true;
                                        int length = BitConverter.ToInt32(parseDatas, parseIndex + interVerse);
                                        interVerse += 4;
                                        if (!IsBlockInRange(parseIndex + interVerse, length))
                                        {
                                            endOfData = true;
                                            break;
                                        }
                                        byte[] datas = new byte[interVerse + length];
                                        Buffer.BlockCopy(parseDatas, parseIndex, datas, 0, interVerse + length);
                                        //move to next
                                        interVerse += length;
                                        databaseName = databaseNameContact;
                                        BaseLoadBlock<InnerContactRecord> loadContact = new LoadContactBlock<InnerContactRecord>(databaseName);
                                        loadContact.ParseBlock(datas, 0);
                                        if (loadContact.Data != null)
                                        {
                                            List<ContactRecord.GroupPropertyRecord> groupProperties = new List<ContactRecord.GroupPropertyRecord>();

                                            int i = 0;
                                            // Groups are matched by name across all contacts and
                                            // given ids from a counter that persists between
                                            // loads, so the same name always maps to one id within
                                            // this instance.
                                            foreach (var group in loadContact.Data.Groups)
                                            {
                                                bool isexit = false;
                                                foreach (var gp in contactGroups)
                                                {
                                                    if (gp.Name == group.Name)
                                                    {
                                                        isexit = true;
                                                        i = gp.Id;
                                                        break;
                                                    }
                                                }

                                                if (!isexit)
                                                {
                                                    group.Id = ++groupID;
                                                    contactGroups.Add(group);
                                                    i = group.Id;
                                                }
                                                groupProperties.Add(new ContactRecord.GroupPropertyRecord { GroupId = i });

                                            }

                                            loadContact.Data.Record.Groups = groupProperties.ToArray();
                                            loadall.Add(loadContact.Data.Record as T);
                                        }
                                    }
                                }
                                break;
                            }
                        case "MsgThreadRecord":
                            {
                                string databaseNameSms = "SMS Messages";
                                int index = databaseNames.IndexOf(databaseNameSms);
                                if (index >= 0)
                                {
                                    if (index == type)
                                    {
                                        shouldBreak = true;
                                        int length = BitConverter.ToInt32(parseDatas, parseIndex + interVerse);
                                        interVerse += 4;
                                        if (!IsBlockInRange(parseIndex + interVerse, length))
                                        {
                                            endOfData = true;
                                            break;
                                        }
                                        byte[] datas = new byte[interVerse + length];
                                        Buffer.BlockCopy(parseDatas, parseIndex, datas, 0, interVerse + length);
                                        //move to next
                                        interVerse += length;
                                        databaseName = databaseNameSms;
                                        BaseLoadBlock<InnerSMSRecord> loadSMS = new SMSLoadBlock<InnerSMSRecord>(databaseName);
                                        loadSMS.ParseBlock(datas, 0);
                                        if (loadSMS.Data != null)
                                        {
                                            if (!string.IsNullOrEmpty(loadSMS.Data.Record.Content))
                                            {
                                                smss.Add(loadSMS.Data);
                                            }
                                        }
                                    }

                                }
                                break;
                            }
                        case "FileRecord":
                            {
                                int count = 0;
                                ZipEntry entry = GetEntryByName("Content Store", out count);
                                if (entry != null)
                                {
                                    // Replaces parseDatas with the Content Store entry and reads
                                    // photo records from its parseStart, overwriting the main IPD
                                    // state; later loads walk this data instead.
                                    GetBackupData((Stream)bbbFile.GetInputStream(entry));
                                    while (parseStart < parseDatas.Length - 1 && (parseDatas.Length - parseStart - 1) > 13)
                                    {
                                        BaseLoadBlock<FileRecord> loadPhoto = new LoadPhotoBlock<FileRecord>(databaseName);
                                        // Each photo block returns the next offset; a block that
                                        // does not advance would loop forever.
                                        parseStart = loadPhoto.ParseBlock(parseDatas,parseStart);
                                        loadall.Add(loadPhoto.Data as T);
                                    }
                                }
                                break;
                            }
                        default:
                            break;
                    }
                    if (endOfData)
                    {
                        break;
                    }
                    // Records not claimed by the requested type are skipped: negative types are
                    // taken as a bare 6-byte header, others by their stated length.
                    if (!shouldBreak)
                    {
                        if (type < 0)
                        {
                            interVerse = 6;
                        }
                        else
                        {
                            int length = BitConverter.ToInt32(parseDatas, parseIndex + interVerse);
                            // A length running past the data ends the walk rather than reading out
                            // of bounds.
                            if (!IsBlockInRange(parseIndex + interVerse + 4, length))
                            {
                                break;
                            }
                            interVerse += 4 + length;
                        }
                    }
                    parseIndex += interVerse;
                }
                if (smss.Count > 0)
                {
                    // The messages of the whole walk are grouped into threads by their session.
                    Dictionary<long, MsgThreadRecord> threadMap = new Dictionary<long, MsgThreadRecord>();
                    Dictionary<MsgThreadRecord, List<MsgItemRecord>> threadList = new Dictionary<MsgThreadRecord, List<MsgItemRecord>>();
                    foreach (var sms in smss)
                    {
                        if (threadMap.ContainsKey(sms.SessionId))
                        {
                            threadList[threadMap[sms.SessionId]].Add(sms.Record);
                        }
                        else
                        {
                            MsgThreadRecord thread = new MsgThreadRecord();
                            threadMap.Add(sms.SessionId, thread);
                            threadList.Add(thread, new List<MsgItemRecord>() { sms.Record });
                        }
                    }
                    int threadIndex = 1;
                    try
                    {
                        foreach (var msgitems in threadList)
                        {
                            List<string> numbers = new List<string>();
                            List<MsgItemRecord> records = new List<MsgItemRecord>();
                            foreach (var each in msgitems.Value)
                            {
                                if (!string.IsNullOrEmpty(each.Number))
                                {
                                    // A message to several numbers becomes one item per
                                    // number, so Items can outnumber MessageCount.
                                    foreach (var num in each.Number.Split(new char[] { ',' }))
                                    {
                                        if (!numbers.Contains(num))
                                        {
                                            numbers.Add(num);
                                        }
                                        records.Add(ConstructMsgRecord(each,num));
                                    }
                                }
                                else
                                {
                                    // Messages with no number are filed under this fixed
                                    // label.
                                    string num = "BlackBerry";
                                    numbers.Add(num);
                                    records.Add(ConstructMsgRecord(each, num));
                                }
                            }
                            //MsgThreadRecord
                            msgitems.Key.MessageCount = msgitems.Value.Count;
                            msgitems.Key.Numbers = numbers.ToArray();
                            msgitems.Key.Id = threadIndex++;
                            msgitems.Key.Items = records.ToArray();
                            msgitems.Key.AllRead = true;
                            msgitems.Key.UnReadCount = 0;
                            loadall.Add(msgitems.Key as T);
                        }
                    }
                    catch (Exception e)
                    {
                        Trace.WriteLine(e);
                    }
                }
                // After a contact load the manager's groups are rebuilt from every group seen so
                // far, and AcceptChanges marks them unmodified.
                if (typeName.CompareTo("ContactRecord") == 0)
                {
                    ((ContactGroupList)device.ContactManager.Groups).ListClear();
                    foreach (var recordGroup in contactGroups)
                    {
                        ContactGroup group = new ContactGroup(device.ContactManager as ContactManager, recordGroup);
                        device.ContactManager.Groups.Add(group);
                        group.AcceptChanges();
                    }
                }
                Trace.WriteLine("Parse BBB end");
                return loadall.ToArray();
            }

        }
        /// <summary>
        /// close backup file
        /// </summary>
        public void Close()
        {
            // Safe to call twice; later loads return an empty array once the zip is gone.
            if (bbbFile != null)
            {
                bbbFile.Close();
                bbbFile = null;
            }
        }

        #endregion
        #region not realize
        /// <summary>
        /// A backup is read-only here, so every file operation below throws NotSupportedException.
        /// </summary>
        public bool CreateDirectory(string path)
        {
            throw new NotSupportedException();
        }
        public bool Delete(string path)
        {
            throw new NotSupportedException();
        }
        public bool DeleteDirectory(string path, bool recursive)
        {
            throw new NotSupportedException();
        }
        public bool Exists(string path)
        {
            throw new NotSupportedException();
        }
        public long FileSize(string path)
        {
            throw new NotSupportedException();
        }
        public IDeviceFileInfo[] GetDirectories(string path)
        {
            throw new NotSupportedException();
        }
        public IDeviceFileInfo[] GetFileAndDirectories(string path)
        {
            throw new NotSupportedException();
        }
        public IDeviceFileInfo GetFileInfo(string path)
        {
            throw new NotSupportedException();
        }
        public string GetFileMd5(string path)
        {
            throw new NotSupportedException();
        }
        public IDeviceFileInfo[] GetFiles(string path)
        {
            throw new NotSupportedException();
        }
        public IAsyncTask GetThumbnail(Stream stream, string path, Size resolution, SyncCompletedHandler completed, object userState)
        {
            throw new NotSupportedException();
        }
        public bool IsDirectory(string path)
        {
            throw new NotSupportedException();
        }
        public IAsyncTask MoveFile(string srcFileName, string destFileName, bool copy, SyncCompletedHandler completed, object userState)
        {
            throw new NotSupportedException();
        }
        public Stream Open(string deviceFile, FileStreamAccess mode, FileOptions options)
        {
            throw new NotSupportedException();
        }
        public IAsyncTask ReadFile(string deviceFile, string destPath, SyncCompletedHandler completed, object userState)
        {
            throw new NotSupportedException();
        }
        public IAsyncTask ReadFile(string deviceFile, Stream destStream, SyncCompletedHandler completed, object userState)
        {
            throw new NotSupportedException();
        }
        public bool Rename(string ExistingFileName, string newFileName)
        {
            throw new NotSupportedException();
        }
        public IAsyncTask Search(string path, string key, SyncCompletedHandler callback, SyncPageReadHandler pageCompleted, object userState)
        {
            throw new NotSupportedException();
        }
        public IAsyncTask WriteFile(string deviceFile, Stream sourceStream, SyncCompletedHandler completed, object userState)
        {
            throw new NotSupportedException();
        }
        public IDevicePath Path
        {
            get { throw new NotSupportedException(); }
        }
        #endregion
    }
    /// <summary>
    /// Holds the summary values as raw strings; DataCount and UID are parsed to int only when used.
    /// </summary>
    class DataDetail
    {
        private string uid;

        public string UID
        {
            get { return uid; }
            set { uid = value; }
        }
        private string dataCount;

        public string DataCount
        {
            get { return dataCount; }
            set { dataCount = value; }
        }
        private string description;

        public string Description
        {
            get { return description; }
            set { description = value; }
        }
    }
}
