/*
 * Loads an iOS backup manifest into a dictionary of MBDBRecord objects keyed by each entry's
 * full_path. A manifest named Manifest.db is read as an SQLite database: each row of the Files
 * table becomes a record, and its archived plist blob is parsed for attributes and a digest. Any
 * other manifest is parsed as the binary mbdb format: a header check, then records of
 * length-prefixed strings, a fixed 40-byte attribute block and optional properties, read until the
 * stream ends. Both paths raise the shared static MBDBRecord.UnixUser whenever a larger user id is
 * read, and MBDBMaxUserID reports that value.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Data;
using System.Data.SQLite;

using CalreLin.DSP;
using CalreLin.DeviceConnection;
using CalreLin.VirtualFS;
using CalreLin.Tasks;
using CalreLin.Utilities;

namespace CalreLin.IOSConnection
{
    public class BackupManifest
    {
        /// <summary>
        /// The VFSR constructor and MBDBWriteTask.VFSBack compare a name with MANIFEST_DB
        /// case-insensitively to pick the SQLite format, while the string constructor searches the
        /// path for either name.
        /// </summary>
        public const string MANIFEST_MBDB = "Manifest.mbdb";
        public const string MANIFEST_DB = "Manifest.db";

        private VFSR vfs;
        /// <summary>
        /// Parsed records keyed by full_path, which is the fileID column for Manifest.db or the
        /// BackupFileName hash for mbdb; Records exposes this same dictionary.
        /// </summary>
        private Dictionary<string, MBDBRecord> dicMBDBRecords;

        /// <summary>
        /// Big-endian reader over the mbdb stream, used for the length-prefixed strings and data;
        /// the fixed 40-byte blocks are read directly from the same stream, so every read must
        /// follow file order.
        /// </summary>
        private EndianBinaryReader mbdbReader;

        /// <summary>
        /// Chooses the parser by an exact, case-insensitive name match: Manifest.db goes to SQLite,
        /// and every other name goes to the mbdb parser, which throws if the header does not match.
        /// </summary>
        public BackupManifest(VFSR vfsrBackup)
        {
            vfs = vfsrBackup;
            dicMBDBRecords = new Dictionary<string, MBDBRecord>();
            if (string.Equals(vfsrBackup.Name, MANIFEST_DB, StringComparison.OrdinalIgnoreCase))
            {
                MetaRead(vfsrBackup);
            }
            else
            {
                MetaReadFromMbdb(vfsrBackup);
            }
        }

        /// <summary>
        /// Chooses by substring, checking Manifest.db first; a path containing neither name leaves
        /// Records empty and vfs null. Only the mbdb branch keeps a VFS, wrapping the local path in
        /// VFSL.
        /// </summary>
        public BackupManifest(string mdbpath)
        {
            dicMBDBRecords = new Dictionary<string, MBDBRecord>();
            if (mdbpath.Contains(MANIFEST_DB))
            {
                MetaRead(mdbpath);
                return;
            }
            if (mdbpath.Contains(MANIFEST_MBDB))
            {
                vfs = new VFSL(mdbpath);
                MetaReadFromMbdb(vfs);
            }
        }

        /// <summary>
        /// 判断当前IOS是否为Mbdb模式
        /// </summary>
        /// <param name="dev"></param>
        /// <param name="vfs"></param>
        /// <returns></returns>
        public static IVFS GetVFSFromIOS(IDevHelper dev, IVFSFolder vfs, bool fromOnline)
        {
            // The returned handle may not exist, so callers must test IsFile. Online, the choice
            // rests only on the device's major OS version, 10 or above meaning Manifest.db.
            // Offline, an existing Manifest.db wins, then an existing Manifest.mbdb; if neither
            // exists, a device below 10 yields the mbdb handle and any other device the db handle.
            // Example: major 12 with no files returns the Manifest.db handle.
            IVFS returnvfs = null;
            if (fromOnline)
            {
                SchemaHelper.Check(vfs, "Manifest.db");
                SchemaHelper.Check(vfs, "Manifest.mbdb");

                if (dev.IOSPackageVersion.OSVersion.Major >= 10)
                {
                    returnvfs = vfs.FileExists("Manifest.db");
                }
                else
                {
                    returnvfs = vfs.FileExists("Manifest.mbdb");
                }
            }
            else
            {
                returnvfs = vfs.FileExists("Manifest.db");
                if (!returnvfs.IsFile)
                {
                    IVFS mbdbvfs = vfs.FileExists("Manifest.mbdb");
                    if (mbdbvfs.IsFile)
                    {
                        returnvfs = mbdbvfs;
                    }
                    //10.0 以上版本备份IOS，没有生成mbdb文件
                    else if (dev.IOSPackageVersion.OSVersion.Major < 10)
                    {
                        returnvfs = mbdbvfs;
                    }
                }
            }
            return returnvfs;
        }

        /// <summary>
        /// Reads Manifest.db straight from its local copy when FileHelper has one that is not
        /// zipped. Otherwise the content is dumped to a temporary file that the string overload
        /// opens, and RestoreFile is called only after parsing has finished with it.
        /// </summary>
        private void MetaRead(VFSR vfs)
        {
            DLFile file = FileHelper.GetDLFile(vfs);
            if (file != null && !file.IsZip)
            {
                MetaRead(file.Localfile);
                return;
            }

            NamedFileStream nsmanifest = new NamedFileStream(System.IO.Path.GetTempFileName());
            FileHelper.DumpFile(vfs, nsmanifest, true);
            MetaRead(nsmanifest.Filepath);
            VFSFileHelper.RestoreFile(nsmanifest);
        }

        /// <summary>
        /// Each Files row becomes a record whose row_index counts all rows from 1, including rows
        /// that are later dropped for lacking a fileID or domain. Any exception, such as Add
        /// meeting a fileID already present, is logged and ends the loop, while the records added
        /// so far are kept. A missing file is only logged.
        /// </summary>
        private void MetaRead(string mdbpath)
        {
            //从Manifest.db读取数据备份文件
            SQLiteDB sqlitedb = VFileHelper.BackSqliteHelper;
            if (System.IO.File.Exists(mdbpath))
            {
                try
                {
                    // The initial helper value is replaced here; the finally block closes
                    // whichever instance sqlitedb holds when the try ends.
                    sqlitedb = new SQLiteDB(mdbpath);
                    string strSql = "SELECT mfr.* FROM Files mfr ";
                    DataTable tablemfr = sqlitedb.SelectSql(strSql);
                    if (tablemfr != null)
                    {
                        int row_index = 1;
                        foreach (DataRow drmfr in tablemfr.Rows)
                        {
                            DataRow rowmfr = DBHelper.GetRealDataRow(drmfr);
                            MBDBRecord record = new MBDBRecord();
                            record.row_index = row_index;
                            //根据表结构进行值解析
                            record.full_path = DataHelper.GetMFRAttributeValue(rowmfr, "fileID", StringComparer.OrdinalIgnoreCase);
                            record.dir_name = DataHelper.GetMFRAttributeValue(rowmfr, "domain", StringComparer.OrdinalIgnoreCase);
                            // dir_name is taken from the domain column and file_name from the
                            // relativePath column.
                            record.file_name = DataHelper.GetMFRAttributeValue(rowmfr, "relativePath", StringComparer.OrdinalIgnoreCase);
                            record.file_mode_type = (NSFileType)DataHelper.GetMFRAttributeValue<int>(rowmfr, StringTable.Get(25320));
                            record.file_data = DataHelper.GetMFRAttributeValue<byte[]>(rowmfr, "file");
                            // Array == compares references, so fromMFR is true only when the
                            // lookup returned the ConstEmpty instance itself.
                            record.fromMFR = record.file_data == FileHelper.ConstEmpty;
                            // Parsing the blob fills length, dates, ids and oldfile_id; a blob
                            // that fails to parse leaves those fields at their defaults, and the
                            // record is still kept.
                            ParseFileData(record, record.file_name, record.file_mode_type, record.file_data);

                            if (!string.IsNullOrEmpty(record.full_path) && !string.IsNullOrEmpty(record.dir_name))
                            {
                                dicMBDBRecords.Add(record.full_path, record);
                            }

                            row_index++;
                        }
                    }
                }
                catch (Exception ex)
                {
                    VLogger.Log(string.Concat(StringTable.Get(25358), ex), LogRank.Error);
                }
                finally
                {
                    if (sqlitedb != null)
                    {
                        sqlitedb.Close();
                    }
                }

            }
            else
            {
                VLogger.Log(string.Concat(mdbpath, StringTable.Get(25405)), LogRank.Error);
            }
        }

        /// <summary>
        /// Walks the objects array of the binary archived plist. A dictionary holding the attribute
        /// key is passed to ReadFileAttributes. For a File with a relative path, a 20-byte digest
        /// becomes oldfile_id as hex, whether it is found under a dictionary's digest key or as a
        /// bare data item. Later matches overwrite earlier ones. Any error is logged and swallowed,
        /// so the record keeps whatever was set before it.
        /// </summary>
        private void ParseFileData(MBDBRecord record, string relativepath, NSFileType filetype, byte[] filedata)
        {
            try
            {
                if (filedata != null && filedata.Length > 0)
                {
                    NSDictionary archive = NSDictionary.Parse(filedata, NSPropertyListFormat.Binary);
                    if (archive != null)
                    {
                        NSArray objects = archive.GetArray(StringTable.Get(25426), PlistDefaults.EmptyArray);
                        if (objects != null)
                        {
                            foreach (object item in objects)
                            {
                                NSDictionary dict = item as NSDictionary;
                                if (dict != null && dict.ContainsKey(StringTable.Get(25443)))
                                {
                                    ReadFileAttributes(record, dict);
                                    continue;
                                }

                                if (filetype == NSFileType.File && !string.IsNullOrEmpty(relativepath))
                                {
                                    if (dict != null && dict.ContainsKey(StringTable.Get(25458)))
                                    {
                                        // The one-byte default fails the 20-byte check, so a
                                        // missing value leaves oldfile_id unchanged; in either
                                        // case the continue skips the bare-data test for this
                                        // item.
                                        byte[] digest = dict.GetData(StringTable.Get(25458), new byte[1]);
                                        if (digest != null && digest.Length == 20)
                                        {
                                            record.oldfile_id = StringHelper.CodeToStr.ToHex(digest, true);
                                        }
                                        continue;
                                    }

                                    byte[] rawdigest = item as byte[];
                                    if (rawdigest != null && rawdigest.Length == 20)
                                    {
                                        record.oldfile_id = StringHelper.CodeToStr.ToHex(rawdigest, true);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                VLogger.Log(StringTable.Get(25473), ex);
            }
        }

        /// <summary>
        /// Copies attribute values from the archive dictionary, and any absent key reads as 0. The
        /// int values are cast to the record's unsigned and narrower types, and UnixUser is raised
        /// when this user id exceeds it.
        /// </summary>
        private void ReadFileAttributes(MBDBRecord record, NSDictionary dict)
        {
            if (dict != null)
            {
                record.length = dict.GetLong(StringTable.Get(25522), 0L);
                record.timestamp = CalculateValueHelper.LongToDate(dict.GetLong(StringTable.Get(25531), 0L));
                record.date_modified = CalculateValueHelper.LongToDate(dict.GetLong(StringTable.Get(25542), 0L));
                record.date_created = CalculateValueHelper.LongToDate(dict.GetLong(StringTable.Get(25567), 0L));
                record.fingerprint = (uint)dict.GetInt(StringTable.Get(25443), 0);
                record.file_mode = (ushort)dict.GetInt(StringTable.Get(25600), 0);
                record.group_id = (uint)dict.GetInt(StringTable.Get(25609), 0);
                record.user_id = (uint)dict.GetInt(StringTable.Get(25622), 0);
                record.flag1 = (MBDBProtection)(byte)dict.GetInt(StringTable.Get(25645), 0);
                if (record.user_id > MBDBRecord.UnixUser) MBDBRecord.UnixUser = record.user_id;
            }
        }

        /// <summary>
        /// Reads a 6-byte header, then records until the position reaches the stream length. Each
        /// record is five length-prefixed fields, a 40-byte little-endian block and property_count
        /// name/data pairs. Records are keyed by BackupFileName(dir_name, file_name), and a later
        /// record with the same key replaces the earlier one.
        /// </summary>
        private void MetaReadFromMbdb(VFSR vfs)
        {
            byte[] headbuff = new byte[6];
            byte[] mbdxbuff = new byte[40];
            using (Stream msMbdb = vfs.GetStream(FileOptions.SequentialScan))
            {
                mbdbReader = new EndianBinaryReader(msMbdb, new UTF8Encoding(false));

                msMbdb.Read(headbuff, 0, 6);
                // The header is compared as BitConverter's hyphenated hex text; any mismatch
                // aborts parsing with an exception before any record is read.
                if (BitConverter.ToString(headbuff, 0) != StringTable.Get(25676))
                {
                    throw new Exception(StringTable.Get(25711));
                }

                while (msMbdb.Position < msMbdb.Length)
                {
                    MBDBRecord rec = new MBDBRecord();
                    // mbdb records carry no row numbering, so all of them get 0.
                    rec.row_index = 0;

                    int lenbuff = 0;
                    rec.dir_name = this.ParseString(mbdbReader, out lenbuff);
                    rec.file_name = this.ParseString(mbdbReader, out lenbuff);
                    rec.file_id = this.ParseString(mbdbReader, out lenbuff);
                    // The digest and the link target use ParseOldString, which keeps printable
                    // ASCII as text and turns anything else into hex.
                    rec.oldfile_id = ParseOldString(mbdbReader, out lenbuff);
                    rec.link_target = ParseOldString(mbdbReader, out lenbuff);

                    msMbdb.Read(mbdxbuff, 0, 40);
                    // Fields are read little-endian; the 4- and 8-byte fields are read at their
                    // full width.
                    rec.file_mode = CalculateValueHelper.ConvertBytesToUshortbyLittle(mbdxbuff, 0); //获取MBDB 判断是不是目录 0X4000 目录 0X8000 文件
                    rec.file_mode_type = MBDBToNSFileTypeConverter(rec.file_mode);

                    // Block offsets: 0 mode (2 bytes), 2 unk1 (only the low 2 of the 4 bytes
                    // MBDBWriteTask writes), 6 user, 10 group, 14 fingerprint, 18/22/26
                    // modified/created/changed seconds, 30 length (8 bytes), 38 protection, 39
                    // property count, 40 bytes in all.
                    rec.unk1 = CalculateValueHelper.ConvertBytesToUshortbyLittle(mbdxbuff, 2);
                    rec.user_id = ReadUInt32Little(mbdxbuff, 6);
                    rec.group_id = ReadUInt32Little(mbdxbuff, 10);
                    rec.fingerprint = ReadUInt32Little(mbdxbuff, 14);
                    rec.date_modified = CalculateValueHelper.TimestampToDate((double)ReadUInt32Little(mbdxbuff, 18));
                    rec.date_created = CalculateValueHelper.TimestampToDate((double)ReadUInt32Little(mbdxbuff, 22));
                    rec.timestamp = CalculateValueHelper.TimestampToDate((double)ReadUInt32Little(mbdxbuff, 26));
                    rec.length = ReadInt64Little(mbdxbuff, 30);
                    rec.flag1 = (MBDBProtection)mbdxbuff[38];
                    rec.property_count = mbdxbuff[39];
                    if (rec.user_id > MBDBRecord.UnixUser) MBDBRecord.UnixUser = rec.user_id;

                    // prop_data always has exactly property_count entries, possibly zero; any name
                    // or data is null when its prefix is 0xFFFF.
                    rec.prop_data = new MBDBRecord.PropAttr[(int)rec.property_count];
                    for (int ix = 0; ix < rec.property_count; ix++)
                    {
                        rec.prop_data[ix].name = this.ParseString(mbdbReader, out lenbuff);
                        rec.prop_data[ix].data = ParseData(mbdbReader, out lenbuff);
                    }

                    rec.full_path = BackupFileName(rec.dir_name, rec.file_name);
                    // lenbuff is reset by each parse call, so meta_len is only the size of the
                    // last field read: the last property's data, or link_target when there are no
                    // properties (2 for a null target).
                    rec.meta_len = lenbuff;
                    dicMBDBRecords[rec.full_path] = rec;
                }
            }
        }

        /// <summary>
        /// Assembles four bytes low byte first. Example: 01 00 00 00 gives 1, and 00 01 00 00 gives
        /// 256.
        /// </summary>
        private static uint ReadUInt32Little(byte[] buff, int offset)
        {
            return (uint)(buff[offset] | (buff[offset + 1] << 8) | (buff[offset + 2] << 16) | (buff[offset + 3] << 24));
        }

        /// <summary>
        /// Takes the low word first, then the high word shifted by 32; the uint results zero-extend
        /// into long. Example: 00 00 00 00 01 00 00 00 gives 4294967296.
        /// </summary>
        private static long ReadInt64Little(byte[] buff, int offset)
        {
            return (long)ReadUInt32Little(buff, offset) | ((long)ReadUInt32Little(buff, offset + 4) << 32);
        }

        /// <summary>
        /// Classifies by the Unix file-type bits: 0x8000–0x8FFF is File, 0xA000–0xAFFF is
        /// SymbolicLink, and every other value is Directory, including the 0x4000 range and 0.
        /// Example: 0x81A4 gives File and 0x41ED gives Directory.
        /// </summary>
        private static NSFileType MBDBToNSFileTypeConverter(ushort fileMode)
        {
            NSFileType ret = NSFileType.Directory;
            if (fileMode >= 0x8000 && fileMode < 0x9000)
            {
                ret = NSFileType.File;
            }
            else if (fileMode >= 0xA000 && fileMode < 0xB000)
            {
                ret = NSFileType.SymbolicLink;
            }
            return ret;
        }

        /// <summary>
        /// 读取文件列表数据
        /// </summary>
        public Dictionary<string, MBDBRecord> Records
        {
            get
            {
                // Returns the internal dictionary itself, so changes made by callers change this
                // manifest's records.
                return dicMBDBRecords;
            }
        }

        /// <summary>
        /// 字符串解析分析算法
        /// </summary>
        /// <param name="reader"></param>
        /// <param name="lenbuff"></param>
        /// <returns></returns>
        private string ParseString(EndianBinaryReader reader, out int lenbuff)
        {
            // Reads a big-endian 2-byte length, then that many UTF-8 bytes, and normalizes the
            // text to FormC; if normalization throws, the raw text is returned. A length of 0xFFFF
            // means null. lenbuff reports the bytes consumed: 00 03 61 62 63 gives "abc" with
            // lenbuff 5, and 00 00 gives an empty string with lenbuff 2.
            lenbuff = 0;
            int fileFlag = reader.ReadUInt16BE();
            lenbuff = lenbuff + 2;

            if (fileFlag == 0xFFFF)
            {
                return null;
            }

            byte[] namebuff = new byte[fileFlag];
            reader.ReadBuffer(namebuff, 0, fileFlag);
            lenbuff = lenbuff + fileFlag;

            string strname = Encoding.UTF8.GetString(namebuff, 0, fileFlag);

            string returnname = string.Empty;
            try
            {
                returnname = strname.Normalize(NormalizationForm.FormC);
            }
            catch
            {
                returnname = strname;
            }
            return returnname;
        }

        /// <summary>
        /// 读取属性数据
        /// </summary>
        /// <param name="reader"></param>
        /// <param name="lenbuff"></param>
        /// <returns></returns>
        private static byte[] ParseData(EndianBinaryReader reader, out int lenbuff)
        {
            // Uses the same framing as ParseString but returns the raw bytes with no decoding;
            // 0xFFFF yields null with lenbuff 2.
            lenbuff = 0;
            byte[] retbytes;
            int fileFlag = reader.ReadUInt16BE();
            lenbuff = lenbuff + 2;

            if (fileFlag == 0xFFFF)
            {
                return null;
            }
            lenbuff = lenbuff + fileFlag;
            retbytes = new byte[fileFlag];
            reader.ReadBuffer(retbytes, 0, fileFlag);

            return retbytes;
        }

        /// <summary>
        /// 字符串解析分析算法
        /// </summary>
        /// <param name="reader"></param>
        /// <param name="lenbuff"></param>
        /// <returns></returns>
        private static string ParseOldString(EndianBinaryReader reader, out int lenbuff)
        {
            // Returns the bytes as UTF-8 text only when every byte lies in 0x20–0x7F; any control
            // or high byte makes the whole field a hex string instead. Example: 61 62 stays "ab",
            // while 00 FF becomes its hex form. A zero-length field passes the check and yields an
            // empty string.
            lenbuff = 0;
            int fileFlag = reader.ReadUInt16BE();
            lenbuff = lenbuff + 2;

            if (fileFlag == 0xFFFF)
            {
                return null;
            }

            byte[] namebuff = new byte[fileFlag];
            reader.ReadBuffer(namebuff, 0, fileFlag);
            lenbuff = lenbuff + fileFlag;

            //验证是否全部为ASCII
            int i = 0;
            for (; i < fileFlag; i++)
            {
                if (namebuff[i] < 0x20)
                {
                    break;
                }
                if (namebuff[i] >= 0x80)
                {
                    break;
                }
            }
            if (i == fileFlag)
            {
                return Encoding.UTF8.GetString(namebuff, 0, fileFlag);
            }

            return StringHelper.CodeToStr.Hex(namebuff, 0, fileFlag, true);
        }

        public uint MBDBMaxUserID
        {
            get
            {
                // Reads the static UnixUser, which is shared by every manifest and by the
                // MBDBRecord factories that increment it, so the value is not specific to this
                // instance.
                return MBDBRecord.UnixUser;
            }
        }

        public static string BackupFileName(string domainpath, string filepath)
        {
            // Hashes, through StringHelper's SHA1 over UTF-8, the domain, a fixed StringTable
            // separator and the path. The result names the file in the backup and keys mbdb
            // records. string.Concat treats a null argument as empty.
            return StringHelper.CodeToStr.Hash.SHA1(string.Concat(domainpath, StringTable.Get(2226), filepath), Encoding.UTF8, false);
        }
    }
}
