/*
 * Adapts a folder on the host file system to the same directory interface as archive folders, so
 * callers can walk a host folder and a zip archive alike. Each member forwards to a
 * System.IO.DirectoryInfo, and child folders and files are wrapped as host objects in turn.
 * ArchiveDirectoryInfo returns one of these as the parent of an archive root.
 */
using System.IO;
using System.Collections.Generic;

namespace ZALRELIN.Device.Backup.Archive
{
	public class ArchiveHostDirectoryInfo : IArchiveDirectoryInfo
	{
		DirectoryInfo dirInfo;

		public ArchiveHostDirectoryInfo(DirectoryInfo dirInfo)
		{
			this.dirInfo = dirInfo;
		}

		public ArchiveHostDirectoryInfo(string dirFullName)
		{
			this.dirInfo = new DirectoryInfo(dirFullName);
		}
	
		public IArchiveDirectoryInfo[] GetDirectories(SearchOption searchOption)
		{
			List<IArchiveDirectoryInfo> result = new List<IArchiveDirectoryInfo>();

			// A match-all search pattern is passed, together with the caller's recursion
			// choice.
			DirectoryInfo[] entrys = this.dirInfo.GetDirectories("*", searchOption);

			foreach (DirectoryInfo info in entrys)
			{
				result.Add(new ArchiveHostDirectoryInfo(info));
			}

			return result.ToArray();

		}

		public IArchiveFileInfo[] GetFiles(SearchOption searchOption)
		{
			List<IArchiveFileInfo> result = new List<IArchiveFileInfo>();

			FileInfo[] entrys = this.dirInfo.GetFiles("*", searchOption);

			foreach (FileInfo info in entrys)
			{
				result.Add(new ArchiveHostFileInfo(info));
			}

			return result.ToArray();
		}

		public IArchiveDirectoryInfo GetDirectoryInfo(string directoryName)
		{
			// Path.Combine joins the names with the host separator. The resulting folder need not
			// exist yet and can be made with Create.
			string dir = Path.Combine(this.dirInfo.FullName, directoryName);

			return new ArchiveHostDirectoryInfo(dir);
		}

		public IArchiveFileInfo GetFileInfo(string fileName)
		{
			string file = Path.Combine(this.dirInfo.FullName, fileName);

			return new ArchiveHostFileInfo(file);
		}

		public void Create()
		{
			// DirectoryInfo.Create does nothing when the folder already exists.
			this.dirInfo.Create();
		}

		#region IArchiveFileSystemInfo

		public string Name
		{
			get
			{
				return this.dirInfo.Name;
			}
		}

		public string FullName
		{
			get
			{
				return this.dirInfo.FullName;
			}
		}

		public string Extension
		{
			get
			{
				return this.dirInfo.Extension;
			}
		}

		public System.DateTime CreationTime
		{
			get
			{
				return this.dirInfo.CreationTime;
			}
			set
			{
				this.dirInfo.CreationTime = value;
			}
		}

		public System.DateTime LastWriteTime
		{
			get
			{
				return this.dirInfo.LastWriteTime;
			}
			set
			{
				this.dirInfo.LastWriteTime = value;
			}
		}

		public FileSystemType FileType
		{
			get
			{
				return FileSystemType.Directory;
			}
		}

		public bool Exists
		{
			get
			{
				return this.dirInfo.Exists;
			}
		}

		/// <summary>
		/// Host folders always report depth 0, wherever they sit on disk.
		/// </summary>
		public int Depth
		{
			get
			{
				return 0;
			}
		}

		#endregion

		#region IArchiveDirectoryInfo

		public void Delete()
		{
			// The parameterless DirectoryInfo.Delete throws IOException when the folder is not
			// empty.
			this.dirInfo.Delete();
		}

		public IArchiveDirectoryInfo Parent
		{
			get
			{
				// At a root of the host file system, DirectoryInfo.Parent is null, and the wrapper
				// then holds null.
				return new ArchiveHostDirectoryInfo(dirInfo.Parent);
			}
		}

		#endregion
	}
}
