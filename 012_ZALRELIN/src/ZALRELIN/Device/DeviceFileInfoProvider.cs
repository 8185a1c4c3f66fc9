/*
 * Presents a single device file as a read-only, virtual file provider. Metadata comes from the
 * device file entry, reads go through the file manager, and the setters throw
 * NotSupportedException. OpenRead chooses one of three strategies from the options and the
 * buffered flag: a raw device stream, a BufferedStream sized to the file, or a fully buffered
 * stream that is created once under the lock and shared by later reads. Buffering progress from
 * that shared stream is passed on through BufferedProgressChanged, and Dispose releases it.
 */
using System;
using System.Collections.Generic;
using ZALRELIN.Common;
using System.IO;
using System.ComponentModel;

namespace ZALRELIN.Device
{
    public class DeviceFileInfoProvider : IFileProvider, IBufferedStream
    {
        readonly object syncRoot = new object();

        IFileManager fileManager;
        IDeviceFileInfo fileInfo;

        bool buffered;

        /// <summary>
        /// Provider over the fully buffered stream; null until the first buffered OpenRead and
        /// again after Dispose.
        /// </summary>
        StreamProvider bufferedSource;


        public DeviceFileInfoProvider(IFileManager fileManager, IDeviceFileInfo fileInfo, bool buffered = false)
        {
            this.fileManager = fileManager;
            this.fileInfo = fileInfo;
            this.buffered = buffered;
        }


        #region IDisposable 成员

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // The field is cleared before disposal, so a second Dispose finds nothing to release.
            var bufferedSource = this.bufferedSource;
            if (bufferedSource != null)
            {
                this.bufferedSource = null;
                bufferedSource.Dispose();
            }
        }

        #endregion
        #region IFileSystemInfo 成员

        public string Name
        {
            get { return this.fileInfo.Name; }
        }

        public string FullName
        {
            get { return this.fileInfo.Path; }
        }

        public string Extension
        {
            get { return System.IO.UnixPath.GetExtensionWithoutDot(this.fileInfo.Name); }
        }
        public long Length
        {
            get { return this.fileInfo.Length; }
        }

        public string MimeType
        {
            get { return MimeTypes.MimeTypeByFileName(this.fileInfo.Name); }
        }


        public DateTime CreationTime
        {
            get
            {
                return this.fileInfo.CreationTime;
            }
            set
            {
                throw new NotSupportedException();
            }
        }


        public DateTime LastWriteTime
        {
            get
            {
                return this.fileInfo.LastWriteTime;
            }
            set
            {
                throw new NotSupportedException();
            }
        }


        public DateTime LastAccessTime
        {
            get
            {
                // Falls back to the creation time when the last write time is unset, that is,
                // DateTime.MinValue.
                DateTime DateTime = fileInfo.LastWriteTime;
                if (DateTime == DateTime.MinValue)
                    DateTime = fileInfo.CreationTime;
                return DateTime;
            }
            set
            {
                throw new NotSupportedException();
            }
        }

        public FileAttributes Attributes
        {
            get { return System.IO.FileAttributes.Normal; }
            set { throw new NotSupportedException(); }
        }

        public bool Exists
        {
            get { return this.fileInfo != null; }
        }

        public bool IsVirtual
        {
            get { return true; }
        }

        public Stream OpenRead(System.IO.FileOptions options)
        {
            lock (this.syncRoot)
            {
                var bufferedSource = this.bufferedSource;
                // Once a buffered source exists, every later call reads from it whatever the
                // options.
                if (bufferedSource == null)
                {
                    var stream = this.fileManager.Open(this.fileInfo.Path, FileStreamAccess.Read, options);
                    // Unbuffered or lightly buffered reads are used when buffering is off or the
                    // caller asks for write-through or sequential access; those streams are not
                    // kept.
                    if (!this.buffered || (options & (System.IO.FileOptions.WriteThrough | System.IO.FileOptions.SequentialScan)) != 0)
                    {
                        // Buffer size is the file length clamped to 1..4096 and rounded up to a
                        // multiple of 1024. Example: 0 bytes becomes 1 and so 1024, 3000 gives
                        // 3072, and anything from 3073 up gives 4096.
                        if ((options & (System.IO.FileOptions.WriteThrough | System.IO.FileOptions.SequentialScan)) == 0)
                            return new System.IO.BufferedStream(stream, (((int)Math.Max(1, Math.Min(4096, this.fileInfo.Length))) + 1023) / 1024 * 1024);
                        else
                            return stream;
                    }
                    else
                    {
                        // The fully buffered stream is hooked up for progress reporting, wrapped
                        // in a StreamProvider and stored, so later readers share one buffer.
                        var bufferedStream = FullBufferedStream.Buffered(stream, options);
                        IBufferedStreamHelper.AddBufferedProgressHandler(bufferedStream, new ProgressChangedEventHandler(OnBufferedProgressChanged));
                        this.bufferedSource = bufferedSource = new StreamProvider(bufferedStream, true);
                    }
                }
                return bufferedSource.OpenRead(options);
            }

        }
        public event ProgressChangedEventHandler BufferedProgressChanged;

        protected void OnBufferedProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            var handler = this.BufferedProgressChanged;
            // Progress is re-raised with the original sender rather than with this provider.
            if (handler != null)
                handler(sender, e);
        }


        public void Refresh()
        {
        }

        public void Delete()
        {
            this.fileManager.Delete(this.fileInfo.Path);
        }

        public IFileSystemPathUtils PathUtils
        {
            get { return UnixPathUtilsBase.Instance; }
        }

        #endregion

        public StreamBufferedLevel BufferedLevel
        {
            // Reports PartialBuffered whenever buffering is enabled, whether or not a buffered
            // stream has been created yet.
            get { return this.buffered ? StreamBufferedLevel.PartialBuffered : StreamBufferedLevel.NotBuffered; }
        }



        /// <summary>
        /// the type of the file system.
        /// </summary>
        public FileSystemType FileType
        {
            get
            {
                return FileSystemType.File;
            }
        }



        #region IFileInfo 成员


        public IDirectoryInfo Parent
        {
            get { return null; }
        }

        public bool IsReadOnly
        {
            get { return true; }
        }

        public void CopyTo(IMutableFileInfo destFileInfo, bool overwrite)
        {
            // The destination is created before the source is opened. SequentialScan yields a raw
            // stream unless a buffered source has already been created.
            using (var destStream = IFileConsumerHelper.Create(destFileInfo))
            {
                using (var srcStream = this.OpenRead(FileOptions.SequentialScan))
                {
                    StreamHelper.CopyTo(srcStream, destStream);
                }
            }

        }


        #endregion
    }
}
