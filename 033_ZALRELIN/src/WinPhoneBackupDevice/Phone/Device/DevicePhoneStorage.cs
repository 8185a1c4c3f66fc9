/*
 * Exposes the phone's media storage as categories of picture and video files found in its virtual
 * file system. A sync runs under the SyncRoot lock and first clears the categories. It then
 * creates Pictures and Video categories under the root's "Media Files" folder. Next it walks every
 * file system item and files each one with a known picture or video extension into the category
 * for its parent folder, adding a Folder category when none exists. The sync state goes to Syncing
 * and then to Synced or Failed, and the sync version rises by one per completed run. Item counts
 * are worked out from the categories on each read.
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
	/// <summary>
	/// Represents the storage directories for media files (notabley images and video)
	/// </summary>
	internal class DevicePhoneStorage : WMD.LDI, WMD.NBI, WMD.DBI, WMD.EHK, WMD.CHK, 
		WMD.VGK, WMD.BHK, WMD.TXH, WMD.VXH {
		/// <summary>
		/// Extensions are listed without the dot and compared case-insensitively; OverheadFileNames
		/// hands out this same array.
		/// </summary>
		private static string[] _StreamExts = new string[] { "jpg", "jpeg", "png", "gif", "mp4", "mov", "wmv" };
		private DevicePhoneDevice _Parent;
		private DevicePlaylistCatigoryCollection _Playlist;
		private int _SyncVersion;
		protected ZALRELIN.Device.SyncStateType _SyncState;
		private object _SyncRoot = new object();

		internal DevicePhoneStorage(DevicePhoneDevice Parent) {
			_Parent = Parent;
			_Playlist = new DevicePlaylistCatigoryCollection(this);
		}

		public DevicePlaylistCatigoryCollection Playlist {
			get { return _Playlist; }
		}
		WMD.RDI WMD.LDI.Playlist {
			get { return _Playlist; }
		}
		public WMD.HCI Owner {
			get { return null; }
		}

		~DevicePhoneStorage() {
			Dispose(false);
		}

		public void Dispose() {
			Dispose(true);
			System.GC.SuppressFinalize(this);
		}

		protected void Dispose(bool disposing) {
		}

		/// <summary>
		/// Example: "IMG_01.JPG" gives ".JPG", which matches "jpg". A name with no extension gives
		/// an empty string and matches nothing.
		/// </summary>
		private bool IsStreamFile(string FileName) {
			bool B = false;
			string Ext = System.IO.Path.GetExtension(FileName);
			foreach (string StreamExt in _StreamExts) {
				if (string.Compare(Ext, "." + StreamExt, true) == 0) {
					B = true;
					break;
				}
			}
			return B;
		}

		/// <summary>
		/// B becomes true as soon as the root item exists, even when no media files are found. Only
		/// a null or empty item list leads to Failed.
		/// </summary>
		private bool SyncAdd(WMAsyncTask Task, object Data) {
			bool B = false;
			object o = _SyncRoot;
			lock (o) {
				_Playlist.ListClear();
				_SyncState = ZALRELIN.Device.SyncStateType.Syncing;
				if (_Parent.VirtualFileSystem.Item != null) {
					if (_Parent.VirtualFileSystem.Item.Count > 0) {
						WUV.VirtualItem VF_Root = ParentDevice.VirtualFileSystem.Item[0];
						// These two categories are added first, so they exist even when empty.
						// Clearing their change flags keeps a fresh sync from reporting them as
						// edits.
						PhoneCategory DMCat = _Playlist.Add(VF_Root.FullName + "/Media Files/Pictures", WMD.PlaylistType.Pictures) as PhoneCategory;
						DMCat.ClearChangedFlag();
						PhoneCategory VideoCat = _Playlist.Add(VF_Root.FullName + "/Media Files/Video", WMD.PlaylistType.Video) as PhoneCategory;
						VideoCat.ClearChangedFlag();
						System.Diagnostics.Trace.WriteLine("BeginSyncAdd");
						B = true;
						List<WUV.VirtualItem> Items = _Parent.VirtualFileSystem.GetAll();
						foreach (WUV.VirtualItem Item in Items) {
							if (IsStreamFile(Item.Name)) {
								// Categories are looked up by the parent folder's full name, so
								// any other folder holding media becomes its own Folder category
								// the first time one of its files is seen.
								PhoneCategory Category = _Playlist.Find(Item.ParentFolder.FullName);
								if (Category == null) {
									Category = _Playlist.Add(Item.ParentFolder.FullName, WMD.PlaylistType.Folder) as PhoneCategory;
								}
								WUV.VirtualFile File = Item as WUV.VirtualFile;
								if (File != null) {
									Category.StreamData.Add(File, PhoneMediaDefaults.Category);
								}
								// Accepting changes and clearing the flag after each file records
								// the whole scanned set as unchanged.
								Category.StreamData.AcceptChanges();
								Category.ClearChangedFlag();
							}
						}
						System.Diagnostics.Trace.WriteLine("EndSyncAdd");
					}
				}
				if (B) {
					_SyncState = ZALRELIN.Device.SyncStateType.Synced;
				} else {
					_SyncState = ZALRELIN.Device.SyncStateType.Failed;
				}
				// Incremented on every run that reaches this point, whether the sync succeeded or
				// failed.
				_SyncVersion++;
			} // lock (o)
			return B;
		}

		public WMD.IAsyncTask BeginSync(ZALRELIN.Device.SyncCompletedHandler ResultEvent, object State) {
			WMAsyncTask hSyncTask = new WMAsyncTask(new WMUtils.InvokeWithProgressMethod(SyncAdd), null, ResultEvent, State);
			hSyncTask.Start();
			return hSyncTask;
		}
		public WMD.IAsyncTask BeginVirtualSync(ZALRELIN.Device.SyncCompletedHandler ResultEvent, object State) {
			return null;
		}
		/// <summary>
		/// For the Activesync and Integrated types, a storage that is already synced gets a
		/// completed task with result true instead of a new scan. The Virutal type returns whatever
		/// BeginVirtualSync gives, which is null here.
		/// </summary>
		public WMD.IAsyncTask BeginSync(WMD.TypeOfLongHandFutureUse Type, ZALRELIN.Device.SyncCompletedHandler ResultEvent, object State) {
			switch (Type) {
				case WMD.TypeOfLongHandFutureUse.Activesync:
				case WMD.TypeOfLongHandFutureUse.Integrated:
					if (SyncState == ZALRELIN.Device.SyncStateType.Synced) {
						return new WMCompletedTask(true, ResultEvent, State);
					}
					return BeginSync(ResultEvent, State);
				case WMD.TypeOfLongHandFutureUse.Virutal:
					return BeginVirtualSync(ResultEvent, State);
				default:
					throw new ArgumentOutOfRangeException("Type");
			}
		}
		public WMD.IAsyncTask BeginSend(WMD.TypeOfLongHandFutureUse Type, ZALRELIN.Device.SyncCompletedHandler ResultEvent, object State) {
			return null;
		}

		public ZALRELIN.Device.SyncStateType SyncState {
			get { return _SyncState; }
		}

		public int SyncVersion {
			get { return _SyncVersion; }
		}

		public WMD.SyncDirectionType SyncDirection {
			get { return WMD.SyncDirectionType.Both; }
		}

		public WMD.IAsyncTask BeginSend(ZALRELIN.Device.SyncCompletedHandler ResultEvent, object State) {
			return null;
		}
		public WMD.IAsyncTask BeginSend(ZALRELIN.Device.SyncCompletedHandler ResultEvent, ZALRELIN.Device.SyncItemCompletedHandler SyncItemResultEvent, object State) {
			return null;
		}

		internal DevicePhoneDevice ParentDevice {
			get { return _Parent; }
		}

		public object SyncRoot {
			get { return _SyncRoot; }
		}

		/// <summary>
		/// Recounted from all categories on each read, and the total is written to the trace.
		/// </summary>
		public int ItemCount {
			get {
				int Count = 0;
				foreach (PhoneCategory Category in _Playlist) {
					Count += Category.StreamData.Count;
				}
				Trace.WriteLine(string.Format("Total Item Count: {0}", Count));
				return Count;
			}
		}

		/// <summary>
		/// Counts only the files in the category returned by First, or 0 when that is null.
		/// </summary>
		public int SelectedCount {
			get {
				int Count = 0;
				PhoneCategory Category = _Playlist.First;
				if (Category != null) {
					Count = Category.StreamData.Count;
				}
				return Count;
			}
		}
		public WMD.DataItemCollectionType DataItemType {
			get { return WMD.DataItemCollectionType.MediaStorage; }
		}

		public string[] OverheadFileNames {
			get { return _StreamExts; }
		}
		/// <summary>
		/// Derived from the target device's screen size for JPEG images, through the connection
		/// library's helper.
		/// </summary>
		public WMD.PhotoResolutionCapabilities ImageCapability {
			get {
				return WPLib.HelperFunctions.PhotoResolutionCapabilities(ParentDevice.TargetDevice.ScreenSize, ZALRELIN.Device.MediaType.Image, ZALRELIN.Device.MediaFormatType.Jpeg);
			}
		}
		public WMD.DataItemCollectionAttributeType AttributeType {
			get { return WMD.DataItemCollectionAttributeType.All; }
		}
	}
}
