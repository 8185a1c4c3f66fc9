/*
 * Presents one device media item as a read-only file source. OpenRead picks one of three streams:
 * a small BufferedStream, the raw media stream, or, for a provider built with buffered=true, a
 * FullBufferedStream held in a StreamProvider. That StreamProvider is created once under syncRoot
 * and reused by later reads. Its buffering progress is relayed through BufferedProgressChanged,
 * and Dispose releases it. CopyTo reads through OpenRead with SequentialScan and writes into a
 * consumer's stream.
 */
using System;
using System.Runtime.CompilerServices;
using System.ComponentModel;
using System.IO;
using System.Security;
using ZALRELIN.Common;

namespace ZALRELIN.Device
{
	public class DeviceFileProvider : IFileProvider, IBufferedStream, IDisposable
	{
		private IFileMedia sourceMedia;
		/// <summary>
		/// Serializes OpenRead so concurrent callers create at most one shared bufferedSource.
		/// </summary>
		private readonly Object syncRoot = new object();
		private bool buffered;
		/// <summary>
		/// Stays null until the first buffered OpenRead. After that it is reused until Dispose
		/// clears it.
		/// </summary>
		private StreamProvider bufferedSource;

		public DeviceFileProvider(IFileMedia media,bool buffered=false)
		{
			sourceMedia = media;
			this.buffered = buffered;
		}
		~DeviceFileProvider()
		{
			// Dispose(bool) ignores its flag, so the finalizer also disposes the shared
			// StreamProvider.
			Dispose(false);
		}
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		protected virtual void Dispose(bool disposing)
		{
			// The field is copied to a local and cleared before disposing, so a second Dispose
			// call finds null and does nothing.
			StreamProvider b = bufferedSource ;
			if (b!=null)
			{
				bufferedSource = null;
				b.Dispose();
			}
		}

		#region IFileSystemInfo Members

		public string Name
		{
			// The name is built from Title, with invalid characters replaced by spaces, plus "."
			// and Extension. It can therefore differ from the media's own file name, and it ends
			// in a bare dot when Extension is empty.
			get { return PathUtils.ReplaceFileNameInvalidChars(sourceMedia.Title, ' ') + "." + sourceMedia.Extension; }
		}

		public string FullName
		{
			get { return sourceMedia.Path; }
		}

		public string Extension
		{
			get { return sourceMedia.Extension; }
		}

		#endregion

		#region  IFileInfo Members

		public long Length
		{
			get { return sourceMedia.Size; }
		}

		public string MimeType
		{
			get { return sourceMedia.MimeType; }
		}

		public DateTime CreationTime
		{
			get { return sourceMedia.AddedTime; }
			set
			{
				throw new NotSupportedException();
			}
		}

		public DateTime LastWriteTime
		{
			get { return sourceMedia.ModifiedTime; }
			set
			{
				throw new NotSupportedException();
			}
		}

		public DateTime LastAccessTime
		{
			get
			{
				DateTime t = sourceMedia.ModifiedTime;
				if (t == DateTime.MinValue) t = sourceMedia.AddedTime;
				return t;
			}
			set
			{
				throw new NotSupportedException();
			}
		}

		public FileAttributes Attributes
		{
			get { return FileAttributes.Normal; }
			set
			{
				throw new NotSupportedException();
			}
		}
		public bool Exists
		{
			get
			{
				return this.sourceMedia != null
					&& (((IDataItem)sourceMedia).ItemState == DataItemState.Normal
					|| ((IDataItem)sourceMedia).ItemState == DataItemState.DirtyValue);
			}
		}
		public bool IsVirtual { get { return true; } }

		public Stream OpenRead(FileOptions options)
		{
			lock (this.syncRoot)
			{
				// Once a shared source exists it is reused, whatever options this call passes.
				StreamProvider source = this.bufferedSource;
				if (source == null)
				{
					Stream stream = sourceMedia.Open(FileStreamAccess.Read, options);
					// The full buffer is used only when buffered is true and neither WriteThrough
					// nor SequentialScan is set. Either flag bypasses it, even on a buffered
					// provider.
					if (!buffered || ((options & (FileOptions.WriteThrough | FileOptions.SequentialScan)) != 0))
					{
						// Plain reads get a BufferedStream sized to min(4096, Size), rounded up to
						// a multiple of 1024 and at least 1024. Size 1500 gives 2048, and any size from 3073 up
						// gives 4096.
						if ((options & (FileOptions.WriteThrough | FileOptions.SequentialScan)) == 0)
						{
							// BufferSize
							return new BufferedStream(stream, ((((int)Math.Max(1L, Math.Min(4096L, sourceMedia.Size))) + 0x3ff) / 0x400) * 0x400);
						}
						// Reached when WriteThrough or SequentialScan is set. The raw media stream
						// is returned unwrapped.
						return stream;
					}
					Stream bufferedStream = FullBufferedStream.Buffered(stream, options);
					// Progress events from the full buffer reach subscribers of
					// BufferedProgressChanged through OnBufferedProgressChanged.
					bufferedStream.AddBufferedProgressHandler(this.OnBufferedProgressChanged);

					bufferedSource = source = new StreamProvider(bufferedStream, true);
				}
				// Every buffered call, including the one that created the source, gets its stream
				// from source.OpenRead.
				return source.OpenRead(options);
			}
		}

		public StreamBufferedLevel BufferedLevel
		{
			get
			{
				// Reports the constructor flag, not whether the shared buffer has been created
				// yet.
				if (buffered) return StreamBufferedLevel.Full;
				return StreamBufferedLevel.None;
			}
		}
		protected void OnBufferedProgressChanged(object sender, ProgressChangedEventArgs e)
		{
			if (BufferedProgressChanged != null) BufferedProgressChanged(sender, e);
		}
		public event ProgressChangedEventHandler BufferedProgressChanged;
		public void Refresh()
		{
		}
		public void Delete()
		{
			sourceMedia.Delete();
			sourceMedia.Save();
		}

		#endregion

		public IFileSystemPathUtils PathUtils
		{ get { return UnixPathUtilsBase.Instance; } }

		public FileSystemType FileType
		{ get { return FileSystemType.File; } }

		public IDirectoryInfo Parent
		{ get { return null; } }

		public bool IsReadOnly
		{ get { return true; } }

		public void CopyTo(IMutableFileInfo destFileInfo, bool overwrite)
		{
			// destFileInfo must also implement IFileConsumer, or the cast throws
			// InvalidCastException. The output stream is opened before the input, and the input is
			// disposed first.
			using (Stream outputStream = IFileConsumerHelper.Create((IFileConsumer)destFileInfo))
			{
				using (Stream inputStream = this.OpenRead(FileOptions.SequentialScan))
				{
					StreamHelper.CopyTo(inputStream, outputStream);
				}
			}
		}
	}
}
