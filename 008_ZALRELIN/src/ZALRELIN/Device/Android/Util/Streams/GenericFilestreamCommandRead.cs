/*
 * Copies a remote file, read through a VirtualFileReadStream, into a GenericFileStream created for
 * the local path. When the device is connected, the provider is not local and a path is given, a
 * resolved virtual command does the whole transfer instead. Otherwise a StreamCopy command given
 * 65536 runs. Failures that are not cancellations are recorded and followed by Next.
 */
using System;
using System.IO;
using ZALRELIN.Device.Android.Protocols.Packets;

namespace ZALRELIN.Device.Android.Util.Streams
{
	internal class GenericFileStreamCommandRead : GenericFileStreamOperationBase
	{
		protected string localFilePath;
		protected VirtualFileReadStream remoteReader;

		#region Construction
		public GenericFileStreamCommandRead(ICancelObject cancelProvider, string localFilePath, VirtualFileReadStream fileReader, IQDispatcher dispatcher, object tag)
			: base(cancelProvider, dispatcher, tag)
		{
			this.localFilePath = localFilePath;
			remoteReader = fileReader;
		}
		#endregion

		#region Virtual
		internal virtual GenericFileStream CreateLocalWrite()
		{
			return GenericFileStream.Create(iqDispatcher.StreamBlock, localFilePath, FileCreateMode.Create, System.IO.FileOptions.SequentialScan,
				20000, null, StreamHelper.CompleteCheckInterval);
		}

		internal virtual Stream OpenReadRemote()
		{
			return remoteReader.GetReadStream(System.IO.FileOptions.SequentialScan);
		}
		#endregion


		protected override bool OnExecute(object sender)
		{
			CancelableOperation co = CancelProvider;

			if (iqDispatcher.Device.IsConnected)
			{
				if (!co.IsLocal)
				{
					if (!string.IsNullOrEmpty(localFilePath))
					{
						return DoWork(VirtualCommandResolver.Resolve(((AndroidDevice)iqDispatcher.Device).Connection.Device, localFilePath, remoteReader, true, null, StreamHelper.CompleteCheckInterval), 1.0);
					}
				}
			}
			// When the operation is canceled or co is null, success stays false and nothing is
			// copied.
			bool success = false;
			if (!Canceled && co != null)
			{
				try
				{
					using (GenericFileStream local = CreateLocalWrite())
					{
						using (Stream remote = OpenReadRemote())
						{
							StreamCopyCommand vc = StreamCopy.Create(local, remote, 65536);
							success = DoWork(vc, 1.0);
						}
					}
				}
				catch (IOStreamException zie)
				{
					// Errors are reported only when not canceled. Only an IOStreamException sets
					// Error and the error code; a general exception sets just the text.
					if (!Canceled)
					{
						Error = zie;
						ProgressState = zie.ErrorCode;
						ProgressText = zie.Message;
						System.Diagnostics.Trace.WriteLine(ResourceStrings.Get(5863) + ProgressText);
						Next();
					}
				}
				catch (Exception e)
				{
					if (!Canceled)
					{
						ProgressText = e.Message;
						System.Diagnostics.Trace.WriteLine(ResourceStrings.Get(5863) + ProgressText);
						Next();
					}
				}
				finally
				{
					// After any unsuccessful attempt, the remote reader's buffer is unlocked if it
					// has already been disposed.
					if (!success)
					{
						IODisposableBuffer io = DisposableHelper.GetBufferFrom(remoteReader);
						if (io != null && io.IsDisposed)
							io.Unlock();
					}
				}
			}
			return success;
		}
		public string LocalFilePath
		{
			get { return localFilePath; }
		}
		public VirtualFileReadStream RemoteReader
		{
			get { return remoteReader; }
		}
	}
}
