/*
 * Wraps a native content-access session on a connected phone for one content target. It reads
 * items by walking the phone's folder tree, and it writes or deletes items and folders.
 * PIMContentSDK.Init opens the session, registers the change callback, loads the root folder tree
 * and begins an outer operation. Writes, deletes and traversal reads then nest inside that
 * operation through the operationCount reference count, and Cleanup ends it, unregisters and
 * closes the session. ContactSDK and MessageSDK override OnTraverseItem to turn each item id into
 * a Contact or SmsItem, and they build the native structures for writes.
 */
#region Using Directives

using System;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Threading;

using ZALRELIN.Device;
using ZALRELIN.Device.Symbian;
using ZALRELIN.ThirdParty.Nokia;

#endregion

// ReSharper disable once CheckNamespace
namespace ZALRELIN.Device.Symbian
// ReSharper restore once CheckNamespace
{
	internal partial class PIMContentSDK : IDisposable
	{
		#region Fields (6)

		/// <summary>
		/// Progress callback taking a percentage; fired from TraverseFolderItems and OnProgress.
		/// </summary>
		private ItemProgressChanged itemChanged;
		private CAItemNotify itemNotify;
		protected string deviceSn;
		/// <summary>
		/// Native session handle; IntPtr.Zero means no open session, which Cleanup, AddFolder and
		/// the delete methods test before acting.
		/// </summary>
		protected IntPtr caHandle;
		/// <summary>
		/// Stays 0 until Init runs. Init reopens the session only when this changes, and the
		/// traversal and count methods branch on it.
		/// </summary>
		protected int targetType;

		/// <summary>
		/// Filled by TraverseSubFolder, which only appends.
		/// </summary>
		private readonly List<PIMFolder> folders;
		/// <summary>
		/// Filled natively by InitRootFolder; its subfolder arrays are read in place by the
		/// traversals and released by CAFreeFolderInfoStructure in Cleanup.
		/// </summary>
		private CA_FOLDER_INFO2 rootFolder;

		/// <summary>
		/// Held in a field so the delegate passed to native code stays reachable while it is
		/// registered; Cleanup drops it and Init recreates it.
		/// </summary>
		private CANotifyCallback pfNotify;

		/// <summary>
		/// Nesting depth of operations. Only the BeginOperation that finds it at 0 opens a native
		/// operation, and only the EndOperation that brings it back to 0 commits and ends it.
		/// </summary>
		private int operationCount;
		private IntPtr operationHandle;
		private bool inTransaction;

		#endregion Fields

		#region Constructors (2)

		/// <summary>
		/// The content targets of the phone, as DAOpenCA takes them.
		/// </summary>
		public enum PIM_TYPE
		{
			CONTACTS = 1,
			SMS = 4,
			MMS = 5
		}

		public PIMContentSDK(string deviceSn, PIM_TYPE targetType)
			: this(deviceSn, (int)targetType)
		{
		}

		/// <summary>
		/// A targetType of 0 defers opening, so MessageSDK can choose its target after its own
		/// fields are set.
		/// </summary>
		public PIMContentSDK(string deviceSn, int targetType)
		{
			this.deviceSn = deviceSn;
			folders = new List<PIMFolder>();
			pfNotify = CANotifyCallBack;
			if (targetType != 0)
				Init(targetType);
		}

		~PIMContentSDK()
		{
			// Lets a session that was never disposed still be closed through Cleanup.
			Dispose(false);
		}

		#endregion Constructors

		#region Methods (42)

		// Public Methods (11) 

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Both the dispose and finalizer paths run the same Cleanup; the MessageSDK override calls
		/// this first.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			Cleanup();
		}

		/// <summary>
		/// While Init's outer operation is open, operationHandle is set, so this only raises the
		/// flag without bumping operationCount. A later CommitTransaction then takes the count from
		/// 1 to 0, committing and ending that outer operation. With no open handle a new operation
		/// is begun and the flag keeps its success.
		/// </summary>
		public bool BeginTrasaction()
		{
			if (!inTransaction)
			{
				inTransaction = true;
				if (operationHandle == IntPtr.Zero)
					return inTransaction = BeginOperation(out _);
			}
			return true;
		}

		public void RollbackTrasaction()
		{
			// Skips the commit only when the count reaches zero; at deeper nesting it just
			// decrements.
			EndOperation(false);
		}

		public bool CommitTransaction()
		{
			return EndOperation(true);
		}

		public bool TraverseFolder(int processCurrent, int processWeight)
		{
			// processCurrent is the starting progress value and processWeight the share this
			// traversal may add; both are split across subfolders.
			return TraverseSubFolder(rootFolder, processCurrent, processWeight);
		}

		public int GetItemsCount()
		{
			// Counts through ID lists only: no operation is opened and no item is read.
			var n = 0;
			TraverseItemsCount(rootFolder, ref n);
			return n;
		}

		#endregion Public Methods

		#region Private Methods (10) 

		private void Cleanup()
		{
			// A second call is a no-op because caHandle is cleared at the end.
			if (caHandle != IntPtr.Zero)
			{
				// Ends the outstanding operation while the session is still open, then
				// unregisters, frees the folder tree and closes the session that produced them, in
				// that order.
				EndOperation();
				UnRegisterNotify(caHandle);
				int n = DAContentAccess.CAFreeFolderInfoStructure(ref rootFolder);
				CloseCA(caHandle);
				pfNotify = null;
				caHandle = IntPtr.Zero;
			}
		}

		private IntPtr OpenCA(string deviceSn, int targetType)
		{
			int connectionTimeoutSecond = 1;
			// The timeout of 1 second is passed by reference. Only the out handle is used, and
			// callers detect failure through IntPtr.Zero.
			int nRet = DAContentAccess.DAOpenCA(deviceSn, ref connectionTimeoutSecond, targetType, out IntPtr caHandle);
			return caHandle;
		}

		private void CloseCA(IntPtr caHandle)
		{
			DAContentAccess.DACloseCA(caHandle);
		}

		private void RegisterNotify(IntPtr caHandle)
		{
			// Registration and unregistration use the same native call, told apart only by the
			// flag (16 here, 32 below), and both pass the same pfNotify instance.
			DAContentAccess.CARegisterNotifyCallback(caHandle, 16, pfNotify);
		}

		private void UnRegisterNotify(IntPtr caHandle)
		{
			DAContentAccess.CARegisterNotifyCallback(caHandle, 32, pfNotify);
		}

		private void OnItemNotify(int iReason, CA_ITEM_ID pItemID)
		{
			// Copies the delegate to a local so a concurrent unsubscribe between the null test and
			// the call cannot null it.
			CAItemNotify handler = itemNotify;
			if (handler != null)
				handler((CAItemNotifyReason)iReason, pItemID);
		}

		/// <summary>
		/// Reasons 2 to 6 are forwarded to ItemNotify with the item id. Reasons 7 and 8 are only
		/// traced, and reason 1 and unknown reasons are ignored. The callback returns 0 in every
		/// case.
		/// </summary>
		private int CANotifyCallBack(IntPtr hCAHandle, int iReason, int iParam, ref CA_ITEM_ID pItemID)
		{
			switch (iReason)
			{
				case 1:
					break;
				case 2:
					Trace.TraceInformation("CANotifyCallBack: CA_REASON_ITEM_ADDED");
					OnItemNotify(iReason, pItemID);
					break;
				case 3:
					OnItemNotify(iReason, pItemID);
					Trace.TraceInformation("CANotifyCallBack: CA_REASON_ITEM_DELETED");
					break;
				case 4:
					OnItemNotify(iReason, pItemID);
					Trace.TraceInformation("CANotifyCallBack: CA_REASON_ITEM_UPDATED");
					break;
				case 5:
					OnItemNotify(iReason, pItemID);
					Trace.TraceInformation("CANotifyCallBack: CA_REASON_ITEM_MOVED");
					break;
				case 6:
					OnItemNotify(iReason, pItemID);
					Trace.TraceInformation("CANotifyCallBack: CA_REASON_ITEM_REPLACED");
					break;
				case 8:
					Trace.TraceInformation("CANotifyCallBack: CA_REASON_MSG_DELIVERY");
					break;
				case 7:
					Trace.TraceInformation("CANotifyCallBack: CA_REASON_CONNECTION_LOST");
					break;
			}
			return 0;
		}

		protected void Init(int targetType)
		{
			// Calling again with the same target does nothing, so one instance holds one open
			// session per target.
			if (targetType != this.targetType)
			{
				Cleanup();
				this.targetType = targetType;
				caHandle = OpenCA(deviceSn, targetType);
				if (pfNotify == null)
					pfNotify = CANotifyCallBack;
				RegisterNotify(caHandle);
				InitRootFolder();
				// Leaves operationCount at 1 for the session's lifetime. Later writes reuse this
				// handle and do not commit on their own EndOperation; the commit happens when the
				// count returns to 0, in CommitTransaction or Cleanup.
				BeginOperation(out operationHandle);
			}
		}

		protected bool BeginOperation(out IntPtr hOpraHandle)
		{
			// Only the first nesting level asks the native side for a handle; deeper calls share
			// it.
			if ((operationCount == 0) && (caHandle != IntPtr.Zero))
			{
				int n = DAContentAccess.CABeginOperation(caHandle, 0, out operationHandle);

				// A negative native result clears the handle, so the count is not raised and false
				// is returned.
				if (n < 0)
					operationHandle = IntPtr.Zero;
			}

			bool result = (operationHandle != IntPtr.Zero);
			if (result)
				operationCount++;

			hOpraHandle = operationHandle;

			return result;
		}

		protected bool EndOperation()
		{
			return EndOperation(true);
		}

		protected bool EndOperation(bool commitOpers)
		{
			bool bSuccess = true;

			// Ending with no open handle leaves the count untouched and reports success.
			if (operationHandle != IntPtr.Zero)
			{
				operationCount--;

				if (operationCount == 0)
				{
					inTransaction = false;
					int n = 0;
					if (commitOpers)
						n = DAContentAccess.CACommitOperations(operationHandle, IntPtr.Zero);

					// When not committing, n stays 0, so a rollback reports success. The result of
					// CAEndOperation does not affect the return value.
					bSuccess = (n >= 0);
					n = DAContentAccess.CAEndOperation(operationHandle);
					operationHandle = IntPtr.Zero;
				}
			}
			return bSuccess;
		}

		private void MarkModified()
		{
		}

		protected void OnProgress(int percent)
		{
			if (itemChanged != null)
				itemChanged(percent);
		}

		private void InitRootFolder()
		{
			// iSize tells the native call which structure size it is filling.
			rootFolder.iSize = Marshal.SizeOf(rootFolder);
			int n = DAContentAccess.CAGetFolderInfo(caHandle, ref rootFolder);
		}

		/// <summary>
		/// Reads the folder's item-id list, passes each id to OnTraverseItem under one shared
		/// operation, and reports progress along the way.
		/// </summary>
		private bool TraverseFolderItems(CA_FOLDER_INFO2 folderInfo, int processCurrent, int processWeight)
		{
			int n;

			CA_ID_LIST caIDList = new CA_ID_LIST { iSize = Marshal.SizeOf(typeof(CA_ID_LIST)) };

			n = DAContentAccess.CAGetIDList(caHandle, folderInfo.iFolderId, 0, ref caIDList);

			// This one error code triggers a single retry after one second; any other negative
			// code goes straight to the failure branch.
			if (n == unchecked((int)0x80050005))
			{
				Thread.Sleep(1000);
				n = DAContentAccess.CAGetIDList(caHandle, folderInfo.iFolderId, 0, ref caIDList);
			}
			if (n < 0)
			{
				// The folder is logged and skipped; TraverseSubFolder does not look at the false.
				Trace.TraceError("{0} CAGetIDList, Error Code:0x{1:X}", MethodBase.GetCurrentMethod(), n);
				return false;
			}
			// If no operation can be begun, no item is read, but the list is still freed and true
			// is returned.
			if (BeginOperation(out var hOperHandle))
			{
				var percentOld = 0;
				unsafe
				{
					// pUIDs is a native array of iUIDCount CA_ITEM_ID records, walked by advancing
					// the pointer one record at a time.
					var pUIDsCurrent = (CA_ITEM_ID*)(void*)caIDList.pUIDs;
					for (int i = 0; i < caIDList.iUIDCount; i++)
					{
						CA_ITEM_ID item = *pUIDsCurrent;
						try
						{
							OnTraverseItem(item, hOperHandle);
						}
						catch (Exception ex)
						{
							// One failing item is logged and the loop continues with the next.
							Trace.WriteLine("OnTraverseItem Item Error: " + ex.ToString());
						}

						if (itemChanged != null && caIDList.iUIDCount + processCurrent != 0)
						{
							// With 4 items, weight 100 and current 0, the values are 0, 25/2=12,
							// 50/2=25 and 75/2=37. The callback fires only when the value changes,
							// and i never reaches the count.
							var percentNew = ((i * processWeight / caIDList.iUIDCount) + processCurrent) / 2;
							if (percentNew != percentOld)
							{
								itemChanged(percentNew);
								percentOld = percentNew;
							}
						}

						pUIDsCurrent = (CA_ITEM_ID*)((IntPtr)pUIDsCurrent + sizeof(CA_ITEM_ID));
					}
				}

				EndOperation();
			}

			// The ID list is released here on every path that got past the read.
			n = DAContentAccess.CAFreeIdListStructure(ref caIDList);
			if (n < 0)
				Trace.TraceError("{0} CAFreeIdListStructure, Error Code:0x{1:X}", MethodBase.GetCurrentMethod(), n);

			return true;
		}

		/// <summary>
		/// Called once per item id inside an open operation; derived classes read the item through
		/// hOperHandle.
		/// </summary>
		protected virtual void OnTraverseItem(CA_ITEM_ID UID, IntPtr hOperHandle)
		{
		}

		private bool TraverseSubFolder(CA_FOLDER_INFO2 folderInfo, int processCurrent, int processWeight)
		{
			// With weight 100 and 3 subfolders, nWeightSub is 25 and nWeightCur is 75.
			var nWeightSub = processWeight / (folderInfo.iSubFolderCount + 1);
			var nWeightCur = processWeight - nWeightSub;

			unsafe
			{
				//receive sub folders
				var pf = (CA_FOLDER_INFO2*)(void*)folderInfo.pSubFolders;
				for (var i = 0; i < folderInfo.iSubFolderCount; i++)
				{
					var nWeight = 0;
					// Divides what is left by the subfolders still to come, so any remainder lands
					// on the last one. For example, nWeightCur 7 over 2 subfolders gives 3, then
					// 4.
					nWeight = nWeightCur / (folderInfo.iSubFolderCount - i);
					nWeightCur -= nWeight;

					CA_FOLDER_INFO2 subFolderInfo = *pf;
					// AccessAuthority is taken from the parent folder's options.
					PIMFolder caFolder = new PIMFolder
					{
						Name = Marshal.PtrToStringUni(subFolderInfo.pstrName),
						Id = subFolderInfo.iFolderId,
						ParentId = folderInfo.iFolderId,
						AccessAuthority = folderInfo.iOptions
					};
					folders.Add(caFolder);

					// Recurses depth first, so a folder's descendants are recorded before its next
					// sibling.
					TraverseSubFolder(subFolderInfo, processCurrent, nWeight);

					processCurrent += nWeight;
					pf = (CA_FOLDER_INFO2*)((IntPtr)pf + sizeof(CA_FOLDER_INFO2));
				}
			}

			//get all the items in the folder
			if ((targetType != 1) || (folderInfo.iFolderId == 0))
			{
				// Only reached when the target is not 1 or the folder is the root (id 0). For
				// target 1 only root items are read, while every subfolder is still recorded.
				TraverseFolderItems(folderInfo, processCurrent, processWeight);
				processCurrent += nWeightSub;
			}

			return true;
		}

		protected bool DeleteFolder(PIMFolder folder)
		{
			// A folder is addressed by its folder id alone, with a zero temporary id.
			CA_ITEM_ID deleteItem = new CA_ITEM_ID();
			deleteItem.iSize = Marshal.SizeOf(typeof(CA_ITEM_ID));
			deleteItem.iStatus = 0;
			deleteItem.iFolderId = folder.Id;
			deleteItem.iTemporaryID = 0;

			DeleteFolder(deleteItem);
			return true;
		}

		/// <summary>
		/// A nonzero iTemporaryID renames that folder and zero creates one. The new id is then
		/// found by name, so the return value is 0 when no folder by that name is in the tree.
		/// </summary>
		protected int AddFolder(CA_ITEM_ID caItem, String folderName)
		{
			if (caHandle == IntPtr.Zero)
				return 0;
			int nRet;

			if (BeginOperation(out var hOperHandle))
			{
				if (caItem.iTemporaryID != 0)
					nRet = DAContentAccess.CARenameFolder(hOperHandle, ref caItem, folderName);
				else
					nRet = DAContentAccess.CACreateFolder(hOperHandle, ref caItem, folderName);
				MarkModified();

				EndOperation();
			}

			// Searches rootFolder, the tree loaded by InitRootFolder, and returns the first
			// depth-first match when names repeat.
			caItem.iTemporaryID = ReverseGetNewFolderId(folderName);
			return caItem.iTemporaryID;
		}

		public bool DeleteItem(IPIMItem item)
		{
			// ItemId becomes the temporary id; a null ItemUID leaves iUidLen 0 and pbUid zero.
			CA_ITEM_ID caItem = new CA_ITEM_ID
			{
				iSize = Marshal.SizeOf(typeof(CA_ITEM_ID)),
				iStatus = 0,
				iFolderId = item.FolderId,
				iTemporaryID = item.ItemId
			};

			try
			{
				if (item.ItemUID != null)
				{
					caItem.iUidLen = item.ItemUID.Length;
					// The UID bytes are copied into unmanaged memory for the native call and
					// released in the finally block even if the call throws.
					caItem.pbUid = Marshal.AllocCoTaskMem(caItem.iUidLen);
					Marshal.Copy(item.ItemUID, 0, caItem.pbUid, caItem.iUidLen);
				}
				return DeleteItem(caItem);
			}
			finally
			{
				if (caItem.pbUid != IntPtr.Zero)
					Marshal.FreeCoTaskMem(caItem.pbUid);
			}
		}

		/// <summary>
		/// The id of the first folder named folderName below folderInfo, depth first, or 0.
		/// </summary>
		private int TraverseSubFolderGetNewFolderId(CA_FOLDER_INFO2 folderInfo, String folderName)
		{
			unsafe
			{
				var pf = (CA_FOLDER_INFO2*)(void*)folderInfo.pSubFolders;
				for (var i = 0; i < folderInfo.iSubFolderCount; i++)
				{
					CA_FOLDER_INFO2 subFolderInfo = *pf;
					// A direct child is compared before its subtree, so a match at a shallower
					// level wins among the children of one folder.
					if (Marshal.PtrToStringUni(subFolderInfo.pstrName) == folderName)
						return subFolderInfo.iFolderId;
					int id = TraverseSubFolderGetNewFolderId(subFolderInfo, folderName);
					if (id != 0)
						return id;
					pf = (CA_FOLDER_INFO2*)((IntPtr)pf + sizeof(CA_FOLDER_INFO2));
				}
			}
			return 0;
		}

		private int ReverseGetNewFolderId(String newFolderPath)
		{
			int caId = TraverseSubFolderGetNewFolderId(rootFolder, newFolderPath);

			return caId;
		}

		/// <summary>
		/// Returns false when no operation can be begun; otherwise success means a non-negative
		/// CAWriteItem result.
		/// </summary>
		protected bool WriteItem(Contact item, CA_DATA_CONTACT itemData)
		{
			bool bRet = false;

			if (BeginOperation(out var hOperHandle))
			{
				CA_ITEM_ID caItem = new CA_ITEM_ID();
				try
				{
					caItem.iSize = Marshal.SizeOf(typeof(CA_ITEM_ID));
					caItem.iFolderId = item.FolderId;
					caItem.iStatus = 0;
					caItem.iTemporaryID = item.ItemId;
					if (item.ItemUID != null)
					{
						caItem.iUidLen = item.ItemUID.Length;
						caItem.pbUid = Marshal.AllocCoTaskMem(caItem.iUidLen);
						Marshal.Copy(item.ItemUID, 0, caItem.pbUid, caItem.iUidLen);
					}

					// The contact structure is passed by reference, so the native side reads the
					// caller's buffers directly.
					var result = DAContentAccess.CAWriteItem(hOperHandle,
						ref caItem,
						0,
						1,
						ref itemData);
					MarkModified();

					bRet = (result >= 0);
				}
				finally
				{
					// Ends the operation and frees the UID copy even when the native call throws.
					EndOperation();
					if (caItem.pbUid != IntPtr.Zero)
						Marshal.FreeCoTaskMem(caItem.pbUid);
				}
			}
			return bRet;
		}

		protected bool WriteItem(IPIMItem item, Object itemData)
		{
			var bRet = false;
			int nRet;

			if (BeginOperation(out var hOperHandle))
			{
				// Sized from the boxed structure's marshalled size, since CAWriteItem takes a raw
				// pointer here.
				var byteOut = Marshal.AllocCoTaskMem(Marshal.SizeOf(itemData));
				var caItem = new CA_ITEM_ID();
				try
				{
					// The block is fresh, so nothing old needs releasing. Pointer fields inside
					// the structure are copied as raw values and stay owned by the caller, which
					// frees them after this returns.
					Marshal.StructureToPtr(itemData, byteOut, false);
					caItem.iSize = Marshal.SizeOf(typeof(CA_ITEM_ID));
					caItem.iFolderId = item.FolderId;
					caItem.iStatus = 0;
					caItem.iTemporaryID = item.ItemId;
					if (item.ItemUID != null)
					{
						caItem.iUidLen = item.ItemUID.Length;
						caItem.pbUid = Marshal.AllocCoTaskMem(caItem.iUidLen);
						Marshal.Copy(item.ItemUID, 0, caItem.pbUid, caItem.iUidLen);
					}

					nRet = DAContentAccess.CAWriteItem(hOperHandle,
						ref caItem,
						0,
						1,
						byteOut);
					MarkModified();

					bRet = (nRet >= 0);
				}
				finally
				{
					EndOperation();
					if (byteOut != IntPtr.Zero)
						Marshal.FreeCoTaskMem(byteOut);
					if (caItem.pbUid != IntPtr.Zero)
						Marshal.FreeCoTaskMem(caItem.pbUid);
				}
			}

			return (bRet);
		}

		protected bool DeleteFolder(CA_ITEM_ID caItem)
		{
			if (caHandle == IntPtr.Zero)
				return false;

			// Stays -1 when no operation could be begun, so the method reports failure.
			var nRet = -1;

			if (BeginOperation(out var hOperHandle))
			{
				nRet = DAContentAccess.CADeleteFolder(hOperHandle, ref caItem);
				MarkModified();

				EndOperation();
			}

			return nRet >= 0;
		}

		protected bool DeleteItem(CA_ITEM_ID caItem)
		{
			if (caHandle == IntPtr.Zero)
				return false;
			var nRet = -1;

			if (BeginOperation(out var hOperHandle))
			{
				nRet = DAContentAccess.CADeleteItem(hOperHandle, ref caItem, 0);
				MarkModified();

				EndOperation();
			}

			return nRet >= 0;
		}

		/// <summary>
		/// Adds up the ID-list counts of every folder, depth first, into totalCount.
		/// </summary>
		private void TraverseItemsCount(CA_FOLDER_INFO2 folderInfo, ref int totalCount)
		{
			unsafe
			{
				//receive sub folders
				var pf = (CA_FOLDER_INFO2*)(void*)folderInfo.pSubFolders;
				for (var i = 0; i < folderInfo.iSubFolderCount; i++)
				{
					CA_FOLDER_INFO2 subFolderInfo = *pf;

					TraverseItemsCount(subFolderInfo, ref totalCount);
					pf = (CA_FOLDER_INFO2*)((IntPtr)pf + sizeof(CA_FOLDER_INFO2));
				}
			}

			//the root items of these targets are not counted
			if (((targetType == 4) || (targetType == 5)) &&
				(folderInfo.iFolderId == 0))
				return;

			//get all the items in the folder
			TraverseSubItemsCount(folderInfo, ref totalCount);
		}

		private void TraverseSubItemsCount(CA_FOLDER_INFO2 folderInfo, ref int totalCount)
		{
			int n;
			CA_ID_LIST caIDList = new CA_ID_LIST { iSize = Marshal.SizeOf(typeof(CA_ID_LIST)) };
			// A failed read adds nothing; the list is freed only after a successful read.
			n = DAContentAccess.CAGetIDList(caHandle, folderInfo.iFolderId, 0, ref caIDList);

			if (n >= 0)
			{
				totalCount += caIDList.iUIDCount;
				DAContentAccess.CAFreeIdListStructure(ref caIDList);
			}
		}

		#endregion Private Methods

		#region Properties (5)

		public List<PIMFolder> Folders
		{
			get { return folders; }
		}

		public ItemProgressChanged ProgressChanged
		{
			get { return itemChanged; }
			set { itemChanged = value; }
		}


		/// <summary>
		/// Receives the forwarded item-change reasons from CANotifyCallBack.
		/// </summary>
		public CAItemNotify ItemNotify
		{
			get { return itemNotify; }
			set { itemNotify = value; }
		}

		/// <summary>
		/// Reflects only the flag set by BeginTrasaction and cleared when the operation count
		/// reaches zero.
		/// </summary>
		public bool InTrasaction
		{
			get { return inTransaction; }
		}

		#endregion Properties
	}

	/// <summary>
	/// Reads and writes contacts through target 1, which the base constructor opens immediately.
	/// </summary>
	internal class ContactSDK : PIMContentSDK
	{
		#region Fields (3)

		private ContactManager contactManager;
		private SymbianDevice device;
		private List<Contact> items;

		#endregion Fields

		#region Constructors (1)

		public ContactSDK(ContactManager contactManager)
			: base(contactManager.Device.Connection.DeviceInfo.PSN, 1)
		{
			this.contactManager = contactManager;
			this.device = contactManager.Device;
		}

		#endregion Constructors

		#region Methods (7)

		// Public Methods (3) 

		public List<Contact> LoadItems(int processCurrent, int processWeight)
		{
			List<Contact> returnList = new List<Contact>();
			try
			{
				// OnTraverseItem adds to items, which is non-null only during this call, so
				// contact traversal has to go through here.
				items = returnList;
				Trace.WriteLine("Start get Contacts===============GetContacts()");

				TraverseFolder(processCurrent, processWeight);

				Trace.WriteLine("End get Contacts===============GetContacts()");
			}
			catch (Exception ex)
			{
				// Errors are logged and swallowed, so the caller gets whatever was read before the
				// failure.
				Trace.WriteLine("Get Contacts Failed! Error:" + ex.Message + "; (add a return value is 0 by myself!)");
			}
			items = null;
			return returnList;
		}

		public bool ModifyContact(Contact contact)
		{
			bool result = WriteContact(contact);
			return result;
		}

		public bool AddContact(Contact contact)
		{
			// A zero ItemId becomes a zero temporary id in WriteItem, unlike ModifyContact, which
			// keeps the existing id.
			contact.ItemId = 0;
			return WriteContact(contact);
		}

		private bool WriteContact(Contact contact)
		{
			// The write buffers built here are released in the finally block whether or not
			// WriteItem succeeds or throws.
			var itemData = contact.GetCADataContact();
			try
			{
				return WriteItem(contact, itemData);
			}
			finally
			{
				PCSuitFormat.FreeContactWriteBuffers(ref itemData);
			}
		}

		#endregion Public Methods

		#region Protected Methods (2) 

		protected override void OnTraverseItem(CA_ITEM_ID UID, IntPtr hOperHandle)
		{
			int nRet;

			var itemData = new CA_DATA_CONTACT { iSize = Marshal.SizeOf(typeof(CA_DATA_CONTACT)) };

			// iSize is set before the read so the native call knows the structure size.
			nRet = DAContentAccess.CAReadItem(hOperHandle, ref UID, 0, 1, ref itemData);

			if (nRet >= 0)
			{
				Contact item = new Contact(contactManager, itemData, UID);
				items.Add(item);
			}
			else
				Trace.TraceError("{0} CAFreeItemData, Error Code:0x{1:X}", MethodBase.GetCurrentMethod(), nRet);

			// Item data is freed after both successful and failed reads, using the session handle
			// rather than the operation handle.
			nRet = DAContentAccess.CAFreeItemData(caHandle, 1, ref itemData);
			if (nRet < 0)
				Trace.TraceError("{0} CAFreeItemData, Error Code:0x{1:X}", MethodBase.GetCurrentMethod(), nRet);
		}

		#endregion Protected Methods
	}

	internal class MessageSDK : PIMContentSDK
	{
		#region Fields (3)

		private SMSManager smsManager;
		private List<SmsItem> items;

		#endregion Fields

		#region Constructors (2)

		/// <summary>
		/// Passes target 0 so the base does not open a session; Init(smsType) does it once items
		/// exists.
		/// </summary>
		public MessageSDK(SMSManager smsManager, SmsType smsType)
			: base(smsManager.Device.Connection.DeviceInfo.PSN, 0)
		{
			this.smsManager = smsManager;
			items = new List<SmsItem>();
			Init(smsType);
		}

		#endregion Constructors

		#region Methods (9)

		// Public Methods (3) 

		public List<SmsItem> LoadItems(int processCurrent, int processWeight)
		{
			try
			{
				Trace.WriteLine("Start get SMSes=================GetSMSes()");

				TraverseFolder(processCurrent, processWeight);

				Trace.WriteLine("End get SMSes=================GetSMSes()");
			}
			catch (Exception ex)
			{
				Trace.WriteLine("Get SMS Failed! Error:" + ex.Message + "; (add a return value is 0 by myself!)");
			}
			// Returns the same list on each call and nothing here clears it, so repeated loads
			// append to earlier results.
			return items;
		}

		public bool ModifySMS(SmsItem sms)
		{
			// Types other than Sms and Mms are not written and return false.
			if (sms.SmsType == SmsType.Sms)
			{
				return WriteSMS(sms);
			}
			else if (sms.SmsType == SmsType.Mms)
			{
				return WriteMMS(sms);
			}
			return false;
		}

		public bool AddSMS(SmsItem sms)
		{
			sms.ItemId = 0;

			if (sms.SmsType == SmsType.Sms)
			{
				return WriteSMS(sms);
			}
			else if (sms.SmsType == SmsType.Mms)
			{
				return WriteMMS(sms);
			}
			return false;
		}

		private bool WriteSMS(SmsItem sms)
		{
			try
			{
				CA_DATA_MSG itemData = new CA_DATA_MSG
				{
					iSize = Marshal.SizeOf(typeof(CA_DATA_MSG))
				};
				// The format and coding bits in iInfoField are set before the status and type bits
				// are added below.
				CADataDefinitions.CA_SET_DATA_FORMAT(ref itemData.iInfoField, 1);
				CADataDefinitions.CA_SET_DATA_CODING(ref itemData.iInfoField, 64);

				try
				{
					if (!String.IsNullOrEmpty(sms.Number))
					{
						itemData.bAddressCount = 1;
						var addrs = new String[] { sms.Number };
						itemData.pAddress = PCSuitFormat.GetSMSAddressBufferFromNumbers(addrs);
					}

					if (!String.IsNullOrEmpty(sms.Body))
					{
						// The length is in bytes of UTF-16: "Hi" gives 4. The terminator added by
						// StringToCoTaskMemUni is not counted.
						itemData.iDataLength = sms.Body.Length * 2;
						itemData.pbData = Marshal.StringToCoTaskMemUni(sms.Body);
					}
					else
					{
						itemData.iDataLength = 0;
						itemData.pbData = IntPtr.Zero;
					}
					// get status and type
					int status = 0;
					// Starts from the read flag. The four SendState cases below overwrite it, and
					// any other send state keeps the read-based value.
					if (sms.Read)
					{
						status = 5;
					}
					else
					{
						status = 4;
					}
					int type = 3;
					switch (sms.SendState)
					{
						case SmsSendState.SendFailed:
							status = 2;
							break;
						case SmsSendState.Unsent:
							status = 6;
							break;
						case SmsSendState.Sent:
							status = 7;
							break;
						case SmsSendState.Submitted:
							status = 12;
							break;
					}

					CADataDefinitions.CA_SET_MESSAGE_STATUS(ref itemData.iInfoField, status);
					CADataDefinitions.CA_SET_MESSAGE_TYPE(ref itemData.iInfoField, type);

					// DateTime.MinValue stands for no time, and the current date is written
					// instead.
					if (sms.Time == DateTime.MinValue)
						PCSuitFormat.GetCurrentPIMDate(ref itemData.messageDate);
					else
						PCSuitFormat.ConvertDateTime2CADataDate(sms.Time, ref itemData.messageDate);

					// The result of WriteItem is passed on. An exception is rewrapped as
					// SymbianSetInfoToDeviceException.
					return WriteItem(sms, itemData);
				}
				finally
				{
					if (itemData.pbData != IntPtr.Zero)
						Marshal.FreeCoTaskMem(itemData.pbData);
					if (itemData.pAddress != IntPtr.Zero)
						Marshal.FreeCoTaskMem(itemData.pAddress);
				}
			}
			catch (Exception ex)
			{
				// Any failure, including from the buffer helpers, is rethrown with only the
				// original message carried over.
				throw new SymbianSetInfoToDeviceException("Write SMS Failed! Error:" + ex.Message);
			}
		}

		private bool WriteMMS(SmsItem sms)
		{
			try
			{
				CA_MMS_DATA itemData = new CA_MMS_DATA
				{
					iSize = Marshal.SizeOf(typeof(CA_MMS_DATA))
				};
				CADataDefinitions.CA_SET_DATA_FORMAT(ref itemData.iInfoField, 1);
				CADataDefinitions.CA_SET_DATA_CODING(ref itemData.iInfoField, 64);
				CADataDefinitions.CA_SET_MESSAGE_TYPE(ref itemData.iInfoField, 3);

				try
				{
					if (!String.IsNullOrEmpty(sms.Number))
					{
						itemData.bAddressCount = 1;
						var addrs = new String[] { sms.Number };
						itemData.pAddress = PCSuitFormat.GetSMSAddressBufferFromNumbers(addrs);
					}

					// Null or empty MMS data leaves pbData zero and the length 0.
					if (sms.MMSData != null && sms.MMSData.Length > 0)
					{
						itemData.iDataLength = sms.MMSData.Length;
						itemData.pbData = Marshal.AllocCoTaskMem(itemData.iDataLength);
						Marshal.Copy(sms.MMSData, 0, itemData.pbData, itemData.iDataLength);
					}

					// get status and type
					var status = 0;
					if (sms.Read)
						status = 5;
					else
						status = 4;

					switch (sms.SendState)
					{
						case SmsSendState.SendFailed:
							status = 2;
							break;
						case SmsSendState.Unsent:
							status = 6;
							break;
						case SmsSendState.Sent:
							status = 7;
							break;
						case SmsSendState.Submitted:
							status = 12;
							break;
					}

					CADataDefinitions.CA_SET_MESSAGE_STATUS(ref itemData.iInfoField, status);

					// The current date is used whatever sms.Time holds.
					PCSuitFormat.GetCurrentPIMDate(ref itemData.messageDate);

					return WriteItem(sms, itemData);

				}
				finally
				{
					if (itemData.pbData != IntPtr.Zero)
						Marshal.FreeCoTaskMem(itemData.pbData);
					if (itemData.pAddress != IntPtr.Zero)
						Marshal.FreeCoTaskMem(itemData.pAddress);
				}
			}
			catch (Exception ex)
			{
				throw new SymbianSetInfoToDeviceException("Write MMS Failed! Error:" + ex.Message);
			}
		}

		#endregion Public Methods

		#region Protected Methods (4) 

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
			// Runs after the base Cleanup, so the session is closed before the loaded items are
			// dropped.
			items.Clear();
		}

		public void Init(SmsType smsType)
		{
			// Any other SmsType maps to 0, which Init acts on only if the current target differs.
			int newTargetType = 0;
			switch (smsType)
			{
				case SmsType.Sms:
					newTargetType = 4;
					break;
				case SmsType.Mms:
					newTargetType = 5;
					break;
				default:
					break;
			}
			Init(newTargetType);
		}

		protected override void OnTraverseItem(CA_ITEM_ID UID, IntPtr hOperHandle)
		{
			// Dispatches on the opened target; any other target reads nothing.
			switch (targetType)
			{
				case 4:
					ReadSMS(UID, hOperHandle);
					break;
				case 5:
					ReadMMS(UID, hOperHandle);
					break;
				default:
					break;
			}
		}

		private bool ReadSMS(CA_ITEM_ID UID, IntPtr hOperHandle)
		{
			CA_DATA_MSG itemData = new CA_DATA_MSG
			{
				iSize = Marshal.SizeOf(typeof(CA_DATA_MSG))
			};
			// The nested date structure needs its own size set as well as the outer one.
			itemData.messageDate.iSize = Marshal.SizeOf(itemData.messageDate);

			int nRet = DAContentAccess.CAReadItem(hOperHandle, ref UID, 0, 1, ref itemData);
			bool result = nRet >= 0;

			if (result)
			{
				SmsItem item = new SmsItem(itemData, UID);
				items.Add(item);
			}
			// Freed whether or not the read succeeded; OnTraverseItem discards the returned flag.
			nRet = DAContentAccess.CAFreeItemData(caHandle, 1, ref itemData);
			if (nRet < 0)
				Trace.TraceError("{0} CAFreeItemData, Error Code:0x{1:X}", MethodBase.GetCurrentMethod(), nRet);

			return result;
		}

		private bool ReadMMS(CA_ITEM_ID UID, IntPtr hOperHandle)
		{
			CA_MMS_DATA itemData = new CA_MMS_DATA
			{
				iSize = Marshal.SizeOf(typeof(CA_MMS_DATA))
			};
			// Same sequence as ReadSMS, using the MMS structure.
			itemData.messageDate.iSize = Marshal.SizeOf(itemData.messageDate);

			int nRet = DAContentAccess.CAReadItem(hOperHandle, ref UID, 0, 1, ref itemData);
			bool result = nRet >= 0;

			if (result)
			{
				SmsItem item = new SmsItem(itemData, UID);
				items.Add(item);
			}

			nRet = DAContentAccess.CAFreeItemData(caHandle, 1, ref itemData);
			if (nRet < 0)
				Trace.TraceError("{0} CAFreeItemData, Error Code:0x{1:X}", MethodBase.GetCurrentMethod(), nRet);

			return result;
		}
		#endregion Protected Methods

	}
}
