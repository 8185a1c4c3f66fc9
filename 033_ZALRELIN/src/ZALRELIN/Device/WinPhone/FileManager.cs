/*
 * Gives the phone backup a file manager over local paths. Open and Delete work straight on the
 * local file system, while GetFile and PutFile copy through FileProvider.FromFile and
 * FileConsumer.FromFile. Each transfer builds its copy task, starts it and returns it, so the
 * caller can wait on it or rely on the completion handler. Path combining and the separator come
 * from System.IO.Path, so device paths here follow the host's rules.
 */
namespace ZALRELIN.Device.WinPhone
{
    using System.IO;
    using System.Xml.Serialization;
    using System.Diagnostics.Contracts;

    using System.IO.IsolatedStorage;
    using ZALRELIN.Device.MTP;

    internal partial class FileManager : IFileManager
    {
        private WinPhoneBackupDevice device;

        private object SyncObj = new object();

        public FileManager(WinPhoneBackupDevice device)
        {
            this.device = device;
        }

        public void Close()
        {
        }

        #region IMobileFileSystem memmbers

        /// <summary>
        /// Write and ReadWrite both create the file or truncate an existing one, so neither can
        /// edit a file in place. ReadWrite lets others open the file for reading meanwhile. An
        /// access value outside the three cases yields null rather than an exception.
        /// </summary>
        public Stream Open(string deviceFile, FileStreamAccess access, FileOptions options)
        {
            switch (access)
            {
                case FileStreamAccess.Read:
                    return File.OpenRead(deviceFile);
                case FileStreamAccess.Write:
                    return File.Create(deviceFile);
                case FileStreamAccess.ReadWrite:
                    return File.Open(deviceFile, FileMode.Create, FileAccess.ReadWrite, FileShare.Read);
                default:
                    return null;
            }
        }

        private class DevicePath : IDevicePath
        {
            public DevicePath()
            {
            }

            /// <summary>
            /// Null-tolerant combine that drops a null side: Combine(null, "a.mp3") gives "a.mp3",
            /// and two nulls give an empty string.
            /// </summary>
            public string Combine(string path1, string path2)
            {
                if (path1 != null && path2 != null)
                {
                    return System.IO.Path.Combine(path1, path2);
                }
                if (path1 != null)
                {
                    return path1;
                }
                if (path2 != null)
                {
                    return path2;
                }
                return string.Empty;
            }

            public char DirectorySeparatorChar
            {
                get { return System.IO.Path.DirectorySeparatorChar; }
            }
        }

        public IDevicePath Path
        {
            // Returns a new, stateless DevicePath on every read.
            get { return new DevicePath(); }
        }

        public IAsyncTask GetFile(string deviceFile, IFileConsumer storage, SyncCompletedHandler completed, object userState)
        {
            // The task is started here, so the caller receives one that is already running.
            AsyncTask task = FileProvider.FromFile(deviceFile).CopyToAsync(storage, completed, userState);
            task.Start();
            return task;
        }

        public IAsyncTask PutFile(string deviceFile, IFileProvider source, SyncCompletedHandler completed, object userState)
        {
            AsyncTask task = source.CopyToAsync(FileConsumer.FromFile(deviceFile), completed, userState);
            task.Start();
            return task;
        }

        /// <summary>
        /// Like Open, the path is a local one; false when there is no such file.
        /// </summary>
        public bool Delete(string path)
        {
            if (!File.Exists(path))
            {
                return false;
            }
            File.Delete(path);
            return true;
        }

        /// <summary>
        /// The files carry no thumbnails.
        /// </summary>
        public IAsyncTask GetThumbnail(IFileConsumer storage, string deviceFile, System.Drawing.Size resolution, SyncCompletedHandler completed, object userState)
        {
            throw new System.NotSupportedException();
        }

        #endregion
    }
}
