/*
 * Declares members shared by archive files and directories: name forms, settable timestamps, a
 * FileSystemType, existence, depth in the tree, and deletion.
 */
using System;
using ZALRELIN.Device.Backup.Serialization;

namespace ZALRELIN.Device.Backup.Archive
{   
    public interface IArchiveFileSystemInfo
    {
        string Name { get; }
        string FullName { get; }
        string Extension { get; }
        DateTime CreationTime { get; set; }
        DateTime LastWriteTime { get; set; }
        FileSystemType FileType { get; }

        bool Exists { get; }
        int Depth { get; }

        void Delete();
    }
}
