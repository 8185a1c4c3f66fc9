using System.Collections.Generic;

namespace ZALRELIN.Device
{
    /// <summary>A file or directory entry on the device, saved through the device.</summary>
    public interface IDeviceFileSystemInfo : IFileSystemInfo, IMobileItemSync
    {
        string MimeType { get; }
        long Length { get; }
    }

    public interface IDeviceFileInfo2 : IDeviceFileSystemInfo
    {
    }

    public interface IDeviceDirectoryInfo : IDeviceFileSystemInfo
    {
    }

    /// <summary>The file and directory entries of a device folder.</summary>
    public interface IDeviceFileInfoList : IMobileListSync, IEnumerable<IDeviceFileSystemInfo>
    {
        int Count { get; }
        IDeviceFileSystemInfo this[int index] { get; }
        IDeviceFileInfo2 AddFile(string fullFileName);
        IDeviceDirectoryInfo AddDirectory(string fullDirectoryName);
        IDeviceFileSystemInfo Find(string path);
        bool Contains(IDeviceFileSystemInfo value);
        bool Remove(IDeviceFileSystemInfo value);
        void RemoveAt(int index);
        void Clear();
    }
}
