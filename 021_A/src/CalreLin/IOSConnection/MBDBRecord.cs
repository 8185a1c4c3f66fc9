/*
 * Holds one backup manifest entry and converts it to the archived plist form stored in
 * Manifest.db. BackupManifest fills instances from either manifest format. The Create and
 * CreateDirectory factories build new records with fixed group and fingerprint 501, Unix mode
 * 0x81A4 or 0x41ED, default protection, and a user id taken by incrementing the static UnixUser.
 * GetData and the asset Create serialize a keyed archive whose objects array is referenced by
 * position through NSUid values, so the order of entries in those arrays is part of the format.
 * NSFileTypeExtensions maps the entry type onto the VFS file type.
 */
using System;
using System.Text;
using CalreLin.Utilities;
using CalreLin.DeviceConnection;
using CalreLin.VirtualFS;

namespace CalreLin.IOSConnection
{
    public class MBDBRecord
    {
        /// <summary>
        /// Highest user id seen or handed out so far, shared by every record. Parsers raise it and
        /// each factory pre-increments it, so with 501 stored the next record gets 502.
        /// </summary>
        internal static uint UnixUser;
        internal int row_index;
        public int meta_len;
        public string full_path;
        public string dir_name;
        public string file_name;
        public string file_id;
        public string oldfile_id;
        public string link_target;
        public ushort file_mode;
        public NSFileType file_mode_type;
        public int unk1;
        public uint user_id;
        public uint group_id;
        public uint fingerprint;
        public DateTime date_modified;
        public DateTime date_created;
        public DateTime timestamp;
        public long length;
        public MBDBProtection flag1;
        public byte property_count;

        /// <summary>
        /// Cached archive bytes returned by GetData; null means they have not been built yet.
        /// </summary>
        internal byte[] file_data;
        /// <summary>
        /// Set for Manifest.db rows whose blob was ConstEmpty; GetData never builds an archive for
        /// such a record.
        /// </summary>
        internal bool fromMFR;
        public PropAttr[] prop_data;

        /// <summary>
        /// Resets file_data to ConstEmpty, so GetData returns that empty array instead of building
        /// a plist. When the file exists, size and the three dates come from it, and oldfile_id is
        /// replaced by a hash of the content only if one was already set or forceDecrypt is true;
        /// otherwise the other fields stay unchanged.
        /// </summary>
        public void Decrypt(IVFSFile iosencryption, bool forceDecrypt)
        {
            file_data = FileHelper.ConstEmpty;
            if (iosencryption.IsFile)
            {
                length = iosencryption.Length;
                timestamp = iosencryption.ChangedDate;
                date_created = iosencryption.CreatedDate;
                date_modified = iosencryption.ModifiedDate;
                if (!string.IsNullOrEmpty(oldfile_id) || forceDecrypt)
                {
                    oldfile_id = FileHelper.ComputeHash(VFSFileHelper.OpenFile(iosencryption), true);
                }
            }
        }

        public override string ToString()
        {
            // Joins domain and path with a StringTable separator; null parts become empty.
            return string.Concat(dir_name, StringTable.Get(7656), file_name);
        }

        /// <summary>
        /// Builds the archive once and caches it. Nothing is built when fromMFR is set or dir_name
        /// is empty, and null is then returned while file_data is still null.
        /// </summary>
        public byte[] GetData()
        {
            if (file_data == null)
            {
                if (!fromMFR)
                {
                    if (!string.IsNullOrEmpty(dir_name))
                    {
                        file_data = this.GetPlistNodes().ToBinary(NSPropertyListFormat.Binary);
                    }
                }
            }

            return file_data;
        }

        public NSDictionary GetPlistNodes()
        {
            // The root UID 1 points at the attribute dictionary, which is index 1 of the objects
            // array from GetMFRPlistData. Every call builds a new tree.
            NSDictionary top = new NSDictionary();
            top.Add(StringTable.Get(25740), new NSUid(1));

            NSDictionary ret = new NSDictionary();
            ret.AddString(StringTable.Get(25749), StringTable.Get(25768));
            ret.Add(StringTable.Get(25426), GetMFRPlistData());
            ret.Add(StringTable.Get(25799), top);
            ret.Add(StringTable.Get(25808), 100000);
            return ret;
        }

        /// <summary>
        /// Objects are ordered as 0 a fixed string, 1 the attribute dictionary, 2 file_name, 3 the
        /// digest data for a File or link_target for a link, then the class-info dictionary. UIDs 2
        /// and 3 in the attributes point at those positions; a directory adds no index-3 item, so
        /// its class info moves up to index 3. The attribute keys written here are the ones
        /// ReadFileAttributes reads back.
        /// </summary>
        private NSArray GetMFRPlistData()
        {
            // File is the default, so types other than Directory, including symbolic links, use
            // the file class.
            MBArchiveClass fileClass = MBArchiveClass.File;
            switch (this.file_mode_type)
            {
                case NSFileType.SymbolicLink:
                case NSFileType.File:
                    fileClass = MBArchiveClass.File;
                    break;
                case NSFileType.Directory:
                    fileClass = MBArchiveClass.Directory;
                    break;
            }
            NSUid objectType = new NSUid(3);
            NSUid ownerType = new NSUid(2);
            NSDictionary authNSObject = new NSDictionary();
            authNSObject.Add(StringTable.Get(25825), new NSUid((int)fileClass));
            authNSObject.Add(StringTable.Get(25531), (uint)CalculateValueHelper.DateToTimestamp(timestamp));
            if (this.file_mode_type == NSFileType.File)
            {
                authNSObject.Add(StringTable.Get(25838), objectType);
            }
            else if (this.file_mode_type == NSFileType.SymbolicLink)
            {
                authNSObject.Add(StringTable.Get(25851), objectType);
            }
            authNSObject.Add(StringTable.Get(25443), fingerprint);
            authNSObject.Add(StringTable.Get(25622), user_id);
            authNSObject.Add(StringTable.Get(25542), (uint)CalculateValueHelper.DateToTimestamp(date_modified));
            authNSObject.Add(StringTable.Get(25567), (uint)CalculateValueHelper.DateToTimestamp(date_created));
            authNSObject.Add(StringTable.Get(25600), file_mode);
            authNSObject.Add(StringTable.Get(25645), (int)(byte)flag1);
            authNSObject.Add(StringTable.Get(25864), ownerType);
            authNSObject.Add(StringTable.Get(25522), length);
            authNSObject.Add(StringTable.Get(25609), group_id);

            NSArray attribNSObject = new NSArray();
            attribNSObject.Add(StringTable.Get(25889));
            attribNSObject.Add(StringTable.Get(25902));
            NSDictionary fileAttributes = new NSDictionary();
            fileAttributes.Add(StringTable.Get(25919), attribNSObject);
            fileAttributes.AddString(StringTable.Get(25936), StringTable.Get(25889));

            NSArray objectsArray = new NSArray();
            objectsArray.Add(StringTable.Get(25957));
            objectsArray.Add(authNSObject);
            objectsArray.Add(file_name);
            switch (this.file_mode_type)
            {
                case NSFileType.File:
                    objectsArray.Add(DataConverter.HexToData(oldfile_id));
                    break;
                case NSFileType.SymbolicLink:
                    objectsArray.Add(link_target);
                    break;
            }
            objectsArray.Add(fileAttributes);
            return objectsArray;
        }

        /// <summary>
        /// Builds a File record for an asset: size and dates come from the asset, and the key is
        /// the BackupFileName hash of domain and path. file_data is filled immediately with the
        /// asset archive, so GetData returns it without rebuilding. user_id is assigned before the
        /// archive is written, because the archive embeds it.
        /// </summary>
        internal static MBDBRecord Create(string domainpath, string relativepath, AssetHelper.AssetInfo asset, string filepath)
        {
            MBDBRecord ret = new MBDBRecord();
            ret.full_path = BackupManifest.BackupFileName(domainpath, relativepath);
            ret.length = asset.filesize;
            ret.timestamp = asset.statusdate;
            ret.date_created = asset.createdate;
            ret.date_modified = asset.modifydate;
            ret.group_id = 501u;
            ret.fingerprint = 501u;
            ret.file_mode_type = NSFileType.File;
            ret.dir_name = domainpath;
            ret.file_name = relativepath;
            // 0x81A4 is a regular file with octal permissions 644, which MBDBToNSFileTypeConverter
            // classifies as File.
            ret.file_mode = 0x81A4;
            ret.flag1 = MBDBProtection.FileDefault;
            ret.user_id = ++UnixUser;
            ret.file_data = BplistWriter.Write(ret.GetAssetPlistNodes(asset, filepath));
            return ret;
        }

        /// <summary>
        /// Uses the same archive frame as GetPlistNodes, but the objects come from
        /// GetAssetPlistData.
        /// </summary>
        private NSDictionary GetAssetPlistNodes(AssetHelper.AssetInfo asset, string filepath)
        {
            NSDictionary top = new NSDictionary();
            top.Add(StringTable.Get(25740), new NSUid(1));

            NSDictionary ret = new NSDictionary();
            ret.AddString(StringTable.Get(25749), StringTable.Get(25768));
            ret.Add(StringTable.Get(25426), GetAssetPlistData(asset, filepath));
            ret.Add(StringTable.Get(25799), top);
            ret.Add(StringTable.Get(25808), 100000);
            return ret;
        }

        /// <summary>
        /// Objects are ordered as 0 a fixed string, 1 the file dictionary, 2 file_name, 3 the
        /// metadata holder, 4 the holder's class info, 5 the file class info. The file dictionary's
        /// UIDs 5, 3 and 2 and the holder's UID 4 refer to those indexes, so reordering the Add
        /// calls breaks the references.
        /// </summary>
        private NSArray GetAssetPlistData(AssetHelper.AssetInfo asset, string filepath)
        {
            NSDictionary fileObject = new NSDictionary();
            fileObject.Add(StringTable.Get(25825), new NSUid(5));
            fileObject.Add(StringTable.Get(25531), (uint)CalculateValueHelper.DateToTimestamp(timestamp));
            fileObject.Add(StringTable.Get(25968), new NSUid(3));
            fileObject.Add(StringTable.Get(25443), fingerprint);
            fileObject.Add(StringTable.Get(25622), user_id);
            fileObject.Add(StringTable.Get(25542), (uint)CalculateValueHelper.DateToTimestamp(date_modified));
            fileObject.Add(StringTable.Get(25567), (uint)CalculateValueHelper.DateToTimestamp(date_created));
            fileObject.Add(StringTable.Get(25600), file_mode);
            fileObject.Add(StringTable.Get(25645), (int)(byte)flag1);
            fileObject.Add(StringTable.Get(25864), new NSUid(2));
            fileObject.Add(StringTable.Get(25522), length);
            fileObject.Add(StringTable.Get(25609), group_id);

            NSArray dictClasses = new NSArray();
            dictClasses.Add(StringTable.Get(26005));
            dictClasses.Add(StringTable.Get(26032));
            dictClasses.Add(StringTable.Get(25902));
            NSDictionary dictClassInfo = new NSDictionary();
            dictClassInfo.Add(StringTable.Get(25919), dictClasses);
            dictClassInfo.AddString(StringTable.Get(25936), StringTable.Get(26005));

            NSArray fileClasses = new NSArray();
            fileClasses.Add(StringTable.Get(25889));
            fileClasses.Add(StringTable.Get(25902));
            NSDictionary fileClassInfo = new NSDictionary();
            fileClassInfo.Add(StringTable.Get(25919), fileClasses);
            fileClassInfo.AddString(StringTable.Get(25936), StringTable.Get(25889));

            NSArray objectsArray = new NSArray();
            objectsArray.Add(StringTable.Get(25957));
            objectsArray.Add(fileObject);
            objectsArray.Add(file_name);
            objectsArray.Add(this.GetAssetDataObject(asset, filepath));
            objectsArray.Add(dictClassInfo);
            objectsArray.Add(fileClassInfo);
            return objectsArray;
        }

        private NSDictionary GetAssetDataObject(AssetHelper.AssetInfo asset, string filepath)
        {
            NSDictionary ret = new NSDictionary();
            ret.Add(StringTable.Get(25825), new NSUid(4));
            ret.Add(StringTable.Get(25458), GetAssetMetadata(asset, filepath));
            return ret;
        }

        /// <summary>
        /// Collects asset fields into a dictionary that is serialized as a separate binary plist
        /// and stored as data. The asset type and a zero are written as two-byte values and the
        /// UUID as bytes. The file path, original name and location are added only when present,
        /// and the two dates are themselves serialized NSValue plists.
        /// </summary>
        private byte[] GetAssetMetadata(AssetHelper.AssetInfo asset, string filepath)
        {
            NSDictionary meta = new NSDictionary();
            meta.Add(StringTable.Get(24436), BinaryHelper.ToBytes((ushort)asset.assetype));
            meta.Add(StringTable.Get(24491), BinaryHelper.ToBytes((ushort)0));
            meta.Add(StringTable.Get(24556), GuidHelper.ToBytes(AssetHelper.GetUuid(asset.uid)));
            if (!string.IsNullOrEmpty(filepath))
            {
                meta.Add(StringTable.Get(24601), Encoding.UTF8.GetBytes(filepath));
            }
            if (!string.IsNullOrEmpty(asset.originfilename))
            {
                meta.Add(StringTable.Get(24664), Encoding.UTF8.GetBytes(asset.originfilename));
            }
            meta.Add(StringTable.Get(24733), BplistWriter.Serialize(new NSValue(asset.adddate)));
            meta.Add(StringTable.Get(24788), BplistWriter.Serialize(new NSValue(asset.statusdate)));
            meta.Add(StringTable.Get(24861), (ushort)asset.trashed);
            if (asset.locationdata != null)
            {
                meta.Add(StringTable.Get(24912), asset.locationdata);
            }
            return BplistWriter.Write(meta);
        }

        /// <summary>
        /// Decrypt runs first, so length and dates come from the given file and file_data ends as
        /// ConstEmpty. An empty fileid falls back to BackupFileName.
        /// </summary>
        public static MBDBRecord Create(IVFSFile file, string fileid, string domainpath, string relativepath, bool forceDecrypt)
        {
            MBDBRecord ret = new MBDBRecord();
            ret.Decrypt(file, forceDecrypt);
            if (string.IsNullOrEmpty(fileid))
            {
                fileid = BackupManifest.BackupFileName(domainpath, relativepath);
            }
            ret.full_path = fileid;
            ret.group_id = 501u;
            ret.fingerprint = 501u;
            ret.file_mode_type = NSFileType.File;
            ret.dir_name = domainpath;
            ret.file_name = relativepath;
            ret.file_mode = 0x81A4;
            ret.flag1 = MBDBProtection.FileDefault;
            ret.user_id = ++UnixUser;
            return ret;
        }

        public static MBDBRecord Create(string domainpath, string relativepath, DateTime created, DateTime modified, DateTime changed, ulong size, MBDBProtection protection, int reserved)
        {
            MBDBRecord ret = new MBDBRecord();
            // size is cast to long, so values above long.MaxValue become negative.
            ret.length = (long)size;
            ret.timestamp = changed;
            ret.date_created = created;
            ret.date_modified = modified;
            ret.full_path = BackupManifest.BackupFileName(domainpath, relativepath);
            ret.group_id = 501u;
            ret.fingerprint = 501u;
            ret.file_mode_type = NSFileType.File;
            ret.dir_name = domainpath;
            ret.file_name = relativepath;
            ret.file_mode = 0x81A4;
            ret.flag1 = MBDBProtection.FileDefault;
            ret.user_id = ++UnixUser;
            return ret;
        }

        /// <summary>
        /// A null dir stamps all three dates with the same local DateTime.Now. 0x41ED is a
        /// directory with octal permissions 755, and length is 0.
        /// </summary>
        public static MBDBRecord CreateDirectory(IVFSDirectory dir, string fileid, string domainpath, string relativepath)
        {
            MBDBRecord ret = new MBDBRecord();
            ret.length = 0L;
            if (dir != null)
            {
                ret.timestamp = dir.ChangedDate;
                ret.date_created = dir.CreatedDate;
                ret.date_modified = dir.ModifiedDate;
            }
            else
            {
                DateTime now = DateTime.Now;
                ret.date_modified = now;
                ret.date_created = now;
                ret.timestamp = now;
            }
            if (string.IsNullOrEmpty(fileid))
            {
                fileid = BackupManifest.BackupFileName(domainpath, relativepath);
            }
            ret.full_path = fileid;
            ret.group_id = 501u;
            ret.fingerprint = 501u;
            ret.file_mode_type = NSFileType.Directory;
            ret.dir_name = domainpath;
            ret.file_name = relativepath;
            ret.file_mode = 0x41ED;
            ret.flag1 = MBDBProtection.DirectoryDefault;
            ret.user_id = ++UnixUser;
            return ret;
        }

        /// <summary>
        /// One extended property from an mbdb record; either field may be null when its length
        /// prefix was 0xFFFF.
        /// </summary>
        public struct PropAttr
        {
            public string name;
            public byte[] data;
        }
    }

    public static class NSFileTypeExtensions
    {
        /// <summary>
        /// Any value other than File, Directory and SymbolicLink maps to Unknown.
        /// </summary>
        public static VFSFileType ToVFSFileType(this NSFileType filetype)
        {
            VFSFileType ret;
            switch (filetype)
            {
                case NSFileType.File:
                    ret = VFSFileType.File;
                    break;
                case NSFileType.Directory:
                    ret = VFSFileType.Directory;
                    break;
                case NSFileType.SymbolicLink:
                    ret = VFSFileType.SymbolicLink;
                    break;
                default:
                    ret = VFSFileType.Unknown;
                    break;
            }
            return ret;
        }
    }
}
