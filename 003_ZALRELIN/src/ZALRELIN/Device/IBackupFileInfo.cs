/*
 * Exposes a file's metadata, its owning device, and an operation that deletes it.
 */
using System;

namespace ZALRELIN.Device
{
    public interface IBackupFileInfo
    {
        DateTime CreationTime { get; }
        bool IsEncryption { get; }
        string Name { get; }
        string FilePath { get; }
        void Delete();
        IMobileDevice Device { get; }
    }
}
