/*
 * Serves the parts of the file-manager interface that a backup folder on this computer can
 * support: reading property-list files from the backup directory, and copying a file into a
 * consumer's storage. LoadPList resolves a name against the backup's FilePath, parses the file
 * under a lock, then deserializes it, returning null or default when the file is absent. GetFile
 * hands off to CopyFile, which fills the storage on a pool thread and returns the running task.
 * Every other public member besides the constructor throws NotSupportedException, so callers must
 * not reach them through this device.
 */
using System;
using System.IO;
using System.Drawing;
using ZALRELIN.Serialization;

namespace ZALRELIN.Device.iTunesBackupDevice
{
	class FileManager : IFileManager
    {
        iTunesBackupDevice device;
        /// <summary>
        /// Serializes access to the backup files in LoadPList; only the open-and-parse step is held
        /// under it.
        /// </summary>
        object syncObject = new object();

		public FileManager(iTunesBackupDevice device)
        {
            this.device = device;
        }

        /// <summary>
        /// A backup has no device path object, so reading this throws.
        /// </summary>
        public IDevicePath Path
        {
            get { throw new NotSupportedException(); }
        }

        /// <summary>
        /// Generic wrapper: a null result, meaning a missing file, becomes default(T), such as null
        /// for a class or 0 for an int. A result not of type T makes the cast throw.
        /// </summary>
        public T LoadPList<T>(string fileName)
        {
            Object obj = LoadPList(fileName, typeof(T));
            if(obj != null)
                return (T)obj;
            return default(T);
        }

        public object LoadPList(string fileName,Type typeInfo)
        {
            NSDictionary deviceFileDict = null;
            lock (syncObject)
            {
                // fileName is taken relative to the backup directory. A missing file leaves
                // deviceFileDict null instead of throwing.
                FileInfo fileInfo = new FileInfo(System.IO.Path.Combine(device.BackupDiretoryInfo.FilePath, fileName));
                if (fileInfo.Exists)
                {
                    // The using block closes the stream as soon as the dictionary is parsed,
                    // before the lock is released.
                    using (Stream srcStream = fileInfo.OpenRead())
                    {
                        deviceFileDict = NSDictionary.FromStream(srcStream);
                    }
                }
            }

            // Deserialization runs outside the lock because it works only on the parsed
            // dictionary, not on the file.
            if (deviceFileDict != null)
            {
                PListSerializer deSerializer = new PListSerializer();
                return deSerializer.Deserialize(deviceFileDict, typeInfo);
            }
            return null;
        }

        public IAsyncTask WriteFile(string deviceFile, System.IO.Stream sourceStream, SyncCompletedHandler completed, object userState)
        {
            throw new NotSupportedException();
        }

        public IAsyncTask ReadFile(string deviceFile, System.IO.Stream destStream, SyncCompletedHandler completed, object userState)
        {
            throw new NotSupportedException();
        }

        public IAsyncTask ReadFile(string deviceFile, string destPath, SyncCompletedHandler completed, object userState)
        {
            throw new NotSupportedException();
        }

        public  System.IO.Stream Open(string deviceFile, FileStreamAccess mode,System.IO.FileOptions options)
        {
            throw new NotSupportedException();
        }

        public bool Delete(string path)
        {
            throw new NotSupportedException();
        }

        public bool Rename(string ExistingFileName, string newFileName)
        {
            throw new NotSupportedException();
        }

        public IAsyncTask MoveFile(string srcFileName, string destFileName, bool copy, SyncCompletedHandler completed, object userState)
        {
            throw new NotSupportedException();
        }

        public long FileSize(string path)
        {
            throw new NotSupportedException();
        }

        public bool CreateDirectory(string path)
        {
            throw new NotSupportedException();
        }

        public bool DeleteDirectory(string path, bool recursive)
        {
            throw new NotSupportedException();
        }

        public bool Exists(string path)
        {
            throw new NotSupportedException();
        }

        public IDeviceFileInfo GetFileInfo(string path)
        {
            throw new NotSupportedException();
        }

        public string GetFileMd5(string path)
        {
            throw new NotSupportedException();
        }

        public IDeviceFileInfo[] GetFiles(string path)
        {
            throw new NotSupportedException();
        }

        public IDeviceFileInfo[] GetDirectories(string path)
        {
            throw new NotSupportedException();
        }

        public IDeviceFileInfo[] GetFileAndDirectories(string path)
        {
            throw new NotSupportedException();
        }

        public bool IsDirectory(string path)
        {
            throw new NotSupportedException();
        }

        public IAsyncTask GetThumbnail(System.IO.Stream stream, string path, System.Drawing.Size resolution, SyncCompletedHandler completed, object userState)
        {
            throw new NotSupportedException();
        }

        public IAsyncTask PutFile(string deviceFile, IFileProvider source, SyncCompletedHandler completed, object userState)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// deviceFile is passed through unchanged, so unlike in LoadPList it must already be a full
        /// path on this computer.
        /// </summary>
        public IAsyncTask GetFile(string deviceFile, IFileConsumer storage, SyncCompletedHandler completed, object userState)
        {
            return CopyFile(deviceFile, storage, completed, userState);
        }

        /// <summary>
        /// Copies a file of the backup (a path on this computer) into the storage on a pool
        /// thread; the storage's stream is closed before completed is called.
        /// </summary>
        internal static IAsyncTask CopyFile(string filePath, IFileConsumer storage, SyncCompletedHandler completed, object userState)
        {
            // The destination is opened before the task is built, so a failure in storage.Create
            // throws straight to the caller and no task starts.
            Stream destStream = storage.Create(FileOptions.None);
            ReadStreamFileAsyncTask task = new ReadStreamFileAsyncTask(filePath, destStream, completed, null, userState);
            // Closing the stream on Complete ties its lifetime to the task, so the caller has no
            // stream of its own to close.
            task.Complete += delegate { destStream.Close(); };
            // Execute runs through the delegate's asynchronous invocation, so this method returns
            // at once with a task that may still be copying. The empty callback ignores the end of
            // that invocation.
            new ZALRELIN.Device.IOS.VoidReturnHandler(() => { task.Execute(); }).BeginInvoke((ia) => { }, null);
            return task;
        }

        public IAsyncTask GetThumbnail(IFileConsumer storage, string deviceFile, Size resolution, SyncCompletedHandler completed, object userState)
        {
            throw new NotSupportedException();
        }

        public IAsyncTask Search(string path, string key, SyncCompletedHandler callback, SyncPageReadHandler pageCompleted, object userState)
        {
            throw new NotSupportedException();
        }

    }
}
