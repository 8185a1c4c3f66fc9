/*
 * Keeps a list of media file items for one phone storage. Each item either wraps a virtual file
 * from the device file system or holds only a name and path chosen for a file that is not written
 * yet. Adding by name builds a path under the storage root that no other item has, compared
 * case-insensitively, by putting " - 1", " - 2" and so on before the extension. Each item copies
 * data on async tasks in two directions: Write streams its virtual file into a caller's target,
 * and Read writes a caller's source into a new virtual file in the root folder and then points the
 * item at that file. BeginSend commits a pending write, and the name, key and size getters read
 * from the wrapped virtual file whenever one is set, falling back to the stored data otherwise.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Diagnostics;
using System.Drawing;
using Newtonsoft.Json.Linq;

using WPLib = WinPhoneConnectionLibrary;
using WPConn = WinPhoneConnectionLibrary.IEEE80211b;

using WUL = WUTLib.Localization;
using WUT = WUTLib.Tasks;
using WUV = WUTLib.VirtualFileSystem;

using ZALRELIN = WinMobileLib.Multimedia;
using WMD = WinMobileLib.Device;
using WMDev = WinMobileLib.DeviceHelper;
using WMDevCon = WinMobileLib.DeviceConnection;
using WMUtils = WinMobileLib.Utilities;

using BLibDev = WinMobileLib.BaseDevice;
using BLibCon = WinMobileLib.BaseConnection;

namespace WinPhoneBackupDevice.Phone.Device {
	internal class DeviceStreamDataCollection : ZALRELIN.Device.DataItemList<DeviceStreamData, WMD.IDI>, 
		WMD.HDI, WMD.HWH {
		private DevicePhoneStorageBase _ParentStorage;

		public DeviceStreamDataCollection(DevicePhoneStorageBase Parent) {
			_ParentStorage = Parent;
		}

		public DevicePhoneStorageBase ParentStorage {
			get { return _ParentStorage; }
		}

		public WMD.IDI Add(WUV.VirtualFile Item) {
			DeviceStreamData DID = new DeviceStreamData(this, Item);
			this.Add(DID);
			return DID;
		}
		/// <summary>
		/// Full names are matched case-insensitively, so "Root/A.JPG" and "root/a.jpg" count as the
		/// same file.
		/// </summary>
		private bool Exists(string FileName) {
			foreach (DeviceStreamData DSD in this) {
				if (string.Compare(DSD.FullName, FileName, true) == 0) {
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Returns only the new file name, not its path. Example: with "root/photo.jpg" and
		/// "root/photo - 1.jpg" already present, the loop tries "photo.jpg", then "photo - 1.jpg",
		/// and returns "photo - 2.jpg".
		/// </summary>
		private string GetNewFileName(string FileName) {
			int Counter = 1;
			string Path = System.IO.Path.GetDirectoryName(FileName);
			// GetDirectoryName can give back backslash separators, while device paths here are
			// joined with '/'. The separators are turned back so that the existence checks compare
			// like with like.
			Path = Path.Replace('\\', '/');
			string Ext = System.IO.Path.GetExtension(FileName);
			string FN = System.IO.Path.GetFileNameWithoutExtension(FileName);
			string NewName = string.Format("{0}{1}", FN, Ext);

			while (Exists(string.Concat(Path, "/", NewName))) {
				NewName = string.Format("{0} - {1}{2}", FN, Counter, Ext);
				Counter++;
			}
			return NewName;
		}


		/// <summary>
		/// Only the name part of the given path is kept, so any folder in FileName is dropped and
		/// the file goes straight under the storage root.
		/// </summary>
		public WMD.IDI Add(string FileName) {
			string P = System.IO.Path.GetFileName(FileName);
			P = DevicePhoneDevice.CleanFileName(P, '_');
			string RootPath;
			// Until the source connection reports Synced, the root is the full name of the first
			// item in the device's virtual file system. Once it is synced, the connection's own
			// root path is used.
			if (_ParentStorage.ParentDevice.SourceConnection.SyncState != ZALRELIN.Device.SyncStateType.Synced) {
				RootPath = _ParentStorage.ParentDevice.VirtualFileSystem.Item[0].FullName;
			} else {
				RootPath = _ParentStorage.ParentDevice.SourceConnection.RootPath;
			}
			P = string.Concat(RootPath, "/", P);

			string NewName = GetNewFileName(P);
			P = string.Concat(RootPath, "/", NewName);
			// The item gets size 0 and no virtual file, so its Size reads 0 and its Key is null
			// until Read attaches a written file.
			DeviceStreamData DSD = new DeviceStreamData(this, P, 0);
			DSD.FileName = NewName;
			DSD.FullName = P;
			this.Add(DSD);
			return DSD;
		}
		/// <summary>
		/// The category is not used; the item is added exactly as the one-argument overload adds
		/// it.
		/// </summary>
		public WMD.IDI Add(string FileName, ZALRELIN.Device.MediaCategoryType Category) {
			return Add(FileName);
		}
		public WMD.IDI Find(string FileName) {
			foreach (DeviceStreamData D in this) {
				if (string.Compare(D.FullName, FileName, true) == 0) {
					return D;
				}
			}
			return null;
		}

		/// <summary>
		/// This compares against Key, the wrapped virtual file's ID. Items with no virtual file
		/// have a null Key, so they never match a value that converts to a non-null string.
		/// </summary>
		public WMD.IDI Find(object objItem) {
			foreach (DeviceStreamData D in this) {
				if (string.Compare(D.Key, ZALRELIN.ConversionHelpers.ToString(objItem), true) == 0) {
					return D;
				}
			}
			return null;
		}
		#region HDI Members
		/// <summary>
		/// These explicit members pass straight to the base list and add no checks of their own.
		/// </summary>
		bool WMD.HDI.Contains(WMD.IDI item) {
			return base.Contains(item);
		}
		void WMD.HDI.Clear() {
			base.Clear();
		}
		bool WMD.HDI.Remove(WMD.IDI item) {
			return base.Remove(item);
		}
		void WMD.HDI.RemoveAt(int index) {
			base.RemoveAt(index);
		}
		WMD.IDI WMD.HDI.this[int index] {
			get { return base[index]; }
		}
		#endregion
	}
	/// <summary>
	/// Represents one media file on the device. When _VirtualItem is set, the name, full name, key
	/// and size come from that file; otherwise they come from the stored data in DD.
	/// </summary>
	internal class DeviceStreamData : ZALRELIN.Device.DataItemObject<DeviceStreamData.DeviceStreamDataData>, 
		WMD.IDI, WMD.MXH, WMD.LXH, WMD.JXH, WMD.IXH, WMD.GXH, WMD.FXH, WMD.HXH, WMD.FWH, WMD.GHK, 
		WMD.KXH, WMD.OXH, WMD.VBI {
		private WMD.ItemStatus _Status;
		DeviceStreamDataCollection DSDC;
		WUV.VirtualFile _VirtualItem;
		/// <summary>
		/// Builds an item that has no virtual file from a path; the stored title, name and
		/// extension are all derived from FileName.
		/// </summary>
		public DeviceStreamData(DeviceStreamDataCollection DSDC, string FileName, int Size) {
			this.DSDC = DSDC;
			DD = new DeviceStreamDataData(FileName, Size);
		}

		public DeviceStreamData(DeviceStreamDataCollection DSDC, WUV.VirtualFile Item) {
			this.DSDC = DSDC;
			_VirtualItem = Item;
			DD = new DeviceStreamDataData();
			// A null Item leaves the item with no virtual file and no stored names.
			if (Item != null) {
				DD.FileName = Item.Name;
				DD.FullName = Item.FullName;
			}
		}

		/// <summary>
		/// Copies the wrapped virtual file into the target passed as Data, in chunks of BufferSize
		/// * 2 = 542720 bytes, until a read returns 0. Any exception inside the copy is written to
		/// the trace and turns into a false result; this includes Data not being an IStreamTarget,
		/// which leaves Target null.
		/// </summary>
		private bool Write(WMAsyncTask Task, object Data) {
			bool B = false;
			WMD.IStreamTarget Target = Data as WMD.IStreamTarget;
			const UInt32 BufferSize = 271360;
			Stream STSource = _VirtualItem.GetStream(Task);
			// A null source stream means nothing is copied and the result is false.
			if (STSource != null) {
				try {
					using (Stream STDest = Target.GetStream(FileOptions.None)) {
						byte[] bData = new byte[BufferSize * 2];
						int iRead;
						do {
							iRead = STSource.Read(bData, 0, (int) BufferSize * 2);
							STDest.Write(bData, 0, iRead);
						} while (iRead > 0);
						STDest.Close();
						STSource.Dispose();
						B = true;
					}
				} catch (Exception ex) {
					string Details = ex.ToString();
					System.Diagnostics.Trace.WriteLine("Error saving to device: " + Details);
				}
			}
			return B;
		}
		/// <summary>
		/// Writes the caller's source stream into a new virtual file named after DD.FileName in the
		/// storage root, adding the root folder entry if the file system does not have it yet. On
		/// success the item wraps that new file and its change flag is cleared. With no file system
		/// or an empty stored file name, it returns false without writing.
		/// </summary>
		private bool Read(WMAsyncTask Task, object Data) {
			bool B = false;
			WMD.IStreamSource Source = Data as WMD.IStreamSource;
			WUV.VirtualFileSystem VFS = DSDC.ParentStorage.ParentDevice.VirtualFileSystem;
			if (VFS != null) {
				if (DD.FileName.Length > 0) {
					// We need to find a folder
					string FolderPath = string.Concat(VFS.Item[0].FullName, "/");
					WUV.VirtualFile VF_Dest = VFS.GetItemByPath(FolderPath);
					if (VF_Dest == null) {
						VF_Dest = VFS.AddFolder(FolderPath);
					}
					if (VF_Dest != null) {
						using (Stream S = Source.GetStream(FileOptions.None)) {
							// This replaces any earlier wrapped file, so afterwards the name, key
							// and size getters report the newly written file.
							_VirtualItem = new WUV.VirtualFile(VF_Dest.VirtualConnection, VF_Dest, DD.FileName, null, WUV.VirtualItemType.File);
							B = _VirtualItem.Write(Task, S);
						}
					}
					if (B) {
						ClearChangedFlag();
					}
				}
			}
			return B;
		}
		/// <summary>
		/// Commits the file only for write or overwrite tasks; every other task type does nothing.
		/// The result is false only when the commit fails.
		/// </summary>
		protected virtual bool InnerSend(WMAsyncTask Task, object Data) {
			WUT.TaskDataType DataType = base.DataType;
			if ((DataType == WUT.TaskDataType.Write) || (DataType == WUT.TaskDataType.Overwrite)) {
				// We are writing
				bool B = _VirtualItem.Commit();
				if (!B) {
					return false;
				}
				ClearChangedFlag();
			}

			return true;
		}
		/// <summary>
		/// Runs when the send task completes. Only a Success result clears the change flag, so a
		/// failed send leaves the item marked as changed.
		/// </summary>
		private void SendCompleted(object Sender, ZALRELIN.Device.SyncCompletedEventArgs e) {
			if (e.Result == ZALRELIN.Device.TaskResultType.Success) {
				ClearChangedFlag();
			}
		}
		/// <summary>
		/// Wraps InnerSend in a WPSyncTask whose completion goes to SendCompleted, starts it and
		/// returns it. ItemResultEvent and State are handed to the task unchanged.
		/// </summary>
		public WMD.IAsyncTask BeginSend(ZALRELIN.Device.SyncItemCompletedHandler ItemResultEvent, object State) {
			WPSyncTask SyncTask = new WPSyncTask(new WMUtils.InvokeWithProgressMethod(InnerSend), null, new ZALRELIN.Device.SyncCompletedHandler(SendCompleted), State, ItemResultEvent, this);
			bool B = SyncTask.Start();
			return SyncTask;
		}

		/// <summary>
		/// Starts Read on a task with Source as its data, so the copy to the device runs
		/// asynchronously and ResultEvent receives the outcome.
		/// </summary>
		public WMD.IAsyncTask BeginStream(WMD.IStreamSource Source, ZALRELIN.Device.SyncCompletedHandler ResultEvent, object State) {
			WMAsyncTask State2 = new WMAsyncTask(new WMUtils.InvokeWithProgressMethod(Read), Source, ResultEvent, State);
			State2.Start();
			return State2;
		}
		public WMD.IAsyncTask BeginThumbnail(WMD.IStreamTarget Target, Size ImageSize, ZALRELIN.Device.SyncCompletedHandler ResultEvent, object State) {
			throw new NotSupportedException();
		}
		public WMD.IAsyncTask BeginReceive(WMD.IStreamSource Source, ZALRELIN.Device.SyncCompletedHandler ResultEvent, object State) {
			throw new NotSupportedException();
		}
		/// <summary>
		/// Unlike BeginStream, this returns the Write task without starting it.
		/// </summary>
		public WMD.IAsyncTask BeginStore(WMD.IStreamTarget Target, ZALRELIN.Device.SyncCompletedHandler ResultEvent, object State) {
			WMAsyncTask WT = new WMAsyncTask(new WMUtils.InvokeWithProgressMethod(Write), Target, ResultEvent, State);
			return WT;
		}

		/// <summary>
		/// Only reading is served, straight from the wrapped virtual file; any other IO type gets
		/// null.
		/// </summary>
		public Stream Open(WMD.TypeOfIO IOType, FileOptions Options) {
			if (IOType == WMD.TypeOfIO.Read) {
				return _VirtualItem.GetStream(null);
			}
			return null;
		}

		/// <summary>
		/// No duration is stored for these items, so the value is 0 seconds.
		/// </summary>
		public double Duration {
			get {
				UInt64 duration = 0LU;
				return (double) duration / 1000.0;
			}
		}

		public string ID {
			get {
				return DD.ID;
			}
		}
		public string Director {
			get { return null; }
			set { DD.Producer = value; }
		}
		public string Producer {
			get { return null; }
			set { DD.Director = value; }
		}

		public string CameraModel {
			get { return null; }
			set { DD.CameraModel = value; }
		}


		public int Orientation {
			get { return DD.Orientation; }
			set { DD.Orientation = value; }
		}


		public string Title {
			get {
				if (_VirtualItem != null) {
					return System.IO.Path.GetFileNameWithoutExtension(_VirtualItem.Name);
				}
				return DD.Title;
			}
			set { DD.Title = value; }
		}

		public string FileName {
			get {
				if (_VirtualItem != null) {
					return _VirtualItem.Name;
				}
				return DD.FileName;
			}
			set { DD.FileName = value; }
		}
		public string FullName {
			get {
				if (_VirtualItem != null) {
					return _VirtualItem.FullName;
				}
				return DD.FullName;
			}
			set { DD.FullName = value; }
		}
		/// <summary>
		/// A name ending in ".jpg" gives " jpg" after the dot is replaced, and trimming the leading
		/// space leaves "jpg". Without a named virtual file, the stored extension is returned.
		/// </summary>
		public string Extension {
			get {
				if ((_VirtualItem != null) && !string.IsNullOrEmpty(_VirtualItem.Name)) {
					return System.IO.Path.GetExtension(_VirtualItem.Name).Replace('.', ' ').TrimStart();
				}
				return DD.Extension;
			}
		}
		/// <summary>
		/// The size stored in DD is not read here; without a virtual file the size is 0.
		/// </summary>
		public long Size {
			get {
				if (_VirtualItem != null) {
					return _VirtualItem.Size;
				}
				return 0;
			}
		}

		public DateTime CreateDate {
			get { return DD.CreateDate; }
		}
		public DateTime Modified {
			get { return DD.Modified; }
		}
		public WMD.MediaFormatType MediaFormat {
			get { return DD.MediaFormat; }
		}
		public ZALRELIN.Device.MediaType MediaType {
			get { return DD.MediaType; }
		}
		public WMD.ItemStatus Status {
			get { return _Status; }
		}
		public ZALRELIN.Device.MediaCategoryType MediaCategory {
			get { return DD.MediaCategory; }
		}
		/// <summary>
		/// Items built from a name alone have no key until Read attaches a virtual file.
		/// </summary>
		public string Key {
			get {
				if (_VirtualItem != null) {
					return _VirtualItem.ID;
				}
				return null;
			}
		}
		object WMD.VBI.Key {
			get {
				if (_VirtualItem != null) {
					return _VirtualItem.ID;
				}
				return null;
			}
		}
		public DevicePhoneStorageBase ParentStorage {
			get { return DSDC.ParentStorage; }
		}
		public DeviceStreamDataCollection ParentCollection {
			get { return DSDC; }
			internal set { DSDC = value; }
		}

		public class DeviceStreamDataData : ZALRELIN.Device.DataItemData {
			public long Size;
			public string Title;
			public string FileName;
			public string Extension;
			public string FullName;
			public double Duration;
			public long Position;
			public DateTime CreateDate;
			public DateTime Modified;
			public string Director;
			public string Producer;
			public string CameraModel;
			public int Orientation;
			public string ID = string.Empty;
			public WMD.MediaFormatType MediaFormat = WMD.MediaFormatType.Unknown;
			public ZALRELIN.Device.MediaType MediaType = ZALRELIN.Device.MediaType.Unknown;
			public ZALRELIN.Device.MediaCategoryType MediaCategory = ZALRELIN.Device.MediaCategoryType.Unknown;

			public DeviceStreamDataData() {
			}

			/// <summary>
			/// Example: "root/Pictures/a.jpg" gives Title "a", FileName "a.jpg", FullName the whole
			/// path and Extension "jpg".
			/// </summary>
			public DeviceStreamDataData(string FileName, long Size) {
				this.Size = Size;
				Title = System.IO.Path.GetFileNameWithoutExtension(FileName);
				FullName = FileName;
				this.FileName = System.IO.Path.GetFileName(FileName);
				Extension = System.IO.Path.GetExtension(FileName).TrimStart(new char[] { '.' });
			}
		}
	}
}
