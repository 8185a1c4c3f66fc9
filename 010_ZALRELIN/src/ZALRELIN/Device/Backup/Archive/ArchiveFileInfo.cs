/*
 * Represents a file entry inside a zip archive, and hands reads, writes and deletion to the owning
 * ArchiveInfo by the entry's full name. It can also wrap a host FileInfo; in that case it has no
 * archive and only its descriptive properties are filled. Depth counts the "/" characters in the
 * entry name, which matches the folder depth that ArchiveDirectoryInfo listings compare against.
 */
using System;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;

namespace ZALRELIN.Device.Backup.Archive
{
	public class ArchiveFileInfo : IArchiveFileSystemInfo, IArchiveFileInfo
	{
		ArchiveInfo archive;
		int depth;
		/// <summary>
		/// Set only by the host-file constructor, and the archive stays null in that case.
		/// </summary>
		FileInfo fileInfo;

		/// <summary>
		/// Depth is 0, and the extension loses its leading dot, so ".txt" becomes "txt".
		/// </summary>
		internal ArchiveFileInfo(FileInfo fileInfo)
		{
			this.fileInfo = fileInfo;

			this.FullName = fileInfo.FullName;
			this.Name = fileInfo.Name;
			this.Extension = fileInfo.Extension.TrimStart(new char[] { '.' });
			this.CreationTime = fileInfo.CreationTime;
			this.Length = fileInfo.Length;
			this.depth = 0;
		}

		internal ArchiveFileInfo(ArchiveInfo archive, ZipEntry entry)
		{
			this.archive = archive;

			this.FullName = entry.Name;
			this.Name = UnixPath.GetFileName(this.FullName);
			this.Extension = UnixPath.GetExtension(this.FullName);
			this.CreationTime = entry.DateTime;
			this.Length = entry.Size;
			this.depth = GetDepth(this.FullName);
		}

		/// <summary>
		/// Looks the entry up by name. Length is -1 when no entry of that name exists, and
		/// CreationTime is the archive file's, not the entry's.
		/// </summary>
		internal ArchiveFileInfo(ArchiveInfo archive, string fileName)
		{
			this.archive = archive;

			this.FullName = fileName;
			this.Name = UnixPath.GetFileName(fileName);
			this.Extension = UnixPath.GetExtension(fileName);
			this.CreationTime = archive.CreationTime;

			this.depth = GetDepth(FullName);

			ZipEntry entry = archive.GetEntry(fileName);

			if (entry != null)
			{
				this.Length = entry.Size;
			}
			else
			{
				this.Length = -1; 
			}
		}

		private int GetDepth(string path)
		{
			int result = 0;

			foreach (char c in path)
			{
				if (c == '/')
				{
					result++;
				}
			}

			return result;
		}

		#region IArchiveFileInfo

		public void Delete()
		{
			// Only an entry of the zip is deleted from the archive; one built from a host FileInfo
			// has no archive.
			if (fileInfo == null)
			{
				this.archive.Delete(this.FullName);
			}
		}

		public Stream OpenRead()
		{
			// Reading, and both Create overloads, go to the archive under this entry's full name.
			// Create() returns a stream to write the new entry into, while Create(Stream) hands
			// the given stream to the archive to add.
			return this.archive.OpenRead(this.FullName);
		}

		public Stream Create()
		{
			return this.archive.Create(this.FullName);
		}

		public void Create(Stream stream)
		{
			this.archive.Create(stream, this.FullName);
		}

		public string DirectoryName
		{
			get
			{
				string parent = System.IO.UnixPath.GetDirectoryName (this.FullName);
				return parent;
            }
		}

		public IArchiveDirectoryInfo Directory
		{
			get
			{
				string parent = this.DirectoryName;

				if (parent == null)
				{
					return null;
				}

				// A folder's archive path ends with "/", as zip folder entries do; the root's is "".
				return new ArchiveDirectoryInfo(this.archive, parent.Length == 0 ? parent : parent + "/");
			}
		}

		public virtual bool Exists
		{
			get
			{
				string fileName = this.FullName;

				ZipEntry[] entries = this.archive.GetEntries();

				foreach (ZipEntry entry in entries)
				{
					// Matches file entries only, compared by ordinal and ignoring case, over a
					// fresh scan of all entries on every call.
					if (entry.IsFile && string.Equals(entry.Name, fileName, StringComparison.OrdinalIgnoreCase))
					{
						return true;
					}
				}

				return false;
			}
		}

		#endregion

		#region IArchiveFileSystemInfo

		public string Name
		{
			get;
			private set;
		}

		public string FullName
		{
			get;
			private set;
		}

		public string Extension
		{
			get;
			private set;
		}

		public DateTime CreationTime
		{
			get; set;
		}

		public DateTime LastWriteTime
		{
			get; set;
		}

		public FileSystemType FileType
		{
			get
			{
				return FileSystemType.File;
			}
		}

		public long Length
		{
			get;
			private set;
		}

		public int Depth
		{
			get
			{
				return this.depth;
			}
		}

		#endregion
	}
}
