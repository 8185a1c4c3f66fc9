/*
 * Reads property-list files and note data out of an iTunes backup folder and serves backup files
 * for download. LoadPList resolves a name against the device's backup directory, parses the file
 * into an NSDictionary under a lock, then maps that dictionary onto the requested type outside the
 * lock. GetFile wraps the path in a FileProvider and starts an asynchronous copy into the caller's
 * consumer. Open reads a path straight from the local file system, and PutFile returns null with
 * no upload path.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Drawing;

namespace ZALRELIN.Device.iTunesBackup
{
    class FileManager : IFileManager
    {
        private iTunesBackupDevice device;
        /// <summary>
        /// Serializes file opening and plist parsing when several threads call LoadPList on the
        /// same manager.
        /// </summary>
        private object syncObject = new object();

        public FileManager(iTunesBackupDevice device)
        {
            this.device = device;
        }
        
        /// <summary>
        /// A null result, such as from a missing file, becomes default(T), for example null for a
        /// class or 0 for int.
        /// </summary>
        public T LoadPList<T>(string fileName)
        {
            object v = LoadPList(fileName, typeof(T));
            if (v != null)
                return (T)v;
            return default(T);
        }

        public object LoadPList(string fileName, Type typeInfo)
        {
            Serialization.NSDictionary r = null;
            lock (syncObject)
            {
                // Path.Combine returns fileName unchanged when it is already rooted, so absolute
                // names bypass the backup folder.
                FileInfo info = new FileInfo(System.IO.Path.Combine(device.BackupDiretoryInfo.FilePath, fileName));
                // A missing file leaves r null, and the method returns null instead of throwing.
                if (info.Exists)
                {
                    using (Stream s = info.OpenRead())
                    {
                        r = Serialization.NSDictionary.FromStream(s);
                    }
                }
            }
            // Only reading and parsing run under the lock; each call deserializes with its own
            // PListSerializer.
            if (r != null)
            {
                Serialization.PListSerializer serializer = new Serialization.PListSerializer();
                return serializer.Deserialize(r, typeInfo);
            }

            return null;
        }

        #region IFileManager 成员

        public IAsyncTask PutFile(string deviceFile, IFileProvider source, SyncCompletedHandler completed, object userState)
        {
            // 备份只能下载
            return null;
        }

        public IAsyncTask GetFile(string deviceFile, IFileConsumer storage, SyncCompletedHandler completed, object userState)
        {
            // The buffer size is 256*1024 = 262144 bytes. The task is started before it is
            // returned, so the caller receives a task that is already running.
            var task=IFileProviderHelper.CopyToAsync(new FileProvider(deviceFile),storage,256*1024, completed, userState);
            task.Start();
            return task;
        }

        public Stream Open(string deviceFile, FileStreamAccess mode, FileOptions options)
        {
            // deviceFile is used as a local path with FileMode.Open, so File.Open throws
            // FileNotFoundException when the file is absent.
            return File.Open(deviceFile, FileMode.Open);
        }

        public bool Delete(string path)
        {
            throw new NotImplementedException();
        }

        public bool Rename(string ExistingFileName, string newFileName)
        {
            throw new NotImplementedException();
        }

        public IAsyncTask MoveFile(string srcFileName, string destFileName, bool copy, SyncCompletedHandler completed, object userState)
        {
            throw new NotImplementedException();
        }

        public long FileSize(string path)
        {
            throw new NotImplementedException();
        }

        public bool CreateDirectory(string path)
        {
            throw new NotImplementedException();
        }

        public bool DeleteDirectory(string path, bool recursive)
        {
            throw new NotImplementedException();
        }

        public bool Exists(string path)
        {
            throw new NotImplementedException();
        }

        public IDeviceFileInfo GetFileInfo(string path)
        {
            throw new NotImplementedException();
        }

        public string GetFileMd5(string path)
        {
            throw new NotImplementedException();
        }

        public IDeviceFileInfo[] GetFiles(string path)
        {
            throw new NotImplementedException();
        }

        public IDeviceFileInfo[] GetDirectories(string path)
        {
            throw new NotImplementedException();
        }

        public IDeviceFileInfo[] GetFileAndDirectories(string path)
        {
            throw new NotImplementedException();
        }

        public bool IsDirectory(string path)
        {
            throw new NotImplementedException();
        }

        public IAsyncTask GetThumbnail(IFileConsumer storage, string path, Size resolution, SyncCompletedHandler completed, object userState)
        {
            throw new NotImplementedException();
        }

        public IAsyncTask Search(string path, string key, SyncCompletedHandler callback, SyncPageReadHandler pageCompleted, object userState)
        {
            throw new NotImplementedException();
        }

        public IDevicePath Path
        {
            get { throw new NotImplementedException(); }
        }

        #endregion
    }
}
