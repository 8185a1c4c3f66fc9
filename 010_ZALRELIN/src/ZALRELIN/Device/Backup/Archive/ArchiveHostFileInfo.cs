/*
 * Adapts a host file to the archive file interface by forwarding each member to a
 * System.IO.FileInfo, so host files can stand where archive entries do.
 */
using System;
using System.IO;

namespace ZALRELIN.Device.Backup.Archive
{
	public class ArchiveHostFileInfo : IArchiveFileInfo
	{
		FileInfo fileInfo;

		public ArchiveHostFileInfo(FileInfo fileInfo)
		{
			this.fileInfo = fileInfo;
		}

		public ArchiveHostFileInfo(string fullName)
		{
			this.fileInfo = new FileInfo(fullName);
		}

		public long Length
		{
			get
			{
				// FileInfo.Length throws FileNotFoundException when the file does not exist.
				return this.fileInfo.Length;
			}
		}

		public string DirectoryName
		{
			get
			{
				return this.fileInfo.DirectoryName;
			}
		}

        public IArchiveDirectoryInfo Directory
        {
			get
			{
				return new ArchiveHostDirectoryInfo(this.fileInfo.Directory);
			}
        }

		public Stream OpenRead()
		{
			return this.fileInfo.OpenRead();
		}

		public Stream Create()
		{
			// Creates the file, or truncates it if it exists, and returns a writable FileStream.
			return this.fileInfo.Create();
		}

		public void Create(Stream stream)
		{
			// This type does not accept content from a stream; ArchiveFileInfo does.
			throw new NotSupportedException();
		}

		#region IArchiveFileSystemInfo

		public string Name
		{
			get
			{
				return this.fileInfo.Name;
			}
		}

		public string FullName
		{
			get
			{
				return this.fileInfo.FullName;
			}
		}

		public string Extension
		{
			get
			{
				return this.fileInfo.Extension;
			}
		}

		public DateTime CreationTime
		{
			get
			{
				return this.fileInfo.CreationTime;
			}
			set
			{
				this.fileInfo.CreationTime = value;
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
				this.fileInfo.LastWriteTime = value;
			}
		}

		public FileSystemType FileType
		{
			get
			{
				return FileSystemType.File;
			}
		}

		public bool Exists
		{
			get
			{
				return this.fileInfo.Exists;
			}
		}

		public int Depth
		{
			get
			{
				// Host files report depth -1, unlike archive entries, whose depth counts the
				// slashes in their path.
				return -1;
			}
		}

		public void Delete()
		{
			this.fileInfo.Delete();
		}

		#endregion
	}
}
