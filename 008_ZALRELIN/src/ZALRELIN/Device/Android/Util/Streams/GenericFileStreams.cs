/*
 * Copies a local ManagedReadStream to a file on the device. GenericFileStreamRead.OnExecute hands
 * the whole transfer to a resolved virtual command when the device is connected and either the
 * path is an MMS path or the cancel provider is not local. Otherwise it opens the source, creates
 * a remote GenericFileStream sized to the source, and runs a StreamCopy command given 65536.
 * Subclasses either pick another kind of remote stream or chain a follow-up device command that
 * runs only after a successful copy.
 */
using System;
using System.IO;
using ZALRELIN.Device.Android.Protocols.Packets;

namespace ZALRELIN.Device.Android.Util.Streams
{
	/// <summary>
	/// create or read
	/// </summary>
	internal class GenericFileStreamRead : GenericFileStreamOperationBase
	{
		private ManagedReadStream fileStream;
		/// <summary>
		/// Despite its name, this holds the remote path passed to the constructor; it is both the
		/// copy target and the path that follow-up commands refer to.
		/// </summary>
		private string localFilePath;

		#region Construct
		public GenericFileStreamRead(ICancelObject cancelProvider, ManagedReadStream localFileStream, string remoteFilePath, IQDispatcher dispatcher, object tag)
			: base(cancelProvider, dispatcher, tag)
		{
			fileStream = localFileStream;
			localFilePath = remoteFilePath;
		}
		#endregion


		#region Virtual
		protected virtual Stream OpenLocalRead()
		{
			return fileStream.GetReadStream(System.IO.FileOptions.SequentialScan);
		}
		/// <summary>
		/// Opens the destination in create mode with a 20000 timeout and the known source length;
		/// subclasses override this to choose another kind of remote stream.
		/// </summary>
		internal virtual GenericFileStream CreateRemoteWrite(long length)
		{
			return GenericFileStream.Create(CancelProvider, localFilePath, FileStreamMode.create, System.IO.FileOptions.SequentialScan,
				length, 20000, null, StreamHelper.CompleteCheckInterval);
		}
		#endregion


		protected override bool OnExecute(object sender)
		{
			CancelableOperation co = CancelProvider;

			Capability.MMSScanPath msp = iqDispatcher.Capabilities.MMSScanPaths;
			bool localMMSPath = false;
			// An MMS path is detected only if the path is non-empty and the device version is 4.4
			// or later. IgnoreMMSPath must also be set, and the scan path must have a positive id
			// and a non-empty short name. The path must then contain that short name.
			if (!string.IsNullOrEmpty(localFilePath))
			{
				if (iqDispatcher.DeviceInfo.Version.CompareTo(new Version(4,4)) >= 0)
				{
					if (iqDispatcher.IgnoreMMSPath && msp != null)
					{
						if (msp.PathId > 0)
						{
							if (!string.IsNullOrEmpty(msp.ShortName))
							{
								localMMSPath = localFilePath.Contains(msp.ShortName);
							}
						}
					}
				}
			}

			if (!Canceled)
			{
				// The resolved command covers the whole transfer and its result is returned at
				// once, skipping the local copy below.
				if (iqDispatcher.Device.IsConnected && (localMMSPath || !co.IsLocal))
				{
					return DoWork(VirtualCommandResolver.Resolve(((AndroidDevice)iqDispatcher.Device).Connection.Device, fileStream, localFilePath, true, null, StreamHelper.CompleteCheckInterval), 1.0);
				}
			}
			Progress = 1;
			if (!Canceled && co != null)
			{
				try
				{
					bool success = false;
					using (Stream src = OpenLocalRead())
					{
						// The length starts as AvailableToRead. A seekable source replaces it with
						// the bytes left after its position. For any other source, Length is
						// tried, and a failure is only traced and keeps the first value.
						long srcLen = fileStream.AvailableToRead;
						if (src.CanSeek)
							srcLen = src.Length - src.Position;
						else
						{
							try
							{
								 srcLen = src.Length;
							}
							catch (Exception e)
							{
								TraceHelper.WriteLine(ResourceStrings.Get(5812), e);
							}
						}
						using (GenericFileStream dest = CreateRemoteWrite(srcLen))
						{
							// The remote length is preset only for a positive length, so an empty
							// or unknown-size source leaves it as created.
							if (srcLen > 0 && dest.CanWrite)
								dest.SetLength(srcLen);
							VirtualCommand vc = StreamCopy.Create(src, dest, 65536);
							success = DoWork(vc, 1.0);
							Complete();
						}
					}
					return success;
				}
				catch (IOStreamException zie)
				{
					// Errors are recorded only when not canceled, so a cancellation that surfaces
					// as an exception returns false without setting Error. Only an
					// IOStreamException supplies an error code.
					if (!Canceled)
					{
						Error = zie;
						ProgressState = zie.ErrorCode;
						ProgressText = zie.Message;
						System.Diagnostics.Trace.WriteLine(ResourceStrings.Get(5863) + ProgressText);
					}
				}
				catch (Exception e)
				{
					if (!Canceled)
					{
						Error = e;
						ProgressText = e.Message;
						System.Diagnostics.Trace.WriteLine(ResourceStrings.Get(5863) + ProgressText);
					}
				}
			}
			return false;
		}


		public string LocalFilePath
		{
			get { return localFilePath; }
		}
		public ManagedReadStream LocalFileStream
		{
			get { return fileStream; }
		}
	}


	/// <summary>
	/// android file stream
	/// </summary>
	internal class GenericFileStreamWrite : GenericFileStreamRead
	{
		private int partId;

		#region Construction
		public GenericFileStreamWrite(ICancelObject cancelProvider, ManagedReadStream fileStream, string remoteFilePath, int partId, IQDispatcher dispatcher, object tag)
			: base(cancelProvider, fileStream, remoteFilePath, dispatcher, tag)
		{
			this.partId = partId;
		}
		#endregion


		/// <summary>
		/// Opens an MMS part upload instead, with the mmspart action, a 100000 timeout and the part
		/// id.
		/// </summary>
		internal override GenericFileStream CreateRemoteWrite(long length)
		{
			return GenericFileStream.Create(CancelProvider, LocalFilePath, FileStreamMode.create, System.IO.FileOptions.SequentialScan,
				FileAction.mmspart, length, 100000, partId, null, StreamHelper.CompleteCheckInterval);
		}
	}

	internal class GenericFileStreamWrite_ExpectsResponse : GenericFileStreamRead
	{
		#region Construction
		public GenericFileStreamWrite_ExpectsResponse(ICancelObject cancelProvider, ManagedReadStream fileStream, string remoteFilePath, IQDispatcher dispatcher, object tag)
			: base(cancelProvider, fileStream, remoteFilePath, dispatcher, tag)
		{
		}
		#endregion


		protected override bool OnExecute(object sender)
		{
			// Progress is advanced before the copy. The stream send command for the same path runs
			// only if the copy succeeded, and its result becomes the return value.
			Progress++;

			bool success = base.OnExecute(sender);
			if (success)
			{
				success = RunCommand(MMSStreamSendCommand.CreateRequest(CancelProvider, LocalFilePath, StreamSendHelper.CheckInterval));
				Complete();
			}
			return success;
		}
	}


	internal class GenericFileStreamReadScanned : GenericFileStreamRead
	{
		private MediaScanResponse msr;

		public GenericFileStreamReadScanned(ICancelObject cancelProvider, ManagedReadStream fileStream, string remoteFilePath, IQDispatcher dispatcher, object tag)
			: base(cancelProvider, fileStream, remoteFilePath, dispatcher, tag)
		{
		}

		protected override bool OnExecute(object sender)
		{
			Progress = 1 + Progress;
			bool result = base.OnExecute(sender);
			if (result)
			{
				// Same pattern as above: a media scan of the uploaded path runs only after a
				// successful copy, and MediaScanResponse captures its reply.
				result = RunCommand(MMSFileStreamMediaScanCommand.CreateRequest(CancelProvider, LocalFilePath, 
					new IQResponseEventHandler(MediaScanResponse), StreamHelper.CompleteCheckInterval));
				Complete();
			}
			
			return result;
		}

		private void MediaScanResponse(object sender, IQResponseEventArgs e)
		{
			// A response without a MediaScanResponse body, or a timeout, moves on with Next. A
			// cancellation cancels this operation. An error only records its code and text.
			switch (e.State)
			{
				case IQResponseType.response:
					msr = e.GetResponse<MediaScanResponse>();
					if (msr == null)
						Next();
					break;

				case IQResponseType.cancelled:
					Cancel();
					break;

				case IQResponseType.error:
					ProgressState = e.ErrorCode;
					ProgressText = e.ErrorText;
					break;

				case IQResponseType.timeout:
					Next();
					break;
			}
		}
		public MediaScanResponse ResultMediaScanResponse
		{
			get { return msr; }
		}

	}
}
