/*
 * Presents a device file, described by an IDeviceFileInfo and reached through an IFileManager, as
 * a local file target and source. Reads and Open calls go straight to the file manager. Create
 * chooses between a raw stream, a BufferedStream sized from the file length, and, in buffered
 * mode, one shared full-buffered stream whose progress is forwarded through
 * BufferedProgressChanged. The setters for times and attributes throw NotSupportedException.
 */
using System;
using System.IO;
using System.ComponentModel;
using ZALRELIN.Common;

namespace ZALRELIN.Device
{
    public class DeviceFileInfoConsumer : IFileConsumer, IBufferedStream
	{
		#region Private Data
		private IFileManager fileManager;
        private IDeviceFileInfo fileInfo;
        private readonly object syncRoot = new object();
        private bool buffered;
        /// <summary>
        /// Created by the first buffered Create and reused by later calls until Dispose clears it.
        /// </summary>
        private StreamConsumer bufferedSource;
		#endregion
		
		#region Construtor
		public DeviceFileInfoConsumer(IFileManager fileManager, IDeviceFileInfo fileInfo, bool buffered = false)
		{
			this.fileManager = fileManager;
            this.fileInfo = fileInfo;
            this.buffered = buffered;
        }
		#endregion

		#region IDisposable Members
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		protected virtual void Dispose(bool disposing)
		{
            // The field is copied to a local and cleared before disposing, so the stream is
            // disposed only once, and a later Create opens a new one.
            StreamConsumer temp = this.bufferedSource;
            if (temp != null)
            {
                this.bufferedSource = null;
                temp.Dispose();
            }
		}
		#endregion

		#region IFileInfo Members
		public string Name
		{
            get { return fileInfo.Name; }
		}

		public string FullName
		{
            get { return fileInfo.Path; }
		}

		public string Extension
		{
			get { return fileInfo.Name.GetExtensionWithoutDot(); }
		}

		public long Length
		{
            get { return fileInfo.Length; }
		}

        public string MimeType
        {
            get { return MimeTypes.MimeTypeByFileName(this.fileInfo.Name); }
        }

		public DateTime CreationTime
		{
            get { return fileInfo.CreationTime; }
			set { throw new NotSupportedException(); }
		}

		public DateTime LastWriteTime
		{
            get { return fileInfo.LastWriteTime; }
			set { throw new NotSupportedException(); }
		}

		public DateTime LastAccessTime
		{
			get 
            {
                // Falls back to CreationTime when no write time is recorded, that is, when it
                // equals DateTime.MinValue.
                DateTime time = fileInfo.LastWriteTime;
                if (time == DateTime.MinValue)
                    time = fileInfo.CreationTime;
                return time;
            }
			set { throw new NotSupportedException(); }
		}

		public FileAttributes Attributes
		{
			get { return FileAttributes.Normal; }
			set { throw new NotSupportedException(); }
		}

		public bool Exists
		{
            // True whenever a file info was supplied. The device itself is not queried.
            get { return (fileInfo != null); }
		}

		public bool IsVirtual
		{
			get { return true; }
		}

		public Stream Create(FileOptions options)
		{
			lock (syncRoot)
			{
				StreamConsumer parent = bufferedSource;
				if (parent == null)
				{
					Stream dest = fileManager.Open(fileInfo.Path, FileStreamAccess.Write, options);
					// Unbuffered mode, or a request for WriteThrough or SequentialScan, skips full
					// buffering.
					if (!buffered || ((options & (FileOptions.WriteThrough | FileOptions.SequentialScan)) != 0))
					{
						if ((options & (FileOptions.WriteThrough | FileOptions.SequentialScan)) == 0)
						{
							// The buffer size is the file length capped at 4096, rounded up to a
							// multiple of 1024, and at least 1024. For example, a length of 2500
							// gives 3072, 0 gives 1024, and 4096 or more gives 4096.
							return new BufferedStream(dest, Math.Max(1024, ((int)Math.Min(4096, fileInfo.Length) + 1023) / 1024 * 1024));
						}
						// With WriteThrough or SequentialScan, the manager's stream is returned
						// without a wrapper.
						return dest;
					}

					Stream stream = FullBufferedStream.Buffered(dest, options);
					stream.AddBufferedProgressHandler(OnBufferedProgressChanged);
					// Once this is set, every later Create is served by this consumer under the
					// same lock, whatever options it passes.
					bufferedSource = parent = new StreamConsumer(stream, true);
				}
				return parent.Create(options);
			}
        }

        protected void OnBufferedProgressChanged(object sender, ProgressChangedEventArgs e)
        {
             // The delegate is copied first, so an unsubscribe between the check and the call
             // cannot leave it null. The stream, not this object, is passed on as sender.
             ProgressChangedEventHandler temp = this.BufferedProgressChanged;
            if (temp != null)
            {
                temp(sender, e);
            }
        }

		public void Refresh()
		{
		}

		public void Delete()
		{
            fileManager.Delete(fileInfo.Path);
		}

		#endregion

        
		#region IFileSystemInfo Members

		public IFileSystemPathUtils PathUtils
		{
			// Device paths are handled with the shared Unix-style path utilities.
			get { return UnixPathUtilsBase.Instance; }
		}

		#endregion

        #region IBufferedStream Members

        public StreamBufferedLevel BufferedLevel
        {
			get { return buffered ? StreamBufferedLevel.Full : StreamBufferedLevel.Disable; }
        }

        #endregion

        #region IFileSystemObject Members

        public FileSystemType FileType
        {
            get { return FileSystemType.File; }
        }

        public IDirectoryInfo Parent
        {
			get { return null; }
        }

        public bool IsReadOnly
        {
			get { return false; }
        }

        #endregion

        #region IFileSystemCopyable Members

        public void CopyTo(IMutableFileInfo destFileInfo, bool overwrite)
        {
            throw new NotSupportedException();
        }

        #endregion

        #region IFileProvider Members

        public Stream OpenRead(FileOptions options)
        {
            return fileManager.Open(fileInfo.Path, FileStreamAccess.Read, options);
        }

		#endregion

        public Stream Open(FileStreamAccess access, FileOptions options)
		{
			return fileManager.Open(fileInfo.Path, access, options);
        }

        #region Events

        public event ProgressChangedEventHandler BufferedProgressChanged;

        #endregion
    }
}
