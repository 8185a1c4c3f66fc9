using System;
using System.ComponentModel;
using System.IO;

namespace ZALRELIN
{
	// IFileProvider, IFileConsumer and IMutableFileInfo are part 003's (namespace ZALRELIN.Device).

	/// <summary>What a file system entry is; the second names of a kind are the same value.</summary>
	public enum FileSystemType
	{
		Unknown = 0,
		Other = Unknown,
		File = 1,
		Directory = 2,
		Folder = Directory,
		Dir = Directory,
		SymbolicLink = 3,
		SymbolLink = SymbolicLink,
	}

	/// <summary>How much of a stream is held in memory.</summary>
	public enum StreamBufferedLevel
	{
		None = 0,
		NotBuffered = None,
		Disable = 1,
		PartialBuffered = 2,
		Full = 3,
	}

	/// <summary>The path rules (separator and the like) of a file system.</summary>
	public interface IFileSystemPathUtils
	{
		/// <summary>The name with each character the file system does not allow in a name replaced by c.</summary>
		string ReplaceFileNameInvalidChars(string fileName, char c);
	}

	/// <summary>A file or directory on the computer, a device or in a backup.</summary>
	public interface IFileSystemInfo
	{
		string Name { get; }
		string FullName { get; }
		string Extension { get; }
		DateTime CreationTime { get; set; }
		DateTime LastWriteTime { get; set; }
		DateTime LastAccessTime { get; set; }
		FileAttributes Attributes { get; set; }
		bool Exists { get; }
		/// <summary>True when the entry is not a real file of the computer's file system.</summary>
		bool IsVirtual { get; }
		FileSystemType FileType { get; }
		IDirectoryInfo Parent { get; }
		bool IsReadOnly { get; }
		IFileSystemPathUtils PathUtils { get; }
		void Refresh();
		void Delete();
	}

	public interface IFileInfo : IFileSystemInfo
	{
		long Length { get; }
		string MimeType { get; }
	}

	public interface IDirectoryInfo : IFileSystemInfo
	{
	}

	public interface IMutableDirectoryInfo : IDirectoryInfo
	{
		/// <summary>The entry for the file of that name in this directory (it may not exist yet).</summary>
		ZALRELIN.Device.IMutableFileInfo GetFile(string name);
		void DeleteFile(string name);
	}

	/// <summary>A source that can hold its data in memory while it is read.</summary>
	public interface IBufferedStream
	{
		StreamBufferedLevel BufferedLevel { get; }
		event ProgressChangedEventHandler BufferedProgressChanged;
	}

	public static class IBufferedStreamHelper
	{
		/// <summary>
		/// Hands the stream's buffering progress to the handler when the stream is buffered.
		/// </summary>
		public static void AddBufferedProgressHandler(this System.IO.Stream stream, ProgressChangedEventHandler handler)
		{
			IBufferedStream buffered = stream as IBufferedStream;
			if (buffered != null)
				buffered.BufferedProgressChanged += handler;
		}
	}

	/// <summary>
	/// The path rules of the Unix-style file systems of devices and backups ('/' separators).
	/// </summary>
	public class UnixPathUtilsBase : IFileSystemPathUtils
	{
		public static readonly UnixPathUtilsBase Instance = new UnixPathUtilsBase();

		/// <summary>'/' and NUL are the characters a Unix name cannot hold.</summary>
		public string ReplaceFileNameInvalidChars(string fileName, char c)
		{
			return fileName == null ? null : fileName.Replace('/', c).Replace('\0', c);
		}
	}
}
