/*
 * Gives access to a device's AFC file service. Path queries, directory listing, deletion and time
 * stamps all go through Client, which restarts the connection when its socket has dropped. File
 * contents move through IOSFileStream objects opened on this service. Whole-file transfers are
 * TransferTask subclasses: ReceiveItem copies a device file to a local consumer, SendItem writes a
 * local provider to the device, and CopyItem reuses the send path with a device file as its
 * source. GetFile queues receive work on receiveChannel, while PutFile and MoveFile queue on
 * sendChannel; the *Task variants return a task without queuing it. OnStarted builds a new
 * AFCClient over the current socket, and OnStoped frees the handle handed out through AFCHandle.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using ZALRELIN.Common;
using ZALRELIN.Device.IOS.Protocols.ATCCommands;
using ZALRELIN.Serialization;

namespace ZALRELIN.Device.IOS.Protocols
{
    public class AFCFileService : Service
    {
        public enum AFCTYPE
        {
            AFC,
            AFC2
        }

        public AFCFileService(AMDevice device)
            : this(device, ServiceName)
        {
        }

        /// <summary>
        /// Passes the given service name to the base Service instead of the default; the
        /// one-argument constructor uses ServiceName.
        /// </summary>
        public AFCFileService(AMDevice device, string serviceName)
            : base(device, serviceName)
        {
        }

        public static readonly string ServiceName = "com.apple.afc";

        /// <summary>
        /// Base of the transfer work items; it only adds a reference to the service that OnWork
        /// uses for every device call.
        /// </summary>
        public class TransferTask : AsyncTask
        {
            public TransferTask(AFCFileService owner, SyncCompletedHandler completed, object userState)
                : base(completed, userState)
            {
                this.owner = owner;
            }

            public AFCFileService FileService
            {
                get { return owner; }
            }

            private AFCFileService owner;
        }

        private class ReceiveItem : TransferTask
        {
            private string sourcePath;
            protected IFileConsumer destStorage;

            public ReceiveItem(AFCFileService owner, string sourcePath, IFileConsumer destStorage, SyncCompletedHandler completed, object userState)
                : base(owner, completed, userState)
            {
                this.sourcePath = sourcePath;
                this.destStorage = destStorage;
            }

            /// <summary>
            /// Starts the service if needed; if it still isn't running, it returns false without
            /// creating the destination. Otherwise it streams the device file into a new
            /// destination in 512 KiB chunks. When the destination exposes IFileInfo, it then
            /// copies the device's creation, write and access times, each only if
            /// CheckIsValidFileTime accepts it. On failure or exception, the finally block deletes
            /// any destination that exists, so no partial copy is left; an exception still
            /// propagates after that.
            /// </summary>
            protected override bool OnWork(object workUserState)
            {
                bool bSuccess = false;

                if (!FileService.Started)
                {
                    FileService.Start();
                }
                if (FileService.Started)
                {
                    try
                    {
                        using (IOSFileStream source = FileService.OpenRead(sourcePath))
                        using (Stream destination = destStorage.Create(FileOptions.SequentialScan))
                        {
                            AsyncTask asyncTask = StreamHelper.CopyToAsync(source, destination, 512 * 1024);
                            bSuccess = ExecuteTask(asyncTask);
                        }

                        // Both streams are closed before the times are set, the same order
                        // SendItem uses, so closing the destination cannot replace them.
                        if (bSuccess)
                        {
                            IFileInfo fileInfoDest = destStorage as IFileInfo;
                            if(fileInfoDest != null)
                            {
                                // The info object loads its stat data at the first property read,
                                // so the three times below cost at most one query on the device.
                                AFCFileInfo fileInfo = FileService.GetFileInfo(sourcePath);
                                if(fileInfo != null)
                                {
                                    if(DateTimeUtils.CheckIsValidFileTime(fileInfo.CreationTime))
                                    {
                                        fileInfoDest.CreationTime = fileInfo.CreationTime;
                                    }
                                    if(DateTimeUtils.CheckIsValidFileTime(fileInfo.LastWriteTime))
                                    {
                                        fileInfoDest.LastWriteTime = fileInfo.LastWriteTime;
                                    }
                                    if(DateTimeUtils.CheckIsValidFileTime(fileInfo.LastAccessTime))
                                    {
                                        fileInfoDest.LastAccessTime = fileInfo.LastAccessTime;
                                    }
                                }
                            }
                        }
                    }
                    finally
                    {
                        if (!bSuccess)
                        {
                            IMutableFileInfo mutableFileInfo = destStorage as IMutableFileInfo;
                            if (mutableFileInfo != null && mutableFileInfo.Exists)
                            {
                                mutableFileInfo.Delete();
                            }
                        }
                    }
                }

                return bSuccess;
            }
        }

        private class SendItem : TransferTask
        {
            protected IFileProvider source;
            private string destPath;

            public SendItem(AFCFileService owner, string destPath, IFileProvider source, SyncCompletedHandler completed, object userState)
                : base(owner, completed, userState)
            {
                this.source = source;
                this.destPath = destPath;
            }

            /// <summary>
            /// Works like ReceiveItem in the other direction. It starts the service if needed,
            /// creates the parent directory on the device and writes the source into a newly
            /// created device file. On success it stamps that file with the source's last write
            /// time. Any failure or exception deletes the device file in the finally block.
            /// </summary>
            protected override bool OnWork(object workUserState)
            {
                bool bSuccess = false;

                if (!FileService.Started)
                {
                    FileService.Start();
                }
                if (FileService.Started)
                {
                    try
                    {
                        using (Stream sourceStream = source.OpenRead(FileOptions.SequentialScan))
                        {
                            // The CreateDirectory result is not checked, so its outcome never
                            // stops the send; a destination at the top level gives an empty
                            // directory name and skips the call.
                            string directoryPath = UnixPath.GetDirectoryName(destPath).Replace("\\", "//");
                            if (!string.IsNullOrEmpty(directoryPath))
                            {
                                FileService.CreateDirectory(directoryPath);
                            }

                            using (IOSFileStream dest = FileService.Create(destPath))
                            {
                                // The buffer starts at 1 MiB and, for a positive length, grows to
                                // a 4096-aligned twentieth of the file, capped at 2 MiB. For a 30
                                // MiB file, 31457280 / 20 = 1572864, already a multiple of 4096,
                                // so the buffer is 1.5 MiB. Files up to 20 MiB keep 1 MiB, and
                                // files of 40 MiB or more get 2 MiB.
                                int bufferSize = 1024 * 1024;

                                long length = source.Length;
                                if (length > 0)
                                {
                                    bufferSize = Math.Max(bufferSize, Math.Min(2097152, (int)(length / 20 / 4096) * 4096));
                                }
                                AsyncTask asyncTask = StreamHelper.CopyToAsync(sourceStream, dest, bufferSize);
                                bSuccess = ExecuteTask(asyncTask, 1);
                            }
                            // The write time is set once the device file is closed, so its close
                            // cannot overwrite it.
                            if (bSuccess)
                            {
                                IFileInfo fileInfo = source as IFileInfo;
                                if (fileInfo != null)
                                {
                                    FileService.SetFileModifyTime(destPath, fileInfo.LastWriteTime);
                                }
                            }
                        }
                    }
                    finally
                    {
                        if (!bSuccess)
                        {
                            DeleteDeviceFile(destPath);
                        }
                    }
                }

                return bSuccess;
            }

            /// <summary>
            /// Removes the partly written device file; the result of the delete is not used.
            /// </summary>
            private void DeleteDeviceFile(string fileName)
            {
                FileService.DeleteFile(fileName);
            }
        }

        /// <summary>
        /// Runs a device-to-device move or copy through the send path, with the device file as
        /// the source.
        /// </summary>
        private class CopyItem : SendItem
        {
            /// <summary>
            /// The source's AFCFileInfo is handed to SendItem as the provider, so the send reads
            /// from the device file. That info object is created when the task is constructed,
            /// before it is queued.
            /// </summary>
            public CopyItem(AFCFileService owner, string destPath, string sourcePath, bool copy, SyncCompletedHandler completed, object userState)
                : base(owner, destPath, owner.GetFileInfo(sourcePath), completed, userState)
            {
                this.sourcePath = sourcePath;
                this.copy = copy;
            }

            /// <summary>
            /// Keeps a read stream on the source open for the whole send and closes it before the
            /// optional delete. For a move (copy false), the result is true only when both the send
            /// and the source deletion succeed.
            /// </summary>
            protected override bool OnWork(object workUserState)
            {
                bool success = false;

                using (FileService.OpenRead(sourcePath))
                {
                    success = base.OnWork(workUserState);
                }

                if (!copy)
                {
                    success &= FileService.DeleteFile(sourcePath);
                }

                return success;
            }

            private string sourcePath;
            private bool copy;
        }

        /// <summary>
        /// Each Open wraps the path and mode in a new IOSFileStream bound to this service; the
        /// caller disposes it, as every use in this file does with using.
        /// </summary>
        public IOSFileStream Open(string path, AFCFileMode openMode)
        {
            return new IOSFileStream(this, path, openMode);
        }

        /// <summary>
        /// Passes the start offset and length on to the stream together with the mode.
        /// </summary>
        public IOSFileStream Open(string path, AFCFileMode openMode, long start, long length)
        {
            return new IOSFileStream(this, path, openMode, start, length);
        }

        /// <summary>
        /// Read maps to ReadOnly, ReadWrite to ReadWrite and Create to WriteNew; any other access
        /// value opens with AFCFileMode.None.
        /// </summary>
        public IOSFileStream Open(string path, FileStreamAccess mode, FileOptions options)
        {
            AFCFileMode openMode = AFCFileMode.None;

            switch (mode)
            {
                case FileStreamAccess.Read:
                    openMode = AFCFileMode.ReadOnly;
                    break;
                case FileStreamAccess.ReadWrite:
                    openMode = AFCFileMode.ReadWrite;
                    break;
                case FileStreamAccess.Create:
                    openMode = AFCFileMode.WriteNew;
                    break;
            }

            return Open(path, openMode);
        }

        public IOSFileStream OpenRead(string path)
        {
            return Open(path, AFCFileMode.ReadOnly);
        }

        public IOSFileStream Create(string path)
        {
            return Open(path, AFCFileMode.WriteNew);
        }

        /// <summary>
        /// A synchronous device-to-device copy run inside parentTask. It creates the target's
        /// parent directory, then streams the source into a new file with the default CopyToAsync
        /// buffer. Only after a successful copy, with both streams closed, does it copy the
        /// source's last write time onto the target.
        /// </summary>
        public bool Copy(IAsyncTaskExecution parentTask, string path, string newPath)
        {
            bool bSuccess = false;
            AFCFileInfo fileInfo = GetFileInfo(path);

            if (fileInfo != null)
            {
                using (IOSFileStream sourceFile = OpenRead(path))
                {
                    string dir = UnixPath.GetDirectoryName(newPath).Replace("\\", "/");
                    if (!string.IsNullOrEmpty(dir))
                    {
                        CreateDirectory(dir);
                    }

                    using (IOSFileStream destFile = Create(newPath))
                    {
                        bSuccess = parentTask.ExecuteTask(StreamHelper.CopyToAsync(sourceFile, destFile));
                    }
                }

                if (bSuccess)
                {
                    SetFileModifyTime(newPath, fileInfo.LastWriteTime);
                }
            }

            return bSuccess;
        }

        /// <summary>
        /// A single stat query shared with the info classes; the dictionary is meant to be used
        /// only when this returns true.
        /// </summary>
        internal bool GetFileInfoInternal(string path, out NSDictionary dictInfo)
        {
            return Client.GetFileInfo(path, out dictInfo) == AFCErrorCode.Success;
        }

        /// <summary>
        /// Translates GetFileType into FileSystemType; block, character, FIFO, mask, socket and
        /// unknown types all give the zero value.
        /// </summary>
        public FileSystemType GetItemType(string path)
        {
            FileSystemType fileType = 0;
            AFCFileType afcFileType = GetFileType(path);
            switch (afcFileType)
            {
                case AFCFileType.Folder:
                    fileType = FileSystemType.Directory;
                    break;
                case AFCFileType.File:
                    fileType = FileSystemType.File;
                    break;
                case AFCFileType.Link:
                    fileType = FileSystemType.SymbolicLink;
                    break;
            }
            return fileType;
        }

        /// <summary>
        /// Reads st_ifmt from the stat dictionary and maps its S_IF name to AFCFileType through
        /// fileTypeIndexes. For example, "S_IFLNK" finds index 5 and yields Link. A failed query, a
        /// missing key or an unlisted name leaves Unknown.
        /// </summary>
        public AFCFileType GetFileType(string path)
        {
            AFCFileType fileType = AFCFileType.Unknown;

            NSDictionary dictInfo;
            if (GetFileInfoInternal(path, out dictInfo))
            {
                string strType = dictInfo.TryGetValue("st_ifmt", string.Empty);
                if (!string.IsNullOrEmpty(strType))
                {
                    // Built on first use and shared through the static field by later calls.
                    if (null == fileTypeIndexes)
                    {
                        fileTypeIndexes = new Dictionary<string, int>(8)
                        {
                            { "S_IFDIR", 0 },
                            { "S_IFREG", 1 },
                            { "S_IFBLK", 2 },
                            { "S_IFCHR", 3 },
                            { "S_IFIFO", 4 },
                            { "S_IFLNK", 5 },
                            { "S_IFMT", 6 },
                            { "S_IFSOCK", 7 }
                        };
                    }
                    {
                        if (fileTypeIndexes.TryGetValue(strType, out int type))
                        {
                            switch (type)
                            {
                                case 0:
                                    fileType = AFCFileType.Folder;
                                    break;
                                case 1:
                                    fileType = AFCFileType.File;
                                    break;
                                case 2:
                                    fileType = AFCFileType.BlockDevice;
                                    break;
                                case 3:
                                    fileType = AFCFileType.CharDevice;
                                    break;
                                case 4:
                                    fileType = AFCFileType.FIFO;
                                    break;
                                case 5:
                                    fileType = AFCFileType.Link;
                                    break;
                                case 6:
                                    fileType = AFCFileType.FileMask;
                                    break;
                                case 7:
                                    fileType = AFCFileType.Socket;
                                    break;
                            }
                        }
                    }
                }
            }

            return fileType;
        }


        /// <summary>
        /// When the stat query succeeds with an st_ifmt value, it returns an object already loaded
        /// from that one dictionary: S_IFDIR gives AFCDirectoryInfo, and every other type, links
        /// included, gives AFCFileInfo. Otherwise expertfileType chooses the class. That object is
        /// returned unloaded, so its first property read queries the device again.
        /// </summary>
        public AFCFileSystemInfo GetItemInfo(string path, AFCFileType expertfileType)
        {
            AFCFileSystemInfo fileSystemInfo = null;

            NSDictionary dictInfo;
            if (GetFileInfoInternal(path, out dictInfo))
            {
                string strType = dictInfo.TryGetValue("st_ifmt", string.Empty);
                if (!string.IsNullOrEmpty(strType))
                {
                    switch (strType)
                    {
                        case "S_IFDIR":
                            fileSystemInfo = new AFCDirectoryInfo(this, path);
                            break;
                        default:
                            fileSystemInfo = new AFCFileInfo(this, path);
                            break;
                    }
                }

                if (fileSystemInfo != null)
                {
                    fileSystemInfo.LoadInfo(dictInfo);
                    return fileSystemInfo;
                }
            }

            switch (expertfileType)
            {
                case AFCFileType.Folder:
                    return new AFCDirectoryInfo(this, path);
                case AFCFileType.File:
                    return new AFCFileInfo(this, path);
                default:
                    return new AFCFileSystemInfo(this, path);
            }
        }

        /// <summary>
        /// Creates an unloaded AFCFileInfo without touching the device; it never returns null, and
        /// data is fetched at the first property read.
        /// </summary>
        public AFCFileInfo GetFileInfo(string path)
        {
            return new AFCFileInfo(this, path);
        }

        public AFCDirectoryInfo GetDirectoryInfo(string path)
        {
            return new AFCDirectoryInfo(this, path);
        }

        /// <summary>
        /// Returns -1 for a null or empty path; otherwise Length loads stat data and stays 0 if
        /// that query fails.
        /// </summary>
        public long GetFileLength(string path)
        {
            if (!string.IsNullOrEmpty(path))
            {
                AFCFileInfo fileInfo = GetFileInfo(path);
                if (fileInfo != null)
                {
                    return fileInfo.Length;
                }
            }

            return -1;
        }

        /// <summary>
        /// A null or empty path gives DateTime.MinValue; a failed stat query leaves the default
        /// DateTime, which is the same value.
        /// </summary>
        public DateTime GetFileModifyTime(string path)
        {
            if (!string.IsNullOrEmpty(path))
            {
                AFCFileInfo fileInfo = GetFileInfo(path);
                if (fileInfo != null)
                {
                    return fileInfo.LastWriteTime;
                }
            }

            return DateTime.MinValue;
        }

        /// <summary>
        /// The device takes nanoseconds since 1970. ToEpoch1970 gives seconds as a double, so 1.5 s
        /// becomes 1500000000 ns; the cast drops any fraction of a nanosecond.
        /// </summary>
        public bool SetFileModifyTime(string path, DateTime modifyTime)
        {
            long ns = (long)(modifyTime.ToEpoch1970() * 1e9);

            return Client.SetFileModTime(path, ns) == AFCErrorCode.Success;
        }

        /// <summary>
        /// The same conversion, for a caller that already holds seconds since 1970.
        /// </summary>
        public bool SetFileModifyTime(string path, double epoch1970ModifyTime)
        {
            long ns = (long)(epoch1970ModifyTime * 1e9);

            return Client.SetFileModTime(path, ns) == AFCErrorCode.Success;
        }

        public bool DeleteFile(string path)
        {
            return Client.RemovePath(path) == AFCErrorCode.Success;
        }

        public bool DeleteDirectory(string directory)
        {
            return DeleteDirectory(directory, true);
        }

        /// <summary>
        /// With recursive set, it lists the direct children once, recurses into subdirectories and
        /// removes every other entry, links included, with RemovePath. The directory itself is
        /// removed only if every child removal succeeded. Without recursion it issues a single
        /// RemovePath on the directory.
        /// </summary>
        public bool DeleteDirectory(string directory, bool recursive)
        {
            bool success = true;
            if (recursive)
            {
                // Recursive false here returns direct children only; depth comes from the
                // recursive call below.
                ICollection<IFileSystemInfo> files = GetFilesInfo(null, directory, AFCFileType.All, false);
                foreach (IFileSystemInfo fileInfo in files)
                {
                    if (fileInfo.FileType == FileSystemType.Directory)
                    {
                        success &= DeleteDirectory(fileInfo.FullName, recursive);
                    }
                    else
                    {
                        success &= Client.RemovePath(fileInfo.FullName) == AFCErrorCode.Success;
                    }
                }
            }
            if (success)
            {
                success = Client.RemovePath(directory) == AFCErrorCode.Success;
            }

            return success;
        }

        /// <summary>
        /// Read and write errors are treated as a broken connection. The service is restarted and
        /// the query retried once, so a persistently failing link does not loop forever.
        /// </summary>
        public bool FileExists(string path)
        {
            if (!string.IsNullOrEmpty(path))
            {
                NSDictionary dictInfo;
                AFCErrorCode error;
                bool bExists;
                bool retried = false;
                // bExists is recomputed on each pass, so the result comes from the last attempt,
                // and a second read or write error is returned as it stands. Any error code other
                // than NotFound and InvalidArgument counts as existing when a dictionary came
                // back.
                while (true)
                {
                    error = Client.GetFileInfo(path, out dictInfo);
                    bExists = error != AFCErrorCode.NotFound && error != AFCErrorCode.InvalidArgument && dictInfo != null;
                    switch (error)
                    {
                        case AFCErrorCode.ReadError:
                        case AFCErrorCode.WriteError:
                            if (!retried)
                            {
                                retried = true;
                                // Stop then Start reopens the connection, and the next pass reads
                                // Client again, which returns the client built for that
                                // connection.
                                Stop();
                                Start();
                                continue;
                            }
                            break;
                    }
                    break;
                }
                return bExists;
            }
            return false;
        }

        /// <summary>
        /// Uses the same existence test as FileExists in a single query, with no restart on read or
        /// write errors.
        /// </summary>
        public bool DirectoryExists(string directory)
        {
            bool exist = false;
            if (!string.IsNullOrEmpty(directory))
            {
                NSDictionary dictInfo;

                AFCErrorCode error = Client.GetFileInfo(directory, out dictInfo);
                exist = error != AFCErrorCode.NotFound && error != AFCErrorCode.InvalidArgument && dictInfo != null;
            }

            return exist;
        }

        public bool CreateDirectory(string path)
        {
            return Client.MakeDirectory(path) == AFCErrorCode.Success;
        }

        public bool Rename(string filePath, string name)
        {
            return Client.RenamePath(filePath, name) == AFCErrorCode.Success;
        }

        public ICollection<string> GetDirectories(string directory)
        {
            return GetFiles(directory, AFCFileType.Folder);
        }

        public ICollection<string> GetFiles(string directory)
        {
            return GetFiles(directory, AFCFileType.File);
        }

        /// <summary>
        /// Collects files recursively: direct files first, then the files of each subdirectory in
        /// listing order; directory names are not included. Each level costs two directory reads
        /// and two stat queries per entry, one from GetFiles and one from GetDirectories.
        /// </summary>
        public ICollection<string> GetDirAllFiles(string directory)
        {
            List<string> results = new List<string>();
            ICollection<string> files = GetFiles(directory);
            if (files != null && files.Count > 0)
            {
                results.AddRange(files);
            }
            ICollection<string> dirs = GetDirectories(directory);
            if (dirs != null && dirs.Count > 0)
            {
                foreach (string dir in dirs)
                {
                    ICollection<string> fileins = GetDirAllFiles(dir);
                    if (fileins != null && fileins.Count > 0)
                    {
                        results.AddRange(fileins);
                    }
                }
            }
            return results;
        }

        public ICollection<string> GetItems(string directory)
        {
            return GetFiles(directory, AFCFileType.All);
        }

        /// <summary>
        /// Lists a directory, using the root for a null or empty name, and skips "." and "..". With
        /// All, every entry is returned without further queries. Otherwise each entry costs a stat
        /// query and is kept when its AFCFileType shares a bit with fileType. A failed read is
        /// logged and gives an empty list, not null.
        /// </summary>
        public ICollection<string> GetFiles(string directory, AFCFileType fileType)
        {
            if (string.IsNullOrEmpty(directory))
            {
                directory = "/";
            }

            List<string> files = new List<string>();

            ICollection<string> contents;
            AFCErrorCode errCode = Client.ReadDirectory(directory, out contents);
            if (errCode == AFCErrorCode.Success)
            {
                foreach (string item in contents)
                {
                    if (!string.IsNullOrEmpty(item) && item != "." && item != "..")
                    {
                        // Listed entries are bare names, so they are joined to the directory to
                        // form full paths.
                        string fullName = UnixPath.Combine(directory, item);
                        if (fileType == AFCFileType.All)
                        {
                            files.Add(fullName);
                        }
                        else
                        {
                            AFCFileInfo fileInfo = GetFileInfo(fullName);
                            if (fileInfo != null && (fileInfo.Type & fileType) != 0)
                            {
                                files.Add(fullName);
                            }
                        }
                    }
                }
            }
            else
            {
                Loger.WriteLine(string.Format("AFCDirectoryOpen {0} Error code={1:x}: ", directory, (int)errCode), LogLevel.Error);
            }

            return files;
        }

        public ICollection<IFileSystemInfo> GetFilesInfo(IAsyncTaskExecution parentTask, string directory, AFCFileType fileType, bool recursive)
        {
            return GetFilesInfo(parentTask, directory, fileType, string.Empty, recursive);
        }

        /// <summary>
        /// Returns the raw names from the device, with no filtering of "." and "..", unlike
        /// GetFiles.
        /// </summary>
        public bool ReadContents(string directory, out ICollection<string> contents)
        {
            if (string.IsNullOrEmpty(directory))
            {
                directory = "/";
            }

            return Client.ReadDirectory(directory, out contents) == AFCErrorCode.Success;

        }

        /// <summary>
        /// Returns an info object for each entry, depth-first when recursive, so a directory comes
        /// before its contents. excludeDir is compared with the bare entry name and applies only to
        /// the top directory, since recursive calls pass an empty string. A failed read is logged
        /// and yields an empty list for that level.
        /// </summary>
        public ICollection<IFileSystemInfo> GetFilesInfo(IAsyncTaskExecution parentTask, string directory, AFCFileType fileType, string excludeDir, bool recursive)
        {
            if (string.IsNullOrEmpty(directory))
            {
                directory = "/";
            }

            List<IFileSystemInfo> files = new List<IFileSystemInfo>();
            ICollection<string> contents;
            AFCErrorCode errCode = Client.ReadDirectory(directory, out contents);
            if (errCode == AFCErrorCode.Success)
            {
                foreach (string item in contents)
                {
                    if (!string.IsNullOrEmpty(item) && item != "." && item != "..")
                    {
                        if (string.IsNullOrEmpty(excludeDir) || !string.Equals(item, excludeDir))
                        {
                            string fullName = UnixPath.Combine(directory, item);

                            // With Unknown as the expected type, a failed stat falls back to a
                            // plain AFCFileSystemInfo, and that object is still added to the list.
                            AFCFileSystemInfo fileInfo = GetItemInfo(fullName, AFCFileType.Unknown);
                            if (fileInfo != null)
                            {
                                files.Add(fileInfo);

                                if (recursive && fileInfo.FileType == FileSystemType.Directory)
                                {
                                    ICollection<IFileSystemInfo> infoList = GetFilesInfo(parentTask, fullName, fileType, string.Empty, recursive);

                                    if (infoList != null && infoList.Count > 0)
                                    {
                                        files.AddRange(infoList);
                                    }
                                }


                            }
                        }

                    }
                }
            }
            else
            {
                Loger.WriteLine(string.Format("AFCDirectoryOpen {0} Error code={1:x}: ", directory, (int)errCode), LogLevel.Error);
            }

            return files;
        }

        #region task
        /// <summary>
        /// Queues a task built elsewhere on the receive scheduler.
        /// </summary>
        public void AddReceiveTask(AsyncTask task)
        {
            receiveChannel.Add(task);
        }

        public void AddSendTask(AsyncTask task)
        {
            receiveChannel.Add(task);
        }

        /// <summary>
        /// Parses a whole property list file from the device; the read stream is closed whether
        /// parsing returns or throws.
        /// </summary>
        public NSPropertyList ReadPlistFile(string sourcePath)
        {
            using (Stream stream = OpenRead(sourcePath))
            {
                return NSPropertyList.FromStream(stream);
            }
        }

        /// <summary>
        /// Wraps destPath in a FileConsumer and queues the transfer at once.
        /// </summary>
        public AsyncTask GetFile(string sourcePath, string destPath, SyncCompletedHandler completed, object userState)
        {
            return GetFile(sourcePath, new FileConsumer(destPath), completed, userState);
        }

        public AsyncTask GetFileTask(string sourcePath, string destPath, SyncCompletedHandler completed, object userState)
        {
            return GetFileTask(sourcePath, new FileConsumer(destPath), completed, userState);
        }

        /// <summary>
        /// Builds a ReceiveItem without queuing it, so the caller decides where it runs.
        /// </summary>
        public AsyncTask GetFileTask(string sourcePath, IFileConsumer destStorage, SyncCompletedHandler completed, object userState)
        {
            return new ReceiveItem(this, sourcePath, destStorage, completed, userState);
        }

        public AsyncTask GetFile(string sourcePath, IFileConsumer destStorage, SyncCompletedHandler completed, object userState)
        {
            AsyncTask task = GetFileTask(sourcePath, destStorage, completed, userState);
            receiveChannel.Add(task);
            return task;
        }

        public AsyncTask PutFile(string destPath, string sourcePath, SyncCompletedHandler completed, object userState)
        {
            return PutFile(destPath, new FileProvider(sourcePath), completed, userState);
        }

        /// <summary>
        /// Builds a SendItem without queuing it.
        /// </summary>
        public AsyncTask PutFileTask(string destPath, IFileProvider source, SyncCompletedHandler completed, object userState)
        {
            return new SendItem(this, destPath, source, completed, userState);
        }

        /// <summary>
        /// Send tasks go on sendChannel, a separate scheduler from the one that takes receive
        /// tasks.
        /// </summary>
        public AsyncTask PutFile(string destPath, IFileProvider source, SyncCompletedHandler completed, object userState)
        {
            AsyncTask task = PutFileTask(destPath, source, completed, userState);
            sendChannel.Add(task);
            return task;
        }

        /// <summary>
        /// Queued on the send scheduler because CopyItem runs the SendItem work; the returned task
        /// is how the caller tracks completion.
        /// </summary>
        public IAsyncTask MoveFile(string srcFileName, string destFileName, bool copy, SyncCompletedHandler completed, object userState)
        {
            CopyItem task = new CopyItem(this, destFileName, srcFileName, copy, completed, userState);
            sendChannel.Add(task);
            return task;
        }
        #endregion

        /// <summary>
        /// Returns the field without the reconnect checks in Client, so it is null until the
        /// service has first started.
        /// </summary>
        internal AFCClient ClientInternal
        {
            get { return client; }
        }

        /// <summary>
        /// Every device call goes through here, so a dropped socket is noticed lazily: a
        /// disconnected socket stops the service, and a stopped service is started. The returned
        /// client is the one OnStarted last built. The lock keeps concurrent callers from
        /// restarting the service at the same time.
        /// </summary>
        public AFCClient Client
        {
            get
            {
                lock (syncObject)
                {
                    if (Socket != null && !Socket.Connected)
                    {
                        Stop();
                    }
                    if (!Started)
                    {
                        Start();
                    }

                    return client;
                }
            }
        }

        /// <summary>
        /// Returns a GCHandle to the current client as an IntPtr, allocated on first use and freed
        /// when the service stops.
        /// </summary>
        [Obsolete]
        public IntPtr AFCHandle
        {
            get
            {
                return AllocHandle();
            }
        }

        /// <summary>
        /// Client is read inside this lock; Monitor locks are reentrant, so the nested lock on
        /// syncObject does not deadlock. A Normal handle keeps the client from being collected
        /// until CloseHandle frees it, and no second handle is made while one is held.
        /// </summary>
        private nint AllocHandle()
        {
            lock (syncObject)
            {
                if (afcHandle == IntPtr.Zero)
                {
                    afcHandle = (IntPtr)GCHandle.Alloc(Client, GCHandleType.Normal);
                }
                return afcHandle;
            }
        }

        /// <summary>
        /// Frees the handle only when one is held and zeroes the field, so a second call does
        /// nothing.
        /// </summary>
        private void CloseHandle()
        {
            lock (syncObject)
            {
                if (afcHandle != IntPtr.Zero)
                {
                    GCHandle.FromIntPtr(afcHandle).Free();
                    afcHandle = IntPtr.Zero;
                }
            }
        }



        private AFCClient client;


        /// <summary>
        /// Zero means no handle is allocated; both AllocHandle and CloseHandle test it under
        /// syncObject.
        /// </summary>
        private IntPtr afcHandle = IntPtr.Zero;

        /// <summary>
        /// Guards the restart logic in Client and the handle field.
        /// </summary>
        private object syncObject = new object();
        /// <summary>
        /// One scheduler per direction, so sends and receives are queued independently.
        /// </summary>
        private readonly IAsyncTaskScheduler sendChannel = new SingleAsyncTaskScheduler();
        private readonly IAsyncTaskScheduler receiveChannel = new SingleAsyncTaskScheduler();

        /// <summary>
        /// Stops the connection before clearing both schedulers, then lets the base class finish
        /// disposing.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Stop();
                receiveChannel.Clear();
                sendChannel.Clear();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Frees the handle on each stop, so the next AllocHandle refers to the client of the next
        /// connection.
        /// </summary>
        protected override void OnStoped()
        {
            CloseHandle();
            base.OnStoped();
        }

        /// <summary>
        /// Replaces client with a new AFCClient over the current Socket; Client returns this
        /// object.
        /// </summary>
        protected override void OnStarted()
        {
            client = new AFCClient(Socket);
        }

        /// <summary>
        /// Shared name-to-index table for GetFileType, filled on first use.
        /// </summary>
        private static Dictionary<string, int> fileTypeIndexes;
    }
}
