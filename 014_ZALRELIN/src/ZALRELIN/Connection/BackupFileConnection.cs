/*
 * Reads contacts, call logs, SMS threads and MMS records directly from a backup file instead of
 * through a connected device. The constructor opens the file with BackupFormatDescriptor and keeps
 * its file entries. It also parses a contacts XML file for per-stream record counts and a flag,
 * plus one binary database whose name table fills _streamNames. Readers pick a stream and load it
 * into the shared _buf with InitializationMessagesStream, which leaves _count just past the name
 * table. They then hand offsets to ICRead* record parsers. ReadItems2 returns nothing when
 * _isContactsExist is set or no descriptor is open; otherwise it routes to ReadItems or
 * ReadStreamItems according to DeviceOptions.IsSAMSUNG, while the file methods work on the local
 * file system.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Text;
using ZALRELIN.GNC.Task;
using ZALRELIN.Device.BlackBerry.Serialization;
using System.Xml;
using System.Diagnostics;
using System.Net;
using ZALRELIN.Device;
using ZALRELIN.Device.BlackBerry;
using ZALRELIN.Device.Files;
using ZALRELIN.Device.BlackBerry.VFS;
using ZALRELIN.Device.Messaging;

namespace ZALRELIN.Connection
{
    /// <summary>
    /// 不使用OS 而直接分析备份文件
    /// </summary>
    class BackupFileConnection : IOSConnection, IBlackBerryConnection
    {
        #region Fields
        /// <summary>
        /// 备份文件路径
        /// </summary>
        string _filePath;

        /// <summary>
        /// 读取到的总字节数
        /// </summary>
        int _count;

        /// <summary>
        /// 废i字节数组
        /// </summary>
        byte[] _buf;

        /// <summary>
        /// 文件格式
        /// </summary>
        private BackupFormatDescriptor _descriptor;

        /// <summary>
        /// Supplies Service, whose Groups list is rebuilt from _groups after contacts are read.
        /// </summary>
        private ConnectionManager _connectionManager;

        /// <summary>
        /// Last group id handed out. It is incremented before use, so the first new group name gets
        /// id 1. It is not reset, so ids stay stable across repeated contact reads on the same
        /// instance.
        /// </summary>
        private int _groupIndex;

        /// <summary>
        /// Set from the contacts XML's store_info element. It is exposed as IsSAMSUNG and, when
        /// true, makes ReadItems2 return an empty array.
        /// </summary>
        private bool _isContactsExist;

        /// <summary>
        /// Name of the last entry read from a database name table, or the stream name chosen by
        /// ReadStreamItems; passed to each ICRead* parser.
        /// </summary>
        private string _recordName = string.Empty;

        /// <summary>
        /// 备份文件中的流
        /// </summary>
        private IList<string> _streamNames = new List<string>();

        /// <summary>
        /// Per-stream entries from the os_info element. GetStreamDescription matches their
        /// Description against a stream name to get the backup file id and the declared record
        /// count.
        /// </summary>
        private IList<RecordItemCount> _allRecordCounts = new List<RecordItemCount>();

        /// <summary>
        /// 备份文件的文件节点
        /// </summary>
        private IList<BackupFileInfo> _streamFiles = new List<BackupFileInfo>();

        /// <summary>
        /// Groups seen in parsed contacts, unique by Name, in first-seen order; reused by later
        /// contact reads and returned for ContactGroupRecord.
        /// </summary>
        private List<ContactGroupRecord> _groups = new List<ContactGroupRecord>();

        /// <summary>
        /// Lock object for ReadItems2, so that only one read at a time through that entry uses the
        /// shared _buf and _count.
        /// </summary>
        private object _lock = new object();
        #endregion

        #region Constructor
        public BackupFileConnection(ConnectionManager ConnectionManager, string FilePath)
        {
            _connectionManager = ConnectionManager;
            _filePath = FilePath;

            // Parsing happens here, so the fields are populated, or left partly empty after a
            // traced failure, before any read method is called.
            InitializationStreams();
        }
        #endregion

        #region Properties
        /// <summary>
        /// Returns _isContactsExist, the flag derived from store_info, not DeviceOptions.IsSAMSUNG.
        /// </summary>
        public bool IsSAMSUNG
        {
            get { return _isContactsExist; }
        }
        #endregion

        #region Methods
        /// <summary>
        /// 读出流
        /// </summary>
        private void InitializationStreams()
        {
            // Walks the backup's file entries once, recording each entry in _streamFiles and
            // parsing the fixed-name databases up front. Any exception is only traced, so entries
            // after the failing one are not recorded. If BackupFormatDescriptor itself throws,
            // _descriptor stays null, which ReadItems2 checks.
            try
            {
                _descriptor = new BackupFormatDescriptor(_filePath);
                foreach (BackupFileInfo file in _descriptor)
                {
                    _streamFiles.Add(file);

                    // Both branches parse the contacts XML. The DeviceOptions.IsSAMSUNG branch
                    // also opens the call log database; the other opens the messaging database,
                    // whose name table and resulting _count ReadStreamItems later scans.
                    if (DeviceOptions.IsSAMSUNG)
                    {
                        if (file.FileName == "System/VNDR3.0RIM.core0.contactsDB.db")
                        {
                            using (Stream stream = _descriptor.GetStream(file))
                            {
                                InitializationContactsStream(stream);
                            }
                        }
                        else
                            if (file.FileName == "System/VNDR3.0RIM.core0.callLogsDB.db")
                            {
                                using (Stream stream = _descriptor.GetStream(file))
                                {
                                    InitializationCallLogsStream(stream);
                                }
                            }
                    }
                    else
                    {
                        if (file.FileName == "System/VNDR3.0RIM.core0.contactsDB.db")
                        {
                            using (Stream stream = _descriptor.GetStream(file))
                            {
                                InitializationContactsStream(stream);
                            }
                        }
                        else
                            if (file.FileName == "System/VNDR3.0RIM.core0.messagingDB.db")
                            {
                                using (Stream stream = _descriptor.GetStream(file))
                                {
                                    InitializationMessagesStream(stream);
                                }
                            }
                    }
                }
            }
            catch (System.Exception exc)
            {
                Trace.WriteLine(exc.Message);
            }
        }

        /// <summary>
        /// Loads a whole binary database into _buf and parses its header and name table, leaving
        /// _count at the first record. Each reader calls it before scanning, so it replaces the
        /// buffer of any earlier stream; it also closes the stream passed in. The buffer must hold
        /// at least 42 bytes for the fixed header reads.
        /// </summary>
        private void InitializationMessagesStream(Stream Stream)
        {
            // The array is sized from Stream.Length cast to int, so the stream must report its
            // length.
            _buf = new byte[Stream.Length];
            Stream.Read(_buf, 0, (int)Stream.Length);

            // Fixed header: 37 bytes of text at offset 0, one byte at 37, an offset byte at 38, a
            // two-byte record count at 39 and one byte at 41; only the count drives the parsing
            // below.
            string VNDR3_0RIM = Encoding.UTF8.GetString(_buf, 0, 37);
            string BINARY = Encoding.UTF8.GetString(_buf, 37, 1);
            byte OFFSET = _buf[38];
            // The table count is stored big-endian, hence NetworkToHostOrder; for example bytes 00
            // 03 give 3 on a little-endian host. The entry lengths below are read with
            // BitConverter alone, in host byte order.
            short NUMRECORDS = IPAddress.NetworkToHostOrder(BitConverter.ToInt16(_buf, 39));
            string TAB = Encoding.UTF8.GetString(_buf, 41, 1);

            #region Tables
            // The name table begins right after the 42-byte header. Each entry is a two-byte
            // length followed by that many bytes, the last of which is left out of the name.
            _count = 42;
            for (int i = 0; i < NUMRECORDS; i++)
            {
                // The loop stops early, keeping the names read so far, when the length field would
                // run past _buf.
                if (!IsRecordLengthValid(_count, sizeof(short)))
                    break;
                short sCount = BitConverter.ToInt16(_buf, _count); //record length = 2 bytes
                // A length below 1 also stops the loop, since it would leave a name of negative
                // size; so does a payload running past _buf.
                if (sCount < 1 || !IsRecordLengthValid(_count + 2, sCount))
                    break;
                _count += 2;
                // Example: at _count 42 a length of 8 yields a seven-byte name read from offset
                // 44, and _count then moves to 52, the start of the next entry.
                _recordName = Encoding.UTF8.GetString(_buf, _count, sCount - 1);
                // Names are appended in table order, so a name's position in _streamNames is the
                // table index that ReadStreamItems compares with each record's two-byte prefix.
                _streamNames.Add(_recordName);
                _count += sCount;
            }

            #endregion

            Stream.Flush();
            Stream.Close();
        }

        private void InitializationCallLogsStream(Stream Stream)
        {
            byte[] buf = new byte[Stream.Length];
            Stream.Read(buf, 0, (int)buf.Length);

            string content = Encoding.UTF8.GetString(buf);
            Stream.Flush();
            Stream.Close();
        }

        /// <summary>
        /// Parses the contacts XML to fill _allRecordCounts from os_info and set _isContactsExist
        /// from store_info. Under DeviceOptions.IsSAMSUNG a missing attribute on phone, home_info
        /// or store_info throws when .Value is read, which ends the parse and is traced by
        /// InitializationStreams.
        /// </summary>
        private void InitializationContactsStream(Stream Stream)
        {
            XmlDocument xDoc = new XmlDocument();
            // Load reads the whole document from the stream; malformed XML throws here.
            xDoc.Load(Stream);
            XmlElement elements = xDoc.DocumentElement;
            string version = string.Empty;
            string model = string.Empty;
            string serial = string.Empty;
            string homeUnit = string.Empty;
            string homeRoom = string.Empty;
            string certNo = string.Empty;
            string vendor = string.Empty;
            string os = string.Empty;
            string language = string.Empty;
            string storeUnit = string.Empty;
            string storeRoom = string.Empty;

            // Only direct children of the root element are visited, and they are matched by
            // element name.
            foreach (XmlElement one in elements.ChildNodes)
            {
                if (DeviceOptions.IsSAMSUNG)
                {
                    switch (one.Name)
                    {
                        case "version":
                            version = one.InnerText;
                            break;
                        case "phone":
                            {
                                model = one.Attributes["description"].Value;
                                serial = one.Attributes["serial_number"].Value;
                                homeUnit = one.Attributes["home_unit"].Value;
                            }
                            break;
                        case "home_info":
                            {
                                homeRoom = one.Attributes["home_room"].Value;
                                certNo = one.Attributes["cert_number"].Value;
                                vendor = one.FirstChild.Attributes["vendor_name"].Value;
                                os = one.FirstChild.Attributes["os_version"].Value;
                            }
                            break;
                        case "os_info":
                            InitializationOSInfo(one);
                            break;
                        case "store_info":
                            {
                                // In this layout the flag is set as soon as a store_info element
                                // exists, before its attributes are read.
                                _isContactsExist = true;

                                language = one.Attributes["vendor_name"].Value;
                                storeUnit = one.Attributes["os_version"].Value;
                                storeRoom = one.Attributes["store_unit"].Value;
                            }
                            break;
                    }
                }
                else
                {
                    switch (one.Name)
                    {
                        case "version":
                            version = one.InnerText;
                            break;
                        case "phone":
                            model = one.InnerText;
                            break;
                        case "os_info":
                            InitializationOSInfo(one);
                            break;
                        case "store_info":
                            // Here the flag needs a first child whose inner text is non-empty; an
                            // empty or childless store_info leaves it false.
                            XmlNode node = one.FirstChild;
                            if (node != null)
                            {
                                storeRoom = node.InnerText;
                                if (!string.IsNullOrEmpty(storeRoom))
                                {
                                    _isContactsExist = true;
                                }
                            }
                            break;
                    }
                }
            }

            Stream.Flush();
            Stream.Close();
        }

        /// <summary>
        /// Rebuilds _allRecordCounts from an os_info element; a later os_info element replaces the
        /// list rather than merging into it.
        /// </summary>
        private void InitializationOSInfo(XmlElement XmlElement)
        {
            _allRecordCounts.Clear();
            if (DeviceOptions.IsSAMSUNG)
            {
                // Entries sit one level deeper here, under the first child, and carry a UID and a
                // records attribute.
                XmlNode node = XmlElement.FirstChild;
                foreach (XmlElement one in node.ChildNodes)
                {
                    RecordItemCount item = new RecordItemCount();
                    item.UID = one.Attributes["UID"].Value;
                    item.DataCount = one.Attributes["records"].Value;
                    item.Description = one.InnerText;
                    _allRecordCounts.Add(item);
                }
            }
            else
            {
                // Entries are direct children with only a records_count attribute, so UID is left
                // empty.
                foreach (XmlElement one in XmlElement.ChildNodes)
                {
                    RecordItemCount item = new RecordItemCount();
                    item.UID = string.Empty;
                    item.DataCount = one.Attributes["records_count"].Value;
                    item.Description = one.InnerText;
                    _allRecordCounts.Add(item);
                }
            }
        }

        /// <summary>
        /// Resolves a logical stream name such as "Sms" to its backup file entry. The first os_info
        /// entry with that Description gives a numeric UID and a declared count, and the file named
        /// "System/" plus the UID is looked up in _streamFiles. Returns null, with RecordCount 0,
        /// when nothing matches. int.Parse throws on a UID or count that is not an integer, and
        /// that exception is not caught here.
        /// </summary>
        private BackupFileInfo GetStreamDescription(string Name, out int RecordCount)
        {
            string Stream = string.Empty;
            RecordCount = 0;
            foreach (RecordItemCount one in _allRecordCounts)
            {
                if (one.Description == Name)
                {
                    // Parsing and reformatting normalises the UID, for example "007" becomes "7",
                    // so it matches a file named System/7.
                    Stream = string.Format("{0}", int.Parse(one.UID));
                    RecordCount = int.Parse(one.DataCount);
                    break;
                }
            }

            BackupFileInfo streamDescription = null;
            // With no matching os_info entry, the search is for a file named "System/" itself.
            Stream = "System/" + Stream;
            foreach (BackupFileInfo s in _streamFiles)
            {
                if (s.FileName == Stream)
                {
                    streamDescription = s;
                    break;
                }
            }
            return streamDescription;
        }
        #region IBlackBerryConnection 成员

        /// <summary>
        /// Reads each record of type T from its own backup stream, choosing the stream and parser
        /// by the type's simple name; an unrecognised name yields an empty array. Each case reloads
        /// _buf through InitializationMessagesStream and then lets the parser advance _count record
        /// by record.
        /// </summary>
        public T[] ReadItems<T>() where T : class
        {
            List<T> items = new List<T>();
            string typeName = typeof(T).Name;
            Trace.WriteLine("开始读取流!");
            switch (typeName)
            {
                case "CalllogRecord":
                    {
                        int recordCount;
                        BackupFileInfo streamDescription = GetStreamDescription("Calllog", out recordCount);
                        if (streamDescription != null)
                        {
                            // Loading resets _count to this stream's first record and sets
                            // _recordName to its last table name, which the parser receives.
                            InitializationMessagesStream(_descriptor.GetStream(streamDescription));

                            // The loop runs while at least 15 bytes remain from _count; for
                            // example, with a 100-byte buffer it stops once _count reaches 86.
                            // Progress relies on each parser returning an offset past the record
                            // it read.
                            while (_count < _buf.Length - 1 && _buf.Length - _count - 1 > 13)
                            {
                                ICReadRecord<CalllogRecord> readRecord = new ICReadCallLogRecord<CalllogRecord>(_recordName);
                                _count = readRecord.Read(_buf, _count);
                                // Call log entries with an empty Number are dropped.
                                if (!string.IsNullOrEmpty(readRecord.Result.Number))
                                    items.Add(readRecord.Result as T);
                            }
                        }

                        // The second call log stream is parsed with the SIM reader, and entries
                        // from both streams go into one list.
                        streamDescription = GetStreamDescription("DTMFCallLog", out recordCount);
                        if (streamDescription != null)
                        {
                            InitializationMessagesStream(_descriptor.GetStream(streamDescription));
                            while (_count < _buf.Length - 1 && _buf.Length - _count - 1 > 13)
                            {
                                ICReadRecord<CalllogRecord> readRecord = new ICReadSimCallLogRecord<CalllogRecord>(_recordName);
                                // A parse failure ends this stream's loop but keeps the entries
                                // already collected.
                                try
                                {
                                    _count = readRecord.Read(_buf, _count);
                                }
                                catch
                                {
                                    break;
                                }
                                if (!string.IsNullOrEmpty(readRecord.Result.Number))
                                    items.Add(readRecord.Result as T);
                            }
                        }
                    }
                    break;
                case "ContactRecord":
                    {
                        int recordCount;
                        BackupFileInfo streamDescription = GetStreamDescription("Contact", out recordCount);
                        if (streamDescription != null)
                        {
                            InitializationMessagesStream(_descriptor.GetStream(streamDescription));
                            while (_count < _buf.Length - 1 && _buf.Length - _count - 1 > 13)
                            {
                                ICReadRecord<ContactItem> readRecord = new ICReadContactRecord<ContactItem>(_recordName);
                                _count = readRecord.Read(_buf, _count);
                                if (readRecord.Result != null)
                                {
                                    List<ContactRecord.GroupPropertyRecord> groups = new List<ContactRecord.GroupPropertyRecord>();
                                    int Id = 0;
                                    // Group names are deduplicated against _groups. For example,
                                    // contacts in "A", then "B", then "A" get ids 1, 2 and 1, and
                                    // only the first "A" object is stored.
                                    foreach (var one in readRecord.Result.Groups)
                                    {
                                        var find = false;
                                        foreach (var x in _groups)
                                        {
                                            if (x.Name == one.Name)
                                            {
                                                find = true;
                                                Id = x.Id;
                                                break;
                                            }
                                        }
                                        if (!find)
                                        {
                                            one.Id = ++_groupIndex;
                                            _groups.Add(one);

                                            Id = one.Id;
                                        }
                                        groups.Add(new ContactRecord.GroupPropertyRecord() { GroupId = Id });
                                    }
                                    // Each contact carries only group ids; the names stay in
                                    // _groups.
                                    readRecord.Result.Record.Groups = groups.ToArray();
                                    items.Add(readRecord.Result.Record as T);
                                }
                            }
                        }

                        // The service's group list is replaced with one catalog per known group,
                        // and GetAllRecord is called on each, so this runs only after all contacts
                        // are parsed.
                        _connectionManager.Service.Groups.Clear();
                        foreach (var one in _groups)
                        {
                            var group = one;
                            var catalog = new ContactCatalog(_connectionManager.Service.Contacts, group);
                            _connectionManager.Service.Groups.Add(catalog);
                            catalog.GetAllRecord();
                        }

                        // When fewer contacts are parsed than the os_info count declares, the
                        // whole list is replaced once with the result of ReadItems2. On SAMSUNG
                        // ReadItems2 calls back into this method, so the fallback is used only for
                        // the sequential layout. If recordCount is 0 because no os_info entry
                        // matched, the fallback is skipped.
                        if (items.Count < recordCount && !DeviceOptions.IsSAMSUNG)
                        {
                            items.Clear();
                            var list = this.ReadItems2<ContactRecord>();
                            for (int i = 0; i < list.Length; i++)
                            {
                                var one = list[i];
                                items.Add(one as T);
                            }
                        }
                    }
                    break;

                // Returns the groups collected by earlier contact reads, so it is empty until
                // ContactRecord has been read on this instance.
                case "ContactGroupRecord":
                    foreach (var one in _groups)
                    {
                        items.Add(one as T);
                    }
                    break;

                case "MsgRecord":
                    {
                        int recordCount;
                        IList<MMS> c = new List<MMS>();
                        BackupFileInfo streamDescription = GetStreamDescription("Sms", out recordCount);
                        if (streamDescription != null)
                        {
                            InitializationMessagesStream(_descriptor.GetStream(streamDescription));

                            while (_count < _buf.Length - 1 && _buf.Length - _count - 1 > 13)
                            {
                                ICReadRecord<MMS> readRecord = new ICReadMsgRecord<MMS>(_recordName);
                                _count = readRecord.Read(_buf, _count);
                                if (readRecord.Result != null)
                                {
                                    // Messages with empty content are skipped before threading.
                                    if (!string.IsNullOrEmpty(readRecord.Result.Item.Content))
                                    {
                                        c.Add(readRecord.Result);
                                    }
                                }
                            }

                            // Messages are grouped into threads by SessionId, one MsgThreadRecord
                            // per distinct id, keeping the order in which each thread's messages
                            // were read.
                            if (c.Count > 0)
                            {
                                Dictionary<long, MsgThreadRecord> sessions = new Dictionary<long, MsgThreadRecord>();
                                Dictionary<MsgThreadRecord, List<MsgItemRecord>> messages = new Dictionary<MsgThreadRecord, List<MsgItemRecord>>();
                                foreach (var one in c)
                                {
                                    if (sessions.ContainsKey(one.SessionId))
                                    {
                                        messages[sessions[one.SessionId]].Add(one.Item);
                                    }
                                    else
                                    {
                                        MsgThreadRecord record = new MsgThreadRecord();
                                        sessions.Add(one.SessionId, record);
                                        messages.Add(record, new List<MsgItemRecord> { one.Item });
                                    }
                                }
                                // Thread ids are assigned from 1 in the order the dictionary is
                                // enumerated.
                                int index = 1;
                                try
                                {
                                    foreach (var one in messages)
                                    {
                                        List<string> numbers = new List<string>();
                                        List<MsgItemRecord> itemRecords = new List<MsgItemRecord>();
                                        foreach (var item in one.Value)
                                        {
                                            if (!string.IsNullOrEmpty(item.Number))
                                            {
                                                // A comma-separated Number yields one item copy per
                                                // recipient. For example, "111,222" adds both
                                                // numbers to the thread and two items, while
                                                // MessageCount still counts the one source message.
                                                string[] temp = item.Number.Split(',');
                                                for (int i = 0; i < temp.Length; i++)
                                                {
                                                    string number = temp[i];
                                                    if (!numbers.Contains(number)) numbers.Add(number);
                                                    itemRecords.Add(CopyMsgItemRecord(item, number));
                                                }
                                            }
                                            else
                                            {
                                                // A message without a number is kept under the
                                                // placeholder "0".
                                                string number = "0";
                                                numbers.Add(number);
                                                itemRecords.Add(CopyMsgItemRecord(item, number));
                                            }
                                        }
                                        one.Key.MessageCount = one.Value.Count;
                                        one.Key.Numbers = numbers.ToArray();
                                        one.Key.Id = index++;
                                        one.Key.Items = itemRecords.ToArray();
                                        // Threads are reported as fully read, with no unread
                                        // count.
                                        one.Key.AllRead = true;
                                        one.Key.UnReadCount = 0;
                                        items.Add(one.Key as T);
                                    }
                                }
                                catch (Exception exc)
                                {
                                    // A failure while building threads is traced; threads added
                                    // before it remain in the result.
                                    Trace.WriteLine(exc);
                                }
                            }
                        }
                    }
                    break;

                case "MMSRecord":
                    {
                        int recordCount;
                        BackupFileInfo streamDescription = GetStreamDescription("MMS", out recordCount);
                        if (streamDescription != null)
                        {
                            InitializationMessagesStream(_descriptor.GetStream(streamDescription));

                            while (_count < _buf.Length - 1 && _buf.Length - _count - 1 > 13)
                            {
                                ICReadRecord<MMSRecord> readRecord = new ICReadMMSRecord<MMSRecord>(_recordName);
                                _count = readRecord.Read(_buf, _count);
                                items.Add(readRecord.Result as T);
                            }
                        }
                    }
                    break;
            }
            Trace.WriteLine("结束读取流!");
            return items.ToArray();
        }

        /// <summary>
        /// Makes a single pass over the database currently in _buf, from _count (the first byte
        /// after its name table) to the end, using a local offset. Each record is a two-byte table
        /// index, a four-byte length and a payload. Records whose index names the stream for T are
        /// copied out with their header and parsed from offset 0; all others are skipped.
        /// </summary>
        public T[] ReadStreamItems<T>() where T : class
        {
            List<T> items = new List<T>();
            string typeName = typeof(T).Name;
            Trace.WriteLine("开始读取流!");

            int temp;
            IList<MMS> c = new List<MMS>();
            int indexOffset = _count;
            while (indexOffset < _buf.Length - 1 && _buf.Length - indexOffset - 1 > 13)
            {
                temp = 0;
                bool isFind = false;
                // The index is compared with positions in _streamNames, which were filled when the
                // database's name table was read.
                short sa = BitConverter.ToInt16(_buf, indexOffset);
                temp += sizeof(short);
                if (typeName == "CalllogRecord")
                {
                    string calllog = "Calllog";
                    string calllogSIM = "DTMFCallLog";
                    // Unlike the contact and SMS branches, this accepts any non-negative index as
                    // long as either call log stream is listed. A record whose index
                    // matches neither stream is marked found and skipped without being parsed.
                    if (sa >= 0 && (_streamNames.IndexOf(calllog) >= 0 || _streamNames.IndexOf(calllogSIM) >= 0))
                    {
                        isFind = true;
                        // Example: index 3 and length 20 give temp 2 + 4 + 20 = 26, so the next
                        // record starts 26 bytes later.
                        int count = BitConverter.ToInt32(_buf, indexOffset + temp);
                        temp += sizeof(int);
                        if (!IsRecordLengthValid(indexOffset + temp, count))
                            break;
                        // Copying the header and payload into bs lets the parser start at offset 0
                        // with the same layout it would see in the full buffer.
                        byte[] bs = new byte[temp + count];
                        Buffer.BlockCopy(_buf, indexOffset, bs, 0, temp + count);
                        temp += count;

                        if (_streamNames.IndexOf(calllog) == sa)
                        {
                            _recordName = calllog;

                            ICReadRecord<CalllogRecord> readRecord = new ICReadCallLogRecord<CalllogRecord>(_recordName);
                            int iReadResult = readRecord.Read(bs, 0);
                            if (!string.IsNullOrEmpty(readRecord.Result.Number))
                                items.Add(readRecord.Result as T);
                        }
                        else if (_streamNames.IndexOf(calllogSIM) == sa)
                        {
                            _recordName = calllogSIM;

                            ICReadRecord<CalllogRecord> readRecord = new ICReadSimCallLogRecord<CalllogRecord>(_recordName);
                            try
                            {
                                int iReadResult = readRecord.Read(bs, 0);
                            }
                            catch
                            {
                            }
                            if (!string.IsNullOrEmpty(readRecord.Result.Number))
                                items.Add(readRecord.Result as T);
                        }
                    }
                }
                else if (typeName == "ContactRecord")
                {
                    string contact = "Contact";
                    int i = _streamNames.IndexOf(contact);
                    // A record counts only when its index equals the table position of "Contact";
                    // if that stream is absent, IndexOf returns -1 and nothing matches.
                    if (i >= 0 && i == sa)
                    {
                        isFind = true;
                        int count = BitConverter.ToInt32(_buf, indexOffset + temp);
                        temp += sizeof(int);
                        if (!IsRecordLengthValid(indexOffset + temp, count))
                            break;
                        byte[] bs = new byte[temp + count];
                        Buffer.BlockCopy(_buf, indexOffset, bs, 0, temp + count);
                        temp += count;

                        _recordName = contact;

                        ICReadRecord<ContactItem> readRecord = new ICReadContactRecord<ContactItem>(_recordName);
                        int iReadResult = readRecord.Read(bs, 0);

                        if (readRecord.Result != null)
                        {
                            List<ContactRecord.GroupPropertyRecord> groups = new List<ContactRecord.GroupPropertyRecord>();
                            int id = 0;
                            foreach (var one in readRecord.Result.Groups)
                            {
                                var find = false;
                                foreach (var j in _groups)
                                {
                                    if (j.Name == one.Name)
                                    {
                                        find = true;
                                        id = j.Id;
                                        break;
                                    }
                                }

                                if (!find)
                                {
                                    one.Id = ++_groupIndex;
                                    _groups.Add(one);
                                    id = one.Id;
                                }

                                groups.Add(new ContactRecord.GroupPropertyRecord() { GroupId = id });
                            }
                            readRecord.Result.Record.Groups = groups.ToArray();
                            items.Add(readRecord.Result.Record as T);
                        }
                    }
                }
                else if (typeName == "MsgRecord")
                {
                    string msg = "Sms";
                    int i = _streamNames.IndexOf(msg);

                    if (i >= 0 && i == sa)
                    {
                        isFind = true;
                        int count = BitConverter.ToInt32(_buf, indexOffset + temp);
                        temp += sizeof(int);
                        if (!IsRecordLengthValid(indexOffset + temp, count))
                            break;
                        byte[] bs = new byte[temp + count];
                        Buffer.BlockCopy(_buf, indexOffset, bs, 0, temp + count);
                        temp += count;

                        _recordName = msg;

                        // Messages are collected across the whole scan and grouped into threads
                        // after it.
                        ICReadRecord<MMS> readRecord = new ICReadMsgRecord<MMS>(_recordName);
                        int iReadResult = readRecord.Read(bs, 0);
                        if (readRecord.Result != null)
                        {
                            if (!string.IsNullOrEmpty(readRecord.Result.Item.Content))
                            {
                                c.Add(readRecord.Result);
                            }
                        }
                    }
                }
                else if (typeName == "MMSRecord")
                {
                    // This branch reads the MMS stream in full through GetStreamDescription, as
                    // ReadItems does, which replaces _buf, _count and _recordName.
                    int recordCount = 0;
                    BackupFileInfo streamDescription = GetStreamDescription("MMS", out recordCount);
                    if (streamDescription != null)
                    {
                        InitializationMessagesStream(_descriptor.GetStream(streamDescription));

                        while (_count < _buf.Length - 1 && _buf.Length - _count - 1 > 13)
                        {
                            ICReadRecord<MMSRecord> readRecord = new ICReadMMSRecord<MMSRecord>(_recordName);
                            _count = readRecord.Read(_buf, _count);
                            items.Add(readRecord.Result as T);
                        }
                    }
                }

                // Records not taken by any branch are skipped by their declared length; a length
                // that runs past the buffer ends the scan.
                if (!isFind)
                {
                    if (sa < 0)
                    {
                        // A negative index is skipped as a bare six-byte header with no payload.
                        temp = sizeof(int) + sizeof(short);
                    }
                    else
                    {
                        int count = BitConverter.ToInt32(_buf, indexOffset + temp);
                        if (!IsRecordLengthValid(indexOffset + temp + sizeof(int), count))
                            break;
                        temp += sizeof(int) + count;
                    }
                }
                indexOffset += temp;
            }

            // Threading after the scan works as in the MsgRecord case of ReadItems, so messages
            // from anywhere in the scan join their session's thread.
            if (c.Count > 0)
            {
                Dictionary<long, MsgThreadRecord> sessions = new Dictionary<long, MsgThreadRecord>();
                Dictionary<MsgThreadRecord, List<MsgItemRecord>> messages = new Dictionary<MsgThreadRecord, List<MsgItemRecord>>();
                foreach (var one in c)
                {
                    if (sessions.ContainsKey(one.SessionId))
                    {
                        messages[sessions[one.SessionId]].Add(one.Item);
                    }
                    else
                    {
                        MsgThreadRecord record = new MsgThreadRecord();
                        sessions.Add(one.SessionId, record);
                        messages.Add(record, new List<MsgItemRecord> { one.Item });
                    }
                }
                int index = 1;
                try
                {
                    foreach (var one in messages)
                    {
                        List<string> numbers = new List<string>();
                        List<MsgItemRecord> itemRecords = new List<MsgItemRecord>();
                        foreach (var item in one.Value)
                        {
                            if (!string.IsNullOrEmpty(item.Number))
                            {
                                string[] temp1 = item.Number.Split(',');
                                for (int i1 = 0; i1 < temp1.Length; i1++)
                                {
                                    string number = temp1[i1];
                                    if (!numbers.Contains(number)) numbers.Add(number);
                                    itemRecords.Add(CopyMsgItemRecord(item, number));
                                }
                            }
                            else
                            {
                                string number = "0";
                                numbers.Add(number);
                                itemRecords.Add(CopyMsgItemRecord(item, number));
                            }
                        }
                        one.Key.MessageCount = one.Value.Count;
                        one.Key.Numbers = numbers.ToArray();
                        one.Key.Id = index++;
                        one.Key.Items = itemRecords.ToArray();
                        one.Key.AllRead = true;
                        one.Key.UnReadCount = 0;
                        items.Add(one.Key as T);
                    }
                }
                catch (Exception exc)
                {
                    Trace.WriteLine(exc);
                }
            }

            // Contact reads rebuild the service's group catalogs from _groups, as ReadItems does.
            if (typeName.CompareTo("ContactRecord") == 0)
            {
                _connectionManager.Service.Groups.Clear();
                foreach (var one in _groups)
                {
                    var catalog = new ContactCatalog(_connectionManager.Service.Contacts, one);
                    _connectionManager.Service.Groups.Add(catalog);
                    catalog.GetAllRecord();
                }
            }
            Trace.WriteLine("结束读取流!");
            return items.ToArray();
        }

        /// <summary>
        /// Returns an empty array when the contacts XML set _isContactsExist, or when no descriptor
        /// is open because the open failed or Close was called. Otherwise it runs one read at a
        /// time under _lock.
        /// </summary>
        public T[] ReadItems2<T>() where T : class
        {
            if (_isContactsExist || _descriptor == null)
            {
                return new T[0];
            }
            lock (_lock)
            {
                if (DeviceOptions.IsSAMSUNG)
                {
                    // The DeviceOptions.IsSAMSUNG layout reads each type from its own stream; the
                    // other layout scans the database held in _buf, which after construction is
                    // the messaging database.
                    return ReadItems<T>();
                }
                return ReadStreamItems<T>();
            }
        }

        /// <summary>
        /// Copies only these seven properties, with Number replaced, so each recipient of a
        /// multi-number message gets its own item.
        /// </summary>
        private MsgItemRecord CopyMsgItemRecord(MsgItemRecord One, string Number)
        {
            MsgItemRecord record = new MsgItemRecord();
            record.Time = One.Time;
            record.Number = Number;
            record.SendState = One.SendState;
            record.Content = One.Content;
            record.ContactId = One.ContactId;
            record.ThreadId = One.ThreadId;
            record.SmsType = One.SmsType;
            return record;
        }

        /// <summary>
        /// True when the range of Count bytes starting at Offset lies inside _buf. The check
        /// subtracts instead of adding, so it cannot overflow: Offset 10 with Count int.MaxValue is
        /// rejected rather than wrapping. An empty range at the very end is accepted.
        /// </summary>
        private bool IsRecordLengthValid(int Offset, int Count)
        {
            return Offset >= 0 && Count >= 0 && Offset <= _buf.Length && Count <= _buf.Length - Offset;
        }

        #endregion
        /// <summary>
        /// 释放资源
        /// </summary>
        public void Close()
        {
            // Nulling the descriptor makes a second Close a no-op and makes ReadItems2 return
            // empty arrays afterwards.
            if (_descriptor != null)
            {
                _descriptor.Close();
                _descriptor = null;
            }
        }

        #region IBlackBerryConnection 成员

        /// <summary>
        /// Works on the local file system, not on entries inside the backup. Read opens an existing
        /// file and Create creates or truncates one. Write also creates or truncates, but opens the
        /// file read-write with read sharing. Any other mode returns null.
        /// </summary>
        public Stream OpenFile(string File, VFSFileMode Mode, FileOptions Options)
        {
            switch (Mode)
            {
                case VFSFileMode.Read:
                    return System.IO.File.OpenRead(File);
                case VFSFileMode.Create:
                    return System.IO.File.Create(File);
                case VFSFileMode.Write:
                    return System.IO.File.Open(File, FileMode.Create, FileAccess.ReadWrite, FileShare.Read);
                default:
                    return null;
            }
        }

        /// <summary>
        /// A new PCPath is returned on each access; it joins paths with the host's directory
        /// separator.
        /// </summary>
        public ZALRELIN.Device.Files.BlackBerry.VFS.IPath VFSPath
        {
            get { return new PCPath(); }
        }

        private class PCPath : ZALRELIN.Device.Files.BlackBerry.VFS.IPath
        {
            public string Combine(string Path1, string Path2)
            {
                return System.IO.Path.Combine(Path1, Path2);
            }

            public char VFSPathSeparatorChar
            {
                get { return System.IO.Path.DirectorySeparatorChar; }
            }
        }

        /// <summary>
        /// Wraps the local path as the action's source and starts the transfer with Push before
        /// returning the action as the task.
        /// </summary>
        public ISyncTask PushFile(string Source, IFileActionTarget Target, SyncCompletedHandler SyncCompletedHandler, object UserState)
        {
            FileAction action = new FileAction(new PCFileActionSource(Source), Target, SyncCompletedHandler, UserState);
            action.Push();
            return action;
        }

        /// <summary>
        /// The local path is the target here, but the action is started with Push as well, the same
        /// call PushFile makes.
        /// </summary>
        public ISyncTask PullFile(IFileActionSource Source, string Target, SyncCompletedHandler SyncCompletedHandler, object UserState)
        {
            FileAction action = new FileAction(Source, new PCFileActionTarget(Target), SyncCompletedHandler, UserState);
            bool T = action.Push();
            return action;
        }
        #endregion

        #endregion
    }
}
