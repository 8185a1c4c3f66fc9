/*
 * Wraps one device connection as a file service. The AFCClient built in AB carries the stat, list,
 * open, remove, rename and timestamp calls, and the FileSystem getter reconnects before handing it
 * out. Paths are stat'ed and turned into AFCFileSystemInfo, FYE or AFCFileInfo objects, and
 * listings are built by walking folders. Copies run as task objects held in two queues until
 * disposal cancels them. One lock object guards the client getter, the reconnect in FB and the
 * GCHandle kept for the persistent connection.
 */
using System;
using System.IO;
using System.Threading;
using System.Collections.Generic;
using System.Runtime.InteropServices;

using ZALRELIN;
using ZALRELIN.Tasks;
using ZALRELIN.Logger;
using ZALRELIN.Device;
using ZALRELIN.Utilities;
using ZALRELIN.Device.Helper;
using ZALRELIN.Device.Connection;

namespace A
{
	/// <summary>
	/// IOS device class
	/// </summary>
	public class AFCFileService : QBF
	{
		/// <summary>
		/// Service name used by the one-argument constructor.
		/// </summary>
		public static readonly string cg = "DEFAULT_SERVICE";

#region Constructor
		/// <summary>
		/// Main constructor
		/// </summary>
		public AFCFileService(XYE pConnection) : this (pConnection, cg)
		{
		}

		public AFCFileService(XYE pConnection, string sName) : base(pConnection, sName)
		{
		}
#endregion

#region Dispose
		/// <summary>
		/// CB runs before the queues are cancelled, and base cleanup runs in both the disposing and
		/// non-disposing paths.
		/// </summary>
		protected override void I(bool bDisposing)
		{
			if (bDisposing)
			{
				CB();

				m_pTransferQueue.AB(); // cancel transfers
				m_pSyncQueue.AB(); // cancel syncs
			}
			base.I(bDisposing);
		}

		/// <summary>
		/// Frees the GCHandle before base cleanup, so the client is no longer kept reachable
		/// through it.
		/// </summary>
		protected override void Z()
		{
			ReleaseConnectionHandle();

			base.Z ();
		}
#endregion

		/// <summary>
		/// Guards m_pConnectionHandle and the reconnect steps in FileSystem and FB, so only one
		/// thread closes and reopens the connection at a time.
		/// </summary>
		private object m_pLock = new object();

#region __Fields
		/// <summary>
		/// Queue for copy-to-device and update tasks; cancelled in I(bool).
		/// </summary>
		private readonly HGK m_pSyncQueue = new VUK();

		/// <summary>
		/// Queue for copy-from-device tasks; cancelled in I(bool).
		/// </summary>
		private readonly HGK m_pTransferQueue = new VUK();

		/// <summary>
		/// Maps st_ifmt names to the case numbers used in vs; built lazily on first use, apart from
		/// the table of the same name in AFCFileSystemInfo.
		/// </summary>
		private static Dictionary<string, int> s_pFileTypes;
#endregion

#region VirtualFile
		/// <summary>
		/// Assigned only in AB; b_ reads it as it is, FileSystem reconnects first.
		/// </summary>
		private AFCClient m_pFileSystem;
#endregion

#region PersistentConnectionPtr
		private nint m_pConnectionHandle;

		/// <summary>
		/// On the first call allocates one normal GCHandle for the client returned by FileSystem,
		/// then returns the same pointer on later calls; the handle keeps that client reachable
		/// until ReleaseConnectionHandle frees it. FileSystem takes the same lock again inside,
		/// which C# allows because monitors are reentrant.
		/// </summary>
		private nint GetConnectionHandle()
		{
			lock (m_pLock)
			{
				if (m_pConnectionHandle == IntPtr.Zero)
				{
					m_pConnectionHandle = GCHandle.ToIntPtr(GCHandle.Alloc(FileSystem, GCHandleType.Normal));
				}

				return m_pConnectionHandle;
			}
		}

		/// <summary>
		/// Frees the handle at most once; the reset to zero makes later calls do nothing and lets
		/// GetConnectionHandle allocate again.
		/// </summary>
		private void ReleaseConnectionHandle()
		{
			lock (m_pLock)
			{
				if (m_pConnectionHandle != IntPtr.Zero)
				{
					GCHandle.FromIntPtr(m_pConnectionHandle).Free();
					m_pConnectionHandle = IntPtr.Zero;
				}
			}
		}

		[Obsolete]
		public nint PersistentConnection
		{
			get
			{
				return GetConnectionHandle();
			}
		}
#endregion

#region VirtualFileSystem
		/// <summary>
		/// If the connection object DB exists but its BB flag is false, the streaming connection is
		/// closed and the thread waits 500 ms. Then, whenever EB is false, BB is called to set the
		/// service up again. The client is returned even if that does not succeed, and is null
		/// until AB has run.
		/// </summary>
		public AFCClient FileSystem
		{
			get 
			{
				lock (m_pLock)
				{
					if (((QBF)this).DB != null && !((QBF)this).DB.BB)
					{
						CB(); // close streaming connection
						Thread.Sleep(500);
					}

					if (!base.EB)
					{
						bool bInitialized = BB();
					}

					return m_pFileSystem;
				}
			}
		}
#endregion

#region VirtualFileSystemInternal
		/// <summary>
		/// Returns the client without any reconnect, which IOSFileStream.ve relies on when
		/// releasing a handle.
		/// </summary>
		internal AFCClient b_
		{
			get 
			{
				return m_pFileSystem;
			}
		}
#endregion

#region Open
		/// <summary>
		/// Creates the client over the current connection DB; this is the only place m_pFileSystem
		/// is assigned.
		/// </summary>
		protected override void AB()
		{
			m_pFileSystem = new AFCClient(((QBF)this).DB);
		}
#endregion

#region CreateFile
		/// <summary>
		/// Each call returns a new HBF over the path in the given device mode.
		/// </summary>
		public HBF DB(string sPath, IYE eMode)
		{
			return new HBF(this, sPath, eMode);
		}

		public HBF EB(string sPath, IYE eMode, long nFolderId, long nFileId)
		{
			return new HBF(this, sPath, eMode, nFolderId, nFileId);
		}

		/// <summary>
		/// Create maps to IYE.BB, Open to IYE.Z and ReadWrite to IYE.AB; any other mode keeps IYE.I
		/// instead of throwing.
		/// </summary>
		public HBF DB(string sPath, ZIL eMode, FileOptions eOptions)
		{
			IYE eFileMode = IYE.I;
			switch (eMode)
			{
				case ZIL.Create:
					eFileMode = IYE.BB;
					break;
				case ZIL.Open:
					eFileMode = IYE.Z;
					break;
				case ZIL.ReadWrite:
					eFileMode = IYE.AB;
					break;
			}

			return DB(sPath, eFileMode);
		}

		/// <summary>
		/// Opens for reading with IYE.Z; EB below uses IYE.BB, the mode that creates the file.
		/// </summary>
		public HBF DB(string sPath)
		{
			return DB(sPath, IYE.Z);
		}

		public HBF EB(string sPath)
		{
			return DB(sPath, IYE.BB);
		}
#endregion

#region CopyFile
		/// <summary>
		/// Copies one device file to another device path. It opens the source, creates the parent
		/// folder of the destination with backslashes turned into slashes, creates the destination,
		/// and lets pEvent.UE run the copy task from KSK.I. The output is disposed even if the copy
		/// throws. Only after a successful copy is the source's modified time written to the new
		/// file, and the result of that write does not change the return value.
		/// </summary>
		public bool DB(KGK pEvent, string sOldFile, string sNewFile)
		{
			bool bRetVal = false;

			AFCFileInfo pOldFile = vi(sOldFile);
			if (pOldFile != null)
			{
				using (HBF pIn = DB(sOldFile))
				{
					string sNewParent = RPK.AB(sNewFile).Replace("\\", @"/");
					if (!String.IsNullOrEmpty(sNewParent))
					{
						HB(sNewParent);
					}

					HBF pOut = EB(sNewFile);
					try
					{
						bRetVal = pEvent.UE(KSK.I(pIn, pOut));
					}
					finally
					{
						if (pOut != null) pOut.Dispose();
					}
				}

				if (bRetVal)
				{
					bool bSetTimeStamp = DB(sNewFile, pOldFile.IZ);
				}
			}
			return bRetVal;
		}
#endregion

#region Controls
		public CCF DB(out TQK pCaps)
		{
			return FileSystem.Z(out pCaps);
		}

		internal CCF DB(string sSrc, out TQK pInfo)
		{
			return FileSystem.I(sSrc, out pInfo);
		}

		/// <summary>
		/// Reduces the attribute from vh to an item type: AB gives Share, Z gives File, EB gives
		/// Product. Any other value gives Unknown, including the HB returned on failure.
		/// </summary>
		public NJL vg(string sPath)
		{
			NJL eType = NJL.Unknown;

			QYE eAttributes = vh(sPath);

			switch (eAttributes)
			{
				case QYE.AB :
					eType = NJL.Share;
					break;
				case QYE.Z:
					eType = NJL.File;
					break;
				case QYE.EB:
					eType = NJL.Product;
					break;
			}

			return eType;
		}

		public QYE vh(string sPath)
		{
			TQK pInfo;
			return vs(sPath, out pInfo);
		}

		/// <summary>
		/// Stats the path and maps its st_ifmt string through s_pFileTypes to a QYE value. For
		/// example, "S_IFDIR" looks up 0 and yields QYE.AB, and "S_IFREG" looks up 1 and yields
		/// QYE.Z. A failed stat, an empty type or an unlisted name leaves QYE.HB.
		/// </summary>
		public QYE vs(string sPath, out TQK pInfo)
		{
			QYE eAttributes = QYE.HB;

			if (DB(sPath, out pInfo) == CCF.I)
			{
				string sType = pInfo.GB("st_ifmt", string.Empty);
				if (!string.IsNullOrEmpty(sType) && sType != null)
				{
					if (s_pFileTypes == null)
					{
						s_pFileTypes = new Dictionary<string, int>(8);
						s_pFileTypes.Add("S_IFLNK", 5);
						s_pFileTypes.Add("S_IFDIR", 0);
						s_pFileTypes.Add("S_IFREG", 1);
						s_pFileTypes.Add("S_IFSOCK", 7);
						s_pFileTypes.Add("S_IFIFO", 4);
						s_pFileTypes.Add("S_IFBLK", 2);
						s_pFileTypes.Add("S_IFCHR", 3);
						s_pFileTypes.Add("S_IFWHT", 6);
					}

					int nType;
					if (s_pFileTypes.TryGetValue(sType, out nType))
					{
						switch (nType)
						{
							case 0:
								eAttributes = QYE.AB;
								break;
							case 1:
								eAttributes = QYE.Z;
								break;
							case 2:
								eAttributes = QYE.BB;
								break;
							case 3:
								eAttributes = QYE.CB;
								break;
							case 4:
								eAttributes = QYE.DB;
								break;
							case 5:
								eAttributes = QYE.EB;
								break;
							case 6:
								eAttributes = QYE.FB;
								break;
							case 7:
								eAttributes = QYE.GB;
								break;
						}
					}
				}
			}

			return eAttributes;
		}

		/// <summary>
		/// Translates the item type to attributes (Share to AB, File to Z, Product to EB, anything
		/// else to HB); the next overload uses them only when the stat fails.
		/// </summary>
		public AFCFileSystemInfo DB(string sPath, NJL eType)
		{
			QYE eAttributes = QYE.HB;

			switch (eType)
			{
				case NJL.Share:
					eAttributes = QYE.AB;
					break;
				case NJL.File:
					eAttributes = QYE.Z;
					break;
				case NJL.Product:
					eAttributes = QYE.EB;
					break;
			}

			return DB(sPath, eAttributes);
		}

		/// <summary>
		/// Builds the info object for a path. When the stat succeeds, S_IFDIR gives FYE and any
		/// other type gives AFCFileInfo, filled from the stat data so it needs no second query.
		/// When the stat fails, eAttributes chooses the class instead: AB gives FYE, Z gives
		/// AFCFileInfo, and anything else a plain AFCFileSystemInfo, which loads its data lazily on
		/// first access.
		/// </summary>
		public AFCFileSystemInfo DB(string sPath, QYE eAttributes)
		{
			AFCFileSystemInfo pFile = BGF.I;

			TQK pInfo;
			if (DB(sPath, out pInfo) == CCF.I)
			{
				string sType = pInfo.GB("st_ifmt", string.Empty);
				if (!string.IsNullOrEmpty(sType))
				{
					if (sType == "S_IFDIR")
					{
						pFile = new FYE(this, sPath);
					}
					else
					{
						pFile = new AFCFileInfo(this, sPath);
					}
				}
				if (pFile != null)
				{
					pFile.NHB(pInfo);
					return pFile;
				}
			}

			switch (eAttributes)
			{
				case QYE.AB:
					return new FYE(this, sPath);
				case QYE.Z:
					return new AFCFileInfo(this, sPath);
				default:
					return new AFCFileSystemInfo(this, sPath);
			}
		}

		/// <summary>
		/// Returns a new object without touching the device; existence is checked later through FJ.
		/// </summary>
		public AFCFileInfo vi(string sPath)
		{
			return new AFCFileInfo(this, sPath);
		}

		public FYE vj(string sPath)
		{
			return new FYE(this, sPath);
		}

		/// <summary>
		/// Link count from st_nlink, or 0 when the stat fails.
		/// </summary>
		public int vk(string sPath)
		{
			TQK pInfo;
			if (DB(sPath, out pInfo) == CCF.I)
			{
				return pInfo.EB("st_nlink", 0);
			}
			return 0;
		}

		/// <summary>
		/// Size of an item that FB can reach, or -1 for an empty path or an item it cannot reach.
		/// </summary>
		public long vl(string sPath)
		{
			if (!string.IsNullOrEmpty(sPath))
			{
				AFCFileInfo pNode = vi(sPath);
				if (pNode != null && pNode.FJ)
				{
					return pNode.GAB;
				}
			}
			return -1;
		}

		/// <summary>
		/// Modified time of a reachable item; otherwise a default DateTime passed through AGF.I.
		/// </summary>
		public DateTime vm(string sPath)
		{
			if (!string.IsNullOrEmpty(sPath))
			{
				AFCFileInfo pNode = vi(sPath);
				if (pNode != null && pNode.FJ)
				{
					return pNode.IZ;
				}
			}
			DateTime dtTimestamp = default(DateTime);
			AGF.I(ref dtTimestamp);
			return dtTimestamp;
		}

		/// <summary>
		/// Converts the time with YNK.FB and scales it by 1e9 into the nanosecond units the client
		/// takes, e.g. 1.5 becomes 1500000000; the cast to long drops any finer fraction.
		/// </summary>
		public bool DB(string sFile, DateTime dtModified)
		{
			long nTimestamp = (long)(YNK.FB(dtModified) * 1e9);
			return FileSystem.Z(sFile, nTimestamp) == CCF.I;
		}

		/// <summary>
		/// Same scaling for a timestamp already in seconds.
		/// </summary>
		public bool DB(string sFileLink, double nTimestamp)
		{
			return FileSystem.Z(sFileLink, (long)(nTimestamp * 1e9)) == CCF.I;
		}
#endregion

#region Delete
		/// <summary>
		/// True only when the client's remove call reports CCF.I.
		/// </summary>
		public bool vn(string sPath)
		{
			if (FileSystem.I(sPath) == CCF.I)
			{
				return true;
			}
			return false;
		}
#endregion

#region DeleteFolder
		public bool vq(string sPath)
		{
			return DB(sPath, true);
		}

		/// <summary>
		/// With bRecurse, lists the direct children of the folder, recurses into subfolders and
		/// removes every other item one at a time. The &amp;= keeps going after a failure so the
		/// rest is still removed. Any failure leaves bRetVal false, and the folder itself is then
		/// kept, because it is removed only after every child is gone.
		/// </summary>
		public bool DB(string sPath, bool bRecurse)
		{
			bool bRetVal = true;

			if (bRecurse)
			{
				ICollection<PJL> pItems = DB(null, sPath, QYE.KB, false);
				foreach (PJL pItem in pItems)
				{
					if (pItem.KZ == NJL.Share)
					{
						bRetVal &= DB(pItem.SG, bRecurse);
					}
					else
					{
						bRetVal &= FileSystem.I(pItem.SG) == CCF.I;
					}
				}
			}

			if (bRetVal)
			{
				bRetVal = FileSystem.I(sPath) == CCF.I;
			}

			return bRetVal;
		}
#endregion

#region IsAccessibly
		/// <summary>
		/// Stats the path up to three times. On CCF.CB or CCF.DB, the first two failures close the
		/// connection, wait 500 ms and set it up again under the lock before retrying; the third
		/// returns its result. An item counts as present unless the error is GB or FB or the info
		/// equals VFF.I. A null or empty path returns false without a device call.
		/// </summary>
		public bool FB(string sPath)
		{
			if (!string.IsNullOrEmpty(sPath))
			{
				TQK pInfo;

				int nAttempts = 0;
				while (true)
				{
					CCF eError = FileSystem.I(sPath, out pInfo);
					bool bExists = eError != CCF.GB && eError != CCF.FB && pInfo != VFF.I;
					if (eError == CCF.CB || eError == CCF.DB)
					{
						nAttempts++;
						if (nAttempts < 3)
						{
							lock (m_pLock)
							{
								CB(); // close streaming connection
								Thread.Sleep(500);
								BB();
							}
							continue;
						}
					}
					return bExists;
				}	
			}
			return false;
		}
#endregion

#region IsAccessibly
		/// <summary>
		/// Same presence test as FB, with a single attempt and no reconnect.
		/// </summary>
		public bool GB(string sPath)
		{
			bool bExists = false;

			if (!string.IsNullOrEmpty(sPath))
			{
				TQK pInfo;
				CCF eError = FileSystem.I(sPath, out pInfo);
				bExists = eError != CCF.GB && eError != CCF.FB && pInfo != VFF.I ;

			}
			return bExists;
		}
#endregion

#region CreateFolder
		/// <summary>
		/// Creates the folder through the client; true only on CCF.I.
		/// </summary>
		public bool HB(string sPath)
		{
			return FileSystem.Z(sPath) == CCF.I;
		}
#endregion

#region Rename
		/// <summary>
		/// Renames or moves through the client; true only on CCF.I.
		/// </summary>
		public bool DB(string sOldFile, string sNewFile)
		{
			return FileSystem.Z(sOldFile, sNewFile) == CCF.I;
		}
#endregion

#region GetFolders
		public ICollection<string> vo(string sPath)
		{
			return vt(sPath, QYE.AB);
		}
#endregion

#region GetFiles
		public ICollection<string> vr(string sPath)
		{
			return vt(sPath, QYE.Z);
		}
#endregion

#region GetItems
		/// <summary>
		/// Collects the files of the folder, then, recursively, the files in each subfolder;
		/// folders themselves are not added. For example, a folder holding file x and subfolder b
		/// with file y yields x's path and then y's path.
		/// </summary>
		public ICollection<string> vu(string sPath)
		{
			List<string> pItems = new List<string>();

			ICollection<string> pFiles = vr(sPath);
			if (pFiles != null)
			{
				if (pFiles.Count > 0)
				{
					pItems.AddRange(pFiles);
				}
			}

			ICollection<string> pLinks = vo(sPath);
			if (pLinks != null)
			{
				if (pLinks.Count > 0)
				{
					foreach (string pLink in pLinks)
					{
						ICollection<string> pSubItems = vu(pLink);
						if (pSubItems != null && pSubItems.Count > 0)
						{
							pItems.AddRange(pSubItems);
						}
					}
				}
			}

			return pItems;
		}
#endregion

#region GetInfo
		public ICollection<string> vv(string sPath)
		{
			return vt(sPath, QYE.KB);
		}
#endregion

#region GetInfoInternal
		/// <summary>
		/// Lists the folder (an empty path means "/"), skipping empty names and the "." and ".."
		/// entries. QYE.KB keeps every entry. Any other value keeps an entry only if it is
		/// reachable and its attributes share a bit with eAttributes, which costs a separate stat
		/// for each entry. A failed listing is logged with its error number and yields an empty
		/// list, not null.
		/// </summary>
		public ICollection<string> vt(string sPath, QYE eAttributes)
		{
			if (string.IsNullOrEmpty(sPath))
			{
				sPath = "/";
			}

			List<string> items = new List<string>();

			ICollection<string> itemNames;

			CCF eError = FileSystem.I(sPath, out itemNames);

			if (eError == CCF.I)
			{
				foreach (string sName in itemNames)
				{
					if (!string.IsNullOrEmpty(sName))
					{
						if (sName != "." && sName != "..")
						{
							string sItem = RPK.AB(sPath, sName);
							if (eAttributes == QYE.KB)
							{
                                items.Add(sItem);
							}
							else
							{
								AFCFileInfo pFile = vi(sItem);
								if (pFile != null)
								{
									if (pFile.FJ)
									{
										if ((pFile.UI & eAttributes) != 0)
										{
											items.Add(sItem);
										}
									}
								}
							}
						}
					}
				}
			}
			else
			{
				VPK.I(string.Format("Failed to open '{0}' folder ({1}).", sPath, (int)eError), UPK.Error);
			}

			return items;
		}
#endregion

#region GetInfoEx
		public ICollection<PJL> DB(KGK pEvent, string sPath, QYE eAttributes, bool bRecurse)
		{
			return DB(pEvent, sPath, eAttributes, string.Empty, bRecurse);
		}

		/// <summary>
		/// Returns the names exactly as the client lists them; an empty path becomes "/".
		/// </summary>
		public bool DB(string sPath, out ICollection<string> pItems)
		{
			if (string.IsNullOrEmpty(sPath))
			{
				sPath = "/";
			}

			return FileSystem.I(sPath, out pItems) == CCF.I;
		}

		/// <summary>
		/// Builds one info object for each entry through DB(path, QYE.HB), so an entry whose stat
		/// fails becomes a plain AFCFileSystemInfo. With bRecurse, the contents of each folder
		/// follow right after it in the list. sExclude is compared case-sensitively and only at the
		/// top level, since each recursion passes string.Empty.
		/// </summary>
		public ICollection<PJL> DB(KGK pEvent, string sPath, QYE eAttributes, string sExclude, bool bRecurse)
		{
			if (string.IsNullOrEmpty(sPath))
			{
				sPath = "/";
			}

			List<PJL> pItems = new List<PJL>();

			ICollection<string> itemNames;

			CCF eError = FileSystem.I(sPath, out itemNames);

			if (eError == CCF.I)
			{
				foreach (string sName in itemNames)
				{
					if (!string.IsNullOrEmpty(sName))
					{
						if (sName != "." && sName != "..")
						{
							if (string.IsNullOrEmpty(sExclude) || !String.Equals(sName, sExclude))
							{
								string sItem = RPK.AB(sPath, sName);
								AFCFileSystemInfo pItem = DB(sItem, QYE.HB);
								if (pItem != null)
								{
									pItems.Add(pItem);

									if (bRecurse)
									{
										if (pItem.KZ == NJL.Share)
										{
											ICollection<PJL> pSubItems = DB(pEvent, sItem, eAttributes, string.Empty, bRecurse);
											if (pSubItems != null)
											{
												if (pSubItems.Count > 0)
												{
													pItems.AddRange(pSubItems);
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
			else
			{
				VPK.I(string.Format("Failed to open '{0}' folder ({1}).", sPath, (int)eError), UPK.Error);
			}

			return pItems;
		}
#endregion

#region Cancel
		/// <summary>
		/// Both cancel helpers just call AB on the task.
		/// </summary>
		public void DB(ITK pTask)
		{
			pTask.AB();
		}
#endregion

#region CancelStream
		public void EB(ITK pTask)
		{
			pTask.AB();
		}
#endregion

#region GetFileContents
		/// <summary>
		/// Reads the whole file through VQK.I; the stream is disposed even when reading throws.
		/// </summary>
		public VQK vp(string sPath)
		{
			VQK pContents;

			Stream pStream = DB(sPath);
			try
			{
				pContents = VQK.I(pStream);
			}
			finally
			{
				if (pStream != null) pStream.Dispose();
			}

			return pContents;
		}
#endregion

#region Copy from device
		/// <summary>
		/// The first string is the path read on the device, and the second is wrapped in VMK as the
		/// target. This form queues the task, while EB with two strings only creates it.
		/// </summary>
		public ITK DB(string sLocalFile, string sRemoteFile, SyncCompletedHandler pCallback, object pContext)
		{
			return EB(sLocalFile, new VMK(sRemoteFile), pCallback, pContext);
		}

		public ITK EB(string sLocalFile, string sRemoteFile, SyncCompletedHandler pCallback, object pContext)
		{
			return DB(sLocalFile, new VMK(sRemoteFile), pCallback, pContext);
		}

		public ITK DB(string sLocalFile, IDataTarget pRemoteFile, SyncCompletedHandler pCallback, object pContext)
		{
			return new CopyFromDeviceTask(this, sLocalFile, pRemoteFile, pCallback, pContext);
		}

		/// <summary>
		/// Creates the task and adds it to the transfer queue before returning it.
		/// </summary>
		public ITK EB(string sLocalFile, IDataTarget pRemoteFile, SyncCompletedHandler pCallback, object pContext)
		{
			ITK pJob = DB(sLocalFile, pRemoteFile, pCallback, pContext);
			m_pTransferQueue.I(pJob);
			return pJob;
		}
#endregion

#region Copy to device
		/// <summary>
		/// The first string is the device path written, and the second is wrapped in OSK as the
		/// source; the task goes on the sync queue.
		/// </summary>
		public ITK FB(string sLocalFile, string sRemoteFile, SyncCompletedHandler pCallback, object pContext)
		{
			return EB(sLocalFile, new OSK(sRemoteFile), pCallback, pContext);
		}

		public ITK DB(string sLocalFile, IDataSource pRemoteFile, SyncCompletedHandler pCallback, object pContext)
		{
			return new CopyToDeviceTask(this, sLocalFile, pRemoteFile, pCallback, pContext);
		}

		public ITK EB(string sLocalFile, IDataSource pRemoteFile, SyncCompletedHandler pCallback, object pContext)
		{
			ITK pJob = DB(sLocalFile, pRemoteFile, pCallback, pContext);
			bool bAdded = m_pSyncQueue.I(pJob);
			return pJob;
		}
#endregion

#region UpdateEx
		/// <summary>
		/// Queues an UpdateTask on the sync queue, with sRemoteFile as the device target.
		/// </summary>
		public IDeviceTask DB(string sLocalFile, string sRemoteFile, bool bSkipCheck, SyncCompletedHandler pCallback, object pContext)
		{
			UpdateTask pJob = new UpdateTask(this, sRemoteFile, sLocalFile, bSkipCheck, pCallback, pContext);
			bool bAdded = m_pSyncQueue.I(pJob);
			return pJob;
		}
#endregion

#region DeviceController
		/// <summary>
		/// Base for copy tasks; it keeps the service they run against and exposes it as VF.
		/// </summary>
		public class TransferTask : ITK
		{
			private AFCFileService m_pDevice;

#region Constructor
			public TransferTask(AFCFileService pDevice, SyncCompletedHandler pCallback, object pContext) : base(pCallback, pContext)
			{
				m_pDevice = pDevice;
			}
#endregion

			public AFCFileService VF { get { return m_pDevice; } }
		}
#endregion

#region CopyFromDeviceTask
		private class CopyFromDeviceTask : TransferTask
		{
			private string m_sSource;

			protected IDataTarget m_pTarget;

#region Constructor
			public CopyFromDeviceTask(AFCFileService pDevice, string sSource, IDataTarget pTarget, SyncCompletedHandler pCallback, object pContext) : base(pDevice, pCallback, pContext)
			{
				m_sSource = sSource;
				m_pTarget = pTarget;
			}
#endregion

			/// <summary>
			/// Sets the service up if EB is false, then copies the device file into the target
			/// stream through KSK.I with a 0x00080000 (512 KiB) buffer argument; UE decides
			/// success. After a success, the created, modified and accessed times from the device
			/// are copied onto the target wherever YNK.I accepts them. On failure, including an
			/// exception, the finally block deletes the partly written target if it exists. If the
			/// service cannot be set up, false is returned and nothing is touched.
			/// </summary>
			protected override bool I(object pState)
			{
				bool bSuccess = false;

				if (!((QBF)VF).EB)
				{
					VF.BB();
				}
				if (((QBF)VF).EB)
				{
					try
					{
						// copy file from device
						using (HBF pOut = VF.DB(m_sSource))
						using (Stream pIn = m_pTarget.FF(FileOptions.SequentialScan))
						{
							ITK pJob = KSK.I(pOut, pIn, 0x00080000);

							bSuccess = UE(pJob);
						}

						if (bSuccess) // modify timestamp
						{
							HJL pFileExt = DGF.I(m_pTarget);
							if (pFileExt != null)
							{
								AFCFileInfo pRemoteNode = VF.vi(m_sSource);
								if (pRemoteNode != null)
								{
									if (pRemoteNode.FJ)
									{
										if (YNK.I(pRemoteNode.HZ))
										{
											pFileExt.HZ = pRemoteNode.HZ;
										}
										if (YNK.I(pRemoteNode.IZ))
										{
											pFileExt.IZ = pRemoteNode.IZ;
										}
										if (YNK.I(pRemoteNode.JZ))
										{
											pFileExt.JZ = pRemoteNode.JZ;
										}
									}
								}
							}
						}
					}
					finally
					{
						if (!bSuccess)
						{
							// remove
							IJL pLocalExt = EGF.I(m_pTarget);
							if (pLocalExt != null)
							{
								if (pLocalExt.FJ)
								{
									pLocalExt.GF();
								}
							}
						}
					}
				}

				return bSuccess;
			}
		}
#endregion
#region CopyToDeviceTask
		private class CopyToDeviceTask : TransferTask
		{
			protected IDataSource m_pSource;

			private string m_sTarget;

#region Constructor
			public CopyToDeviceTask(AFCFileService pDevice, string sTarget, IDataSource pSource, SyncCompletedHandler pCallback, object pContext) : base(pDevice, pCallback, pContext)
			{
				m_pSource = pSource;
				m_sTarget = sTarget;
			}
#endregion

			/// <summary>
			/// Sets the service up if needed, opens the source, creates the parent folder on the
			/// device, then writes the device file. The buffer starts at 1 MiB; for a known size it
			/// becomes max(1 MiB, min(2 MiB, size/20 rounded down to a multiple of 4096)). So 100
			/// MiB gives 5 MiB, capped to 2 MiB, and 10 MiB gives 512 KiB, raised to 1 MiB, which
			/// keeps it between 1 and 2 MiB. Any failure removes the partial device file.
			/// </summary>
			protected override bool I(object pState)
			{
				bool bSuccess = false;

				if (!((QBF)base.VF).EB)
				{
					bool bInitialized = base.VF.BB();
				}
				if (((QBF)base.VF).EB)
				{
					try
					{
						// copy file to device
						using (Stream pOut = m_pSource.QF(FileOptions.SequentialScan))
						{
							// create parent folders
							string sParent = RPK.AB(m_sTarget).Replace("\\", @"/");
							if (!string.IsNullOrEmpty(sParent))
							{
								bool bCreated = base.VF.HB(sParent);
							}
							// copy file
							using (HBF pIn = base.VF.EB(m_sTarget))
							{
								int nBuffer = 0x00100000;
								long nSize = m_pSource.GAB;
								if (nSize > 0) // auto-tune
								{
									nBuffer = Math.Max(nBuffer, Math.Min (2097152, (int)(nSize / 20 / 4096) * 4096));
								}

								ITK pJob = KSK.I(pOut, pIn, nBuffer); // direct copy

								bSuccess = UE(pJob, 1d);
							}

							if (bSuccess) // modify timestamp, once the device file is closed
							{
								HJL pFileExt = DGF.I(m_pSource);
								if (pFileExt != null)
								{
									bool bSet = base.VF.DB(m_sTarget, pFileExt.IZ);
								}
							}
						}
					}
					finally
					{
						if (!bSuccess)
						{
							// remove
							DeletePartialFile (m_sTarget);
						}
					}
				}

				return bSuccess;
			}

			private void DeletePartialFile(string sPath)
			{
				base.VF.vn(sPath);
			}
		}
#endregion
#region UpdateTask
		/// <summary>
		/// A copy-to-device task whose device target is sTarget; it keeps the other path and the
		/// skip flag in its own fields.
		/// </summary>
		private class UpdateTask : CopyToDeviceTask
		{
			private string m_sSourceFile;

			private bool m_bSkipCheck;

			public UpdateTask(AFCFileService pDevice, string sTarget, string sSourceFile, bool bSkipCheck, SyncCompletedHandler pCallback, object pContext) : base(pDevice, sTarget, null, pCallback, pContext)
			{
				m_sSourceFile = sSourceFile;
				m_bSkipCheck = bSkipCheck;
			}
		}
#endregion

#region OpenMode
		public enum NYE
		{
			I = 0,
			Z = 1
		}
#endregion
	}
}
