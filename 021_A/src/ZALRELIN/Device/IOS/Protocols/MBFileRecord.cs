/*
 * Loads an iOS backup manifest into a dictionary of MBFileRecord objects keyed by file key, and
 * builds new records that can be written back. MbdbFileParser reads either the SQLite Manifest.db,
 * whose Files table carries an NSKeyedArchiver property list per row, or the binary Manifest.mbdb,
 * whose fixed and length-prefixed fields are read in sequence. MBFileRecord holds one entry's
 * metadata and rebuilds its archived property list on demand. Parsed and created records share the
 * static MBFileRecord.maxinode counter, so records created after a manifest has been parsed get
 * inode numbers above every inode read so far.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using ZALRELIN.Common;
using ZALRELIN.Common.Data;
using ZALRELIN.Common.Primitives;
using ZALRELIN.Serialization;


namespace ZALRELIN.Device.IOS.Protocols
{
    /// <summary>
    /// Parsing runs entirely in the constructors, so a finished instance only exposes the Files
    /// dictionary and the highest inode seen.
    /// </summary>
    public class MbdbFileParser
    {
        /// <summary>
        /// The two manifest names also pick the parse path: GetManifestFileInfo and both
        /// constructors branch on them.
        /// </summary>
        public const string ManifestmbdbFileName = "Manifest.mbdb";
        public const string ManifestdbFileName = "Manifest.db";

        /// <summary>
        /// The source provider is null when the path constructor takes the Manifest.db branch or
        /// matches neither name.
        /// </summary>
        private IFileProvider source;
        private Dictionary<string, MBFileRecord> files;
        /// <summary>
        /// Set only by ReadMBDB and used only while its stream is open.
        /// </summary>
        private BEBinaryReader reader;

        /// <summary>
        /// Any name other than Manifest.db, compared case-insensitively, goes to the MBDB reader,
        /// which throws if the content lacks the expected header.
        /// </summary>
        public MbdbFileParser(IFileProvider source)
        {
            this.source = source;
            this.files = new Dictionary<string, MBFileRecord>();
            if (string.Equals(source.Name, ManifestdbFileName, StringComparison.OrdinalIgnoreCase))
            {
                ReadDB(source);
            }
            else
            {
                ReadMBDB(source);
            }
        }

        /// <summary>
        /// Matches by substring, so any path containing either name is accepted; a path containing
        /// neither leaves Files empty without an error.
        /// </summary>
        public MbdbFileParser(string manifestPath)
        {
            this.files = new Dictionary<string, MBFileRecord>();
            if (manifestPath.Contains(ManifestdbFileName))
            {
                ReadDB(manifestPath);
            }
            else if (manifestPath.Contains(ManifestmbdbFileName))
            {
                source = new FileProvider(manifestPath);
                ReadMBDB(source);
            }
        }

        /// <summary>
        /// With forCreate set, both manifest files are deleted first and the one that fits the
        /// device is returned, even though it does not exist yet. Otherwise Manifest.db is
        /// preferred, Manifest.mbdb is used if it exists, and on a version 9 device a missing .mbdb
        /// is still returned. Example: no files on a version 12 device returns the missing
        /// Manifest.db.
        /// </summary>
        public static IMutableFileInfo GetManifestFileInfo(AMDevice device, IMutableDirectoryInfo dirInfo, bool forCreate)
        {
            IMutableFileInfo file;
            string fileName;
            if (forCreate)
            {
                dirInfo.DeleteFile(ManifestdbFileName);
                dirInfo.DeleteFile(ManifestmbdbFileName);
                // Devices at major version 10 or higher get the SQLite manifest; older ones get
                // the .mbdb format.
                if (device.Info.ProductVersion.Major >= 10)
                {
                    fileName = ManifestdbFileName;
                }
                else
                {
                    fileName = ManifestmbdbFileName;
                }
                file = dirInfo.GetFile(fileName);
            }
            else
            {
                fileName = ManifestdbFileName;
                file = dirInfo.GetFile(fileName);
                if (!file.Exists)
                {
                    fileName = ManifestmbdbFileName;
                    var mbdbFile = dirInfo.GetFile(fileName);
                    if (mbdbFile.Exists)
                    {
                        file = mbdbFile;
                    }
                    else if (device.Info.ProductVersion.Major < 10)
                    {
                        file = mbdbFile;
                    }
                }
            }
            return file;
        }

        /// <summary>
        /// The SQLite helper opens a file by path, so a virtual or non-file source is first copied
        /// to a temp file, read from there, and then deleted.
        /// </summary>
        private void ReadDB(IFileProvider source)
        {
            var fileSys = source as IFileSystemInfo;
            if (fileSys != null && !fileSys.IsVirtual)
            {
                ReadDB(fileSys.FullName);
            }
            else
            {
                var localfile = new MutableFileInfo(Path.GetTempFileName());
                source.CopyTo(localfile, true);
                ReadDB(localfile.FullName);
                localfile.SafeDelete();
            }
        }

        /// <summary>
        /// Errors while querying or reading rows are logged, not thrown. The records added before
        /// the failure stay in Files, and the database is closed in every case.
        /// </summary>
        private void ReadDB(string manifestPath)
        {
            SqliteHelper db = null;
            if (File.Exists(manifestPath))
            {
                try
                {
                    db = new SqliteHelper(manifestPath);
                    // The aliases rename the Files columns to the names the row readers below use.
                    // The flags column is cast straight to MbdbFileType.
                    string sql = "select fileID as key, domain, relativePath as path, flags as filetype, file as properties from Files";
                    var dt = db.ExecuteDataTable(sql);
                    if (dt != null)
                    {
                        // The index counts from 1 and advances for every row, including rows that
                        // are not stored, so it gives each row's position in the result set.
                        int index = 1;
                        foreach (DataRow row in dt.Rows)
                        {
                            var mbFileRecord = new MBFileRecord { 
                                index = index,
                                Key = row.SafeGetStr("key", null),
                                Domain = row.SafeGetStr("domain", null),
                                Path = row.SafeGetStr("path", null),
                                FileType = (MbdbFileType)row.SafeGetInt("filetype"),
                                properties = row.SafeGetBuffer("properties")
                            };
                            // Remembers that the row had no property blob, so GetProperties will
                            // not later build one for this record.
                            mbFileRecord.propertiesIsNull = mbFileRecord.properties == null;
                            ParseFileProperties(mbFileRecord, mbFileRecord.Path, mbFileRecord.FileType, mbFileRecord.properties);
                            // Rows without a fileID or domain are parsed but left out. A repeated
                            // key makes Add throw, which ends the read through the catch below.
                            if (!string.IsNullOrEmpty(mbFileRecord.Key) && !string.IsNullOrEmpty(mbFileRecord.Domain))
                            {
                                files.Add(mbFileRecord.Key, mbFileRecord);
                            }
                            index++;
                        }
                    }
                }
                catch (Exception exp)
                {
                    Loger.WriteLine("ReadManifestDB failed: " + exp, LogLevel.Error);
                }
                finally
                {
                    if (db != null)
                        db.Close();
                }
            }
            else
            {
                Loger.WriteLine(manifestPath + " not exist", LogLevel.Error);
            }
        }

        /// <summary>
        /// Decodes the archived property list and searches its $objects array. The dictionary that
        /// has GroupID supplies the attributes. For File records with a path, a 20-byte value,
        /// either wrapped under NS.data or stored directly as bytes, becomes DataHash, and a later
        /// match replaces an earlier one. Parse errors are logged and leave the record with
        /// whatever was set before.
        /// </summary>
        private void ParseFileProperties(MBFileRecord record, string filePath, MbdbFileType type, byte[] byfile)
        {
            try
            {
                if (byfile != null && byfile.Length > 0)
                {
                    var dic = NSDictionary.FromData(byfile, NSPropertyListFormat.Binary);
                    if (dic != null)
                    {
                        // Only the keyed-archiver object table is examined; a plist without
                        // $objects leaves the record's attributes at their defaults.
                        var values = dic.TryGetValue<NSArray>("$objects", null);
                        if (values != null)
                        {
                            foreach (var value in values)
                            {
                                var childValue = value as NSDictionary;
                                if (childValue != null && childValue.ContainsKey("GroupID"))
                                {
                                    ParsePropertiesDic(record, childValue);
                                }
                                else if (type == MbdbFileType.File && !string.IsNullOrEmpty(filePath))
                                {
                                    if (childValue != null && childValue.ContainsKey("NS.data"))
                                    {
                                        // The one-byte default fails the length check, so a
                                        // missing or empty NS.data never sets the hash.
                                        var sharefile = childValue.TryGetValue("NS.data", new byte[1]);
                                        if (sharefile != null && sharefile.Length == 20)
                                        {
                                            record.DataHash = sharefile.ToHexString(true);
                                        }
                                    }
                                    else
                                    {
                                        var valuebyte = value as byte[];
                                        if (valuebyte != null && valuebyte.Length == 20)
                                        {
                                            record.DataHash = valuebyte.ToHexString(true);
                                        }
                                    }
                                }

                            }
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                Loger.WriteLine("SetMBFileRecord failed: ", exp);
            }
        }

        /// <summary>
        /// Missing keys default to 0, so absent timestamps become the epoch base and absent IDs
        /// become zero. The numeric values are narrowed by plain casts to the record's field
        /// widths.
        /// </summary>
        private void ParsePropertiesDic(MBFileRecord record, NSDictionary dic)
        {
            if (dic != null)
            {
                record.FileLength = dic.TryGetValue("Size", 0L);
                record.TimeCreated = DateTimeUtils.DateTimeFromEpoch(dic.TryGetValue("Birth", 0L));
                record.TimeModified = DateTimeUtils.DateTimeFromEpoch(dic.TryGetValue("LastModified", 0L));
                // The archive's LastStatusChange value is stored in TimeAccess, and GetPropObjects
                // writes TimeAccess back under the same key.
                record.TimeAccess = DateTimeUtils.DateTimeFromEpoch(dic.TryGetValue("LastStatusChange", 0L));
                record.GroupId = (uint)dic.TryGetValue("GroupID", 0);
                record.Mode = (ushort)dic.TryGetValue("Mode", 0);
                record.UserId = (uint)dic.TryGetValue("UserID", 0);
                record.inode = (uint)dic.TryGetValue("InodeNumber", 0);
                record.ProtectionClass = (MbdbProtectionClass)(byte)dic.TryGetValue("ProtectionClass", 0);
                // Raises the shared inode ceiling so that later CreateFile and CreateDir calls do
                // not reuse an inode that is already in the manifest.
                if (record.inode > MBFileRecord.maxinode)
                {
                    MBFileRecord.maxinode = record.inode;
                }
            }
        }

        /// <summary>
        /// The file is a six-byte header followed by records until end of stream. Each record holds
        /// five length-prefixed fields, a 40-byte fixed block, and PropertyCount name/value pairs.
        /// The reader and the direct stream reads share one position, so the read order below must
        /// match the layout exactly.
        /// </summary>
        private void ReadMBDB(IFileProvider source)
        {

            byte[] buf = new byte[6];
            byte[] propertyBuf = new byte[26];
            StringBuilder sb = new StringBuilder(40);
            byte[] buffer24 = new byte[40];
            using (Stream stream = source.OpenRead(FileOptions.SequentialScan))
            {
                reader = new BEBinaryReader(stream, new UTF8Encoding(false));
                stream.Read(buf, 0, 6);
                // The first six bytes must equal this exact signature; any other header aborts
                // with an exception before any record is read.
                if (BitConverter.ToString(buf, 0) != "6D-62-64-62-05-00")
                {
                    throw new Exception("bad .mbdb file");
                }
                int index = 0;
                while (stream.Position < stream.Length)
                {
                    MBFileRecord record = new MBFileRecord();
                    record.Recordlen = 0;
                    int len = 0;
                    record.Domain = getS(reader, out len); //0
                    record.Path = getS(reader, out len); //1
                    record.LinkTarget = getS(reader, out len);//2
                    record.DataHash = getD(reader, out len);//3
                    record.alwaysNull = getD(reader, out len);//4
                    // Layout of the 40-byte block in big-endian order: mode 2 bytes at 0, a 4-byte
                    // field at 2, inode at 6, user at 10, group at 14, three 4-byte times at 18,
                    // 22 and 26, an 8-byte length at 30, protection class at 38, and property
                    // count at 39.
                    stream.Read(buffer24, 0, 40);
                    record.Mode = BEBitConverter.ToUInt16(buffer24, 0);
                    // The file type is derived from Mode rather than stored separately; see
                    // GetBackupFileType.
                    record.FileType = GetBackupFileType(record.Mode);
                    record.alwaysZero = BEBitConverter.ToInt32(buffer24, 2);
                    record.inode = BEBitConverter.ToUInt32(buffer24, 6);
                    record.UserId = BEBitConverter.ToUInt32(buffer24, 10);
                    record.GroupId = BEBitConverter.ToUInt32(buffer24, 14);
                    // The times are whole seconds read as unsigned 32-bit values and converted
                    // through DateTimeFrom1970.
                    record.TimeModified = DateTimeUtils.DateTimeFrom1970(BEBitConverter.ToUInt32(buffer24, 18));
                    record.TimeAccess = DateTimeUtils.DateTimeFrom1970(BEBitConverter.ToUInt32(buffer24, 22));
                    record.TimeCreated = DateTimeUtils.DateTimeFrom1970(BEBitConverter.ToUInt32(buffer24, 26));
                    record.FileLength = BEBitConverter.ToInt64(buffer24, 30);
                    record.ProtectionClass = (MbdbProtectionClass)buffer24[38];
                    record.PropertyCount = buffer24[39];
                    if (record.inode > MBFileRecord.maxinode)
                    {
                        MBFileRecord.maxinode = record.inode;
                    }
                    // The count comes from a single byte, so a record has at most 255 properties.
                    record.Properties = new MBFileRecord.Property[record.PropertyCount];
                    for (int i = 0; i < record.PropertyCount; i++)
                    {
                        record.Properties[i].Name = getS(reader, out len);
                        record.Properties[i].Value = getData(reader, out len);
                    }
                    // The key is recomputed from domain and path, so it matches keys that
                    // CreateFile and CreateDir produce for the same pair.
                    record.Key = ComputeKey(record.Domain, record.Path);
                    record.Recordlen = len;
                    // The indexer assignment replaces an earlier record with the same key, unlike
                    // the Add used for Manifest.db.
                    files[record.Key] = record;
                    index++;
                }
            }
        }

        /// <summary>
        /// Classifies by numeric range. Example: 0x81A4 falls in 0x8000–0x8FFF and gives File,
        /// 0xA1FF gives Symlink, and any value outside both ranges, such as 0x41ED, gives Folder.
        /// </summary>
        private static MbdbFileType GetBackupFileType(ushort mode)
        {
            MbdbFileType type = MbdbFileType.Folder;
            if (mode >= 0x8000 && mode < 0x9000)
            {
                type = MbdbFileType.File;
            }
            else if (mode >= 0xA000 && mode < 0xB000)
            {
                type = MbdbFileType.Symlink;
            }
            return type;
        }

        public Dictionary<string, MBFileRecord> Files
        {
            get { return files; }
        }

        /// <summary>
        /// Reads a big-endian 16-bit length and that many UTF-8 bytes. A length of 0xFFFF means
        /// null with no bytes following. nLen reports the bytes consumed: 2 plus the length, or 2
        /// for null.
        /// </summary>
        string getS(BEBinaryReader reader, out int nLen)
        {
            nLen = 0;
            int len = reader.ReadUInt16();
            nLen += 2;
            if (len == 0xFFFF)
                return null;
            byte[] buf = new byte[len];
            reader.Read(buf, 0, len);
            nLen += len;

            string str = Encoding.UTF8.GetString(buf, 0, len);
            string temp = String.Empty;
            // Normalize with no argument uses form C. If the string cannot be normalized, it is
            // returned unchanged instead of failing the whole parse.
            try
            {
                temp = str.Normalize();
            }
            catch
            {
                temp = str;
            }

            return temp;
        }

        /// <summary>
        /// Uses the same length-prefix rule as getS but returns the raw bytes without decoding
        /// them.
        /// </summary>
        static byte[] getData(BEBinaryReader reader, out int nLen)
        {
            nLen = 0;
            byte[] abuf = null;
            int len = reader.ReadUInt16();
            nLen += 2;
            if (len == 0xFFFF)
                return null;
            nLen += len;
            abuf = new byte[len];
            reader.Read(abuf, 0, len);
            return abuf;
        }

        /// <summary>
        /// Returns the field as text only when every byte is printable ASCII (0x20 to 0x7F).
        /// Otherwise it returns the hex form of all the bytes. Example: bytes 61 62 return "ab",
        /// while a single 0x00 byte forces hex. A zero-length field returns an empty string.
        /// </summary>
        static string getD(BEBinaryReader reader, out int nLen)
        {
            nLen = 0;
            int len = reader.ReadUInt16();
            nLen += 2;
            if (len == 0xFFFF)
                return null;
            byte[] buf = new byte[len];
            reader.Read(buf, 0, len);
            nLen += len;
            int i = 0;
            for (i = 0; i < len; i++)
            {
                if (buf[i] < 0x20 || buf[i] >= 0x80)
                    break;
            }
            if (i == len)
            {
                return Encoding.UTF8.GetString(buf, 0, len);
            }
            else
            {
                return buf.ToHexString(0, len, true);
            }
        }

        /// <summary>
        /// Reads the static counter, so the value covers every manifest parsed and every record
        /// created in the process, not only this instance.
        /// </summary>
        public uint MaxNodeId
        {
            get { return MBFileRecord.maxinode; }
        }

        /// <summary>
        /// The key is the SHA-1 of the UTF-8 text domain + "-" + path. Example: domain "D" with
        /// path "p" hashes the string "D-p".
        /// </summary>
        public static string ComputeKey(string domain, string path)
        {
            return HashHelper.ComputeSHA1(domain + "-" + path, Encoding.UTF8, false);
        }


    }

    /// <summary>
    /// Holds one manifest entry. Records read from Manifest.db also keep the original archived
    /// property blob, and for a new record that blob is rebuilt from these fields when needed.
    /// </summary>
    public class MBFileRecord
    {
        public struct Property
        {
            public string Name;
            public byte[] Value;
        }

        /// <summary>
        /// Shared by all records and parsers. Parsing raises it to the highest inode seen, and each
        /// Create method pre-increments it to get a fresh inode.
        /// </summary>
        internal static uint maxinode = 0;

        internal int index;
        public int Recordlen;
        public string Key;
        public string Domain;
        public string Path;
        public string LinkTarget;
        /// <summary>
        /// Holds hex text when set by UpdateFileInfo or by parsing a Manifest.db blob. From a .mbdb
        /// file it can also be plain text, see getD.
        /// </summary>
        public string DataHash; // hex
        public string alwaysNull;
        public ushort Mode;
        public MbdbFileType FileType;
        public int alwaysZero;
        public uint inode;
        public uint UserId;
        public uint GroupId;
        public DateTime TimeModified;
        public DateTime TimeAccess;
        public DateTime TimeCreated;
        public long FileLength;
        public MbdbProtectionClass ProtectionClass;
        public byte PropertyCount;
        /// <summary>
        /// Cached binary plist for Manifest.db. It is filled from the database row or by
        /// GetProperties, and cleared by UpdateFileInfo so stale metadata is not reused.
        /// </summary>
        internal byte[] properties;
        /// <summary>
        /// True only for Manifest.db rows whose properties column was null; it stops GetProperties
        /// from inventing a blob for them.
        /// </summary>
        internal bool propertiesIsNull;
        public Property[] Properties;

        /// <summary>
        /// Copies size and times from the file on disk. The hash is recomputed when the record
        /// already had one or when needHash is set, so a record with no hash stays without one
        /// unless asked. If the file does not exist, only the cached properties are dropped.
        /// </summary>
        public void UpdateFileInfo(IFileInfo fileInfo, bool needHash)
        {
            this.properties = null;
            if (fileInfo.Exists)
            {
                this.FileLength = fileInfo.Length;
                this.TimeCreated = fileInfo.CreationTime;
                this.TimeAccess = fileInfo.LastAccessTime;
                this.TimeModified = fileInfo.LastWriteTime;
                if (!string.IsNullOrEmpty(this.DataHash) || needHash)
                {
                    this.DataHash = fileInfo.GetProvider().ComputeSHA1(true);
                }
            }
        }

        public override string ToString()
        {
            return Domain + " " + Path;
        }

        /// <summary>
        /// Builds and caches the binary plist on first call when none is cached. A record with no
        /// domain, or one whose database row had a null blob, returns null.
        /// </summary>
        public byte[] GetProperties()
        {
            if (this.properties == null && !this.propertiesIsNull && !string.IsNullOrEmpty(Domain))
            {
                this.properties = GetPropertiesDict().GetBytes(NSPropertyListFormat.Binary);
            }
            return this.properties;
        }

        /// <summary>
        /// Produces an NSKeyedArchiver structure whose $top root points at UID 1, the file
        /// dictionary inside $objects.
        /// </summary>
        public NSDictionary GetPropertiesDict()
        {
            var root = new NSDictionary();

            root.Add("root", new NSUID(1));
            var archiver = new NSDictionary();
            archiver.Add("$archiver", "NSKeyedArchiver");
            archiver.Add("$objects", GetPropObjects());
            archiver.Add("$top", root);
            archiver.Add("$version", 100000);
            return archiver;
        }

        /// <summary>
        /// Objects are placed at fixed positions: 0 "$null", 1 the file dictionary, 2 Path, then
        /// for files the digest bytes or for symlinks the target at 3, and the class metadata last.
        /// For the archive to resolve, the $class UID must point at that metadata entry, at index 4
        /// for files and symlinks and index 3 for folders.
        /// </summary>
        private NSArray GetPropObjects()
        {
            MbdbFileClass classId = MbdbFileClass.File;
            switch (this.FileType)
            {
                case MbdbFileType.File:
                case MbdbFileType.Symlink:
                    classId = MbdbFileClass.File;
                    break;
                case MbdbFileType.Folder:
                    classId = MbdbFileClass.Folder;
                    break;
                default:
                    break;
            }
            var classUid = new NSUID((int)classId);
            var dataUid = new NSUID(3);
            var pathUid = new NSUID(2);

            var file1 = new NSDictionary();
            file1.Add("$class", new NSUID((int)classId));
            file1.Add("Birth", (uint)DateTimeUtils.ToEpoch1970(TimeCreated));
            // Digest and Target both refer to UID 3, which is filled by the matching case in the
            // switch below. Folders get neither key.
            if (FileType == MbdbFileType.File)
            {
                file1.Add("Digest", dataUid);
            }
            else if (FileType == MbdbFileType.Symlink)
            {
                file1.Add("Target", dataUid);
            }

            file1.Add("GroupID", this.GroupId);
            file1.Add("InodeNumber", this.inode);
            file1.Add("LastModified", (uint)DateTimeUtils.ToEpoch1970(TimeModified));
            file1.Add("LastStatusChange", (uint)DateTimeUtils.ToEpoch1970(TimeAccess));
            file1.Add("Mode", Mode);
            file1.Add("ProtectionClass", (int)ProtectionClass);
            file1.Add("RelativePath", pathUid);
            file1.Add("Size", FileLength);
            file1.Add("UserID", UserId);

            var datadic = new NSArray();
            datadic.Add("MBFile");
            datadic.Add("NSObject");
            var metadata = new NSDictionary();
            metadata.Add("$classes", datadic);
            metadata.Add("$classname", "MBFile");
            // The object order must not change, because the UIDs in file1 refer to these
            // positions.
            var objects = new NSArray();
            objects.Add("$null");
            objects.Add(file1);
            objects.Add(Path);
            switch (FileType)
            {
                case MbdbFileType.File:
                    objects.Add(this.DataHash.ToBinHex());
                    break;
                case MbdbFileType.Symlink:
                    objects.Add(this.LinkTarget);
                    break;
            }
            objects.Add(metadata);
            return objects;
        }

        /// <summary>
        /// Builds a file record for a camera-roll photo with fixed owner, mode and protection class
        /// and a new inode. It fills the cached properties at once, so GetProperties returns the
        /// photo archive rather than the generic one.
        /// </summary>
        internal static MBFileRecord CreateCameraPhoto(string domain, string path, CameraDB.PhotoInfo photo, string dbRebuildUuid)
        {
            var item = new MBFileRecord
            {
                Key = MbdbFileParser.ComputeKey(domain, path),
                FileLength = photo.filesize,
                TimeCreated = photo.TimeCreated,
                TimeAccess = photo.TimeAccess,
                TimeModified = photo.TimeModified,
                UserId = 501,
                GroupId = 501,
                FileType = MbdbFileType.File,
                Domain = domain,
                Path = path,
                Mode = 33188,
                ProtectionClass = MbdbProtectionClass.AccessAfterFirstUserAuth,
                inode = ++MBFileRecord.maxinode,
            };
            // Stored with ToPlist rather than the binary GetBytes path used by GetProperties.
            item.properties = item.GetCameraRollPhotoProperties(photo, dbRebuildUuid).ToPlist();
            return item;
        }

        private NSDictionary GetCameraRollPhotoProperties(CameraDB.PhotoInfo photoInfo, string dbRebuildUuid)
        {
            var root = new NSDictionary();

            root.Add("root", new NSUID(1));
            var archiver = new NSDictionary();
            archiver.Add("$archiver", "NSKeyedArchiver");
            archiver.Add("$objects", GetCameraRollPhotoObjects(photoInfo, dbRebuildUuid));
            archiver.Add("$top", root);
            archiver.Add("$version", 100000);
            return archiver;
        }

        /// <summary>
        /// Fixed positions: 0 "$null", 1 file1, 2 Path, 3 the NS.data wrapper, 4 the NSMutableData
        /// class entry, 5 the MBFile class entry. file1 refers to 5 as its class, to 2 as its path
        /// and to 3 as its extended attributes, and the wrapper refers to 4.
        /// </summary>
        private NSArray GetCameraRollPhotoObjects(CameraDB.PhotoInfo photoInfo, string dbRebuildUuid)
        {
            var file1 = new NSDictionary();
            file1.Add("$class", new NSUID(5));
            file1.Add("Birth", (uint)DateTimeUtils.ToEpoch1970(TimeCreated));
            file1.Add("ExtendedAttributes", new NSUID(3));
            file1.Add("GroupID", this.GroupId);
            file1.Add("InodeNumber", this.inode);
            file1.Add("LastModified", (uint)DateTimeUtils.ToEpoch1970(TimeModified));
            file1.Add("LastStatusChange", (uint)DateTimeUtils.ToEpoch1970(TimeAccess));
            file1.Add("Mode", Mode);
            file1.Add("ProtectionClass", (int)ProtectionClass);
            file1.Add("RelativePath", new NSUID(2));
            file1.Add("Size", FileLength);
            file1.Add("UserID", UserId);

            var datadic = new NSArray();
            datadic.Add("NSMutableData");
            datadic.Add("NSData");
            datadic.Add("NSObject");
            var datadic2 = new NSDictionary();
            datadic2.Add("$classes", datadic);
            datadic2.Add("$classname", "NSMutableData");

            var metadic = new NSArray();
            metadic.Add("MBFile");
            metadic.Add("NSObject");
            var metadic2 = new NSDictionary();
            metadic2.Add("$classes", metadic);
            metadic2.Add("$classname", "MBFile");
            var objects = new NSArray();
            objects.Add("$null");
            objects.Add(file1);
            objects.Add(Path);
            objects.Add(GetCameraRollPhotoData(photoInfo, dbRebuildUuid));
            objects.Add(datadic2);
            objects.Add(metadic2);
            return objects;
        }

        /// <summary>
        /// Wraps the extended-attribute plist bytes as an NSMutableData object whose class entry is
        /// at index 4.
        /// </summary>
        private NSDictionary GetCameraRollPhotoData(CameraDB.PhotoInfo photoInfo, string dbRebuildUuid)
        {
            var dataDic = new NSDictionary();
            dataDic.Add("$class", new NSUID(4));
            dataDic.Add("NS.data", GetPhotoPropertyData(photoInfo, dbRebuildUuid));
            return dataDic;
        }

        /// <summary>
        /// Builds the extended attributes as a nested plist. Most values are raw byte arrays, with
        /// the asset type written as two little-endian bytes. The rebuild UUID, original filename
        /// and location are added only when present, while the trashed flag is stored as a number,
        /// not bytes.
        /// </summary>
        private byte[] GetPhotoPropertyData(CameraDB.PhotoInfo photo, string dbRebuildUuid)
        {
            var photodata = new NSDictionary();
            photodata.Add("com.apple.assetsd.assetType", LEBitConverter.GetBytes((ushort)photo.assetype));
            photodata.Add("com.apple.assetsd.avalanche.type", LEBitConverter.GetBytes((ushort)0));
            photodata.Add("com.apple.assetsd.UUID", CameraDB.GuidFrom(photo.uid).GetBytes());
            if (!string.IsNullOrEmpty(dbRebuildUuid))
                photodata.Add("com.apple.assetsd.dbRebuildUuid", Encoding.UTF8.GetBytes(dbRebuildUuid));

            if (!string.IsNullOrEmpty(photo.originfilename))
                photodata.Add("com.apple.assetsd.originalFilename", Encoding.UTF8.GetBytes(photo.originfilename));
            photodata.Add("com.apple.assetsd.addedDate", new NSPropertyList(photo.TimeAdded).ToPlist());
            photodata.Add("com.apple.assetsd.customCreationDate", new NSPropertyList(photo.TimeCreated).ToPlist());
            photodata.Add("com.apple.assetsd.trashed", (ushort)(photo.trashed));
            if (photo.locationdata != null)
                photodata.Add("com.apple.assetsd.customLocation", photo.locationdata);
            return photodata.ToPlist();
        }

        /// <summary>
        /// Builds a regular-file record from a file on disk with fixed owner, mode and protection
        /// class. When no key is given it is derived from domain and path. Example: after parsing a
        /// manifest whose highest inode is 120, the first call gets inode 121 and the next 122.
        /// </summary>
        public static MBFileRecord CreateFile(IFileInfo fileInfo, string key, string domain, string path, bool needDataHash)
        {
            var item = new MBFileRecord();
            item.UpdateFileInfo(fileInfo, needDataHash);
            if (string.IsNullOrEmpty(key))
            {
                key = MbdbFileParser.ComputeKey(domain, path);
            }
            item.Key = key;
            item.UserId = 501;
            item.GroupId = 501;
            item.FileType = MbdbFileType.File;
            item.Domain = domain;
            item.Path = path;
            // 33188 is 0x81A4, which GetBackupFileType would classify as File, matching the
            // FileType set here.
            item.Mode = 33188;
            item.ProtectionClass = MbdbProtectionClass.AccessAfterFirstUserAuth;
            item.inode = ++MBFileRecord.maxinode;
            return item;
        }

        /// <summary>
        /// Builds a file record from explicit size and times instead of a file on disk. No data
        /// hash is set and the key is always computed from domain and path.
        /// </summary>
        public static MBFileRecord CreateFile(string domain, string path,
            DateTime accessTime, DateTime modifyTime, DateTime createTime, UInt64 fileSize,
            MbdbProtectionClass protectionClass, int propertyCount)
        {
            var item = new MBFileRecord();
            {
                item.FileLength = (long)fileSize;
                item.TimeCreated = createTime;
                item.TimeAccess = accessTime;
                item.TimeModified = modifyTime;
            }

            item.Key = MbdbFileParser.ComputeKey(domain, path);
            item.UserId = 501;
            item.GroupId = 501;
            item.FileType = MbdbFileType.File;
            item.Domain = domain;
            item.Path = path;
            item.Mode = 33188;
            item.ProtectionClass = protectionClass;
            item.inode = ++MBFileRecord.maxinode;
            return item;
        }

        /// <summary>
        /// Builds a folder record. Without a directory to read, all three times take a single
        /// DateTime.Now value. Size is zero and the key falls back to the computed one when none is
        /// given.
        /// </summary>
        public static MBFileRecord CreateDir(IDirectoryInfo dirInfo, string key, string domain, string path)
        {
            var item = new MBFileRecord();
            item.FileLength = 0;
            if (dirInfo != null)
            {
                item.TimeCreated = dirInfo.CreationTime;
                item.TimeAccess = dirInfo.LastAccessTime;
                item.TimeModified = dirInfo.LastWriteTime;
            }
            else
            {
                item.TimeModified = item.TimeAccess = item.TimeCreated = DateTime.Now;
            }
            if (string.IsNullOrEmpty(key))
            {
                key = MbdbFileParser.ComputeKey(domain, path);
            }
            item.Key = key;
            item.UserId = 501;
            item.GroupId = 501;
            item.FileType = MbdbFileType.Folder;
            item.Domain = domain;
            item.Path = path;
            // 16877 is 0x41ED, below 0x8000, so GetBackupFileType would classify it as Folder.
            item.Mode = 16877;
            item.ProtectionClass = MbdbProtectionClass.Normal;
            item.inode = ++MBFileRecord.maxinode;
            return item;
        }
    }

    /// <summary>
    /// Maps manifest entry types to the general file-system type enum; any value other than the
    /// three known ones maps to Unknown.
    /// </summary>
    public static class MbdbFileTypeHelper
    {
        public static FileSystemType ToFileType(this MbdbFileType This)
        {
            FileSystemType fileSystemType;
            switch (This)
            {
                case MbdbFileType.File:
                    fileSystemType = FileSystemType.File;
                    break;
                case MbdbFileType.Folder:
                    fileSystemType = FileSystemType.Dir;
                    break;
                case MbdbFileType.Symlink:
                    fileSystemType = FileSystemType.SymbolLink;
                    break;
                default:
                    fileSystemType = FileSystemType.Unknown;
                    break;
            }
            return fileSystemType;
        }
    }
}
