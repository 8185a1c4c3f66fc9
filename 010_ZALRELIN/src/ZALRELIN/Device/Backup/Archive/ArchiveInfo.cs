/*
 * Opens a zip archive stored as a file that may be split into segments, and acts as its root
 * folder, so the inherited folder listing works on it directly. Initial opens the zip file on the
 * first entry access and keeps it open. Any write begins an update session, and Flush commits that
 * session and closes the file, after which the next access reopens it. Dispose and Delete both run
 * Flush, which takes SyncRoot only if the lock is free.
 */
using System;
using System.IO;
using System.Threading;
using System.Collections.Generic;
using WUL.Zip;
using ICSharpCode.SharpZipLib.Zip;
using ZipFile = WUL.Zip.ZipFile;
using ZALRELIN.Common;

namespace ZALRELIN.Device.Backup.Archive
{
	public class ArchiveInfo : ArchiveDirectoryInfo, IDisposable
	{
		const int DefaultComplressLevel = 5;
		/// <summary>
		/// Passed unchanged to SegmentedFileStream when the caller gives no segment size.
		/// </summary>
		const long DefaultSegmentSize = -1;

		FileAccess access;

		string password;

		int compresslevel;

		/// <summary>
		/// Null until the first access, and null again after each Flush.
		/// </summary>
		ZipFile zipFile;

		long segmentSize;

		public ArchiveInfo(string path, FileAccess access) : this(path, access, string.Empty, DefaultComplressLevel, DefaultSegmentSize)
		{ }

		public ArchiveInfo(string path, FileAccess access, string password) : this(path, access, password, DefaultComplressLevel, DefaultSegmentSize)
		{ }

		public ArchiveInfo(string path, FileAccess access, string password, int compresslevel) : this(path, access, password, compresslevel, DefaultSegmentSize)
		{ }

		object syncObject = new object();

		/// <summary>
		/// The base constructor reads the name and times from the file at path. Pointing archive at
		/// this object lets the inherited members scan this archive's own entries.
		/// </summary>
		public ArchiveInfo(string path, FileAccess access, string password, int compresslevel, long segmentSize) : base(path)
		{
			this.archive = this;
			this.access = access;
			this.password = password;
			this.compresslevel = compresslevel;
			this.segmentSize = segmentSize;
		}

		public override void Create()
		{
			Initial(true);
		}

		/// <summary>
		/// Flushes first so the zip is closed, then deletes every segment file that
		/// SegmentedFileStream reports for the archive path.
		/// </summary>
		public override void Delete()
		{
			this.Flush();

			FileInfo[] files = SegmentedFileStream.GetSegmentFiles(new FileInfo(this.FullName));

			foreach (FileInfo info in files)
			{
				info.Delete();
			}
		}

		#region ~ArchiveInfo

		~ArchiveInfo()
		{
			Dispose(false);
		}

		#endregion

		#region Dispose

		public void Dispose()
		{
			Dispose(true);

			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Only an explicit Dispose flushes; the finalizer path does no work.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				Flush();
			}
		}

		#endregion

		#region Flush

		public void Flush()
		{
			ZipFile zipFile = this.zipFile;

			// If another thread holds SyncRoot, TryEnter fails and this call returns without
			// flushing.
			if (zipFile != null && Monitor.TryEnter(SyncRoot))
			{
				try
				{
					// The field is cleared before committing so that, even if commit or close
					// fails, the next access opens the file afresh. Errors are logged, not thrown.
					this.zipFile = null;
					if (zipFile.IsUpdating)
					{
						zipFile.CommitUpdate();
					}
					zipFile.Close();
				}
				catch (Exception ex)
				{
					Loger.Write("Close ArchiveInfo Error: ", ex);
				}
				finally
				{
					Monitor.Exit(SyncRoot);
				}
			}
		}

		#endregion

		private void Initial(bool forWrite)
		{
			if (this.zipFile == null)
			{
				// With write access, the file is created if missing and others may only read it. A
				// read-only archive must already exist, and others may read and write it.
				FileShare share = FileShare.Read;
				FileMode mode = FileMode.OpenOrCreate;

				if ((access & FileAccess.Write) != FileAccess.Write)
				{
					share = FileShare.ReadWrite;
					mode = FileMode.Open;
				}

				Stream stream = new SegmentedFileStream(this.FullName, mode, access, share, this.segmentSize);

				this.zipFile = new ZipFile(stream);
				this.zipFile.Password = this.Password;
			}

			// Applied on every call, so the level also holds for a file that has been reopened.
			this.zipFile.CompressLevel = this.compresslevel;

			// Writes run inside one update session that stays open until Flush.
			if (forWrite && !this.zipFile.IsUpdating)
			{
				this.zipFile.BeginUpdate();
			}
		}

		internal ZipEntry[] GetEntries()
		{
			this.Initial(false);

			List<ZipEntry> entries = new List<ZipEntry>();

			foreach (ZipEntry entry in this.zipFile)
			{
				entries.Add(entry);
			}

			return entries.ToArray();
		}

		internal ZipEntry GetEntry(string entryName)
		{
			this.Initial(false);

			return this.zipFile.GetEntry(entryName);
		}

		public void Delete(string entryName)
		{
			this.Initial(true);

			this.zipFile.Delete(entryName);
		}

		public Stream OpenRead(string entryName)
		{
			// Checks that the archive file exists on disk before opening it. A missing archive is
			// reported by its own path, and a missing entry by the archive path joined with the
			// entry name.
			if (!this.Exists)
			{
				throw new MobileFileNotFoundException(this.FullName);
			}

			this.Initial(false);

			int i = this.zipFile.FindEntry(entryName, true);

			if (i >= 0)
			{
				return this.zipFile.GetInputStream(i);
			}
			else
			{
				throw new MobileFileNotFoundException(UnixPath.Combine(this.FullName, entryName));
			}
		}

		public Stream Create(string entryName)
		{
			this.Initial(true);

			// New entries are always Deflate-compressed.
			return this.zipFile.AddStream(entryName, CompressionMethod.Deflated);
		}

		public Stream Create(string entryName, DateTime dateTime)
		{
			this.Initial(true);

			Stream stream;

			this.zipFile.AddStream(entryName, CompressionMethod.Deflated, dateTime, out stream);

			return stream;
		}

		public void Create(Stream sourceStream, string entryName)
		{
			this.Initial(true);

			this.zipFile.Add(sourceStream, entryName, CompressionMethod.Deflated);
		}

		internal void AddDirectory(string entryName)
		{
			this.Initial(true);

			this.zipFile.AddDirectory(entryName);
		}

		public IArchiveDirectoryInfo[] GetDirectories(string path, SearchOption searchOption)
		{
			// GetDirectoryInfo appends "/", so the path "docs" lists under "docs/". A folder that
			// has no entry of its own yields an empty array.
			IArchiveDirectoryInfo dirInfo = this.GetDirectoryInfo(path);

			if (dirInfo.Exists)
			{
				return dirInfo.GetDirectories(searchOption);
			}
			else
			{
				return new ArchiveDirectoryInfo[0];
			}
		}

		public IArchiveFileInfo[] GetFiles(string path, SearchOption searchOption)
		{
			IArchiveDirectoryInfo dirInfo = this.GetDirectoryInfo(path);

			if (dirInfo.Exists)
			{
				return dirInfo.GetFiles(searchOption);
			}
			else
			{
				return new ArchiveFileInfo[0];
			}
		}

		#region Property

		public string Password
		{
			get
			{
				return password;
			}
		}

		public override bool Exists
		{
			get
			{
				// Unlike a folder inside the archive, the archive exists whenever its file exists
				// on the host.
				return !string.IsNullOrEmpty(this.FullName) && File.Exists(this.FullName);
			}
		}

		public bool IsUpdating
		{
			get
			{
				return this.zipFile != null && this.zipFile.IsUpdating;
			}
		}

		/// <summary>
		/// The lock that Flush tries to take. Callers can hold it to keep Flush from closing the
		/// zip while they use it.
		/// </summary>
		public object SyncRoot
		{
			get
			{
				return this.syncObject;
			}
		}

		public DateTime ModifiedTime
		{
			get
			{
				return File.GetLastWriteTime(this.FullName);
			}
		}

		#endregion
	}
}
