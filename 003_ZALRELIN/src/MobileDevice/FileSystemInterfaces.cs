/*
 * Defines path-based access to a device's file system. It covers stream opens, existence checks,
 * directory listings returned as IFileEntry records, renames, copies and deletes, plus upload from
 * ZYJ sources and download to VYJ targets. Paths can be joined through IPathHelper, which also
 * reports the separator character to use. IDeviceFile describes one stored item with its own open,
 * export, update and thumbnail operations.
 */
using A;
using System;
using System.Drawing;

namespace MobileDevice
{
	public interface IDeviceFileSystem
	{
		MMK Upload(string path, ZYJ source, BKK callback, object state);

		MMK Download(string path, VYJ target, BKK callback, object state);

		System.IO.Stream OpenFile(string path, PUK mode, System.IO.FileOptions options);

		bool DirectoryExists(string path);

		bool Rename(string sourcePath, string destinationPath);

		MMK Copy(string sourcePath, string destinationPath, bool overwrite, BKK callback, object state);

		long GetFileSize(string path);

		bool CreateDirectory(string path);

		bool DeleteDirectory(string path, bool recursive);

		bool FileExists(string path);

		IFileEntry GetFileInfo(string path);

		string GetLinkTarget(string path);

		IFileEntry[] GetFiles(string path);

		IFileEntry[] GetDirectories(string path);

		IFileEntry[] GetEntries(string path);

		bool DeleteFile(string path);

		MMK DownloadThumbnail(VYJ target, string path, Size size, BKK callback, object state);

		/// <summary>
		/// Unlike Download, this method takes a destination path string and a progress handler, and
		/// its callback comes before the progress argument.
		/// </summary>
		MMK DownloadFile(string sourcePath, string destinationPath, BKK callback, DownloadProgressEventHandler progress, object state);

		IPathHelper PathHelper { get; }
	}

	public interface IPathHelper
	{
		string Combine(string path1, string path2);

		char DirectorySeparator { get; }
	}

	public interface IFileEntry
	{
		string Name { get; }

		string FullPath { get; }

		long Size { get; }

		FileEntryType EntryType { get; }

		bool IsDirectory { get; }

		DateTime CreationTime { get; }

		DateTime ModificationTime { get; }

		string LinkTarget { get; }

		bool IsHidden { get; }
	}

	/// <summary>
	/// This enum is not marked [Flags]. All (15) is 1 | 2 | 4 | 8, the bitwise union of File,
	/// Directory, CharacterDevice and BlockDevice.
	/// </summary>
	public enum FileEntryType
	{
		None = 0,
		File = 1,
		Directory = 2,
		SymbolicLink = 3,
		CharacterDevice = 4,
		BlockDevice = 8,
		All = 15
	}

	public interface IFileItem
	{
		string Name { get; set; }

		ZALRELIN.Device.MediaType MediaType { get; }

		long Size { get; }

		DateTime CreationTime { get; }

		DateTime ModificationTime { get; }
	}

	public interface IDeviceFile : IFileItem, XVD, YJK
	{
		string Id { get; }

		string Path { get; }

		string Title { get; }

		string Extension { get; }

		CJH Storage { get; }

		DJH Thumbnail { get; }

		System.IO.Stream Open(PUK mode, System.IO.FileOptions options);

		MMK Export(VYJ target, BKK callback, object state);

		MMK Update(ZYJ source, BKK callback, object state);

		MMK ExportThumbnail(VYJ target, Size size, BKK callback, object state);

		MMK UpdateThumbnail(ZYJ source, BKK callback, object state);
	}
}
