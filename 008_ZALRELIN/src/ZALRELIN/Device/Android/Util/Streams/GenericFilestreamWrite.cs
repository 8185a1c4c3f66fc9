/*
 * Opens GenericFileStream instances by sending an iq request that names the file, mode and data
 * port, waiting for the reply, and registering AcceptIQ to take the file length from it. A read
 * mode sends a get packet, and any other mode sends a set packet. On a failed send the half-built
 * stream is disposed and an exception built from the reply's error is thrown, so callers get
 * either an opened stream or an exception.
 */
using System;
using System.Drawing;
using System.IO;
using ZALRELIN.Device.Android.Protocols.Packets;

namespace ZALRELIN.Device.Android.Util.Streams
{
	/// <summary>
	/// create or read
	/// </summary>
	internal partial class GenericFileStream : Stream
	{
		public static GenericFileStream Create(StreamBlock block, string localFilePath, FileCreateMode mode, FileOptions options, int timeout, IQDispatcher dispatcher, object tag)
		{
			// Casts the create mode to a FileStreamMode and starts at offset 0.
			return Create(block, localFilePath, (FileStreamMode)mode, options, 0L, timeout, dispatcher, tag);
		}
		public static GenericFileStream Create(StreamBlock block, string localFilePath, FileStreamMode mode, FileOptions options, long pos, int timeout, IQDispatcher dispatcher, object tag)
		{
			bool fLocked = false;
			// Monitor.Enter with the ref flag ensures the finally block releases the lock only if
			// it was actually taken.
			System.Threading.Monitor.Enter(StreamGuardLock, ref fLocked);
			try
			{
				return Open(block, localFilePath, mode, options, pos, timeout, dispatcher, tag);
			}
			finally {
				if (fLocked)
					System.Threading.Monitor.Exit(StreamGuardLock);
			}
		}
		public static GenericFileStream Create(StreamBlock block, string localFilePath, FileStreamMode mode, FileOptions options, FileAction action, long length, int timeout, int partId, IQDispatcher dispatcher, object tag)
		{
			// The stream notifies on close, so it uses the block's MMS channel. The query
			// initializes an MMS part upload of the given length and part id. A successful reply
			// marks the write session open, so sequential writes skip a further request.
			GenericFileStream fs = new GenericFileStream(block, localFilePath, mode, options, timeout, true);
			IQPacketType t = IQPacketType.get;
			if (mode != FileStreamMode.read)
				t = IQPacketType.set;

			IQQuery iqRWStream = new MMSFileStreamQuery(FileAction.initmms, length, partId);

			SafeQueryResult qr = block.Dispatcher.SyncSend(
				new IQPacket(t, iqRWStream), new IQResponseEventHandler(fs.AcceptIQ),
				dispatcher, tag
			);
			if (qr.Send())
			{
				fs._iSessionOpen = true;
				return fs;
			}
			else
			{
				fs.Dispose();
				if (qr != null)
				{
					if (qr.IQException != null)
					{
						throw new AndroidCommandException(ResourceStrings.Get(5892) + qr.IQException.ErrorText, qr.IQException.ErrorCode);
					}
				}
				throw new AndroidCommandException(ResourceStrings.Get(5953));
			}
		}
		public static GenericFileStream Create(StreamBlock block, int foreignHandle)
		{
			// Attaches to a device-side handle as an MMS part read, with a 20000 timeout and no
			// close notification.
			MMSFileStreamQuery mfsq = new MMSFileStreamQuery(foreignHandle, FileAction.mmspart);
			return CreateHelper(block, mfsq, 20000, false);
		}
		private static GenericFileStream Create(StreamBlock block, int mediaId, string localFilePath, ThumbnailType thumb, Size size)
		{
			MediaThumbnailQuery mtq = new MediaThumbnailQuery(mediaId, localFilePath, thumb, size.Width, size.Height);
			return CreateHelper(block, mtq, 20000, false);
		}
		public static GenericFileStream Create(StreamBlock block, int mediaId, string localFilePath, ZALRELIN.Device.MediaType mediaType, Size size)
		{
			ThumbnailType dType;
			// Audio, video and picture map to their thumbnail kinds; any other media type asks for
			// none.
			switch (mediaType)
			{
				case MediaType.Audio:
					dType = ThumbnailType.audio;
					break;

				case MediaType.Video:
					dType = ThumbnailType.video;
					break;

				case MediaType.Picture:
					dType = ThumbnailType.image;
					break;

				default:
					dType = ThumbnailType.none;
					break;
			}

			return Create(block, mediaId, localFilePath, dType, size);
		}
		private static GenericFileStream CreateHelper(StreamBlock block, FileStreamQuery query, int timeout, bool notifyStreamClosed)
		{
			bool fLocked = false;
			System.Threading.Monitor.Enter(StreamGuardLock, ref fLocked);
			try
			{
				// The stream is read-only and sequential, and its data port is copied into the
				// query before sending.
				GenericFileStream fs = new GenericFileStream(block, query.path, FileStreamMode.read,
					System.IO.FileOptions.SequentialScan, timeout, notifyStreamClosed);
				query.port = fs.iQIO.DataPort;
				SafeQueryResult qr = block.Dispatcher.SyncSend(
					IQPacketType.get, query, new IQResponseEventHandler(fs.AcceptIQ),
					null, StreamHelper.CompleteCheckInterval
					);
				if (qr.Send(timeout))
					return fs;
				else
				{
					fs.Dispose();
					if (qr != null)
					{
						// A reply still pending after the timeout is cancelled before the
						// exception is thrown.
						if (!qr.IsCompleted)
							qr.Cancel();
						if (qr.IQException != null)
							throw new AndroidCommandException(ResourceStrings.Get(6010) + qr.IQException.ErrorText, qr.IQException.ErrorCode);
					}
					throw new AndroidCommandException(ResourceStrings.Get(6065));
				}
			}
			finally {
				if (fLocked)
					System.Threading.Monitor.Exit(StreamGuardLock);
			}
		}
		private static GenericFileStream Open(StreamBlock block, string localFilePath, FileStreamMode mode, FileOptions options, long pos, int timeout, IQDispatcher dispatcher, object tag)
		{
			GenericFileStream fs = new GenericFileStream(block, localFilePath, mode, options, timeout, false);

			IQPacketType t = IQPacketType.get;
			if (mode != FileStreamMode.read)
				t = IQPacketType.set;

			SafeQueryResult qr;

			// Three routes are possible. A connected block sends one FileStreamQuery with mode,
			// data port and start offset, and keeps the chosen access mode. A disconnected read
			// sends a ReceiveFileQuery. A disconnected write first creates the file, then sends a
			// SendFileQuery. Both disconnected routes also need the channel to be able to listen,
			// and they force sequential access with the session marked open.
			if (block.IsConnected)
			{
				FileStreamQuery iqRWStream = new FileStreamQuery(localFilePath, mode, fs.iQIO.DataPort, pos);
				qr = block.Dispatcher.SyncSend(
					new IQPacket(t, iqRWStream), new IQResponseEventHandler(fs.AcceptIQ),
					dispatcher, tag
				);
				if (qr.Send(timeout))
				{
					return fs;
				}
			}
			else if (mode == FileStreamMode.read)
			{
				qr = block.Dispatcher.SyncSend(
					new IQPacket(t, new ReceiveFileQuery(localFilePath, fs.iQIO.DataPort)
					), new IQResponseEventHandler(fs.AcceptIQ), dispatcher, tag);
				if (fs.iQIO.CanListen() && qr.Send(timeout))
				{
					fs.fileOptions |= FileOptions.SequentialScan;
					fs.fileOptions &= ~FileOptions.RandomAccess;
					fs._iSessionOpen = fs._fStreamResolved = true;
					return fs;
				}
			}
			else
			{
				qr = block.Dispatcher.SyncSend(
					new IQPacket(t, new CreateFileQuery(localFilePath, false)), null, null, tag);
				if (qr.Send(timeout))
				{
					qr = block.Dispatcher.SyncSend(
						new IQPacket(t, new SendFileQuery(localFilePath, pos, fs.iQIO.DataPort))
						, new IQResponseEventHandler(fs.AcceptIQ)
						, dispatcher
						, tag
					);
					if (fs.iQIO.CanListen())
					if (qr.Send(timeout))
					{
						fs.fileOptions |= FileOptions.SequentialScan;
						fs.fileOptions &= ~FileOptions.RandomAccess;
						fs._iSessionOpen = fs._fStreamResolved = true;
						return fs;
					}
				}
			}

			// Every failing route ends here, and the reply's error code and text choose the
			// exception; code 0 is used when the reply carries no error.
			fs.Dispose();
			string text = string.Empty;
			int code = 0;
			if (qr != null)
			{
				if (qr.IQException != null)
				{
					text = qr.IQException.ErrorText;
					code = qr.IQException.ErrorCode;
				}
			}
			throw CreateFromErrorCode(mode, localFilePath, code, text);
		}
		private static System.Exception CreateFromErrorCode(FileStreamMode mode, string localFilePath, int code, string text)
		{
			// Permission, directory and read-only codes map to their own exceptions. Any other
			// code gives a create-file error with the path and text in create mode, and a bad-read
			// error in every other mode.
			switch ((FSProtoErrorCode)code)
			{
				case FSProtoErrorCode.PermDenied:
					return new AndroidPermissionException();
				case FSProtoErrorCode.IsDir:
					return new AndroidDirectoryException();
				case FSProtoErrorCode.ReadOnly:
					return new AndroidBadReadCommandException();
				default:
					if (mode == FileStreamMode.create)
						return new AndroidCreateFileException(string.Format(ResourceStrings.Get(6116), localFilePath) + Environment.NewLine + text, code);
					return new AndroidBadReadCommandException();
			}
		}

		void AcceptIQ(object sender, IQResponseEventArgs e)
		{
			// A reply carrying a ReceiveFileResponse sets the stream length and sends a stream
			// update on the channel, and a failed update turns the reply into an error. Every
			// other outcome resets the mode to default, which makes CanSeek false.
			if (e.State == IQResponseType.response)
			{
				ReceiveFileResponse rfr = e.GetResponse<ReceiveFileResponse>();
				if (rfr != null)
				{
					_pLength = rfr.length;
					if (!iQIO.SendStreamUpdate(2, 1000))
					{
						e.State = IQResponseType.error;
						e.ErrorText = ResourceStrings.Get(6167);
						fsMode = default(FileStreamMode);
					}
				}
				else
					fsMode = default(FileStreamMode);
			}
			else
				fsMode = default(FileStreamMode);
		}


	}
}
