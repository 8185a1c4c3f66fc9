/*
 * Exposes a zip-backed backup archive as a device file system. Paths use '/' separators. Plist
 * files are read and written as XML dictionaries through PListSerializer. Bulk copies run as async
 * tasks started on a private scheduler that Dispose clears. Methods that read, write or delete
 * entries take ArchiveInfo.SyncRoot around their archive work, so a single copy holds the lock for
 * its whole duration. FileSize, Exists, GetFileInfo, GetFiles, GetDirectories and
 * GetFileAndDirectories read without it. Rename, MoveFile, IsDirectory, GetFileMd5, GetThumbnail
 * and Search throw NotSupportedException.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Diagnostics;

using ICSharpCode.SharpZipLib.Zip;
using ZALRELIN.Common;
using ZALRELIN.Device;
using ZALRELIN.Device.Backup;
using ZALRELIN.Serialization;
using ZALRELIN.Device.Backup.Archive;
using System.Drawing;

namespace ZALRELIN.Device.Backup
{
    class FileManager : IFileManager, IMobileResManager
    {
        /// <summary>
        /// Shared by every instance because DevicePath holds no state; the Path property returns
        /// it.
        /// </summary>
        static DevicePath devicePath = new DevicePath();

        /// <summary>
        /// Joins archive entry paths through UnixPath, so entry names use forward slashes whatever
        /// the host operating system uses.
        /// </summary>
        class DevicePath : IDevicePath
        {
            #region IDevicePath

            public string Combine(string path1, string path2)
            {
                return UnixPath.Combine(path1, path2);
            }

            public char DirectorySeparatorChar
            {
                get
                {
                    return '/';
                }
            }

            #endregion
        }

        /// <summary>
        /// Chunk sizes for CopyStream are 256 KB when writing into the archive and 128 KB when
        /// extracting from it; CopyStream shrinks them for small sources.
        /// </summary>
        const int defaultWriteBufferSize = 1024 * 256; //256k
        const int defaultReadBufferSize = 1024 * 128; //128k

        private BackupDevice device;
        /// <summary>
        /// Every PutFile and GetFile task is started on this scheduler, and Dispose clears it.
        /// </summary>
        private readonly IAsyncTaskScheduler scheduler = new SingleAsyncTaskScheduler();

        public FileManager(BackupDevice device)
        {
            this.device = device;
        }

        public void Dispose()
        {
            this.scheduler.Clear();
        }

        /// <summary>
        /// Adapts an archive file entry to IDeviceFileInfo. Attributes are always Normal,
        /// ShortCutPath is always empty and HasChildFolder is always false; the other values come
        /// from the entry.
        /// </summary>
        internal class DeviceFileInfo : IDeviceFileInfo
        {
            private IArchiveFileInfo entry;

            public DeviceFileInfo(IArchiveFileInfo entry)
            {
                this.entry = entry;
            }

            #region IDeviceFileInfo Members

            public string Path
            { get { return this.entry.FullName; } }

            public FileAttribute FileAttributes
            { get { return FileAttribute.Normal; } }

            public bool IsFolder
            { get { return this.entry.FileType == FileSystemType.Directory; } }

            public DateTime LastWriteTime
            {
                get
                {
                    return this.entry.LastWriteTime;
                }
            }

            public String ShortCutPath
            {
                get
                {
                    return string.Empty;
                }
            }

            public bool HasChildFolder
            {
                get
                {
                    return false;
                }
            }

            #endregion


            #region IDeviceDirectoryInfo Members

            public string Name
            { get { return this.entry.Name; } }


            public long Length
            { get { return this.entry.Length; } }

            public DateTime CreationTime
            {
                get
                {
                    return this.entry.CreationTime;
                }
            }

            public FileSystemType FileType
            { get { return this.entry.FileType; } }

            #endregion
        }

        /// <summary>
        /// Adapts an archive directory entry. Unlike DeviceFileInfo, ShortCutPath returns the
        /// entry's full name and Length is always 0.
        /// </summary>
        internal class DeviceDirInfo : IDeviceFileInfo
        {
            private IArchiveDirectoryInfo entry;

            public DeviceDirInfo(IArchiveDirectoryInfo entry)
            {
                this.entry = entry;
            }

            #region IDeviceFileInfo Members

            public string Path
            { get { return this.entry.FullName; } }

            public FileAttribute FileAttributes
            { get { return FileAttribute.Normal; } }

            public bool IsFolder
            { get { return this.entry.FileType == FileSystemType.Directory; } }

            public DateTime LastWriteTime
            {
                get
                {
                    return this.entry.LastWriteTime;
                }
            }

            public String ShortCutPath
            {
                get
                {
                    return this.entry.FullName;
                }
            }

            public bool HasChildFolder
            {
                get
                {
                    return false;
                }
            }

            #endregion


            #region IDeviceDirectoryInfo Members

            public string Name
            { get { return this.entry.Name; } }

            public DateTime CreationTime
            {
                get
                {
                    return this.entry.CreationTime;
                }
            }

            public long Length
            { get { return 0; } }

            public FileSystemType FileType
            { get { return this.entry.FileType; } }

            #endregion
        }

        /// <summary>
        /// Read from the device on every access rather than cached in this manager.
        /// </summary>
        ArchiveInfo ArchiveInfo
        { get { return this.device.Archive; } }

        IAsyncTaskScheduler Scheduler
        { get { return this.scheduler; } }

        #region IFileManager Members

        /// <summary>
        /// A missing file yields default(T), so for value types a missing file looks the same as a
        /// stored default value.
        /// </summary>
        public T LoadPList<T>(string fileName)
        {
            object value = LoadPList(fileName, typeof(T));
            if (value != null)
            {
                return (T)value;
            }
            else
            {
                return default(T);
            }
        }
        
        /// <summary>
        /// Loads a property list from the backup file content
        /// </summary>
        /// <param name="fileName">the name of the backup file</param>
        /// <param name="typeInfo">the type of the content</param>
        public object LoadPList(string fileName, Type typeInfo)
        {
            NSDictionary plist = null;

            // The entry is opened and parsed while the archive lock is held; deserialization into
            // the target type happens after the lock is released.
            lock (ArchiveInfo.SyncRoot)
            {
                IArchiveFileInfo entry = ArchiveInfo.GetFileInfo(fileName);
                // A missing entry leaves plist null, and the method returns null instead of
                // throwing.
                if (entry.Exists)
                {
                    using (Stream outStream = entry.OpenRead())
                    {
                        plist = NSDictionary.FromStream(outStream, NSPropertyListFormat.Xml);
                    }
                }
            }

            if (plist != null)
            {
                PListSerializer serializer = new PListSerializer();
                return serializer.Deserialize(plist, typeInfo);
            }

            return null;
        }

        /// <summary>
        /// Loads a property list from the backup file content
        /// </summary>
        /// <param name="fileName">the name of the backup file</param>
        /// <param name="typeInfo">the type of the content</param>
        /// <param name="content">the init value of the content</param>
        public void LoadPList(string fileName, Type typeInfo, object content)
        {
            // Fills the caller's existing object instead of creating a new one; if the file is
            // absent, content is left untouched.
            NSDictionary plist = null;
            
            lock (ArchiveInfo.SyncRoot)
            {
                IArchiveFileInfo entry = ArchiveInfo.GetFileInfo(fileName);
                if (entry.Exists)
                {
                    using (Stream outStream = entry.OpenRead())
                    {
                        plist = NSDictionary.FromStream(outStream, NSPropertyListFormat.Xml);
                    }
                }
            }

            if (plist != null)
            {
                PListSerializer serializer = new PListSerializer();
                serializer.Deserialize(plist, content, typeInfo);
            }
        }

        /// <summary>
        /// Saves a property list to the current backup
        /// </summary>
        /// <param name="fileName">the backup file's fileName</param>
        /// <param name="content">the content to be saved</param>
        public bool SavePList(string fileName, object content)
        {
            // content must not be null, because its runtime type decides how it is serialized.
            return SavePList(fileName, content.GetType(), content);
        }

        /// <summary>
        /// Saves a property list to the current backup
        /// </summary>
        /// <param name="fileName">the backup file's path</param>
        /// <param name="contentType">the type of the content</param>
        /// <param name="content">the content to be saved</param>
        public bool SavePList(string fileName, Type contentType, object content)
        {
            // Serialization runs before the lock is taken, so the lock covers only creating the
            // entry and writing the XML.
            PListSerializer serializer = new PListSerializer();
            NSDictionary plist = new NSDictionary();
            serializer.Serialize(plist, contentType, content);
            lock (ArchiveInfo.SyncRoot)
            {
                IArchiveFileInfo entry = ArchiveInfo.GetFileInfo(fileName);

                using (Stream outStream = entry.Create())
                {
                    plist.Save(outStream, NSPropertyListFormat.Xml);
                }
            }
            // Returns true whenever no exception escapes; write errors surface as exceptions, not
            // as false.
            return true;
        }

        /// <summary>
        /// Copy a file from the PC to the backup file
        /// </summary>
        public IAsyncTask PutFile(string deviceFile, IFileProvider source, SyncCompletedHandler completed, object userState)
        {
            // deviceFile and source are bound into the task and handed to WriteStream when the
            // scheduler runs it; completed and userState travel with the task.
            AsyncTask task = AsyncTask.NewTask<string, IFileProvider>(
                "PutFile", WriteStream, deviceFile, source, completed, userState);

            Scheduler.Start(task);
            return task;
        }

        private bool WriteStream(AsyncTask task, string deviceFile, IFileProvider source)
        {
            bool ret = false;

            // The archive lock is held for the entire upload, so other locked archive operations
            // wait until the copy ends.
            lock (ArchiveInfo.SyncRoot)
            {
                using (Stream inputStream = source.OpenRead(FileOptions.SequentialScan))
                {
                    // Chooses the entry timestamp. It starts from the current local time, takes
                    // the source creation time if that is set, and then takes the last-write time
                    // if that is later. Example: created 10:00 and written 11:00 gives 11:00;
                    // created 10:00 and written 09:00 gives 10:00; both unset gives the current
                    // time.
                    DateTime entryDateTime = DateTime.Now;
                    if ((source is IFileInfo))
                    {
                        IFileInfo srcFile = (IFileInfo)source;
                        DateTime datetime = srcFile.CreationTime;
                        if (datetime != default(DateTime))
                        { entryDateTime = datetime; }

                        datetime = srcFile.LastWriteTime;
                        if ((datetime != default(DateTime)) && (datetime > entryDateTime))
                        { entryDateTime = datetime; }
                    }

                    using (Stream outStream = ArchiveInfo.Create(deviceFile, entryDateTime))
                    {
                        ret = CopyStream(task, inputStream, outStream, defaultWriteBufferSize);
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Copies in chunks until a read returns 0 or the task is cancelled, reporting progress
        /// only when the whole-percent value rises. It returns true in both cases, so only
        /// task.IsCancelled tells them apart.
        /// </summary>
        private bool CopyStream(AsyncTask task, Stream sourceStream, Stream destStream, int bufferSize)
        {
            // The source stream must support Length, because the buffer cap and the progress
            // figure both depend on it.
            long total = sourceStream.Length;
            // The buffer is capped at the source length but never set below 8 KB. Example: a
            // 20,000-byte source with a 256 KB request gets a 20,000-byte buffer, while a
            // 1,000-byte source gets 8,192 bytes.
            long max = Math.Max(1024 * 8, total);
            if (bufferSize > max)
            { bufferSize = (int)max; }

            byte[] data = new byte[bufferSize];
            long n, nleft = total;
            int percent = 0;

            while (!task.IsCancelled && ((n = sourceStream.Read(data, 0, data.Length)) > 0))
            {
                destStream.Write(data, 0, (int)n);
                nleft -= n;

                // Example: with total 1,000,000 and 262,144 bytes copied, progress is 26. This
                // line runs only after a positive read, so an empty source with Length 0 never
                // reaches the division.
                int nprogress = (int)(((total - nleft) * 100) / total);
                if (nprogress > percent)
                {
                    percent = nprogress;
                    task.OnProgress(percent);
                }
            }

            // Also runs after cancellation, so the bytes already written reach the destination.
            destStream.Flush();
            return true;
        }

        /// <summary>
        /// Copy a file object from the backup's file to the PC
        /// </summary>
        public IAsyncTask GetFile(string deviceFile, IFileConsumer storage,
            SyncCompletedHandler completed, object userState)
        {
            // Same pattern as PutFile: the arguments are bound into the task, and ReadStream runs
            // when the scheduler starts it.
            AsyncTask task = AsyncTask.NewTask<string, IFileConsumer>(
                "GetFile", ReadStream, deviceFile, storage, completed, userState);

            Scheduler.Start(task);
            return task;
        }

        private bool ReadStream(AsyncTask task, string deviceFile, IFileConsumer storage)
        {
            bool ret = false;

            // The lock covers both the copy and the timestamp lookup on the zip entry.
            lock (ArchiveInfo.SyncRoot)
            {
                using (Stream inputStream = ArchiveInfo.OpenRead(deviceFile))
                {
                    using (Stream outStream = (Stream)storage.Create(FileOptions.SequentialScan))
                    {
                        ret = CopyStream(task, inputStream, outStream, defaultReadBufferSize);
                    }
                }

                // Timestamps are applied only after a successful copy, only when the consumer
                // exposes IFileSystemInfo, and only when the zip entry has a non-default DateTime.
                // Creation and last-write time both receive that single value.
                if (ret)
                {
                    try
                    {
                        ZipEntry entry = ArchiveInfo.GetEntry(deviceFile);
                        if ((entry != null) && (storage is IFileSystemInfo))
                        {
                            IFileSystemInfo fileInfo = (IFileSystemInfo)storage;
                            if (entry.DateTime != default(DateTime))
                            {
                                fileInfo.CreationTime = entry.DateTime;
                                fileInfo.LastWriteTime = entry.DateTime;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // A timestamp failure is only logged and leaves the result true, since the
                        // content has already been written.
                        Loger.Write("Read file time error ", ex);
                    }
                }
            }

            return ret;
        }

        public IAsyncTask GetFile(string deviceFile, string destPath, SyncCompletedHandler completed, object userState)
        {
            // Wraps the destination path in a FileConsumer and delegates to the queued copy above.
            return GetFile(deviceFile, new FileConsumer(destPath), completed, userState);
        }


        /// <summary>
        /// Synchronous counterpart to GetFile and PutFile. The lock is released on return, so the
        /// caller uses the returned stream outside SyncRoot and owns its disposal.
        /// </summary>
        public Stream Open(string deviceFile, FileStreamAccess mode, FileOptions options)
        {
            lock (ArchiveInfo.SyncRoot)
            {
                IArchiveFileInfo entry = ArchiveInfo.GetFileInfo(deviceFile);
                if (mode == FileStreamAccess.Save)
                {
                    return entry.Create();
                }
                else
                {
                    Stream unbuffered = entry.OpenRead();
                    return FullBufferedStream.Buffered(unbuffered, options);
                }
            }
        }

        public bool Delete(string path)
        {
            lock (ArchiveInfo.SyncRoot)
            {
                IArchiveFileInfo entry = ArchiveInfo.GetFileInfo(path);
                // Existence is captured before deleting, so the result tells whether something was
                // there; Delete is still called for a missing entry.
                bool success = entry.Exists;
                entry.Delete();
                return success;
            }
        }

        /// <summary>
        /// Removes every file of the backup.
        /// </summary>
        IAsyncTask IMobileResManager.ClearAll(SyncCompletedHandler completed, object userState)
        {
            // Deletes the file entries of every directory synchronously under the lock, then
            // returns a task that is already finished. Only file entries are enumerated here.
            lock (ArchiveInfo.SyncRoot)
            {
                foreach (IArchiveFileInfo entry in ArchiveInfo.GetFiles(SearchOption.AllDirectories))
                {
                    entry.Delete();
                }
            }
            return new DummyAsyncTask(true, completed, userState);
        }

        public bool Rename(string ExistingFileName, string newFileName)
        {
            throw new NotSupportedException();
        }

        public IAsyncTask MoveFile(string srcFileName, string destFileName,
            bool copy, SyncCompletedHandler completed, object userState)
        {
            throw new NotSupportedException();
        }

        public long FileSize(string path)
        {
            IArchiveFileInfo entry = ArchiveInfo.GetFileInfo(path);
            return entry.Length;
        }

        public bool CreateDirectory(string path)
        {
            // An existing directory is left as is and reported as true; any exception is traced
            // and reported as false.
            try
            {
                lock (ArchiveInfo.SyncRoot)
                {
                    IArchiveDirectoryInfo dir = ArchiveInfo.GetDirectoryInfo(path);
                    if (!dir.Exists)
                    { dir.Create(); }

                    return true;
                }
            }
            catch (Exception e)
            {
                Trace.WriteLine("Create Directory Error: " + e.Message);
            }

            return false;
        }

        public bool DeleteDirectory(string path, bool recursive)
        {
            // Reports success without changing the archive, for any path and either recursion
            // flag.
            return true;
        }

        public bool Exists(string path)
        {
            IArchiveFileInfo entry = ArchiveInfo.GetFileInfo(path);
            return entry.Exists;
        }

        public IDevicePath Path
        {
            get
            {
                return devicePath;
            }
        }

        public IDeviceFileInfo GetFileInfo(string path)
        {
            IArchiveFileInfo entry = ArchiveInfo.GetFileInfo(path);
            // The wrapper is returned whether or not the entry exists.
            return new DeviceFileInfo(entry);
        }

        public string GetFileMd5(string path)
        {
            throw new NotSupportedException();
        }


        /// <summary>
        /// Lists top-level files only; subdirectories come from GetDirectories.
        /// </summary>
        public IDeviceFileInfo[] GetFiles(string path)
        {
            List<DeviceFileInfo> results = new List<DeviceFileInfo>();
            IArchiveFileInfo[] subfiles = ArchiveInfo.GetFiles(path, SearchOption.TopDirectoryOnly);
            foreach (IArchiveFileInfo entry in subfiles)
            {
                results.Add(new DeviceFileInfo(entry));
            }

            return results.ToArray();
        }

        public IDeviceFileInfo[] GetDirectories(string path)
        {
            List<DeviceDirInfo> results = new List<DeviceDirInfo>();
            IArchiveDirectoryInfo[] subdirs = ArchiveInfo.GetDirectories(path, SearchOption.TopDirectoryOnly);
            foreach (IArchiveDirectoryInfo entry in subdirs)
            {
                results.Add(new DeviceDirInfo(entry));
            }

            return results.ToArray();
        }

        /// <summary>
        /// Lists directories first and then files, both taken only from the top level of path.
        /// </summary>
        public IDeviceFileInfo[] GetFileAndDirectories(string path)
        {
            List<IDeviceFileInfo> results = new List<IDeviceFileInfo>();
            IArchiveDirectoryInfo[] subdirs = ArchiveInfo.GetDirectories(path, SearchOption.TopDirectoryOnly);
            foreach (IArchiveDirectoryInfo entry in subdirs)
            {
                results.Add(new DeviceDirInfo(entry));
            }

            IArchiveFileInfo[] subfiles = ArchiveInfo.GetFiles(path, SearchOption.TopDirectoryOnly);
            foreach (IArchiveFileInfo entry in subfiles)
            {
                results.Add(new DeviceFileInfo(entry));
            }

            return results.ToArray();
        }

        public bool IsDirectory(string path)
        {
            throw new NotSupportedException();
        }

        public IAsyncTask GetThumbnail(IFileConsumer Storage, string path, Size resolution, SyncCompletedHandler completed, object userState)
        {
            throw new NotSupportedException();
        }

        public IAsyncTask Search(string path, String key, SyncCompletedHandler callback, SyncPageReadHandler pageCompleted, object userState)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
