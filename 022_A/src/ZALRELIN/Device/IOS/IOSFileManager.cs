using System;
using System.IO;

namespace ZALRELIN.Device.IOS
{
    /// <summary>
    /// File reads from a base device's file system.
    /// </summary>
    internal static class IOSFileManager
    {
        /// <summary>
        /// Copies the device file at path into storage, on a pool thread.
        /// </summary>
        public static IAsyncTask GetFile(IFileSystem fileSystem, string path, IFileConsumer storage, SyncCompletedHandler completed, object userState)
        {
            AsyncTask task = AsyncTask.NewTask(path, t =>
            {
                using (Stream source = fileSystem.Open(path, OpenMode.ReadOnly))
                using (Stream dest = storage.Create(FileOptions.None))
                {
                    source.CopyTo(dest);
                }
                return true;
            }, completed, userState);
            task.Start();
            return task;
        }
    }
}
