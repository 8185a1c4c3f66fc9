using System;
using System.ComponentModel;
using System.IO;
using ZALRELIN.Device;

namespace ZALRELIN
{
	/// <summary>A file of the computer's file system, read as a source.</summary>
	public class FileProvider : IFileProvider, IFileInfo, IDisposable
	{
		protected readonly FileInfo info;

		public FileProvider(string path) : this(new FileInfo(path)) { }

		public FileProvider(FileInfo info) { this.info = info; }

		public static FileProvider FromFile(FileInfo info) { return new FileProvider(info); }

		public static FileProvider FromFile(string path) { return new FileProvider(path); }

		public string Name { get { return info.Name; } }
		public string FullName { get { return info.FullName; } }
		public string Extension { get { return info.Extension; } }
		public long Length { get { return info.Length; } }
		public string MimeType { get { return null; } }
		public DateTime CreationTime { get { return info.CreationTime; } set { info.CreationTime = value; } }
		public DateTime LastWriteTime { get { return info.LastWriteTime; } set { info.LastWriteTime = value; } }
		public DateTime LastAccessTime { get { return info.LastAccessTime; } set { info.LastAccessTime = value; } }
		public FileAttributes Attributes { get { return info.Attributes; } set { info.Attributes = value; } }
		public bool Exists { get { return info.Exists; } }
		public bool IsVirtual { get { return false; } }
		public FileSystemType FileType { get { return FileSystemType.File; } }
		public IDirectoryInfo Parent { get { return null; } }
		public virtual bool IsReadOnly { get { return true; } }
		public IFileSystemPathUtils PathUtils { get { return null; } }
		public void Refresh() { info.Refresh(); }
		public void Delete() { info.Delete(); }

		public Stream OpenRead(FileOptions options)
		{
			return new FileStream(info.FullName, FileMode.Open, FileAccess.Read, FileShare.Read, 4096, options);
		}

		public void CopyTo(IMutableFileInfo destFileInfo, bool overwrite)
		{
			if (!overwrite && destFileInfo.Exists)
				throw new IOException(destFileInfo.Name + " exists.");
			using (Stream input = OpenRead(FileOptions.SequentialScan))
			using (Stream output = destFileInfo.Create(FileOptions.None))
				StreamHelper.CopyTo(input, output);
		}

		public void Dispose() { }
	}

	/// <summary>A file of the computer's file system, written as a destination.</summary>
	public class FileConsumer : FileProvider, IFileConsumer, IMutableFileInfo
	{
		public FileConsumer(string path) : base(path) { }

		public FileConsumer(FileInfo info) : base(info) { }

		public static new FileConsumer FromFile(string path) { return new FileConsumer(path); }

		public override bool IsReadOnly { get { return false; } }

		/// <summary>Makes the folder when it is missing and empties a file that is there.</summary>
		public Stream Create(FileOptions options)
		{
			if (!info.Directory.Exists)
				info.Directory.Create();
			return new FileStream(info.FullName, FileMode.Create, FileAccess.ReadWrite, FileShare.Read, 4096, options);
		}
	}

	/// <summary>
	/// A stream read as a source. Each OpenRead starts at the beginning of a seekable stream, and
	/// closing what it returns leaves the stream open; Dispose closes it when it is owned.
	/// </summary>
	public class StreamProvider : IFileProvider, IFileInfo, IDisposable
	{
		private readonly Stream stream;
		private readonly bool ownsStream;

		public StreamProvider(Stream stream) : this(stream, false) { }

		public StreamProvider(Stream stream, bool ownsStream)
		{
			this.stream = stream;
			this.ownsStream = ownsStream;
		}

		public string Name { get { return stream is FileStream ? Path.GetFileName(((FileStream)stream).Name) : string.Empty; } }
		public string FullName { get { return stream is FileStream ? ((FileStream)stream).Name : string.Empty; } }
		public string Extension { get { return Path.GetExtension(FullName); } }
		public long Length { get { return stream.CanSeek ? stream.Length : -1; } }
		public string MimeType { get { return null; } }
		public DateTime CreationTime { get { return DateTime.MinValue; } set { throw new NotSupportedException(); } }
		public DateTime LastWriteTime { get { return DateTime.MinValue; } set { throw new NotSupportedException(); } }
		public DateTime LastAccessTime { get { return DateTime.MinValue; } set { throw new NotSupportedException(); } }
		public FileAttributes Attributes { get { return FileAttributes.Normal; } set { throw new NotSupportedException(); } }
		public bool Exists { get { return true; } }
		public bool IsVirtual { get { return true; } }
		public FileSystemType FileType { get { return FileSystemType.File; } }
		public IDirectoryInfo Parent { get { return null; } }
		public bool IsReadOnly { get { return true; } }
		public IFileSystemPathUtils PathUtils { get { return null; } }
		public void Refresh() { }
		public void Delete() { throw new NotSupportedException(); }

		public Stream OpenRead(FileOptions options)
		{
			if (stream.CanSeek)
				stream.Position = 0;
			return new SharedStream(stream);
		}

		public void CopyTo(IMutableFileInfo destFileInfo, bool overwrite)
		{
			using (Stream input = OpenRead(FileOptions.SequentialScan))
			using (Stream output = destFileInfo.Create(FileOptions.None))
				StreamHelper.CopyTo(input, output);
		}

		public void Dispose()
		{
			if (ownsStream)
				stream.Dispose();
		}
	}

	/// <summary>
	/// A stream written as a destination: Create empties a seekable stream and returns a view that
	/// leaves it open when closed; Dispose closes it when it is owned.
	/// </summary>
	public class StreamConsumer : IFileConsumer, IFileInfo, IDisposable
	{
		private readonly Stream stream;
		private readonly bool ownsStream;

		public StreamConsumer(Stream stream) : this(stream, false) { }

		public StreamConsumer(Stream stream, bool ownsStream)
		{
			this.stream = stream;
			this.ownsStream = ownsStream;
		}

		public string Name { get { return stream is FileStream ? Path.GetFileName(((FileStream)stream).Name) : string.Empty; } }
		public string FullName { get { return stream is FileStream ? ((FileStream)stream).Name : string.Empty; } }
		public string Extension { get { return Path.GetExtension(FullName); } }
		public long Length { get { return stream.CanSeek ? stream.Length : -1; } }
		public string MimeType { get { return null; } }
		public DateTime CreationTime { get { return DateTime.MinValue; } set { throw new NotSupportedException(); } }
		public DateTime LastWriteTime { get { return DateTime.MinValue; } set { throw new NotSupportedException(); } }
		public DateTime LastAccessTime { get { return DateTime.MinValue; } set { throw new NotSupportedException(); } }
		public FileAttributes Attributes { get { return FileAttributes.Normal; } set { throw new NotSupportedException(); } }
		public bool Exists { get { return true; } }
		public bool IsVirtual { get { return true; } }
		public FileSystemType FileType { get { return FileSystemType.File; } }
		public IDirectoryInfo Parent { get { return null; } }
		public bool IsReadOnly { get { return false; } }
		public IFileSystemPathUtils PathUtils { get { return null; } }
		public void Refresh() { }
		public void Delete() { throw new NotSupportedException(); }

		public Stream Create(FileOptions options)
		{
			if (stream.CanSeek)
				stream.SetLength(0);
			return new SharedStream(stream);
		}

		public void Dispose()
		{
			if (ownsStream)
				stream.Dispose();
		}
	}

	/// <summary>A view of a stream that does everything but close it.</summary>
	internal class SharedStream : Stream
	{
		private readonly Stream inner;

		public SharedStream(Stream inner) { this.inner = inner; }

		public override bool CanRead { get { return inner.CanRead; } }
		public override bool CanSeek { get { return inner.CanSeek; } }
		public override bool CanWrite { get { return inner.CanWrite; } }
		public override long Length { get { return inner.Length; } }
		public override long Position { get { return inner.Position; } set { inner.Position = value; } }
		public override void Flush() { inner.Flush(); }
		public override int Read(byte[] buffer, int offset, int count) { return inner.Read(buffer, offset, count); }
		public override long Seek(long offset, SeekOrigin origin) { return inner.Seek(offset, origin); }
		public override void SetLength(long value) { inner.SetLength(value); }
		public override void Write(byte[] buffer, int offset, int count) { inner.Write(buffer, offset, count); }

		protected override void Dispose(bool disposing)
		{
			if (disposing && inner.CanWrite)
				inner.Flush();
			base.Dispose(disposing);
		}
	}

	public static class StreamHelper
	{
		public static void CopyTo(Stream source, Stream destination)
		{
			source.CopyTo(destination, 81920);
		}

		/// <summary>A task, not yet started, that copies source into destination (progress by the share of a seekable source copied).</summary>
		public static AsyncTask CopyToAsync(Stream source, Stream destination, int bufferSize = 81920)
		{
			return new AsyncTask((task, state) => IFileProviderHelper.Copy(task, source, destination, source.CanSeek ? source.Length : 0, bufferSize), null);
		}
	}
}

namespace ZALRELIN.Device
{
	public static class IFileConsumerHelper
	{
		public static Stream Create(this IFileConsumer This)
		{
			return This.Create(FileOptions.None);
		}

		public static Stream Create(this IMutableFileInfo This)
		{
			return This.Create(FileOptions.None);
		}
	}

	public static class IFileProviderHelper
	{
		public static AsyncTask CopyToAsync(this IFileProvider This, IFileConsumer destination,
			SyncCompletedHandler completed, object userState)
		{
			return CopyToAsync(This, destination, 81920, completed, userState);
		}

		/// <summary>
		/// A task, not yet started, that copies the source into destination.Create() and reports
		/// progress by the share of the source's length copied; a cancel stops it between blocks.
		/// </summary>
		public static AsyncTask CopyToAsync(this IFileProvider This, IFileConsumer destination, int bufferSize,
			SyncCompletedHandler completed, object userState)
		{
			return new AsyncTask((task, state) =>
			{
				using (Stream input = This.OpenRead(FileOptions.SequentialScan))
				using (Stream output = destination.Create(FileOptions.None))
					return Copy(task, input, output, This.Length, bufferSize);
			}, null, completed, userState);
		}

		public static AsyncTask CopyToAsync(this IFileProvider This, Stream destination)
		{
			return new AsyncTask((task, state) =>
			{
				using (Stream input = This.OpenRead(FileOptions.SequentialScan))
					return Copy(task, input, destination, This.Length, 81920);
			}, null);
		}

		internal static bool Copy(AsyncTask task, Stream input, Stream output, long length, int bufferSize)
		{
			byte[] buffer = new byte[bufferSize];
			long done = 0;
			int lastPercent = -1;
			int n;
			while ((n = input.Read(buffer, 0, buffer.Length)) > 0)
			{
				if (task.IsCancelled)
					return false;
				output.Write(buffer, 0, n);
				done += n;
				if (length > 0)
				{
					int percent = (int)Math.Min(100, done * 100 / length);
					if (percent != lastPercent)
					{
						lastPercent = percent;
						task.ReportProgress(new ProgressChangedEventArgs(percent, null));
					}
				}
			}
			output.Flush();
			return true;
		}
	}
}
