using System;
using System.IO;
using System.Threading;

namespace ZALRELIN.Common
{
    /// <summary>
    /// File operations that try again when a file is still held.
    /// </summary>
    public static class FileUtils
    {
        /// <summary>
        /// Deletes the file if it is there (a read-only file too); a failed try is repeated after a
        /// second, up to retryCount more times. True when the file is gone.
        /// </summary>
        public static bool SafeDeleteFile(string path, int retryCount)
        {
            for (int i = 0; ; i++)
            {
                try
                {
                    if (File.Exists(path))
                    {
                        File.SetAttributes(path, FileAttributes.Normal);
                        File.Delete(path);
                    }
                    return true;
                }
                catch (Exception ex)
                {
                    if (i >= retryCount)
                    {
                        Loger.WriteLine("Delete " + path + " Error: ", ex);
                        return false;
                    }
                }
                Thread.Sleep(1000);
            }
        }
    }
}
