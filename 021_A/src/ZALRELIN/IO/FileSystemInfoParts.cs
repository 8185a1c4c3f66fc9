using System;

namespace ZALRELIN
{
    // The parts of IFileSystemInfo that a caller can ask of an item alone.

    public interface IFileSystemInfoLength
    {
        long Length { get; }
    }

    public interface IFileSystemInfoExists
    {
        bool Exists { get; }
    }

    public interface IFileSystemInfoName
    {
        string Name { get; }
    }

    public interface IFileSystemInfoTime
    {
        DateTime CreationTime { get; set; }
        DateTime LastWriteTime { get; set; }
        DateTime LastAccessTime { get; set; }
    }
}
