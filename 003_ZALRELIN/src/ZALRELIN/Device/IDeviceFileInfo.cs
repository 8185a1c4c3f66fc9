using System;

namespace ZALRELIN.Device
{
    public interface IDeviceFileInfo
    {
        string Name { get; }
        string Path { get; }
        long Length { get; }
        DateTime CreationTime { get; }
        DateTime LastWriteTime { get; }
        FileAttribute FileAttributes { get; }
        bool IsFolder { get; }
    }
}
