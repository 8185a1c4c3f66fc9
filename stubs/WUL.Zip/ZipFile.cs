// Stands in for the WUL library's WUL.Zip.ZipFile: SharpZipLib's ZipFile (WUL.Zip is SharpZipLib
// under another name) with the members WUL added to it: an entry written through a stream, an entry
// added from a stream, and a compression level.
using System;
using System.Collections.Generic;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;

namespace WUL.Zip
{
	public class ZipFile : ICSharpCode.SharpZipLib.Zip.ZipFile
	{
		/// <summary>Data of entries added in this update session, kept in temporary files until the commit reads them.</summary>
		readonly List<string> pendingFiles = new List<string>();

		public ZipFile(Stream stream) : base(stream)
		{
		}

		/// <summary>
		/// 0 stores new entries as they are; any other level deflates them (SharpZipLib's update
		/// writer deflates at one level of its own).
		/// </summary>
		public int CompressLevel { get; set; }

		/// <summary>
		/// A stream that takes the data of a new entry (replacing one of the same name); the entry
		/// joins the update when the stream is closed and is written by CommitUpdate.
		/// </summary>
		public Stream AddStream(string entryName, CompressionMethod compressionMethod)
		{
			Stream stream;
			AddStream(entryName, compressionMethod, DateTime.Now, out stream);
			return stream;
		}

		public void AddStream(string entryName, CompressionMethod compressionMethod, DateTime dateTime, out Stream stream)
		{
			ZipEntry entry = EntryFactory.MakeFileEntry(entryName, false);
			entry.DateTime = dateTime;
			entry.CompressionMethod = CompressLevel == 0 ? CompressionMethod.Stored : compressionMethod;
			string tempFile = Path.GetTempFileName();
			lock (pendingFiles)
			{
				pendingFiles.Add(tempFile);
			}
			stream = new EntryStream(this, entry, tempFile);
		}

		/// <summary>Copies the source now, so the source may be closed before the commit.</summary>
		public void Add(Stream sourceStream, string entryName, CompressionMethod compressionMethod)
		{
			using (Stream stream = AddStream(entryName, compressionMethod))
			{
				sourceStream.CopyTo(stream);
			}
		}

		/// <summary>
		/// The entry's data, with its uncompressed size as the stream's Length (SharpZipLib's
		/// inflating and decrypting streams have none).
		/// </summary>
		public new Stream GetInputStream(long entryIndex)
		{
			return new EntryInputStream(base.GetInputStream(entryIndex), this[(int)entryIndex].Size);
		}

		/// <summary>
		/// False when there is no entry of that name, where SharpZipLib throws.
		/// </summary>
		public new bool Delete(string fileName)
		{
			try
			{
				return base.Delete(fileName);
			}
			catch (ZipException)
			{
				return false;
			}
		}

		public new void Close()
		{
			base.Close();
			DeletePendingFiles();
		}

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
			DeletePendingFiles();
		}

		/// <summary>The commit deletes each file it has read; what is left belongs to entries never committed.</summary>
		void DeletePendingFiles()
		{
			lock (pendingFiles)
			{
				foreach (string file in pendingFiles)
				{
					try
					{
						File.Delete(file);
					}
					catch (IOException)
					{
					}
				}
				pendingFiles.Clear();
			}
		}

		class EntryStream : FileStream
		{
			readonly ZipFile owner;
			readonly ZipEntry entry;
			readonly string tempFile;
			bool added;

			public EntryStream(ZipFile owner, ZipEntry entry, string tempFile)
				: base(tempFile, FileMode.Create, FileAccess.ReadWrite, FileShare.Read)
			{
				this.owner = owner;
				this.entry = entry;
				this.tempFile = tempFile;
			}

			protected override void Dispose(bool disposing)
			{
				base.Dispose(disposing);
				if (disposing && !added)
				{
					added = true;
					owner.Add(new TempFileSource(tempFile), entry);
				}
			}
		}

		class EntryInputStream : Stream
		{
			readonly Stream source;
			readonly long length;
			long position;

			public EntryInputStream(Stream source, long length)
			{
				this.source = source;
				this.length = length;
			}

			public override bool CanRead { get { return true; } }
			public override bool CanSeek { get { return false; } }
			public override bool CanWrite { get { return false; } }
			public override long Length { get { return length; } }
			public override long Position { get { return position; } set { throw new NotSupportedException(); } }

			public override int Read(byte[] buffer, int offset, int count)
			{
				int n = source.Read(buffer, offset, count);
				position += n;
				return n;
			}

			public override void Flush() { }
			public override long Seek(long offset, SeekOrigin origin) { throw new NotSupportedException(); }
			public override void SetLength(long value) { throw new NotSupportedException(); }
			public override void Write(byte[] buffer, int offset, int count) { throw new NotSupportedException(); }

			protected override void Dispose(bool disposing)
			{
				if (disposing)
				{
					source.Dispose();
				}
				base.Dispose(disposing);
			}
		}

		class TempFileSource : IStaticDataSource
		{
			readonly string path;

			public TempFileSource(string path)
			{
				this.path = path;
			}

			public Stream GetSource()
			{
				return new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read, 4096, FileOptions.DeleteOnClose);
			}
		}
	}
}
