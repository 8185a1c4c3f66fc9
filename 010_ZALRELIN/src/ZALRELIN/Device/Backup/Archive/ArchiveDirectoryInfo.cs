/*
 * Represents a folder inside a zip archive, and answers listings, lookups and existence checks by
 * scanning the full entry list of the ArchiveInfo it belongs to. A folder is identified by
 * archivePath, the entry-style prefix ending in "/" (empty for the archive root), and by depth,
 * the count of "/" in that prefix. A child matches when its name starts with the prefix and its
 * depth fits. ArchiveInfo derives from this class and points archive at itself, so the root folder
 * and the archive are one object.
 */
using System;
using System.IO;
using System.Collections.Generic;
using ZALRELIN.Common;
using ICSharpCode.SharpZipLib.Zip;

namespace ZALRELIN.Device.Backup.Archive
{
	public class ArchiveDirectoryInfo : IArchiveDirectoryInfo
	{
		/// <summary>
		/// The archive whose entries are scanned. For an ArchiveInfo, this is the object itself.
		/// </summary>
		protected ArchiveInfo archive;
		/// <summary>
		/// The prefix that entries under this folder start with, for example "docs/img/". It is
		/// empty for the root, which then matches every entry.
		/// </summary>
		protected string archivePath;

		int depth;

		/// <summary>
		/// Root constructor, used through ArchiveInfo: the name and times come from the archive
		/// file on disk, depth is 0 and the prefix is empty.
		/// </summary>
		internal ArchiveDirectoryInfo(string archivePath)
		{
			this.FullName = archivePath;
			this.Name = UnixPath.GetFileName(archivePath);
			this.Extension = UnixPath.GetExtension(archivePath);

			this.CreationTime = File.GetCreationTime(archivePath);
			this.LastWriteTime = File.GetLastWriteTime(archivePath);

			this.depth = 0;

			this.archivePath = string.Empty;
		}

		/// <summary>
		/// Builds a folder from a zip folder entry, whose name ends in "/". FullName drops that
		/// slash while archivePath keeps it. A null entry leaves every field at its default.
		/// </summary>
		internal ArchiveDirectoryInfo(ArchiveInfo archive, ZipEntry entry)
		{
			this.archive = archive;

			if (entry != null)
			{
				this.FullName = entry.Name.TrimEnd('/');
				this.Name = UnixPath.GetFileName(this.FullName);
				this.Extension = UnixPath.GetExtensionWithoutDot(this.FullName);

				this.CreationTime = entry.DateTime;
				this.LastWriteTime = entry.DateTime;

				this.archivePath = entry.Name;
				this.depth = GetDepth(entry.Name);
			}
		}

		/// <summary>
		/// Same as the entry constructor, but for a path given by the caller, which should end in
		/// "/" so that depth counts it. For example, "docs/img/" gives depth 2.
		/// </summary>
		internal ArchiveDirectoryInfo(ArchiveInfo archive, string path)
		{
			this.archive = archive;

			if (path != null)
			{
				this.FullName = path.TrimEnd('/');
				this.Name = UnixPath.GetFileName(this.FullName);
				this.Extension = UnixPath.GetExtensionWithoutDot(this.FullName);

				this.archivePath = path;
				this.depth = GetDepth(path);
			}
		}

		/// <summary>
		/// Counts "/" characters: "a/b/" gives 2 and "a/b.txt" gives 1.
		/// </summary>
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

		#region IArchiveDirectoryInfo

		public IArchiveDirectoryInfo[] GetDirectories(SearchOption searchOption)
		{
			List<IArchiveDirectoryInfo> result = new List<IArchiveDirectoryInfo>();

			ZipEntry[] entrys = this.archive.GetEntries();

			foreach (ZipEntry @entry in entrys)
			{
				if (!@entry.IsFile)
				{
					// Folder entry names end in "/", so one is subtracted before comparing with
					// this folder's depth. Inside "docs/" (depth 1), "docs/img/" counts 2, minus 1
					// gives 1, so it is a direct child; "docs/" itself gives 0 and is left out.
					int entryDepth = GetDepth(@entry.Name) - 1;

					if (searchOption == SearchOption.TopDirectoryOnly)
					{
						if (entryDepth == this.depth
							&& @entry.Name.StartsWith(this.archivePath, StringComparison.CurrentCultureIgnoreCase))
						{
							result.Add(new ArchiveDirectoryInfo(this.archive, @entry));
						}
					}
					else
					{
						if (entryDepth >= this.depth
							&& @entry.Name.StartsWith(this.archivePath, StringComparison.CurrentCultureIgnoreCase))
						{
							result.Add(new ArchiveDirectoryInfo(this.archive, @entry));
						}
					}
				}
			}

			return result.ToArray();
		}

		public IArchiveFileInfo[] GetFiles(SearchOption searchOption)
		{
			List<IArchiveFileInfo> result = new List<IArchiveFileInfo>();

			ZipEntry[] entrys = this.archive.GetEntries();

			foreach (ZipEntry @entry in entrys)
			{
				if (@entry.IsFile)
				{
					// File names have no trailing slash, so no correction is needed: "docs/a.txt"
					// has depth 1, which matches the folder "docs/".
					int entryDepth = GetDepth(@entry.Name);

					if (searchOption == SearchOption.TopDirectoryOnly)
					{
						if (entryDepth == this.depth
							&& @entry.Name.StartsWith(this.archivePath, StringComparison.CurrentCultureIgnoreCase))
						{
							result.Add(new ArchiveFileInfo(this.archive, @entry));
						}
					}
					else
					{
						if (entryDepth >= this.depth
							&& @entry.Name.StartsWith(this.archivePath, StringComparison.CurrentCultureIgnoreCase))
						{
							result.Add(new ArchiveFileInfo(this.archive, @entry));
						}
					}
				}
			}

			return result.ToArray();
		}

		public IArchiveFileInfo GetFileInfo(string fileName)
		{
			// The prefix already ends in "/" (or is empty at the root), so "docs/" + "a.txt"
			// yields the entry name "docs/a.txt".
			ArchiveFileInfo info = new ArchiveFileInfo(this.archive, archivePath + fileName);

			return info;
		}

		public IArchiveDirectoryInfo GetDirectoryInfo(string directoryName)
		{
			// Appends "/" so the new folder gets a proper prefix and depth; "docs/" + "img" gives
			// "docs/img/" with depth 2.
			ArchiveDirectoryInfo info = new ArchiveDirectoryInfo(this.archive, archivePath + directoryName + "/");

			return info;
		}

		public virtual void Delete()
		{
			// Passes the folder prefix, slash included, to the archive as the entry name to
			// delete.
			this.archive.Delete(this.archivePath);
		}

		public virtual void Create()
		{
			// Adds the folder entry under its name without the trailing slash.
			this.archive.AddDirectory(this.FullName);
		}

		public IArchiveDirectoryInfo Parent
		{
			get
			{
				string path = this.FullName;

				// At the archive root, the parent is the host folder that holds the archive file.
				if (string.IsNullOrEmpty(this.archivePath))
				{
					return new ArchiveHostDirectoryInfo(System.IO.Path.GetDirectoryName(path));
				}
				else
				{
					if (path.Length > 3 && path.EndsWith("/"))
					{
						path = path.Substring(0, path.Length - 1);
					}

					string dirName = UnixPath.GetDirectoryName(path);

					// A null directory name means this folder has no parent.
					if (dirName == null)
					{
						return null;
					}

					// The parent is rebuilt with a trailing "/" to keep its prefix and depth
					// consistent with the other constructors.
					ArchiveDirectoryInfo info = new ArchiveDirectoryInfo(this.archive, dirName + "/");

					return info;
				}
			}
		}

		public virtual bool Exists
		{
			get
			{
				// Folder entries are stored with a trailing slash, so the trimmed FullName gets
				// the slash back before the case-insensitive comparison.
				string dirName = this.FullName + '/';

				ZipEntry[] entrys = this.archive.GetEntries();

				foreach (ZipEntry @entry in entrys)
				{
					if (!@entry.IsFile && string.Equals(@entry.Name, dirName, StringComparison.CurrentCultureIgnoreCase))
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
				return FileSystemType.Directory;
			}
		}

		public int Depth
		{
			get
			{
				return this.depth;
			}
		}

		#endregion

		internal string ArchivePath
		{
			get
			{
				return this.archivePath;
			}
		}
	}
}
