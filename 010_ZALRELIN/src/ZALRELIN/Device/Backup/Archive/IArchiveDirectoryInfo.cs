/*
 * Declares the directory side of an archive tree: reaching the parent and child entries, looking
 * up entries by name, listing contents by SearchOption, and creating the directory.
 */
using System.IO;

namespace ZALRELIN.Device.Backup.Archive
{
    public interface IArchiveDirectoryInfo: IArchiveFileSystemInfo
    {
        /// <summary>
        /// Returns the containing directory as the same interface, so callers can walk upward one
        /// level per call.
        /// </summary>
        IArchiveDirectoryInfo Parent { get; }
        IArchiveDirectoryInfo[] GetDirectories(SearchOption searchOption);
        IArchiveFileInfo[] GetFiles(SearchOption searchOption);
        IArchiveDirectoryInfo GetDirectoryInfo(string directoryName);
        IArchiveFileInfo GetFileInfo(string fileName);
        void Create();
    }
}
