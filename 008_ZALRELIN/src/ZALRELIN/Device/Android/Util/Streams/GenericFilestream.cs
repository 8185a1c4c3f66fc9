/*
 * Implements a Stream over a data channel to the device, while the Create methods in the other
 * part of this class send the iq queries that control it. Length comes from the device reply
 * handled by AcceptIQ, and Position is tracked locally. Each Read or Write first requests a range
 * from the device, once per session in sequential mode or on every call in random-access mode,
 * then moves bytes over the StreamIO data stream. Dispose closes the session and hands the
 * StreamIO back to its block.
 */
using System;
using System.IO;
using System.Net.Sockets;
using ZALRELIN.Device.Android.Protocols.Packets;

namespace ZALRELIN.Device.Android.Util.Streams
{
	/// <summary>
	/// Listen to android through mms protocol
	/// </summary>
	[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
	internal partial class GenericFileStream : Stream
	{
		#region Fields
		/// <summary>
		/// Shared by all instances; the locking Create paths hold it while a stream is being
		/// opened.
		/// </summary>
		private static object StreamGuardLock = new object();
		private StreamBlock block;
		private StreamIO iQIO;
		private string localFilePath;
		private FileStreamMode fsMode;
		private FileOptions fileOptions;
		private int _fReadTimeout = 60000;
		private int _currentLength;
		private long _position;
		/// <summary>
		/// _pLength is the length reported by the device or set through SetLength; Read returns 0
		/// once _position reaches it.
		/// </summary>
		private long _pLength;
		private bool fDisposed = false;
		/// <summary>
		/// _fStreamResolved and _iSessionOpen record that the one-time sequential read or write
		/// request succeeded, so later calls skip that request.
		/// </summary>
		private bool _fStreamResolved;
		private bool _iSessionOpen;
		private bool notifyStreamClosed;
		#endregion


		#region Construction
		protected GenericFileStream(StreamBlock block, string localFilePath, FileStreamMode fileMode, FileOptions fileOptions, int fileTimeoutMs, bool notifyOnClose)
		{
			this.block = block;
			notifyStreamClosed = notifyOnClose;
			// Streams that notify on close use the block's IOMMS channel; all others use its IO
			// channel.
			if (notifyOnClose)
				iQIO = block.IOMMS;
			else
				iQIO = block.IO;
			this.localFilePath = localFilePath;
			fsMode = fileMode;
			// Only RandomAccess, DeleteOnClose and SequentialScan are kept, and a stream opened
			// without SequentialScan becomes random access. For example, None turns into
			// RandomAccess.
			this.fileOptions = (fileOptions & (FileOptions.RandomAccess | FileOptions.DeleteOnClose | FileOptions.SequentialScan));
			_fReadTimeout = fileTimeoutMs;
			this._currentLength = 0;
			if ((fileOptions & FileOptions.SequentialScan) != FileOptions.SequentialScan)
			{
				this.fileOptions |= FileOptions.RandomAccess;
			}
		}
		#endregion


		#region Methods
		public void Close(int timeout)
		{
			if (timeout < -1)
				throw new ArgumentOutOfRangeException(ResourceStrings.Get(6230));
			base.Close();
		}

		protected override void Dispose(bool disposing)
		{
			if (!fDisposed)
			{
				fDisposed = true;
				CloseSession();
				block.ReleaseStream(iQIO);
				iQIO.Disconnect();
				iQIO.Dispose();
			}
			base.Dispose(disposing);
		}

		public override long Seek(long offset, SeekOrigin origin)
		{
			if (!CanSeek)
				throw new InvalidOperationException(ResourceStrings.Get(6245));

			long newPosition = _position;
			switch (origin)
			{
				case SeekOrigin.Begin:
					newPosition = offset;
					break;
				case SeekOrigin.Current:
					newPosition += offset;
					break;
				case SeekOrigin.End:
					newPosition = _pLength + offset;
					break;
			}
			// The result is clamped at 0, and at the length when the stream cannot write. For
			// example, on length 100, Seek(-10, End) gives 90, and Seek(50, End) on a read-only
			// stream gives 100.
			if (newPosition < 0)
				newPosition = 0;
			else if (newPosition > _pLength && !CanWrite)
				newPosition = _pLength;
			_position = newPosition;
			return _position;
		}

		private int ReadRandom(byte[] buffer, int offset, int count)
		{
			// The request is cut to the bytes left before the length. If the device grants more
			// than was asked, an IOStreamException is raised; otherwise up to the granted count is
			// read.
			count = (int)Math.Min((long)count, _pLength - _position);
			int available = (int)RequestRead((long)count);
			if (available > 0)
			{
				if (available <= count)
				{
					available = ReadBlock(buffer, offset, count, available);
				}
				else
				{
					available = 0;
					throw new IOStreamException(string.Format(ResourceStrings.Get(6369), count, available));
				}
			}
			return available;
		}

		private int ReadBlock(byte[] buffer, int offset, int count, int length)
		{
			Stream stream = iQIO.DataStream;
			int total = 0;
			// This loops because one Read on the data stream may return fewer bytes than asked. A
			// zero or negative result ends the loop early, and the position advances only by what
			// was actually read.
			while (total < length)
			{
				int read = stream.Read(buffer, offset + total, length - total);
				if (read <= 0)
					break;
				total += read;
			}
			_position += total;
			return total;
		}

		public override int Read(byte[] buf, int offset, int count)
		{
			if (_position >= _pLength)
				return 0;
			if (iQIO.IsOpen)
			{
				int read = 0;
				// Random access asks the device on every read. Sequential mode asks once for
				// everything that remains, then only clamps count to the bytes left.
				if ((fileOptions & FileOptions.SequentialScan) != FileOptions.SequentialScan)
				{
					read = ReadRandom(buf, offset, count);
				}
				else
				{
					if (!_fStreamResolved)
						_fStreamResolved = RequestRead(_pLength - _position) >= 0L;
					if (_fStreamResolved)
					{
						count = (int)Math.Min((long)count, _pLength - _position);
						read = ReadBlock(buf, offset, count, count);
					}
				}
				return read;
			}
			throw new ObjectDisposedException(localFilePath);
		}

		public override void Flush()
		{
			if (iQIO.IsOpen)
			{
				Stream stream = iQIO.DataStream;
				stream.Flush();
			}
		}

		public void WriteBlock(byte[] buffer, int offset, int count)
		{
			Stream stream = iQIO.DataStream;
			stream.Write(buffer, offset, count);
			// The position grows by the full count, and the data stream is flushed after each
			// block.
			_position += count;
			stream.Flush();
		}

		public override void Write(byte[] buf, int offset, int count)
		{
			if (count > 0)
			{
				if (iQIO.IsOpen)
				{
					// Random-access writes are requested per call and skipped without error if
					// refused. Sequential writes request the remaining range once; for example, at
					// length 1000 and position 0 that is 1000 bytes.
					if ((fileOptions & FileOptions.SequentialScan) != FileOptions.SequentialScan)
					{
						if (RequestWrite((long)count))
							WriteBlock(buf, offset, count);
					}
					else
					{
						if (!_iSessionOpen)
							_iSessionOpen = RequestWrite(_pLength - _position);
						if (_iSessionOpen)
							WriteBlock(buf, offset, count);
					}
				}
				else
				{
					throw new IOStreamException(ResourceStrings.Get(6537));
				}
			}
		}

		public override void SetLength(long value)
		{
			if (!CanWrite)
				throw new InvalidOperationException();
			// Truncating below the current position pulls the position back to the new length.
			_pLength = value;
			if (_position > _pLength)
				_position = _pLength;
		}
		#endregion


		#region Properties
		public override bool CanRead
		{
			get { return iQIO.IsOpen && (fsMode & FileStreamMode.read) == FileStreamMode.read; }
		}

		public override bool CanWrite
		{
			get { return iQIO.IsOpen && (fsMode & FileStreamMode.write) == FileStreamMode.write; }
		}

		public override bool CanSeek
		{
			// Seeking needs an open channel, random access and a non-default mode; AcceptIQ resets
			// the mode when a reply fails.
			get { return iQIO.IsOpen && fsMode != default(FileStreamMode) && (fileOptions & FileOptions.RandomAccess) == FileOptions.RandomAccess; }
		}

		public override int ReadTimeout
		{
			// Both timeouts are read from and written to the channel's TcpClient when there is
			// one, and fall back to the base Stream property otherwise.
			get
			{
				TcpClient client = iQIO.Client;
				if (client != null)
					return client.ReceiveTimeout;
				return base.ReadTimeout;
			}
			set
			{
				base.ReadTimeout = value;
				TcpClient client = iQIO.Client;
				if (client != null)
					client.ReceiveTimeout = value;
			}
		}

		public override int WriteTimeout
		{
			get
			{
				TcpClient client = iQIO.Client;
				if (client != null)
					return client.SendTimeout;
				return base.WriteTimeout;
			}
			set
			{
				base.WriteTimeout = value;
				TcpClient client = iQIO.Client;
				if (client != null)
					client.SendTimeout = value;
			}
		}

		public override long Position
		{
			get { return _position; }
			set { Seek(value, SeekOrigin.Begin); }
		}

		public override long Length
		{
			get { return _pLength; }
		}

		public override bool CanTimeout
		{
			get { return true; }
		}

		public int Timeout
		{
			get { return _fReadTimeout; }
			set { _fReadTimeout = value; }
		}
		#endregion


		#region Class FileStreamHandle
		/// <summary>
		/// A 24-byte explicit layout: the handle sits at 0, the message kind at 4 and the offset at
		/// 8. errorCode and TotalLength share offset 16, so writing one overwrites the other, and
		/// Byte overlays the whole record from offset 0.
		/// </summary>
		[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Explicit, Size = 24)]
		public struct FileStreamHandle
		{
			public const int Size = 24;

			[System.Runtime.InteropServices.FieldOffset(0)]
			public int fileHandle;
			[System.Runtime.InteropServices.FieldOffset(4)]
			public FileMsg mode;

			[System.Runtime.InteropServices.FieldOffset(8)]
			public long offset;

			[System.Runtime.InteropServices.FieldOffset(16)]
			public int errorCode;

			[System.Runtime.InteropServices.FieldOffset(16)]
			public long TotalLength;

			[System.Runtime.InteropServices.FieldOffset(0)]
			public Buf Byte;

			public FileStreamHandle(int hFile, FileMsg mode, long totalLength, long offset)
				: this()
			{
				this.fileHandle = hFile;
				this.mode = mode;
				this.errorCode = 0;
				// TotalLength is assigned after errorCode, so the value left at offset 16 is the
				// total length.
				this.TotalLength = totalLength;
				this.offset = offset;
			}

			/// <summary>
			/// fixed buffer: 24 bytes
			/// </summary>
			[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size=24)]
			[System.Runtime.CompilerServices.UnsafeValueType]
			public struct Buf
			{
				public byte fixed_0;
			}
		}
		#endregion


		#region Class Type
		public enum FileMsg : int
		{
			FILE_DATA = 1,
			FILE_EOF = 2,
			FILE_OK = 3,
			FILE_CHECK_FREE_SPACE = 4,
			FILE_STAT = 5,
			FILE_ERROR = 6,
			FILE_PENDING = 7
		}

		public enum FSProtoErrorCode : int
		{
			BadUser = 0,
			GeneralError = 6,
			PermDenied = 21,
			IsDir = 22,
			ReadOnly = 24
		}
		#endregion
	}
}
