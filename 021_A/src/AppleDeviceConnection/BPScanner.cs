using System;
using System.IO;
using System.Collections.Generic;
using VFSInterface;
using System.Text;

namespace AppleDeviceConnection
{
	/// <summary>
	/// The base class for exchanging backup files with an Apple device through its backup service.
	/// 
	/// Files received from the device are stored in a destination folder, and files requested by the device are sent back from it.
	/// </summary>
	public abstract class BPScanner : ITaskWithSourceVolume
	{
		#region Constants

		/// <summary>
		/// A constant string used to specify an empty parameter.  Often used in pattern matching.
		/// </summary>
		public const string MAGIC_PARAM_VALUE_STRING = "___EmptyParameterString___";

		/// <summary>
		/// The list of metadata files in a backup
		/// </summary>
		public const string MBDB_FILENAME = "Manifest.mbdb";

		/// <summary>
		/// The database file name in a backup
		/// </summary>
		public const string BACKUP_DBFILE_NAME = "Manifest.db";

		#endregion

		#region Device link commands

		private static readonly string s_sDownloadFilesCommand = StringTable.Get(16802);
		private static readonly string s_sUploadFilesCommand = StringTable.Get(16843);
		private static readonly string s_sContentsOfDirectoryCommand = StringTable.Get(16888);
		private static readonly string s_sFreeDiskSpaceCommand = StringTable.Get(16931);
		private static readonly string s_sCreateDirectoryCommand = StringTable.Get(16982);
		private static readonly string s_sProcessMessageCommand = StringTable.Get(11039);
		private static readonly string s_sRemoveFilesCommand = StringTable.Get(17031);
		private static readonly string s_sRemoveItemsCommand = StringTable.Get(17072);
		private static readonly string s_sMoveFilesCommand = StringTable.Get(17113);
		private static readonly string s_sMoveItemsCommand = StringTable.Get(17150);
		private static readonly string s_sCopyItemCommand = StringTable.Get(17187);
		private static readonly string s_sDisconnectCommand = StringTable.Get(17222);

		#endregion

		#region Constructors

		/// <summary>
		/// Constructor
		/// </summary>
		public BPScanner(BackupSummary dSourceBackup,
									  IVirtualDirectory dDestinationFolder,
									  Device.SyncCompletedHandler fsch,
									  object voParam)
				: base("BPScanner", fsch, voParam)
		{
			m_BackupSummary = dSourceBackup;
			m_DestinationFolder = dDestinationFolder;
			// Product version 10 or later selects the layout with two-character subfolders used by
			// GetRelativePath.
			m_bSnowLeopardOrLater = (dSourceBackup.DeviceInfo.ProductVersion.Major >= 10);
			m_FilesList = new Dictionary<string, IFileSystemEntry>();

			// always request for download
			bool bRequestedForDownload = dSourceBackup.RequestFileForDownload(RequestTags.NORMAL_TAG, this);
		}

		#endregion

		static private readonly Dictionary<string, string> in_modeMap = new Dictionary<string, string> {
			{ "40777", "drwxr-xr-x" }, 
	{ "16877", "drwxr-xr-x" }, 
	{ "16832", "drwxr-xr-x" }, 
	{ "-32768", "-rw-rw-rw-" }, 
	{ "16895", "drwxr-xr-x" }, 
	{ "8528", "-rw-r--r--" }, 
	{ "24960", "drw-r--r--" }, 
	{ "33152", "-rw-r-xr-x" }, 
	{ "25008", "drw-r-xr-x" }, 
	{ "8560", "-rw-r--r-x" }
	};

		/// <summary>
		/// ITask.Cancel()
		/// </summary>
		public override void Cancel()
		{
			base.Cancel();
			// The field is copied to a local so the null check and the Cancel call act on the same
			// instance.
			DeviceLinkService dDeviceLink = m_DeviceLink;
			if (dDeviceLink != null)
				dDeviceLink.Cancel();
		}

		#region Properties and events

		/// <summary>
		/// The folder the backup files are stored in.
		/// </summary>
		public IVirtualDirectory DestinationFolder
		{
			get { return m_DestinationFolder; }
		}

		/// <summary>
		/// Raised before a file sent by the device is stored.
		/// </summary>
		public event BackupFileEventHandler FileReceiving;

		/// <summary>
		/// Raised after a file sent by the device has been stored.
		/// </summary>
		public event BackupFileEventHandler FileReceived;

		/// <summary>
		/// Raised before a file is sent to the device.
		/// </summary>
		public event BackupFileEventHandler FileSending;

		/// <summary>
		/// Raised after a file has been sent to the device.
		/// </summary>
		public event BackupFileEventHandler FileSent;

		#endregion

		#region Protected methods

		/// <summary>
		/// Utility function that converts the key to the relative path for the newer backup layout
		/// </summary>
		/// <param name="sKey"></param>
		/// <returns></returns>
		protected string GetRelativePath(string sKey)
		{
			if (m_bSnowLeopardOrLater)
			{
				// subdir. length: 2
				if (!string.IsNullOrEmpty(sKey))
				{
					if (sKey.Length > 20)
					{
						// Keys longer than 20 characters are stored under a subfolder named by
						// their first two characters; for example "abcdef0123456789abcdef" becomes
						// "ab\abcdef0123456789abcdef".
						return System.IO.Path.Combine(sKey.Substring(0, 2), sKey);
					}
				}
			}
			return sKey;
		}

		/// <summary>
		/// Indicates whether the given device link message should be handled.
		/// </summary>
		/// <param name="sCommand">The message name.</param>
		/// <param name="oItems">The message items.</param>
		/// <returns></returns>
		protected virtual bool ShouldProcessMessage(string sCommand, PropertyListArray oItems)
		{
			return true;
		}

		/// <summary>
		/// Called after a device link message has been handled.
		/// </summary>
		/// <param name="sCommand">The message name.</param>
		/// <param name="oItems">The message items.</param>
		/// <param name="bStopReading">Set to true to stop reading messages.</param>
		protected virtual void OnMessageProcessed(string sCommand, PropertyListArray oItems, ref bool bStopReading)
		{
		}

		/// <summary>
		/// Decides whether a file is transferred.  The default accepts every file.
		/// </summary>
		protected virtual void FilterFile(BackupFileEventArgs args)
		{
			args.Accepted = true;
		}

		/// <summary>
		/// Indicates whether an entry should be processed.  The default accepts every entry.
		/// </summary>
		protected virtual bool ShouldProcessEntry(string sSource, string sTarget, string sName, EntryType eType)
		{
			return true;
		}

		/// <summary>
		/// Looks up the file entry for the target path of the transfer.
		/// </summary>
		protected virtual void ResolveEntry(BackupFileEventArgs args)
		{
			args.Entry = m_DestinationFolder.GetFile(args.TargetPath);
		}

		protected virtual void OnFileReceiving(BackupFileEventArgs args)
		{
			BackupFileEventHandler handler = FileReceiving;
			if (handler != null)
			{
				handler(this, args);
			}
		}

		protected virtual void OnFileReceived(BackupFileEventArgs args)
		{
			BackupFileEventHandler handler = FileReceived;
			if (handler != null)
			{
				handler(this, args);
			}
		}

		protected virtual void OnFileSending(BackupFileEventArgs args)
		{
			BackupFileEventHandler handler = FileSending;
			if (handler != null)
			{
				handler(this, args);
			}
		}

		protected virtual void OnFileSent(BackupFileEventArgs args)
		{
			BackupFileEventHandler handler = FileSent;
			if (handler != null)
			{
				handler(this, args);
			}
		}

		/// <summary>
		/// Returns the free space of the volume holding the given folder.
		/// </summary>
		protected virtual long GetFreeDiskSpace(IVirtualDirectory dDirectory)
		{
			// When no volume can be found for the folder, a fixed 128 GiB (137438953472 bytes) is
			// reported as free.
			long lFreeSpace = 137438953472L;
			DiskVolume dVolume = DiskVolume.FromDirectory(dDirectory);
			if (dVolume != null)
			{
				lFreeSpace = dVolume.Space.AvailableBytes;
			}
			return lFreeSpace;
		}

		/// <summary>
		/// Prepares the names of the special backup files and the backup identifier.
		/// </summary>
		protected override void Initialize()
		{
			base.Initialize();
			m_DictionaryOldAndValidKeyNames = new Dictionary<string, string>();
			// Each special file maps to itself; the fifth name is only added for product version
			// 10 and later.
			m_DictionaryOldAndValidKeyNames.Add(StringTable.Get(16666), StringTable.Get(16666));
			m_DictionaryOldAndValidKeyNames.Add(StringTable.Get(16597), StringTable.Get(16597));
			m_DictionaryOldAndValidKeyNames.Add(StringTable.Get(9553), StringTable.Get(9553));
			m_DictionaryOldAndValidKeyNames.Add(StringTable.Get(16547), StringTable.Get(16547));
			if (m_BackupSummary.DeviceInfo.ProductVersion.Major >= 10)
			{
				m_DictionaryOldAndValidKeyNames.Add(StringTable.Get(16574), StringTable.Get(16574));
			}
			m_sBackupIdentifier = m_BackupSummary.Identifier;
		}

		/// <summary>
		/// Reads and handles the device link messages until the device disconnects or the task stops.
		/// </summary>
		/// <param name="dConnection">The device link connection.</param>
		/// <returns>true if the backup operation succeeded, false otherwise.</returns>
		protected bool ProcessMessages(DeviceLinkService dConnection)
		{
			bool fSuccess = false;
			bool fStop = false;
			DeviceLinkMessage dMessage;
			while (IsActive && !fStop && dConnection.ReceiveMessage(out dMessage))
			{
				DeviceLinkMessage dResponse = null;
				if (dMessage.Type == DeviceLinkMessageType.MessageArray)
				{
					PropertyListArray oItems = dMessage.Items;
					// A third item, when it is a double, carries the device's progress value,
					// reported here as an integer.
					if (oItems.Count > 2)
					{
						object oProgress = oItems[2];
						if (oProgress is double)
						{
							ReportProgress((int)(double)oProgress);
						}
					}

					string sCommand = oItems[0].ToString();
					VPKernel.Output(TraceMask.Debug, StringTable.Get(16763), new object[] { sCommand });

					if (ShouldProcessMessage(sCommand, oItems))
					{
						string sPath;
						if (sCommand == s_sDownloadFilesCommand)
						{
							fSuccess = DownloadFiles(dConnection);
							dResponse = dConnection.CreateStatusResponse();
						}
						else if (sCommand == s_sUploadFilesCommand)
						{
							fSuccess = UploadFiles(dConnection, dMessage, out dResponse);
						}
						else if (sCommand == s_sContentsOfDirectoryCommand)
						{
							sPath = Convert.ToString(oItems[1]);
							sPath = m_DestinationFolder.PathMapper.ToLocalPath(m_sBackupIdentifier, sPath);
							// Paths that leave the destination folder get an empty status response
							// rather than a listing.
							PropertyListDictionary dContents = IsPathWithinFolder(sPath) ? GetDirectoryContents(sPath) : null;
							if (dContents != null)
							{
								dResponse = dConnection.CreateStatusResponse(dContents);
							}
							else
							{
								dResponse = dConnection.CreateStatusResponse();
							}
						}
						else if (sCommand == s_sFreeDiskSpaceCommand)
						{
							long lFreeSpace = GetFreeDiskSpace(m_DestinationFolder);
							dResponse = dConnection.CreateStatusResponse(lFreeSpace);
						}
						else if (sCommand == s_sCreateDirectoryCommand)
						{
							sPath = Convert.ToString(oItems[1]);
							sPath = m_DestinationFolder.PathMapper.ToLocalPath(m_sBackupIdentifier, sPath);
							// An empty mapped path means the backup root itself, so only the
							// destination folder is created.
							if (string.IsNullOrEmpty(sPath))
							{
								if (!m_DestinationFolder.Exists)
								{
									m_DestinationFolder.Create();
								}
							}
							else if (m_bMirrorDirectories)
							{
								if (!string.IsNullOrEmpty(sPath) && IsPathWithinFolder(sPath))
								{
									DirectoryOperations.CreateDirectory(m_DestinationFolder, sPath);
								}
							}
							dResponse = dConnection.CreateStatusResponse(StringTable.Get(11976));
						}
						else if (sCommand == s_sProcessMessageCommand)
						{
							PropertyListDictionary dResult = null;
							if (oItems.Count > 1)
							{
								dResult = oItems[1] as PropertyListDictionary;
							}
							if (dResult != null)
							{
								// The result message ends the session: the connection is closed
								// and reading stops, and no response is sent since dResponse stays
								// null.
								bool fDisconnected = dConnection.Disconnect();
								fStop = true;
								ResultCode = dResult.GetInt32(StringTable.Get(17261), -1);
								ErrorDescription = dResult.GetString(StringTable.Get(8249), string.Empty);
								string sDetails = dResult.GetString(StringTable.Get(17280), string.Empty);
								// A zero result code is a success only if the task was not
								// cancelled.
								fSuccess = ResultCode == 0 && !IsCancelled;
								// With result code 205 the backup is still counted as successful
								// if more than 3 files were sent, a manifest was received and one
								// of the two manifest database files exists in the folder.
								if (ResultCode == 205)
								{
									fSuccess = m_iUploadedFiles > 3 && m_bManifestReceived &&
										(EntryQueries.FileExists(m_DestinationFolder, StringTable.Get(16574)) ||
										 EntryQueries.FileExists(m_DestinationFolder, StringTable.Get(16547)));
								}
								VPKernel.Output(string.Format(StringTable.Get(17295), ResultCode), TraceMask.Info);
								if (!string.IsNullOrEmpty(ErrorDescription))
								{
									VPKernel.Output(StringTable.Get(17338), TraceMask.Info);
									VPKernel.Output(ErrorDescription, TraceMask.Info);
								}
								if (!string.IsNullOrEmpty(sDetails))
								{
									VPKernel.Output(StringTable.Get(17375), TraceMask.Info);
									VPKernel.Output(sDetails, TraceMask.Info);
								}
							}
						}
						else if (sCommand == s_sRemoveFilesCommand || sCommand == s_sRemoveItemsCommand)
						{
							PropertyListArray oRemoveList = oItems[1] as PropertyListArray;
							if (oRemoveList != null)
							{
								RemoveItems(oRemoveList);
							}
							dResponse = dConnection.CreateStatusResponse();
						}
						else if (sCommand == s_sMoveFilesCommand || sCommand == s_sMoveItemsCommand)
						{
							PropertyListDictionary dMoveList = oItems[1] as PropertyListDictionary;
							MoveItems(dMoveList);
							dResponse = dConnection.CreateStatusResponse();
						}
						else if (sCommand == s_sCopyItemCommand)
						{
							string sSource = m_DestinationFolder.PathMapper.ToLocalPath(m_sBackupIdentifier, Convert.ToString(oItems[1]));
							string sTarget = m_DestinationFolder.PathMapper.ToLocalPath(m_sBackupIdentifier, Convert.ToString(oItems[2]));
							CopyItem(sSource, sTarget);
							dResponse = dConnection.CreateStatusResponse();
						}
						else if (sCommand == s_sDisconnectCommand)
						{
							fStop = true;
						}
						else
						{
							dResponse = dConnection.CreateStatusResponse();
						}
					}

					OnMessageProcessed(sCommand, oItems, ref fStop);
				}
				else
				{
					// Any message that is not an array ends the loop.
					fStop = true;
				}

				// No response is sent once the task stops; a failed send ends the loop and the
				// current fSuccess is returned.
				if (IsActive && dResponse != null && !dConnection.SendMessage(dResponse))
				{
					break;
				}
			}
			return fSuccess;
		}

		/// <summary>
		/// Sends the contents of a file to the device, followed by the result code.
		/// </summary>
		/// <param name="dConnection">The device link connection.</param>
		/// <param name="dFile">The file to send.</param>
		/// <returns>bool indicating success (true) or failure (false)</returns>
		protected bool SendFile(DeviceLinkService dConnection, IFileSystemEntry dFile)
		{
			bool fSuccess = false;
			if (dFile.Exists)
			{
				try
				{
					using (Stream dInputStream = dFile.OpenReadStream(FileOptions.SequentialScan))
					{
						long lBytesRead = 0;
						// Each data chunk is the code byte followed by up to 4095 file bytes, so
						// the read fills the buffer from index 1 and the chunk sent is iBytesRead
						// + 1 long.
						m_MBDBStreamTypeBuffer[0] = (byte)ZeroByteFileCallingCodes.FileData;
						int iBytesRead;
						while ((!IsCancelled) && ((iBytesRead = dInputStream.Read(m_MBDBStreamTypeBuffer, 1, m_MBDBStreamTypeBuffer.Length - 1)) > 0))
						{
							bool fWritten = dConnection.SendChunk(m_MBDBStreamTypeBuffer, 0, iBytesRead + 1);
							if (fWritten)
								lBytesRead += iBytesRead;
							else
								break;
						}

						// The file counts as sent only if every byte reached the device; a cancel
						// or a failed send leaves lBytesRead short of the length.
						fSuccess = (lBytesRead == dInputStream.Length);
					}

					// The closing result byte (Success or LocalError) tells the device the file is
					// complete; it is skipped on cancel.
					if (!IsCancelled)
					{
						ZeroByteFileCallingCodes eResult = !fSuccess ? ZeroByteFileCallingCodes.LocalError : ZeroByteFileCallingCodes.Success;
						fSuccess = fSuccess & dConnection.SendBytes(new byte[] { (byte)eResult });
					}
				}
				catch (Exception ex)
				{
					VPKernel.Output(StringTable.Get(17466), ex);
					// On an exception the device gets a LocalError block instead of the result
					// byte, so it always receives some ending for the requested file.
					bool fErrorSent = SendError(dConnection, string.Empty, EntryOperations.GetFullPath(dFile));
					fSuccess = false;
				}
			}
			else
			{
				SendError(dConnection, string.Empty, EntryOperations.GetFullPath(dFile));
				fSuccess = false;
			}
			return fSuccess;
		}

		/// <summary>
		/// Receives the files the device sends as pairs of device path and backup path.
		/// </summary>
		/// <param name="dConnection">The device link connection.</param>
		/// <returns>bool indicating success (true) or failure (false)</returns>
		protected bool DownloadFiles(DeviceLinkService dConnection)
		{
			bool fSuccess = true;
			int iRemaining;
			int iLength;
			int iFileCount = 0;
			while (IsActive && (iLength = dConnection.ReceiveChunk(m_MBDBStreamTypeBuffer, 0, m_MBDBStreamTypeBuffer.Length, out iRemaining)) > 0)
			{
				string sText;
				// A path chunk longer than the 4096-byte buffer means the stream is out of step,
				// so the raw bytes are dumped for diagnosis and the task is stopped.
				if (iLength > 4096)
				{
					VPKernel.Output(StringTable.Get(17556), TraceMask.Error);
					VPKernel.Write(HexFormatter.ToHex(NumberFormatter.ToBytes(iLength + iRemaining)), TraceMask.Error);
					VPKernel.Output(HexFormatter.ToHexDump(m_MBDBStreamTypeBuffer, 0, Math.Min(iLength, 108), true), TraceMask.Error);
					sText = Encoding.UTF8.GetString(m_MBDBStreamTypeBuffer, 0, Math.Min(256, iLength));
					VPKernel.Output(string.Format(StringTable.Get(17583), iLength), TraceMask.Error);
					if (!string.IsNullOrEmpty(sText))
					{
						VPKernel.Output(sText, TraceMask.Error);
					}
					fSuccess = false;
					StopTask(false);
					break;
				}

				string sDevicePath = Encoding.UTF8.GetString(m_MBDBStreamTypeBuffer, 0, iLength);
				// The device sends each file as two chunks, the device path and then the backup
				// path; an empty second chunk ends the file list.
				iLength = dConnection.ReceiveChunk(m_MBDBStreamTypeBuffer, 0, m_MBDBStreamTypeBuffer.Length, out iRemaining);
				if (iLength > 4096)
				{
					string sText2 = Encoding.UTF8.GetString(m_MBDBStreamTypeBuffer, 0, Math.Min(256, iLength));
					VPKernel.Output(string.Format(StringTable.Get(17672), iLength), TraceMask.Error);
					if (!string.IsNullOrEmpty(sText2))
					{
						VPKernel.Output(sText2, TraceMask.Error);
					}
					fSuccess = false;
					StopTask(false);
					break;
				}

				if (iLength > 0)
				{
					string sBackupPath = Encoding.UTF8.GetString(m_MBDBStreamTypeBuffer, 0, iLength);
					// One failed file does not stop the loop; the failure is carried in fSuccess
					// while the remaining files are still received.
					fSuccess &= ReceiveFile(dConnection, sDevicePath, sBackupPath);
					iFileCount++;
				}
				else
				{
					break;
				}
			}
			VPKernel.Output(string.Format(StringTable.Get(17761), iFileCount), TraceMask.Info);
			return fSuccess;
		}

		/// <summary>
		/// Builds the device information record of the backup.
		/// </summary>
		protected DeviceLinkMessage CreateInfoPlist()
		{
			BackupDeviceInfo dDevice = m_BackupSummary.DeviceInfo;
			PropertyListDictionary dInfo = new PropertyListDictionary();
			dInfo.SetString(StringTable.Get(18491), dDevice.DeviceName);
			dInfo.SetString(StringTable.Get(18518), dDevice.DisplayName);
			dInfo.SetString(StringTable.Get(18541), dDevice.BuildVersion);
			dInfo.SetString(StringTable.Get(18566), Guid.NewGuid().ToString(StringTable.Get(18575)).ToUpper());
			dInfo.SetString(StringTable.Get(18578), dDevice.UniqueDeviceId);
			dInfo.Add(StringTable.Get(18587), DateTime.Now);
			dInfo.SetString(StringTable.Get(18620), dDevice.ProductType);
			dInfo.SetString(StringTable.Get(18645), dDevice.ProductVersion.ToString());
			dInfo.SetString(StringTable.Get(18676), dDevice.SerialNumber);
			dInfo.SetString(StringTable.Get(18703), dDevice.PhoneNumber);
			dInfo.SetString(StringTable.Get(18738), StringTable.Get(18761));
			dInfo.SetString(StringTable.Get(18774), m_BackupSummary.Identifier.ToUpper());
			Version dVersion = ProductInfo.Version;
			if (dVersion.Major <= 0)
			{
				// When the product version is not set, a fixed version is reported instead.
				dVersion = new Version(12, 5, 4, 42);
			}
			dInfo.SetString(StringTable.Get(18809), dVersion.ToString());
			return new DeviceLinkMessage(dInfo);
		}

		protected DeviceLinkMessage CreateStatusPlist()
		{
			return CreateStatusPlist(false);
		}

		protected DeviceLinkMessage CreateFullStatusPlist()
		{
			return CreateStatusPlist(true);
		}

		/// <summary>
		/// Builds the status record of the backup.
		/// </summary>
		protected DeviceLinkMessage CreateStatusPlist(bool bFullBackup)
		{
			PropertyListDictionary dStatus = new PropertyListDictionary();
			dStatus.SetString(StringTable.Get(18838), StringTable.Get(18861));
			dStatus.Add(StringTable.Get(16354), DateTime.Now);
			dStatus.Add(StringTable.Get(16738), bFullBackup);
			dStatus.SetString(StringTable.Get(16622), StringTable.Get(16649));
			dStatus.SetString(StringTable.Get(18868), Guid.NewGuid().ToString());
			string sState = StringTable.Get(18877);
			if (m_BackupSummary.DeviceInfo.ProductVersion.Major >= 10)
			{
				sState = StringTable.Get(18884);
			}
			dStatus.SetString(StringTable.Get(5169), sState);
			return new DeviceLinkMessage(dStatus);
		}

		#endregion

		#region Private methods

		/// <summary>
		/// Moves the files and folders given as source/target pairs.
		/// </summary>
		private void MoveItems(PropertyListDictionary dItems)
		{
			foreach (KeyValuePair<string, object> pair in dItems)
			{
				string sSource = m_DestinationFolder.PathMapper.ToLocalPath(m_sBackupIdentifier, pair.Key);
				string sTarget = m_DestinationFolder.PathMapper.ToLocalPath(m_sBackupIdentifier, Convert.ToString(pair.Value));
				if (!string.IsNullOrEmpty(sSource) && IsPathWithinFolder(sSource))
				{
					if (!string.IsNullOrEmpty(sTarget) && IsPathWithinFolder(sTarget))
					{
						IFileSystemEntry dSourceFile = m_DestinationFolder.GetFile(sSource);
						if (dSourceFile != null)
						{
							if (dSourceFile.Exists)
							{
								IFileSystemEntry dTargetFile = m_DestinationFolder.GetFile(sTarget);
								// An existing target is deleted first so the move replaces it; a
								// missing target folder is created.
								if (dTargetFile.Exists)
								{
									dTargetFile.Delete();
								}
								if (!dTargetFile.Parent.Exists)
								{
									dTargetFile.Parent.Create();
								}
								FileOperations.MoveFile(dSourceFile, dTargetFile);
								// A moved file skips the directory check, since a path is either a
								// file or a folder.
								continue;
							}
						}

						IVirtualDirectory dSourceDirectory = m_DestinationFolder.GetDirectory(sSource);
						if (dSourceDirectory != null)
						{
							if (dSourceDirectory.Exists)
							{
								IVirtualDirectory dTargetDirectory = m_DestinationFolder.GetDirectory(sTarget);
								// The target folder is deleted with its contents before the source
								// folder is moved into its place.
								dTargetDirectory.Delete(true);
								DirectoryOperations.MoveDirectory(dSourceDirectory, dTargetDirectory);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Copies a file, overwriting the target.
		/// </summary>
		private void CopyItem(string sSource, string sTarget)
		{
			if (!string.IsNullOrEmpty(sSource) && IsPathWithinFolder(sSource))
			{
				if (!string.IsNullOrEmpty(sTarget) && IsPathWithinFolder(sTarget))
				{
					IFileSystemEntry dSourceFile = m_DestinationFolder.GetFile(sSource);
					if (dSourceFile != null)
					{
						if (dSourceFile.Exists)
						{
							IFileSystemEntry dTargetFile = m_DestinationFolder.GetFile(sTarget);
							EntryOperations.CopyFile(dSourceFile, dTargetFile, true);
						}
					}
				}
			}
		}

		/// <summary>
		/// Deletes the given files and folders.
		/// </summary>
		private void RemoveItems(PropertyListArray oItems)
		{
			foreach (object oItem in oItems)
			{
				string sItem = oItem as string;
				if (!string.IsNullOrEmpty(sItem))
				{
					string sPath = m_DestinationFolder.PathMapper.ToLocalPath(m_sBackupIdentifier, sItem);
					if (!IsPathWithinFolder(sPath))
					{
						continue;
					}
					EntryType eType = m_DestinationFolder.GetEntryType(sPath);
					if (eType == EntryType.File || eType == EntryType.SymbolicLink)
					{
						IFileSystemEntry dFile = m_DestinationFolder.GetFile(sPath);
						if (dFile != null)
						{
							if (dFile.Exists)
							{
								dFile.Delete();
							}
						}
					}
					else if (eType == EntryType.Directory)
					{
						IVirtualDirectory dDirectory = m_DestinationFolder.GetDirectory(sPath);
						if (dDirectory != null)
						{
							if (dDirectory.Exists)
							{
								dDirectory.Delete(true);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Decides whether a file requested by the device is sent.
		/// </summary>
		private bool AcceptFileForUpload(BackupFileEventArgs args)
		{
			ResolveSpecialFile(args);
			if (!args.Accepted)
			{
				FilterFile(args);
				if (args.Cancel)
				{
					StopTask(false);
					return false;
				}
				if (args.TargetPath != args.OriginalPath)
				{
					args.Kind = BackupFileKind.Redirected;
				}
			}
			return args.Accepted;
		}

		/// <summary>
		/// Sends the files the device asks for.
		/// </summary>
		private bool UploadFiles(DeviceLinkService dConnection, DeviceLinkMessage dMessage, out DeviceLinkMessage dResponse)
		{
			bool fSuccess = false;
			List<string> failedFiles = new List<string>();
			ICollection<string> requestedFiles = GetRequestedFiles(dMessage);
			foreach (string sDevicePath in requestedFiles)
			{
				if (!IsActive)
				{
					break;
				}
				if (VPKernel.CanOutput(TraceMask.Info))
				{
					VPKernel.Output(TraceMask.Info, StringTable.Get(17394), new object[] { sDevicePath });
				}

				string sLocalPath = m_DestinationFolder.PathMapper.ToLocalPath(m_sBackupIdentifier, sDevicePath);
				string sDescription = string.Empty;
				if (m_ManifestEntries != null)
				{
					string sManifestKey = m_DestinationFolder.PathMapper.ToManifestKey(sLocalPath);
					ManifestEntry dEntry;
					if (m_ManifestEntries.TryGetValue(sManifestKey, out dEntry))
					{
						string sMode;
						in_modeMap.TryGetValue(dEntry.Mode, out sMode);
						// The mode string from the manifest is turned into a permission text
						// through in_modeMap; a mode not in the map leaves sMode null.
						sDescription = ModeFormatter.Combine(sMode, dEntry.Attributes);
					}
				}

				// The device path is echoed first so the device knows which file the following
				// data or error block belongs to.
				if (dConnection.SendBytes(Encoding.UTF8.GetBytes(sDevicePath)))
				{
					BackupFileEventArgs args = new BackupFileEventArgs(sDescription, sLocalPath, sLocalPath, BackupFileKind.Normal, FileEventContext.Default);
					if (AcceptFileForUpload(args) && IsPathWithinFolder(args.TargetPath))
					{
						VPKernel.Output(TraceMask.Debug, StringTable.Get(17443), new object[] { args.TargetPath });
						ResolveEntry(args);
						OnFileSending(args);
						bool fSent = SendFile(dConnection, args.Entry);
						OnFileSent(args);
						if (fSent)
						{
							m_iUploadedFiles++;
						}
					}
					else
					{
						// A rejected file or one whose target leaves the destination folder is
						// answered with an error block, so the device still gets one reply per
						// requested file.
						SendError(dConnection, string.Empty, args.TargetPath);
					}
				}
			}

			// A zero 32-bit value marks the end of the uploaded file list.
			bool fTerminated = dConnection.SendUInt32(0u);
			// failedFiles is never added to in this method, so the response is always a plain
			// status response.
			fSuccess = failedFiles.Count == 0;
			if (fSuccess)
			{
				dResponse = dConnection.CreateStatusResponse();
			}
			else
			{
				dResponse = dConnection.CreateStatusResponse(failedFiles, -6, string.Empty);
			}
			return fSuccess;
		}

		/// <summary>
		/// Returns the file names listed in an upload request.
		/// </summary>
		private ICollection<string> GetRequestedFiles(DeviceLinkMessage dMessage)
		{
			List<string> files = new List<string>();
			PropertyListArray oList = dMessage.Items[1] as PropertyListArray;
			if (oList != null)
			{
				foreach (object oItem in oList)
				{
					files.Add(Convert.ToString(oItem));
				}
			}
			return files;
		}

		/// <summary>
		/// Indicates whether a relative path stays inside the destination folder.
		/// </summary>
		private static bool IsPathWithinFolder(string sPath)
		{
			// An empty path stands for the destination folder itself and is accepted.
			if (string.IsNullOrEmpty(sPath))
			{
				return true;
			}
			// Rooted paths (leading slash or backslash, or a drive letter such as "C:") and any
			// ".." segment are rejected, so device-supplied paths cannot reach outside the
			// destination folder.
			if (sPath[0] == '/' || sPath[0] == '\\' || (sPath.Length > 1 && sPath[1] == ':'))
			{
				return false;
			}
			foreach (string sPart in sPath.Split('/', '\\'))
			{
				if (sPart.Trim() == "..")
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Sends an error code and message for a file to the device.
		/// </summary>
		private bool SendError(DeviceLinkService dConnection, string sMessage, string sPath)
		{
			if (string.IsNullOrEmpty(sMessage))
			{
				sMessage = MessageFormatter.Format(StringTable.Get(17501), sPath);
			}
			VPKernel.Output(sMessage);

			m_MBDBStreamTypeBuffer[0] = (byte)ZeroByteFileCallingCodes.LocalError;
			// The message is written after the LocalError code byte at index 1; a message longer
			// than 4095 UTF-8 bytes does not fit the 4096-byte buffer.
			int iLength = Encoding.UTF8.GetBytes(sMessage, 0, sMessage.Length, m_MBDBStreamTypeBuffer, 1);
			return dConnection.SendChunk(m_MBDBStreamTypeBuffer, 0, iLength + 1);
		}

		/// <summary>
		/// Receives one file from the device and stores it in the destination folder.
		/// </summary>
		/// <param name="dConnection">The device link connection.</param>
		/// <param name="sDevicePath">The file's path on the device.</param>
		/// <param name="sBackupPath">The file's path in the backup.</param>
		/// <returns>bool indicating success (true) or failure (false)</returns>
		private bool ReceiveFile(DeviceLinkService dConnection, string sDevicePath, string sBackupPath)
		{
			bool fDebug = VPKernel.CanOutput(TraceMask.Debug);
			if (fDebug)
			{
				VPKernel.Output(TraceMask.Debug, StringTable.Get(17800), new object[] { sBackupPath, sDevicePath });
			}

			if (!string.IsNullOrEmpty(sBackupPath))
			{
				// Only paths that start with the backup identifier (case-insensitive) are mapped
				// to a local path; any other path is used as it stands.
				if (sBackupPath.StartsWith(m_sBackupIdentifier, StringComparison.OrdinalIgnoreCase))
				{
					sBackupPath = m_DestinationFolder.PathMapper.ToLocalPath(m_sBackupIdentifier, sBackupPath);
				}
			}

			bool fSuccess = true;
			BackupFileEventArgs args = new BackupFileEventArgs(sDevicePath, sBackupPath, sBackupPath, BackupFileKind.Normal, FileEventContext.Default);
			if (AcceptFileForDownload(args) && IsPathWithinFolder(args.TargetPath))
			{
				if (!string.IsNullOrEmpty(args.TargetPath))
				{
					if (VPKernel.CanOutput(TraceMask.Info) && !fDebug)
					{
						VPKernel.Output(TraceMask.Info, StringTable.Get(17800), new object[] { sBackupPath, sDevicePath });
					}

					bool fOpened = false;
					try
					{
						ResolveEntry(args);
						using (Stream fileStream = args.Entry.OpenWriteStream(FileOptions.SequentialScan))
						{
							fOpened = true;
							fSuccess = StreamFileToDisk(dConnection, fileStream, sDevicePath);
						}
						OnFileReceived(args);

						if (fSuccess)
						{
							if (args.Kind == BackupFileKind.Special)
							{
								if (string.Equals(args.Entry.Name, StringTable.Get(16547), StringComparison.OrdinalIgnoreCase) ||
									string.Equals(args.Entry.Name, StringTable.Get(16574), StringComparison.OrdinalIgnoreCase))
								{
									// A freshly received manifest makes the cached entries stale,
									// so they are dropped and reread on the next directory
									// listing.
									m_bManifestReceived = true;
									m_ManifestEntries = null;
								}
							}
							if (args.Entry.Exists)
							{
								args.Entry.LastWriteTime = DateTime.Now;
								m_FilesList[args.Path] = args.Entry;
							}
						}
						else
						{
							VPKernel.Output(TraceMask.Error | TraceMask.Info, StringTable.Get(17845), new object[] { sDevicePath });
							// A partial file is deleted so a failed transfer leaves no truncated
							// file behind; a failure to delete is only logged.
							try
							{
								args.Entry.Delete();
							}
							catch (Exception ex)
							{
								VPKernel.Output(StringTable.Get(17940), ex);
							}
						}
					}
					catch (Exception ex)
					{
						VPKernel.Output(StringTable.Get(17979), ex);

						// If the file could not be opened the data still has to be read from the device
						if (!fOpened)
						{
							fSuccess = StreamFileToDisk(dConnection, null, sDevicePath);
						}
					}
					return fSuccess;
				}
			}

			// Even when the file is rejected or falls outside the folder, its data must still be
			// read off the connection (and discarded) to keep the message stream aligned.
			fSuccess = StreamFileToDisk(dConnection, null, sDevicePath);
			return fSuccess;
		}

		/// <summary>
		/// Writes the file data received from the device to the given stream.
		/// </summary>
		/// <param name="dConnection">The device link connection.</param>
		/// <param name="dOutputStream">The stream the file is written to, or null to discard the data.</param>
		/// <returns>bool indicating success (true) or failure (false)</returns>
		private bool StreamFileToDisk(DeviceLinkService dConnection, Stream dOutputStream)
		{
			return StreamFileToDisk(dConnection, dOutputStream, string.Empty);
		}

		/// <summary>
		/// Writes the file data received from the device to the given stream.
		/// </summary>
		/// <param name="dConnection">The device link connection.</param>
		/// <param name="dOutputStream">The stream the file is written to, or null to discard the data.</param>
		/// <param name="sKey">The file's key.</param>
		/// <returns>bool indicating success (true) or failure (false)</returns>
		private bool StreamFileToDisk(DeviceLinkService dConnection, Stream dOutputStream, string sKey)
		{
			int iRemaining;
			int iBytesRead;
			bool fSuccess = true;
			bool fDone = false;
			ZeroByteFileCallingCodes ePrevious = ZeroByteFileCallingCodes.Success;
			ZeroByteFileCallingCodes eCode;
			string sText;
			while (IsActive && !fDone && (iBytesRead = dConnection.ReceiveChunk(m_MBDBStreamTypeBuffer, 0, m_MBDBStreamTypeBuffer.Length, out iRemaining)) > 0)
			{
				eCode = (ZeroByteFileCallingCodes)m_MBDBStreamTypeBuffer[0];

				switch (eCode)
				{
					case ZeroByteFileCallingCodes.FileData:
						if (dOutputStream != null)
						{
							try
							{
								dOutputStream.Write(m_MBDBStreamTypeBuffer, 1, iBytesRead - 1);
							}
							catch (Exception dException)
							{
								fSuccess = false;
								VPKernel.Write(StringTable.Get(18034), dException);
								// After a write failure the output stream is dropped, but the loop
								// keeps draining the device's data so the protocol stays in step;
								// the file is then reported as failed.
								dOutputStream = null;
							}
						}

						// The chunk holds only the first part of the block; the rest of the block
						// (iRemaining bytes) must be read raw from the channel, or the next chunk
						// read would start in the middle of file data and be misread as a code
						// byte.
						while (IsActive && iRemaining > 0 && (iBytesRead = dConnection.Channel.ReadRaw(m_MBDBStreamTypeBuffer, 0, Math.Min(iRemaining, m_MBDBStreamTypeBuffer.Length))) > 0)
						{
							if (dOutputStream != null)
							{
								try
								{
									dOutputStream.Write(m_MBDBStreamTypeBuffer, 0, iBytesRead);
								}
								catch (Exception ex)
								{
									fSuccess = false;
									VPKernel.Write(StringTable.Get(18034), ex);
									dOutputStream = null;
								}
							}
							iRemaining -= iBytesRead;
						}
						break;

					case ZeroByteFileCallingCodes.RemoteError:
						// A remote error ends this file without marking the transfer as failed, so
						// one file the device could not read does not fail the whole backup.
						fSuccess = true;
						// An error block that follows file data is not logged; only an error that
						// arrives before any data is reported with its text.
						if (ePrevious != ZeroByteFileCallingCodes.FileData)
						{
							VPKernel.Output(string.Format(StringTable.Get(18085), Encoding.UTF8.GetString(m_MBDBStreamTypeBuffer, 1, iBytesRead - 1), sKey), TraceMask.Error);
						}
						// The rest of the error block is read and discarded so the next chunk
						// starts on a code byte.
						while (IsActive && iRemaining > 0 && (iBytesRead = dConnection.Channel.ReadRaw(m_MBDBStreamTypeBuffer, 0, Math.Min(iRemaining, m_MBDBStreamTypeBuffer.Length))) > 0)
						{
							iRemaining -= iBytesRead;
						}
						if (ePrevious != ZeroByteFileCallingCodes.FileData)
						{
							sText = Encoding.UTF8.GetString(m_MBDBStreamTypeBuffer, 1, iRemaining);
							VPKernel.Output(sText, TraceMask.Error);
						}
						fDone = true;
						break;

					case ZeroByteFileCallingCodes.Success:
						fDone = true;
						break;

					// An unknown leading code means the stream can no longer be interpreted, so
					// the task is stopped rather than trying to resynchronize.
					default:
						fSuccess = false;
						VPKernel.Output(string.Format(StringTable.Get(18164), eCode, iBytesRead, Encoding.UTF8.GetString(m_MBDBStreamTypeBuffer, 1, iBytesRead - 1), sKey), TraceMask.Error);
						VPKernel.Output(StringTable.Get(17556), TraceMask.Error);
						VPKernel.Write(HexFormatter.ToHex(NumberFormatter.ToBytes(iBytesRead + iRemaining)), TraceMask.Error);
						VPKernel.Output(HexFormatter.ToHexDump(m_MBDBStreamTypeBuffer, 0, Math.Min(iBytesRead, 108), true), TraceMask.Error);
						StopTask(false);
						break;
				}
				ePrevious = eCode;
			}

			FileStream dFileStream = dOutputStream as FileStream;
			if (fSuccess && dFileStream != null)
			{
				StreamUtils.SetLastWriteTime(dFileStream, DateTime.Now);
			}
			return fSuccess;
		}

		/// <summary>
		/// Marks the special backup files, which are always transferred under their own name.
		/// </summary>
		private void ResolveSpecialFile(BackupFileEventArgs args)
		{
			string sSpecialName;
			// Special files are accepted without calling FilterFile or raising FileReceiving, and
			// are stored under the name from the map.
			args.Accepted = m_DictionaryOldAndValidKeyNames.TryGetValue(args.Path, out sSpecialName);
			if (args.Accepted)
			{
				args.Kind = BackupFileKind.Special;
				args.TargetPath = sSpecialName;
			}
		}

		/// <summary>
		/// Decides whether a file sent by the device is stored.
		/// </summary>
		private bool AcceptFileForDownload(BackupFileEventArgs args)
		{
			ResolveSpecialFile(args);
			if (!args.Accepted)
			{
				FilterFile(args);
				// FileReceiving is raised after the filter so handlers see, and can still change,
				// its decision, or cancel the whole task.
				OnFileReceiving(args);
				if (args.Cancel)
				{
					StopTask(false);
					return false;
				}
				// A filter that changed the target path marks the file as redirected.
				if (args.TargetPath != args.OriginalPath)
				{
					args.Kind = BackupFileKind.Redirected;
				}
			}
			return args.Accepted;
		}

		/// <summary>
		/// Lists the contents of a folder of the backup, from the manifest or from the destination folder.
		/// </summary>
		private PropertyListDictionary GetDirectoryContents(string sPath)
		{
			try
			{
				PropertyListDictionary dContents = new PropertyListDictionary();
				if (!m_bMirrorDirectories)
				{
					IDictionary<string, ManifestEntry> manifestEntries = m_ManifestEntries;
					if (manifestEntries == null)
					{
						IFileSystemEntry dManifestFile = ManifestDatabase.FindManifestFile(m_BackupSummary, m_DestinationFolder, false);
						if (dManifestFile.Exists)
						{
							ManifestDatabase dManifest = new ManifestDatabase(dManifestFile);
							Dictionary<string, ManifestEntry> entries = dManifest.Entries;
							manifestEntries = entries;
							m_ManifestEntries = entries;
						}
					}

					// The manifest listing is given only for the backup root; any other path
					// returns an empty dictionary.
					if (manifestEntries != null && string.IsNullOrEmpty(sPath))
					{
						foreach (ManifestEntry dEntry in manifestEntries.Values)
						{
							if (IsCancelled)
							{
								break;
							}
							if (dEntry.Kind == ManifestEntryKind.File)
							{
								dContents.Add(dEntry.Path, DescribeManifestEntry(dEntry));
							}
						}

						// Files received in this session that the manifest does not list yet are
						// added so the device also sees them.
						foreach (KeyValuePair<string, IFileSystemEntry> pair in m_FilesList)
						{
							if (!m_ManifestEntries.ContainsKey(pair.Key))
							{
								if (pair.Value.Exists)
								{
									dContents.Add(pair.Key, DescribeEntry(pair.Value));
								}
							}
						}
					}
				}
				else
				{
					IVirtualDirectory dDirectory = m_DestinationFolder;
					if (!string.IsNullOrEmpty(sPath))
					{
						dDirectory = m_DestinationFolder.GetDirectory(sPath);
					}
					if (dDirectory.Exists)
					{
						ICollection<IFileSystemEntry> entries = dDirectory.GetEntries(EntryFilter.All);
						foreach (IFileSystemEntry dEntry in entries)
						{
							// The entry with this name is left out of the directory listing.
							if (dEntry.Name != StringTable.Get(18316))
							{
								dContents.Add(dEntry.Name, DescribeEntry(dEntry));
							}
						}
					}
				}
				return dContents;
			}
			catch (Exception ex)
			{
				VPKernel.Output(StringTable.Get(18333), ex);
			}
			return null;
		}

		/// <summary>
		/// Describes a stored entry: modification time, size and type.
		/// </summary>
		private PropertyListDictionary DescribeEntry(IFileSystemEntry dEntry)
		{
			PropertyListDictionary dInfo = new PropertyListDictionary();
			dInfo.Add(StringTable.Get(11665), dEntry.LastModified);
			string sType = StringTable.Get(18388);
			long lSize = 0L;
			switch (dEntry.EntryType)
			{
				case EntryType.Directory:
					sType = StringTable.Get(18423);
					break;

				case EntryType.File:
					sType = StringTable.Get(11752);
					IVirtualFile dFile = dEntry as IVirtualFile;
					if (dFile != null)
					{
						lSize = dFile.Length;
					}
					break;

				case EntryType.SymbolicLink:
					sType = StringTable.Get(18462);
					break;
			}
			dInfo.Add(StringTable.Get(11710), lSize);
			dInfo.SetString(StringTable.Get(11731), sType);
			return dInfo;
		}

		/// <summary>
		/// Describes a manifest entry: modification time, size and type.
		/// </summary>
		private PropertyListDictionary DescribeManifestEntry(ManifestEntry dEntry)
		{
			PropertyListDictionary dInfo = new PropertyListDictionary();
			dInfo.Add(StringTable.Get(11665), dEntry.LastModified);
			dInfo.Add(StringTable.Get(11710), dEntry.Size);
			string sType;
			if (dEntry.Kind == ManifestEntryKind.File)
			{
				sType = StringTable.Get(11752);
			}
			else if (dEntry.Kind == ManifestEntryKind.Directory)
			{
				sType = StringTable.Get(18423);
			}
			else if (dEntry.Kind == ManifestEntryKind.SymbolicLink)
			{
				sType = StringTable.Get(18462);
			}
			else
			{
				sType = StringTable.Get(18388);
			}
			dInfo.SetString(StringTable.Get(11731), sType);
			return dInfo;
		}

		#endregion

		/// <summary>
		/// Codes that lead each block of file data exchanged with the device.
		/// </summary>
		private enum ZeroByteFileCallingCodes : byte
		{
			Success     = 0x00,
			LocalError  = 0x06,
			RemoteError = 0x0b,
			FileData    = 0x0c
		}

		#region Fields

		// Transfer buffer for the data exchanged with the device
		private byte[] m_MBDBStreamTypeBuffer = new byte[4096];

		/// <summary>
		/// The data summary of our source data.
		/// </summary>
		protected BackupSummary m_BackupSummary;

		/// <summary>
		/// The folder the backup files are stored in.
		/// </summary>
		protected IVirtualDirectory m_DestinationFolder;

		/// <summary>
		/// The device link connection.
		/// </summary>
		protected DeviceLinkService m_DeviceLink;

		/// <summary>
		/// The identifier of the backup, which prefixes the paths sent by the device.
		/// </summary>
		protected string m_sBackupIdentifier;

		protected IDictionary<string, IFileSystemEntry> m_FilesList = null;

		/// <summary>
		/// The special backup files, which are always transferred under their own name.
		/// </summary>
		protected IDictionary<string, string> m_DictionaryOldAndValidKeyNames = null;

		/// <summary>
		/// The entries of the backup manifest, read on demand.
		/// </summary>
		protected IDictionary<string, ManifestEntry> m_ManifestEntries;

		protected bool m_bManifestReceived;
		protected int m_iUploadedFiles;
		protected bool m_bSnowLeopardOrLater;
		protected bool m_bMirrorDirectories;

		#endregion
	}
}
