/*
 * Represents one path on the device and caches its stat data. Name, extension and MIME type come
 * from the path string alone at construction. Every other property first calls InfoNeed, which on
 * first use runs one GetFileInfoInternal query and parses the returned dictionary; Refresh repeats
 * the query. AFCFileService.GetItemInfo passes in a dictionary it already holds through the
 * internal LoadInfo overload, so those objects start loaded. Exists and Delete skip the cache and
 * ask the service each time. LastWriteTime is the only time setter that also writes to the device.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using ZALRELIN.Common;
using ZALRELIN.Device.IOS.Protocols.ATCCommands;
using ZALRELIN.Serialization;

namespace ZALRELIN.Device.IOS.Protocols
{
    public partial class AFCFileSystemInfo : IFileSystemInfo, IFileSystemInfoLength, IFileSystemInfoExists, IFileSystemInfoName, IFileSystemInfoTime
    {
        public AFCFileSystemInfo(AFCFileService service, string path)
        {
            this.service = service;
            this.path = path;
            this.name = UnixPath.GetFileName(path);
            this.extension = UnixPath.GetExtensionWithoutDot(path);
            this.mimeType = MimeTypes.MimeTypeByExtension(this.extension);
        }

        public string Name
        {
            get { return name; }
        }

        public string FullName
        {
            get { return path; }
        }

        public string Extension
        {
            get { return extension; }
        }

        public string MimeType
        {
            get { return mimeType; }
        }

        /// <summary>
        /// The setter changes only the cached value and does not mark the info loaded. A read
        /// before any load therefore fetches from the device and replaces the assigned value when
        /// st_birthtime is present.
        /// </summary>
        public DateTime CreationTime
        {
            get
            {
                InfoNeed();
                return createTime;
            }

            set
            {
                createTime = value;
            }
        }

        public DateTime LastWriteTime
        {
            get
            {
                InfoNeed();
                return modifyTime;
            }

            // Updates the cache and also sends the time to the device as nanoseconds since 1970.
            set
            {
                modifyTime = value;
                service.SetFileModifyTime(path, value);
            }
        }

        public DateTime LastAccessTime
        {
            get
            {
                InfoNeed();
                return accessTime;
            }

            // Local only, with the same load rule as the CreationTime setter.
            set
            {
                accessTime = value;
            }
        }

        /// <summary>
        /// Always reports Device and Offline, adding Directory only for folders; the setter
        /// discards its value.
        /// </summary>
        public FileAttributes Attributes
        {
            get
            {
                InfoNeed();
                FileAttributes attr = FileAttributes.Device | FileAttributes.Offline;
                if (fileType == AFCFileType.Folder)
                {
                    attr |= FileAttributes.Directory;
                }

                return attr;
            }

            set { }
        }

        public bool IsVirtual
        {
            get
            {
                return true;
            }
        }

        public AFCFileType Type
        {
            get
            {
                InfoNeed();
                return fileType;
            }
        }

        public string LinkTarget
        {
            get
            {
                InfoNeed();
                return linkTarget;
            }
        }

        /// <summary>
        /// The flags are tested in the order Folder, File, Link, so a type with more than one of
        /// those bits maps to the first. A failed query leaves the zero type, which gives Other.
        /// </summary>
        public FileSystemType FileType
        {
            get
            {
                InfoNeed();
                if ((fileType & AFCFileType.Folder) == AFCFileType.Folder)
                {
                    return FileSystemType.Directory;
                }
                else if ((fileType & AFCFileType.File) == AFCFileType.File)
                {
                    return FileSystemType.File;
                }
                else if ((fileType & AFCFileType.Link) == AFCFileType.Link)
                {
                    return FileSystemType.SymbolicLink;
                }
                else
                {
                    return FileSystemType.Other;
                }
            }
        }

        public IFileSystemPathUtils PathUtils
        {
            get
            {
                return UnixPathUtilsBase.Instance;
            }
        }

        /// <summary>
        /// Asks the device on every read, using FileExists with its single reconnect retry.
        /// </summary>
        public bool Exists
        {
            get
            {
                return service.FileExists(path);
            }
        }

        public void Refresh()
        {
            LoadInfo();
        }

        /// <summary>
        /// Removes the path through DeleteFile whatever its type; the outcome is not reported to
        /// the caller.
        /// </summary>
        public void Delete()
        {
            service.DeleteFile(path);
        }

        public long Length
        {
            get
            {
                InfoNeed();
                return length;
            }
        }

        public bool IsReadOnly
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Marks the object loaded even when the query fails, so a missing path is not queried
        /// again on every property read. Its fields keep their defaults, such as length 0, and on
        /// Refresh a failed query keeps the values loaded earlier.
        /// </summary>
        private void LoadInfo()
        {
            NSDictionary dictInfo;
            if (service.GetFileInfoInternal(path, out dictInfo))
            {
                LoadInfo(dictInfo);
            }

            loaded = true;
        }

        /// <summary>
        /// Parses st_size as an integer, st_ifmt through the shared name table, and the three times
        /// as nanoseconds since 1970. An absent key leaves its field unchanged. long.Parse throws
        /// on a non-numeric st_size, while the times use TryParse and are skipped when unreadable.
        /// </summary>
        internal void LoadInfo(NSDictionary dictInfo)
        {
            if (dictInfo != null)
            {
                loaded = true;
                string strLength = dictInfo.TryGetValue("st_size", string.Empty);
                if (!string.IsNullOrEmpty(strLength))
                {
                    length = long.Parse(strLength, System.Globalization.CultureInfo.InvariantCulture);
                }
                string strType = dictInfo.TryGetValue("st_ifmt", string.Empty);
                if (!string.IsNullOrEmpty(strType))
                {
                    if (null == fileTypeIndexes)
                    {
                        fileTypeIndexes = new Dictionary<string, int>(8)
                        {
                            { "S_IFDIR", 0 },
                            { "S_IFREG", 1 },
                            { "S_IFBLK", 2 },
                            { "S_IFCHR", 3 },
                            { "S_IFIFO", 4 },
                            { "S_IFLNK", 5 },
                            { "S_IFMT", 6 },
                            { "S_IFSOCK", 7 }
                        }
                        ;
                    }
                    {
                        if (fileTypeIndexes.TryGetValue(strType, out int type))
                        {
                            switch (type)
                            {
                                case 0:
                                    fileType = AFCFileType.Folder;
                                    break;
                                case 1:
                                    fileType = AFCFileType.File;
                                    break;
                                case 2:
                                    fileType = AFCFileType.BlockDevice;
                                    break;
                                case 3:
                                    fileType = AFCFileType.CharDevice;
                                    break;
                                case 4:
                                    fileType = AFCFileType.FIFO;
                                    break;
                                case 5:
                                    fileType = AFCFileType.Link;
                                    // LinkTarget is read from the dictionary only for links.
                                    linkTarget = dictInfo.TryGetValue("LinkTarget", string.Empty);
                                    break;
                                case 6:
                                    fileType = AFCFileType.FileMask;
                                    break;
                                case 7:
                                    fileType = AFCFileType.Socket;
                                    break;
                            }
                        }
                    }
                }

                string memTime = dictInfo.TryGetValue("st_birthtime", string.Empty);
                long longTime;
                if (long.TryParse(memTime, NumberStyles.Integer, CultureInfo.InvariantCulture, out longTime))
                {
                    // Nanoseconds to seconds: 1500000000 becomes 1.5 before DateTimeFrom1970
                    // converts it.
                    double time = longTime / 1000000000.0;
                    createTime = DateTimeUtils.DateTimeFrom1970(time);

                }
                memTime = dictInfo.TryGetValue("st_mtime", string.Empty);
                if (long.TryParse(memTime, NumberStyles.Integer, CultureInfo.InvariantCulture, out longTime))
                {
                    double time = longTime / 1000000000.0;
                    modifyTime = DateTimeUtils.DateTimeFrom1970(time);
                }
                memTime = dictInfo.TryGetValue("st_atime", string.Empty);
                if (long.TryParse(memTime, NumberStyles.Integer, CultureInfo.InvariantCulture, out longTime))
                {
                    double time = longTime / 1000000000.0;
                    accessTime = DateTimeUtils.DateTimeFrom1970(time);
                }
                // Non-links, and links without a target, report their own path as LinkTarget.
                if (string.IsNullOrEmpty(linkTarget))
                {
                    linkTarget = this.path;
                }
            }
        }

        /// <summary>
        /// Loads once; after that only Refresh queries the device again.
        /// </summary>
        private void InfoNeed()
        {
            if (!loaded)
            {
                LoadInfo();
            }
        }

        protected AFCFileService service;
        protected string path;
        private AFCFileType fileType;

        private string name;
        private string extension;
        private string linkTarget;
        private string mimeType;
        private long length;
        private DateTime createTime;
        private DateTime modifyTime;
        private DateTime accessTime;
        private bool loaded = false;
        /// <summary>
        /// A static table filled on first use, separate from the identical table in AFCFileService.
        /// </summary>
        private static Dictionary<string, int> fileTypeIndexes;
    }
}
