/*
 * Declares an archive file entry with its length, its containing directory, a read stream, and
 * creation that either returns a stream or takes one.
 */
using System.IO;

namespace ZALRELIN.Device.Backup.Archive
{
    public interface IArchiveFileInfo: IArchiveFileSystemInfo
    {
        long Length { get; }
        string DirectoryName { get; }
        IArchiveDirectoryInfo Directory { get; }
        Stream OpenRead();
        Stream Create();
        void Create(Stream stream);
    }
}
