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
	}

	/// <summary>A source that can hold its data in memory while it is read.</summary>
	public interface IBufferedStream
	{
		StreamBufferedLevel BufferedLevel { get; }
		event ProgressChangedEventHandler BufferedProgressChanged;
	}
}
