/*
 * Maps paths onto a local folder named by the settings' RootPath and carries out file and
 * directory operations there. Each path-taking method first runs NormalizePath, which drops one
 * leading '/' and turns '/' into the platform separator. Most methods then use the result as given
 * if it already names an existing entry, and otherwise combine it with rootPath. Most failures are
 * caught and turned into false, null, an empty array or Stream.Null, usually with a warning
 * through BADeviceCommand.ShowWarning, so callers test results rather than catch exceptions.
 * Returned streams belong to the caller.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace iPodDevice.VirSystem
{
	internal class LocalFileSystem : IVirtualFileSystem, IDisposable
	{
		/// <summary>
		/// Base folder for relative paths. It is set once in the constructor and not reassigned, so
		/// it is the only state the instance carries between calls.
		/// </summary>
		private string rootPath;

		public LocalFileSystem(DeviceSettings settings)
		{
			this.rootPath = settings.RootPath;
		}

		public bool GetEntryInfo(out FileEntryInfo info, string path)
		{
			bool flag;
			// FullPath and Name are filled in from the caller's path before normalization, so on a
			// miss they are still set and only Type and Size keep their defaults.
			info = new FileEntryInfo();
			try
			{
				info.FullPath = path;
				info.Name = Path.GetFileName(path);
				string empty = string.Empty;
				this.NormalizePath(path, out path);
				if (File.Exists(path))
				{
					empty = path;
				}
				else
				{
					empty = Path.Combine(this.rootPath, path);
				}
				// FileExists and DirectoryExists normalize and resolve the already resolved path
				// again. A full path passes through unchanged because it exists as given.
				if (this.FileExists(empty) || this.DirectoryExists(empty))
				{
					// FileInfo is used for folders too, because its Attributes carry the Directory
					// flag. Length is read only for files because it throws for a folder.
					FileInfo fileInfo = new System.IO.FileInfo(empty);
					if ((fileInfo.Attributes & System.IO.FileAttributes.Directory) != System.IO.FileAttributes.Directory)
					{
						info.Type = FileEntryType.File;
						info.Size = fileInfo.Length;
					}
					else
					{
						info.Type = FileEntryType.Directory;
					}
					flag = true;
				}
				else
				{
					flag = false;
				}
			}
			catch (Exception exception)
			{
				BADeviceCommand.ShowWarning(string.Format(StringTable.Get(12249), path, exception), MessageLevel.Normal);
				flag = false;
			}
			return flag;
		}

		public System.IO.Stream OpenFile(string path, FileOpenMode mode)
		{
			System.IO.Stream stream;
			this.NormalizePath(path, out path);
			string empty = string.Empty;
			if (File.Exists(path))
			{
				empty = path;
			}
			else
			{
				empty = Path.Combine(this.rootPath, path);
			}
			// Failures and unknown modes return Stream.Null rather than null, so callers compare
			// against Stream.Null. An unknown mode gives no warning.
			System.IO.Stream stream1 = System.IO.Stream.Null;
			try
			{
				switch (mode)
				{
					// Append creates the file if it is missing and opens it write-only, positioned
					// at its end.
					case FileOpenMode.Append:
					{
						System.IO.Stream fileStream = new FileStream(empty, System.IO.FileMode.Append, System.IO.FileAccess.Write);
						stream = fileStream;
						break;
					}
					case FileOpenMode.Read:
					case FileOpenMode.OpenRead:
					{
						System.IO.Stream stream2 = new FileStream(empty, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read);
						stream = stream2;
						break;
					}
					// Modify requires the file to exist and opens it for reading and writing
					// without truncating it.
					case FileOpenMode.Modify:
					{
						System.IO.Stream fileStream1 = new FileStream(empty, System.IO.FileMode.Open, System.IO.FileAccess.ReadWrite);
						stream = fileStream1;
						break;
					}
					// Create truncates an existing file to zero length and blocks every other open
					// until the stream is disposed.
					case FileOpenMode.Create:
					{
						System.IO.Stream fileStream2 = new FileStream(empty, System.IO.FileMode.Create, System.IO.FileAccess.ReadWrite, System.IO.FileShare.None);
						stream = fileStream2;
						break;
					}
					default:
					{
						stream = stream1;
						break;
					}
				}
			}
			catch (Exception exception)
			{
				stream1 = System.IO.Stream.Null;
				BADeviceCommand.ShowWarning(string.Concat(StringTable.Get(12326), exception.Message), MessageLevel.Normal);
				stream = stream1;
			}
			return stream;
		}

		public System.IO.Stream OpenFile(string path, FileOpenMode mode, long offset, long count)
		{
			System.IO.Stream stream;
			System.IO.Stream stream1;
			try
			{
				this.NormalizePath(path, out path);
				string empty = string.Empty;
				if (File.Exists(path))
				{
					empty = path;
				}
				else
				{
					empty = Path.Combine(this.rootPath, path);
				}
				// The resolved path goes back through the two-argument OpenFile, which normalizes
				// and resolves it once more; a full path is left as it is.
				System.IO.Stream stream2 = this.OpenFile(empty, mode);
				if (stream2 != null && stream2 != System.IO.Stream.Null)
				{
					// count is cast to int, so the whole range is buffered in one array in memory.
					byte[] bArray = new byte[(int)count];
					// When the stream cannot seek, offset is ignored and reading starts at the
					// beginning.
					if (stream2.CanSeek)
					{
						stream2.Position = offset;
					}
					// A short read gives a returned stream that holds only the bytes read.
					int num = stream2.Read(bArray, 0, (int)count);
					stream2.Dispose();
					// For a 100-byte file with offset 90 and count 20, the stream holds 10 data
					// bytes.
					System.IO.Stream memoryStream = new System.IO.MemoryStream(bArray, 0, num);
					stream = memoryStream;
				}
				else
				{
					stream = System.IO.Stream.Null;
				}
			}
			catch (Exception exception)
			{
				BADeviceCommand.ShowWarning(string.Concat(StringTable.Get(12419), exception.Message), MessageLevel.Normal);
				stream1 = System.IO.Stream.Null;
				stream = stream1;
			}
			return stream;
		}

		public System.IO.Stream CreateFile(string path)
		{
			System.IO.Stream stream;
			this.NormalizePath(path, out path);
			string empty = string.Empty;
			if (File.Exists(path))
			{
				empty = path;
			}
			else
			{
				empty = Path.Combine(this.rootPath, path);
			}
			try
			{
				// FileMode.Create truncates an existing file, and the caller must dispose the
				// returned stream.
				System.IO.Stream fileStream = new FileStream(empty, System.IO.FileMode.Create, System.IO.FileAccess.ReadWrite);
				stream = fileStream;
			}
			catch (Exception exception)
			{
				BADeviceCommand.ShowWarning(string.Concat(StringTable.Get(12512), exception.Message), MessageLevel.Normal);
				stream = System.IO.Stream.Null;
			}
			return stream;
		}

		public string[] GetFiles(string path)
		{
			string[] strArrays;
			this.NormalizePath(path, out path);
			string empty = string.Empty;
			// Directory.Exists is tested here instead of File.Exists, so a path that names an
			// existing folder is taken as given.
			if (System.IO.Directory.Exists(path))
			{
				empty = path;
			}
			else
			{
				empty = Path.Combine(this.rootPath, path);
			}
			try
			{
				if (System.IO.Directory.Exists(empty))
				{
					List<string> strs = new List<string>();
					System.IO.DirectoryInfo directoryInfo = new System.IO.DirectoryInfo(empty);
					// Only the top level is listed, filtered by the pattern from StringTable, and
					// full paths are returned.
					FileInfo[] files = directoryInfo.GetFiles(StringTable.Get(12623), System.IO.SearchOption.TopDirectoryOnly);
					for (int i = 0; i < (int)files.Length; i++)
					{
						FileInfo fileInfo = files[i];
						strs.Add(fileInfo.FullName);
					}
					strArrays = strs.ToArray();
				}
				else
				{
					// A missing folder gives null, while an exception gives an empty array, so
					// callers must handle both.
					strArrays = null;
				}
			}
			catch (Exception exception)
			{
				BADeviceCommand.ShowWarning(string.Concat(StringTable.Get(12626), exception.Message), MessageLevel.Normal);
				strArrays = StringArrays.Empty;
			}
			return strArrays;
		}

		public string[] GetAllFiles(string path)
		{
			string[] strArrays;
			this.NormalizePath(path, out path);
			string empty = string.Empty;
			if (System.IO.Directory.Exists(path))
			{
				empty = path;
			}
			else
			{
				empty = Path.Combine(this.rootPath, path);
			}
			// There is no try block here, so an access error while walking subfolders reaches the
			// caller. A missing folder gives null.
			if (System.IO.Directory.Exists(empty))
			{
				strArrays = System.IO.Directory.GetFiles(empty, StringTable.Get(12729), System.IO.SearchOption.AllDirectories);
			}
			else
			{
				strArrays = null;
			}
			return strArrays;
		}

		public string[] GetDirectories(string path)
		{
			string[] strArrays;
			this.NormalizePath(path, out path);
			string empty = string.Empty;
			if (System.IO.Directory.Exists(path))
			{
				empty = path;
			}
			else
			{
				empty = Path.Combine(this.rootPath, path);
			}
			try
			{
				if (System.IO.Directory.Exists(empty))
				{
					// Full paths of the immediate subfolders are returned. A missing folder and an
					// error both give null.
					string[] directories = System.IO.Directory.GetDirectories(empty);
					strArrays = directories;
				}
				else
				{
					strArrays = null;
				}
			}
			catch (Exception exception)
			{
				BADeviceCommand.ShowWarning(string.Concat(StringTable.Get(12736), exception.Message), MessageLevel.Normal);
				strArrays = null;
			}
			return strArrays;
		}

		public string[] GetEntries(string path, FileEntryType types)
		{
			string[] strArrays;
			this.NormalizePath(path, out path);
			string empty = string.Empty;
			if (System.IO.Directory.Exists(path))
			{
				empty = path;
			}
			else
			{
				empty = Path.Combine(this.rootPath, path);
			}
			try
			{
				// The list is created before the existence check, so a missing folder yields an
				// empty array, not null as in GetFiles.
				List<string> strs = new List<string>();
				if (System.IO.Directory.Exists(empty))
				{
					System.IO.DirectoryInfo directoryInfo = new System.IO.DirectoryInfo(empty);
					// types is tested as flags. Directories are added before files, so passing
					// both flags lists every subfolder ahead of any file.
					if ((types & FileEntryType.Directory) == FileEntryType.Directory)
					{
						System.IO.DirectoryInfo[] directories = directoryInfo.GetDirectories(StringTable.Get(12623), System.IO.SearchOption.TopDirectoryOnly);
						for (int i = 0; i < (int)directories.Length; i++)
						{
							System.IO.DirectoryInfo directoryInfo1 = directories[i];
							strs.Add(directoryInfo1.FullName);
						}
					}
					if ((types & FileEntryType.File) == FileEntryType.File)
					{
						FileInfo[] fileInfoArray = directoryInfo.GetFiles(StringTable.Get(12623), System.IO.SearchOption.TopDirectoryOnly);
						for (int j = 0; j < (int)fileInfoArray.Length; j++)
						{
							FileInfo fileInfo = fileInfoArray[j];
							strs.Add(fileInfo.FullName);
						}
					}
				}
				strArrays = strs.ToArray();
			}
			catch (Exception exception)
			{
				BADeviceCommand.ShowWarning(string.Concat(StringTable.Get(12851), exception.Message), MessageLevel.Normal);
				strArrays = StringArrays.Empty;
			}
			return strArrays;
		}

		public bool CreateDirectory(string path)
		{
			bool flag;
			try
			{
				// Unlike the other methods, this one always combines with rootPath. Path.Combine
				// returns the second part unchanged when it is rooted, and
				// Directory.CreateDirectory also builds missing parents and succeeds if the folder
				// already exists.
				this.NormalizePath(path, out path);
				string str = string.Empty;
				str = Path.Combine(this.rootPath, path);
				System.IO.Directory.CreateDirectory(str);
				flag = true;
			}
			catch (Exception exception)
			{
				BADeviceCommand.ShowWarning(string.Concat(StringTable.Get(12954), exception.Message), MessageLevel.Normal);
				flag = false;
			}
			return flag;
		}

		public bool DeleteDirectory(string path)
		{
			bool flag;
			try
			{
				this.NormalizePath(path, out path);
				string empty = string.Empty;
				if (System.IO.Directory.Exists(path))
				{
					empty = path;
				}
				else
				{
					empty = Path.Combine(this.rootPath, path);
				}
				if (!System.IO.Directory.Exists(empty))
				{
					flag = false;
				}
				else
				{
					// The true argument deletes all contents recursively. If an entry cannot be
					// removed, the call throws and the method returns false after a warning.
					System.IO.Directory.Delete(empty, true);
					flag = true;
				}
			}
			catch (Exception exception)
			{
				BADeviceCommand.ShowWarning(string.Concat(StringTable.Get(13057), exception.Message), MessageLevel.Normal);
				flag = false;
			}
			return flag;
		}

		public bool DirectoryExists(string path)
		{
			this.NormalizePath(path, out path);
			string empty = string.Empty;
			if (System.IO.Directory.Exists(path))
			{
				empty = path;
			}
			else
			{
				empty = Path.Combine(this.rootPath, path);
			}
			return System.IO.Directory.Exists(empty);
		}

		public bool DeleteFile(string path)
		{
			bool flag;
			try
			{
				this.NormalizePath(path, out path);
				string empty = string.Empty;
				if (File.Exists(path))
				{
					empty = path;
				}
				else
				{
					empty = Path.Combine(this.rootPath, path);
				}
				// Existence is checked first, so false means nothing was found, while File.Delete
				// itself does not throw for a missing file.
				if (!File.Exists(empty))
				{
					flag = false;
				}
				else
				{
					File.Delete(empty);
					flag = true;
				}
			}
			catch (Exception exception)
			{
				BADeviceCommand.ShowWarning(string.Concat(StringTable.Get(13160), exception.Message), MessageLevel.Normal);
				flag = false;
			}
			return flag;
		}

		public bool FileExists(string path)
		{
			this.NormalizePath(path, out path);
			string empty = string.Empty;
			if (File.Exists(path))
			{
				empty = path;
			}
			else
			{
				empty = Path.Combine(this.rootPath, path);
			}
			return File.Exists(empty);
		}

		/// <summary>
		/// newName replaces only the last part of the path and stays in the same parent folder. A
		/// path that resolves only under rootPath is moved as a folder if a folder exists there.
		/// Errors return false with no warning.
		/// </summary>
		public bool Rename(string path, string newName)
		{
			bool flag;
			this.NormalizePath(path, out path);
			string empty = string.Empty;
			bool flag1 = true;
			// flag1 stays true unless the given path names an existing folder. A path resolved
			// under rootPath is checked for a folder again before the move.
			if (File.Exists(path))
			{
				empty = path;
			}
			else if (System.IO.Directory.Exists(path))
			{
				flag1 = false;
				empty = path;
			}
			else
			{
				empty = Path.Combine(this.rootPath, path);
			}
			if (!File.Exists(empty) && !System.IO.Directory.Exists(empty))
			{
				flag = false;
			}
			else
			{
				try
				{
					string directoryName = Path.GetDirectoryName(empty);
					// For a file resolved to root\Music\a.mp3 with newName "b.mp3", the target is
					// root\Music\b.mp3.
					string str = Path.Combine(directoryName, newName);
					if (!flag1 || System.IO.Directory.Exists(empty))
					{
						System.IO.Directory.Move(empty, str);
					}
					else
					{
						File.Move(empty, str);
					}
					flag = true;
				}
				catch (Exception)
				{
					flag = false;
				}
			}
			return flag;
		}

		private void NormalizePath(string path, out string normalized)
		{
			// On platforms that use '/' as the separator, only a path already under rootPath,
			// such as a full path that a listing returned, passes through unchanged.
			normalized = path;
			char directorySeparatorChar = System.IO.Path.DirectorySeparatorChar;
			// For rootPath "/mnt/ipod/" on a '/' platform the prefix is "/mnt/ipod/". "/mnt/ipod"
			// matches once '/' is appended, while "/mnt/ipodX/a" does not and becomes
			// "mnt/ipodX/a", which callers then combine with rootPath.
			if (!string.IsNullOrEmpty(path) && (directorySeparatorChar != '/' || !(path + '/').StartsWith(this.rootPath.TrimEnd('/') + '/')))
			{
				// Only one leading '/' is removed, so on a '\' platform "/Music/a.mp3" becomes the
				// relative "Music\a.mp3" and resolves under rootPath.
				if (path.IndexOf('/') == 0)
				{
					path = path.Substring(1, path.Length - 1);
				}
				normalized = path.Replace('/', directorySeparatorChar);
			}
		}

		#region IDisposable Members

		/// <summary>
		/// There is nothing to release, because streams are handed to callers and no handle is kept
		/// between calls.
		/// </summary>
		public void Dispose()
		{
		}

		#endregion
	}
}
