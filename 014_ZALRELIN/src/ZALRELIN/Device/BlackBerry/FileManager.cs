using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using MobileDevice;
using System.IO;
using ZALRELIN.Device.BlackBerry.Serialization;
using System.Xml;
using System.Security.Cryptography;
using System.Diagnostics;
using ICSharpCode.SharpZipLib.Zip;
using ZALRELIN.Common;
using ZALRELIN.Device.BlackBerry;
using System.Drawing;

namespace ZALRELIN.Device.BlackBerry
{
    class FileManager : ZALRELIN.Device.IFileManager,IMobileResManager
    {
        String filePath;
        int parseStart;
        byte[] parseDatas;
        String databaseName = String.Empty;
        IList<String> databaseNames = new List<string>();
        IList<DataDetail> DataDetails = new List<DataDetail>();
        IList<ZipEntry> entrys = new List<ZipEntry>();
        ZipFile bbbFile;
        BlackBerryDevice device;
        List<ContactGroupRecord> contactGroups = new List<ContactGroupRecord>();
        int groupID;
        private bool isEncryption;
        public bool IsEncryption { get { return isEncryption; } }
        object SyncObj = new object();
        private bool reloadingContacts;
        public FileManager(BlackBerryDevice device, string filePath)
        {
            this.device = device;
            this.filePath = filePath;
            LoadBackupFile();
        }

        private void LoadBackupFile()
        {
            try
            {
                bbbFile = new ZipFile(filePath);
                foreach (ZipEntry entry in bbbFile)
                {
                    entrys.Add(entry);
                    if (OSUtils.IsWindows)
                    {
                        switch (entry.Name)
                        {
                            case "Manifest.xml":
                                {
                                    ParseXmlSummary(bbbFile.GetInputStream(entry));
                                }
                                break;
                            case "PkgInfo":
                                {
                                    ParsePkgInfo(bbbFile.GetInputStream(entry));
                                }
                                break;
                        }
                    }
                    else
                    {
                        switch (entry.Name)
                        {
                            case "BlackBerry_Backup.xml":
                                {
                                    ParseXmlSummary(bbbFile.GetInputStream(entry));
                                }
                                break;
                            case "Databases/Databases.ipd":
                                {
                                    GetBackupData(bbbFile.GetInputStream(entry));
                                }
                                break;
                        }
                    }
                   
                }
                

            }
            catch (Exception e)
            {
                Trace.WriteLine(e.Message);
            }
        }

        private void GetBackupData(Stream stream)
        {
            // A deflated zip entry's stream cannot tell its length, so it is read to its end.
            MemoryStream buffer = new MemoryStream();
            stream.CopyTo(buffer);
            parseDatas = buffer.ToArray();
            string Gmt = System.Text.Encoding.UTF8.GetString(parseDatas, 0, 37);
            string version = System.Text.Encoding.UTF8.GetString(parseDatas, 37, 1);
            byte one = parseDatas[38];
            short dataCnt = System.Net.IPAddress.NetworkToHostOrder(BitConverter.ToInt16(parseDatas, 39));
            string zero = System.Text.Encoding.UTF8.GetString(parseDatas, 41, 1);

            parseStart = 42;
            for (int i = 0; i < dataCnt; i++)
            {
                short temp = BitConverter.ToInt16(parseDatas, parseStart);
                parseStart += 2;
                databaseName = System.Text.Encoding.UTF8.GetString(parseDatas, parseStart, temp - 1);
                databaseNames.Add(databaseName);
                parseStart += temp;
            }
            stream.Flush();
            stream.Close();
          
        }

        private void ParsePkgInfo(Stream stream)
        {

            byte[] buffer = new byte[stream.Length];
            stream.Read(buffer, 0, buffer.Length);
            string info = System.Text.Encoding.UTF8.GetString(buffer);
            stream.Flush();
            stream.Close();
        }

        private void ParseXmlSummary(Stream stream)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(stream);
            XmlElement rootNode = doc.DocumentElement;
            string version = String.Empty;
            string platform = String.Empty;
            string osversion = String.Empty;
            string dtmVersion = String.Empty;
            string pin = String.Empty;
            string hwId = String.Empty;
            string deviceType = String.Empty;
            string deviceVersion = String.Empty;
            string encType = String.Empty;
            string encVersion = String.Empty;
            string encSalt = String.Empty;
            foreach (XmlElement node in rootNode.ChildNodes)
            {
                if (OSUtils.IsWindows)
                {
                        switch (node.Name)
                        {
                            case "Version":
                                {
                                    version = node.InnerText;
                                }
                                break;
                            case "Client":
                                {
                                    platform = node.Attributes["platform"].Value;
                                    osversion = node.Attributes["osversion"].Value;
                                    dtmVersion = node.Attributes["dtmversion"].Value;
                                }
                                break;
                            case "SourceDevice":
                                {
                                    pin = node.Attributes["pin"].Value;
                                    hwId = node.Attributes["hwid"].Value;
                                    deviceType = ((XmlElement)node.FirstChild).Attributes["type"].Value;
                                    deviceVersion = ((XmlElement)node.FirstChild).Attributes["version"].Value;
                                }
                                break;
                            case "NessusOSDevice":
                                {
                                    ParseDataDetail(node);
                                }
                                break;
                            case "Encryption":
                                {
                                    isEncryption = true;
                                    encType = node.Attributes["type"].Value;
                                    encVersion = node.Attributes["version"].Value;
                                    encSalt = node.Attributes["Salt"].Value;
                                }
                                break;
                        }
                }
                else
                {
                        switch (node.Name)
                        {
                            case "Version":
                                {
                                    version = node.InnerText;
                                    break;
                                }
                            case "Platform":
                                {
                                    platform = node.InnerText;
                                    break;
                                }
                            case "Databases":
                                {
                                    ParseDataDetail(node);
                                }
                                break;
                            case "Encryption":
                                {
                                    XmlNode saltNode = node.FirstChild;
                                    if (saltNode != null)
                                    {
                                        encSalt = saltNode.InnerText;
                                        if (!String.IsNullOrEmpty(encSalt))
                                        {
                                            isEncryption = true;
                                        }
                                    }
                                }
                                break;
                        }
                }
            }
            stream.Flush();
            stream.Close();
        }

        private void ParseDataDetail(XmlElement element)
        {
            DataDetails.Clear();
            if (OSUtils.IsWindows)
            {
                XmlNode databasesNode = element.FirstChild;
                foreach (XmlElement detail in databasesNode.ChildNodes)
                {
                    DataDetail dataDetail = new DataDetail();
                    dataDetail.UID = detail.Attributes["uid"].Value;
                    dataDetail.DataCount = detail.Attributes["recordcount"].Value;
                    dataDetail.Description = detail.InnerText;
                    DataDetails.Add(dataDetail);
                }
            }
            else
            {
                foreach (XmlElement detail in element.ChildNodes)
                {
                    DataDetail dataDetail = new DataDetail();
                    dataDetail.UID = String.Empty;
                    dataDetail.DataCount = detail.Attributes["count"].Value;
                    dataDetail.Description = detail.InnerText;
                    DataDetails.Add(dataDetail);
                }
            }
            
        }

        private ZipEntry GetEntryByName(string name,out int count)
        {
            string UIDName = String.Empty;
            count = 0;
            foreach (DataDetail detail in DataDetails)
            {
                if (detail.Description == name)
                {
                    UIDName = int.Parse(detail.UID) + ".dat";
                    count = int.Parse(detail.DataCount);
                    break;
                }
            }
            ZipEntry entry = null;
            UIDName = "Databases/" + UIDName;
            foreach (ZipEntry item in entrys)
            {
                if (item.Name == UIDName)
                {
                    entry = item;
                    break;
                }
            }
            return entry;
        }

        #region IFileManager Members

        public T[] WinLoadContent<T>() where T : class
        {
            List<T> list = new List<T>();
            string typeName = typeof(T).Name;
            Trace.WriteLine("Start to Parse BBB");
            switch (typeName)
            {
                case "CalllogRecord":
                    {
                        int cnt;
                        ZipEntry entry = GetEntryByName("Phone Call Logs", out cnt);
                        if (entry != null)
                        {
                            GetBackupData(bbbFile.GetInputStream(entry));
                            while (parseStart < parseDatas.Length - 1 && parseDatas.Length - parseStart - 1 > 13)
                            {
                                BaseLoadBlock<CalllogRecord> block = new LoadCallLogBlock<CalllogRecord>(databaseName);
                                parseStart = block.ParseBlock(parseDatas, parseStart);
                                if (!String.IsNullOrEmpty(block.Data.Number))
                                {
                                    list.Add(block.Data as T);
                                }
                            }
                        }

                        entry = GetEntryByName("Phone History", out cnt);
                        if (entry != null)
                        {
                            GetBackupData(bbbFile.GetInputStream(entry));
                            while (parseStart < parseDatas.Length - 1 && parseDatas.Length - parseStart - 1 > 13)
                            {
                                BaseLoadBlock<CalllogRecord> block = new LoadCallHistoryBlock<CalllogRecord>(databaseName);
                                try
                                {
                                    parseStart = block.ParseBlock(parseDatas, parseStart);
                                }
                                catch { break; }
                                if (!String.IsNullOrEmpty(block.Data.Number))
                                {
                                    list.Add(block.Data as T);
                                }
                            }
                        }
                    }
                    break;
                case "ContactRecord":
                    {
                        int cnt;
                        ZipEntry entry = GetEntryByName("Address Book - All", out cnt);
                        if (entry != null)
                        {
                            GetBackupData(bbbFile.GetInputStream(entry));
                            while (parseStart < parseDatas.Length - 1 && parseDatas.Length - parseStart - 1 > 13)
                            {
                                LoadContactBlock<InnerContactRecord> block = new LoadContactBlock<InnerContactRecord>(databaseName);
                                parseStart = block.ParseBlock(parseDatas, parseStart);
                                if (block.Data != null)
                                {
                                    List<ContactRecord.GroupPropertyRecord> propertys = new List<ContactRecord.GroupPropertyRecord>();
                                    int currId = 0;
                                    foreach (ContactGroupRecord groupRecord in block.Data.Groups)
                                    {
                                        bool exsit = false;
                                        foreach (ContactGroupRecord each in contactGroups)
                                        {
                                            if (each.Name == groupRecord.Name)
                                            {
                                                exsit = true;
                                                currId = each.Id;
                                                break;
                                            }
                                        }
                                        if (!exsit)
                                        {                                            
                                          groupRecord.Id=(++groupID);
                                            contactGroups.Add(groupRecord);
                                            currId = groupRecord.Id;
                                        }
                                        propertys.Add(new ContactRecord.GroupPropertyRecord { GroupId=currId});
                                    }
                                    block.Data.Record.Groups = propertys.ToArray();
                                    list.Add(block.Data.Record as T);
                                }
                            }

                        }
                        ((ContactGroupList)device.ContactManager.Groups).ListClear();
                         foreach (ContactGroupRecord each in contactGroups)
                            {
                                ContactGroup group = new ContactGroup(device.ContactManager as ContactManager, each);
                                device.ContactManager.Groups.Add(group);
                                group.AcceptChanges();
                            }
                        if (list.Count < cnt && !reloadingContacts)
                        {
                            reloadingContacts = true;
                            try
                            {
                                list.Clear();
                                foreach (ContactRecord each in LoadContent<ContactRecord>())
                                {
                                    list.Add(each as T);
                                }
                            }
                            finally
                            {
                                reloadingContacts = false;
                            }
                        }
                    }
                    break;
                case "ContactGroupRecord":
                    {
                        foreach (ContactGroupRecord each in contactGroups)
                        {
                            list.Add(each as T);
                        }
                    }
                    break;
                case "MsgThreadRecord":
                    {
                        IList<InnerSMSRecord> smsRecords = new List<InnerSMSRecord>();
                        int cnt;
                        ZipEntry entry = GetEntryByName("SMS Messages", out cnt);
                        if (entry != null)
                        {
                            GetBackupData(bbbFile.GetInputStream(entry));
                            while (parseStart < parseDatas.Length - 1 && parseDatas.Length - parseStart - 1 > 13)
                            {
                                BaseLoadBlock<InnerSMSRecord> block = new SMSLoadBlock<InnerSMSRecord>(databaseName);
                                parseStart = block.ParseBlock(parseDatas, parseStart);
                                if (block.Data != null&&!String.IsNullOrEmpty(block.Data.Record.Content))
                                {
                                    smsRecords.Add(block.Data);
                                }
                            }
                            if (smsRecords.Count > 0)
                            {
                                Dictionary<long, MsgThreadRecord> msgThreads = new Dictionary<long, MsgThreadRecord>();
                                Dictionary<MsgThreadRecord, List<MsgItemRecord>> msgData = new Dictionary<MsgThreadRecord, List<MsgItemRecord>>();
                                foreach (InnerSMSRecord smsRecord in smsRecords)
                                {
                                    if (msgThreads.ContainsKey(smsRecord.SessionId))
                                    {
                                        msgData[msgThreads[smsRecord.SessionId]].Add(smsRecord.Record);
                                        continue;
                                    }
                                    MsgThreadRecord thread = new MsgThreadRecord();
                                    msgThreads.Add(smsRecord.SessionId, thread);
                                    msgData.Add(thread, new List<MsgItemRecord> { smsRecord.Record });
                                }
                                int currMsgId = 1;
                                try
                                {
                                    foreach (var item in msgData)
                                    {
                                        List<string> numList = new List<string>();
                                        List<MsgItemRecord> msgList = new List<MsgItemRecord>();

                                        foreach (MsgItemRecord msgItem in item.Value)
                                        {
                                            if (!String.IsNullOrEmpty(msgItem.Number))
                                            {
                                                string[] nums = msgItem.Number.Split(',');
                                                foreach (String num in nums)
                                                {
                                                    if (!numList.Contains(num))
                                                        numList.Add(num);

                                                    msgList.Add(ConstructMsgRecord(msgItem, num));
                                                }
                                            }
                                            else
                                            {
                                                string num = "BlackBerry";

                                                numList.Add(num);
                                                msgList.Add(ConstructMsgRecord(msgItem, num));
                                            }
                                        }
                                        item.Key.MessageCount = item.Value.Count;
                                        item.Key.Numbers = numList.ToArray();
                                        item.Key.Id = currMsgId++;
                                        item.Key.Items = msgList.ToArray();
                                        item.Key.AllRead = true;
                                        item.Key.UnReadCount = 0;
                                        list.Add(item.Key as T);
                                    }
                                }
                                catch (Exception e)
                                {
                                    Trace.WriteLine(e);
                                }
                            }

                        }
                    }
                    break;
                case "FileRecord":
                    {
                        int cnt;
                        ZipEntry entry = GetEntryByName("Content Store", out cnt);
                        if (entry != null)
                        {
                            GetBackupData(bbbFile.GetInputStream(entry));
                            while (parseStart < parseDatas.Length - 1 && parseDatas.Length - parseStart - 1 > 13)
                            {
                                BaseLoadBlock<FileRecord> block = new LoadPhotoBlock<FileRecord>(databaseName);
                                parseStart = block.ParseBlock(parseDatas, parseStart);
                                list.Add(block.Data as T);
                            }
                        }
                    }
                    break;
            }
            Trace.WriteLine("Parse BBB end");
            return list.ToArray();
        }
        public T[] MacLoadContent<T>() where T : class
        {
            List<T> list = new List<T>();
            // The messages of every record are gathered first and grouped into threads by their
            // session once the whole file has been read.
            IList<InnerSMSRecord> smsRecords = new List<InnerSMSRecord>();
            string typeName = typeof(T).Name;
            Trace.WriteLine("Start to Parse BBB");
            int p = parseStart;
            
            while (p < parseDatas.Length - 1 && parseDatas.Length - p - 1 > 13)
            {
                int offset = 0;
                bool effect = false;
                //read database name offset
                int dbOffset = BitConverter.ToInt16(parseDatas, p);

                offset += 2;
                if (dbOffset >= 0)
                {
                    int recordLen = BitConverter.ToInt32(parseDatas, p + offset);
                    if (recordLen < 0 || recordLen > parseDatas.Length - p - offset - 4)
                    {
                        break;
                    }
                }
                switch (typeName)
                {
                    case "CalllogRecord":
                        {
                            
                            string dbName = "Phone Call Logs";
                            string historyName = "Phone History";
                            if (dbOffset >= 0)
                            {
                                int idx = databaseNames.IndexOf(dbName);
                                int historyIdx = databaseNames.IndexOf(historyName);
                                if (idx >= 0 || historyIdx >= 0)
                                {
                                    effect = true;
                                    //Read database length
                                    int dbLen = BitConverter.ToInt32(parseDatas, p + offset);
                                    
                                    offset += 4;
                                    //Read database record
                                    byte[] dbData = new byte[offset + dbLen];
                                    Buffer.BlockCopy(parseDatas, p, dbData, 0, offset + dbLen);
                                    
                                    offset += dbLen;
                                    if (idx == dbOffset)
                                    {
                                        this.databaseName = dbName;
                                        BaseLoadBlock<CalllogRecord> block = new LoadCallLogBlock<CalllogRecord>(databaseName);
                                        block.ParseBlock(dbData, 0);
                                        if (!String.IsNullOrEmpty(block.Data.Number))
                                        {
                                            list.Add(block.Data as T);
                                        }
                                    }
                                    else if (historyIdx == dbOffset)
                                    {
                                        this.databaseName = historyName;
                                        BaseLoadBlock<CalllogRecord> block = new LoadCallHistoryBlock<CalllogRecord>(databaseName);

                                        try
                                        {
                                            block.ParseBlock(dbData, 0);
                                        }
                                        catch { }
                                        if (!String.IsNullOrEmpty(block.Data.Number))
                                        {
                                            list.Add(block.Data as T);
                                        }
                                    }

                                }
                            }
                        }
                        break;
                    case "ContactRecord":
                        {
                            string dbName = "Address Book - All";
                            int idx = databaseNames.IndexOf(dbName);
                            if (idx >= 0 && idx == dbOffset)
                            {
                                effect = true;
                                //Read database length
                                int dbLen = BitConverter.ToInt32(parseDatas, p + offset);

                                offset += 4;
                                //Read database record
                                byte[] dbData = new byte[offset + dbLen];
                                Buffer.BlockCopy(parseDatas, p, dbData, 0, offset + dbLen);

                                offset += dbLen;
                                this.databaseName=dbName;
                                LoadContactBlock<InnerContactRecord> block = new LoadContactBlock<InnerContactRecord>(databaseName);
                                block.ParseBlock(dbData, 0);
                                if (block.Data != null)
                                {
                                    List<ContactRecord.GroupPropertyRecord> propertys = new List<ContactRecord.GroupPropertyRecord>();
                                    int currId = 0;
                                    foreach (ContactGroupRecord groupRecord in block.Data.Groups)
                                    {
                                        bool exsit = false;
                                        foreach (ContactGroupRecord each in contactGroups)
                                        {
                                            if (each.Name == groupRecord.Name)
                                            {
                                                exsit = true;
                                                currId = each.Id;
                                                break;
                                            }
                                        }
                                        if (!exsit)
                                        {
                                            groupRecord.Id = ++groupID;
                                            contactGroups.Add(groupRecord);
                                            currId = groupRecord.Id;
                                        }
                                        propertys.Add(new ContactRecord.GroupPropertyRecord { GroupId = currId });
                                    }
                                    block.Data.Record.Groups = propertys.ToArray();
                                    list.Add(block.Data.Record as T);
                                }
                            }
                        }
                        break;
                    case "MsgThreadRecord":
                        {
                            string dbName = "SMS Messages";
                            int idx = databaseNames.IndexOf(dbName);
                            if (idx >= 0 && idx == dbOffset)
                            {
                                effect = true;
                                //Read database length
                                int dbLen = BitConverter.ToInt32(parseDatas, p + offset);

                                offset += 4;
                                //Read database record
                                byte[] dbData = new byte[offset + dbLen];
                                Buffer.BlockCopy(parseDatas, p, dbData, 0, offset + dbLen);

                                offset += dbLen;
                                this.databaseName = dbName;
                                BaseLoadBlock<InnerSMSRecord> block = new SMSLoadBlock<InnerSMSRecord>(databaseName);
                                block.ParseBlock(dbData, 0);
                                if (block.Data != null && !String.IsNullOrEmpty(block.Data.Record.Content))
                                {
                                    smsRecords.Add(block.Data);
                                }
                            }
                        }
                        break;
                    case "FileRecord":
                        {
                            int cnt;
                            ZipEntry entry = GetEntryByName("Content Store", out cnt);
                            if (entry != null)
                            {
                                GetBackupData(bbbFile.GetInputStream(entry));
                                while (parseStart < parseDatas.Length - 1 && parseDatas.Length - parseStart - 1 > 13)
                                {
                                    BaseLoadBlock<FileRecord> block = new LoadPhotoBlock<FileRecord>(databaseName);
                                    parseStart = block.ParseBlock(parseDatas, parseStart);
                                    list.Add(block.Data as T);
                                }
                            }
                        }
                        break;
                }
                if (!effect)
                {
                    if (dbOffset < 0)
                    {
                        offset = 6;
                    }
                    else
                    {
                        //Read database length
                        int dbLen = BitConverter.ToInt32(parseDatas, p + offset);
                        offset += dbLen + 4;
                    }
                }
               
                p += offset;
            }
            if (typeName == "MsgThreadRecord")
            {
                                if (smsRecords.Count > 0)
                                {
                                    Dictionary<long, MsgThreadRecord> msgThreads = new Dictionary<long, MsgThreadRecord>();
                                    Dictionary<MsgThreadRecord, List<MsgItemRecord>> msgData = new Dictionary<MsgThreadRecord, List<MsgItemRecord>>();
                                    foreach (InnerSMSRecord smsRecord in smsRecords)
                                    {
                                        if (msgThreads.ContainsKey(smsRecord.SessionId))
                                        {
                                            msgData[msgThreads[smsRecord.SessionId]].Add(smsRecord.Record);
                                            continue;
                                        }
                                        MsgThreadRecord thread = new MsgThreadRecord();
                                        msgThreads.Add(smsRecord.SessionId, thread);
                                        msgData.Add(thread, new List<MsgItemRecord> { smsRecord.Record });
                                    }
                                    int currMsgId = 1;
                                    try
                                    {
                                        foreach (var item in msgData)
                                        {
                                            List<string> numList = new List<string>();
                                            List<MsgItemRecord> msgList = new List<MsgItemRecord>();

                                            foreach (MsgItemRecord msgItem in item.Value)
                                            {
                                                if (!String.IsNullOrEmpty(msgItem.Number))
                                                {
                                                    string[] nums = msgItem.Number.Split(',');
                                                    foreach (String num in nums)
                                                    {
                                                        if (!numList.Contains(num))
                                                            numList.Add(num);

                                                        msgList.Add(ConstructMsgRecord(msgItem, num));
                                                    }
                                                }
                                                else
                                                {
                                                    string num = "BlackBerry";

                                                    numList.Add(num);
                                                    msgList.Add(ConstructMsgRecord(msgItem, num));
                                                }
                                            }
                                            item.Key.MessageCount = item.Value.Count;
                                            item.Key.Numbers = numList.ToArray();
                                            item.Key.Id = currMsgId++;
                                            item.Key.Items = msgList.ToArray();
                                            item.Key.AllRead = true;
                                            item.Key.UnReadCount = 0;
                                            list.Add(item.Key as T);
                                        }
                                    }
                                    catch (Exception e)
                                    {
                                        Trace.WriteLine(e);
                                    }
                                }
            }
           
            //Contact Group
            if (typeName.CompareTo("ContactRecord") == 0)
            {
                ((ContactGroupList)device.ContactManager.Groups).ListClear();
                foreach (ContactGroupRecord each in contactGroups)
                {
                    ContactGroup group = new ContactGroup(device.ContactManager as ContactManager, each);
                    device.ContactManager.Groups.Add(group);
                    group.AcceptChanges();
                }
            }
            Trace.WriteLine("Parse BBB end");
            return list.ToArray();
        }
        public T[] LoadContent<T>() where T : class
        {
            if (isEncryption || bbbFile == null)
            {
                return new T[0];
            }
            lock (SyncObj)
            {
                if (OSUtils.IsWindows)
                {
                    return WinLoadContent<T>();
                }
                return MacLoadContent<T>();
            }
        }
        
        MsgItemRecord ConstructMsgRecord(MsgItemRecord each, string num)
        {
            MsgItemRecord item = new MsgItemRecord();
            item.Time = each.Time;
            item.Number = num;
            item.SendState = each.SendState;
            item.Content = each.Content;
            item.ContactId = each.ContactId;
            item.ThreadId = each.ThreadId;
            item.SmsType = each.SmsType;
            return item;
        }

        public void Close()
        {
            if (bbbFile != null)
            {
                bbbFile.Close();
                bbbFile = null;
            }
        }

        #endregion

        #region IFileManager Members


        public bool CreateDirectory(string path)
        {
            throw new NotSupportedException();
        }

        public IAsyncTask ClearAll(SyncCompletedHandler callback, object userState)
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

        public IAsyncTask GetThumbnail(IFileConsumer storage, string path, Size resolution, SyncCompletedHandler completed, object userState)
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

        private class DevicePath : ZALRELIN.Device.IDevicePath
        {

            #region IDevicePath Members

            public string Combine(string path1, string path2)
            {
                return System.IO.Path.Combine(path1, path2);
            }

            public char DirectorySeparatorChar
            {
                get { return System.IO.Path.DirectorySeparatorChar; }
            }

            #endregion
        }

        public Stream Open(string deviceFile, FileStreamAccess access, FileOptions options)
        {
            switch (access)
            {
                case FileStreamAccess.Read:
                    return File.OpenRead(deviceFile);
                case FileStreamAccess.Write:
                    return File.Create(deviceFile);
                case FileStreamAccess.ReadWrite:
                    return File.Open(deviceFile, FileMode.Create, FileAccess.ReadWrite, FileShare.Read);
                default:
                    return null;
            }
        }

        public IDevicePath Path
        {
            get { return new DevicePath(); }
        }

        #endregion

        #region IFileManager Members


        public IAsyncTask GetFile(string deviceFile, IFileConsumer storage, SyncCompletedHandler completed, object userState)
        {

            AsyncTask task = IFileProviderHelper.CopyToAsync(new FileProvider(deviceFile), storage, completed, userState);
            task.Start();
            return task;
        }

        #endregion

        #region IFileManager Members


        public IAsyncTask PutFile(string deviceFile, IFileProvider source, SyncCompletedHandler completed, object userState)
        {
            AsyncTask task = IFileProviderHelper.CopyToAsync(source, new FileConsumer(deviceFile), completed, userState);
            task.Start();
            return task;
        }

        #endregion

        #region IFileManager Members


        public bool Rename(string ExistingFileName, string newFileName)
        {
            throw new NotSupportedException();
        }

        #endregion

        #region IFileManager Members


        public IAsyncTask Search(string path, string key, SyncCompletedHandler callback, SyncPageReadHandler pageCompleted, object userState)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
