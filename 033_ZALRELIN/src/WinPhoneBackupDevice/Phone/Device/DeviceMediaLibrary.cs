/*
 * Models the device's playlists as playlist files in its virtual file system, alongside a simple
 * list of numbered titles. Sync calls ListClear and adds one playlist for each playlist-type item
 * the file system returns. It then loads each playlist's entries from its file and clears the
 * change flags. Edits made through the entry collection's interface mark the owning playlist as
 * modified. A later send writes the entry file names back, updating the existing playlist file or
 * creating a new one in the root's "Playlists" folder. Sending the whole collection runs each
 * playlist's send task in turn.
 */
using System;
using System.Collections;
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
	/// A simple list of <see cref="DeviceNamedItem"/>
	/// </summary>
	internal class DeviceNamedItemCollection : WMD.JDI, ICollection, IEnumerable {
		private List<DeviceNamedItem> _Items;

		public DeviceNamedItemCollection() {
			_Items = new List<DeviceNamedItem>();
		}

		/// <summary>
		/// Returns the index the item takes, which is the count before adding; for example, 0 for
		/// the first item.
		/// </summary>
		public int Add(DeviceNamedItem Item) {
			int Index = _Items.Count;
			_Items.Add(Item);
			return Index;
		}
		public void Clear() {
			_Items.Clear();
		}
		public void Remove(WMD.KDI Item) {
			_Items.Remove(Item as DeviceNamedItem);
		}
		public void RemoveAt(int index) {
			_Items.RemoveAt(index);
		}
		public WMD.KDI this[int index] {
			get { return _Items[index]; }
		}
		public void CopyTo(Array array, int index) {
			((ICollection) _Items).CopyTo(array, index);
		}
		public IEnumerator GetEnumerator() {
			return _Items.GetEnumerator();
		}
		public bool Contains(WMD.KDI Item) {
			return _Items.Contains(Item as DeviceNamedItem);
		}
		public int Count {
			get { return _Items.Count; }
		}
		public bool IsSynchronized {
			get { return ((ICollection) _Items).IsSynchronized; }
		}
		public object SyncRoot {
			get { return ((ICollection) _Items).SyncRoot; }
		}
		public WMD.KDI Find(string ID) {
			throw new NotSupportedException();
		}
	}

	/// <summary>
	/// Pairs an integer key with a title. The long key that UBI requires is not supported and
	/// throws.
	/// </summary>
	internal class DeviceNamedItem : WMD.KDI, WMD.FXH, WMD.UBI {
		private int _Key;
		private string _Title;

		public DeviceNamedItem(int Key, string Title) {
			_Key = Key;
			_Title = Title;
		}
		public string Title {
			get { return _Title; }
		}
		public int Key {
			get { return _Key; }
		}
		long WMD.UBI.Key {
			get { throw new NotSupportedException(); }
		}
	}

	/// <summary>
	/// The playlists found on the device
	/// </summary>
	internal class DevicePlaylistCollection : ZALRELIN.Device.DataItemList<DevicePlaylist, WMD.LCI>, 
		WMD.KCI, WMD.EHK, WMD.CHK, WMD.VGK, WMD.BHK, WMD.HWH {
		private DevicePhoneStorageBase _ParentStorage;
		protected ZALRELIN.Device.SyncStateType _SyncState;

		public DevicePlaylistCollection(DevicePhoneStorageBase ParentStorage) {
			_ParentStorage = ParentStorage;
		}

		public DevicePhoneStorageBase ParentStorage {
			get { return _ParentStorage; }
		}

		public ZALRELIN.Device.SyncStateType SyncState {
			get { return _SyncState; }
		}

		public WMD.SyncDirectionType SyncDirection {
			get { return WMD.SyncDirectionType.Both; }
		}

		WMD.LCI WMD.KCI.Find(object ID) {
			return Find(ZALRELIN.ConversionHelpers.ToString(ID));
		}
		/// <summary>
		/// Keys are compared case-insensitively. A playlist made from a title has an empty key
		/// until Save gives it a file, and after that Key returns the file's ID.
		/// </summary>
		public DevicePlaylist Find(string Key) {
			foreach (DevicePlaylist Playlist in this) {
				if (string.Compare(Playlist.Key, Key, true) == 0) {
					return Playlist;
				}
			}
			return null;
		}

		public WMD.DataItemCollectionType DataItemType {
			get { return WMD.DataItemCollectionType.Playlist; }
		}

		/// <summary>
		/// Returns the existing playlist when one already has this title, compared
		/// case-insensitively, so this overload does not create duplicate titles. A new playlist
		/// starts marked as modified, so the next send creates its file.
		/// </summary>
		public WMD.LCI Add(string Title) {
			foreach (DevicePlaylist Playlist in this) {
				if (string.Compare(Playlist.Title, Title, true) == 0) {
					return Playlist;
				}
			}
			DevicePlaylist NewPlaylist = new DevicePlaylist(this, Title);
			Add(NewPlaylist);
			base.AcceptChanges();
			return NewPlaylist;
		}
		/// <summary>
		/// Unlike the title overload, this does no duplicate check and does not accept changes;
		/// Sync accepts them all together later.
		/// </summary>
		public WMD.LCI Add(WUV.VirtualPlaylist Item) {
			DevicePlaylist Playlist = new DevicePlaylist(this, Item);
			Add(Playlist);
			return Playlist;
		}

		public WMD.IAsyncTask BeginSend(ZALRELIN.Device.SyncCompletedHandler ResultEvent, ZALRELIN.Device.SyncItemCompletedHandler SyncItemResultEvent, object State) {
			return BeginSend(ResultEvent, State);
		}
		/// <summary>
		/// Returns the SendAll task without starting it.
		/// </summary>
		public WMD.IAsyncTask BeginSend(ZALRELIN.Device.SyncCompletedHandler ResultEvent, object State) {
			WMAsyncTask hSyncTask = new WMAsyncTask(new WMUtils.InvokeWithProgressMethod(SendAll), null, ResultEvent, State);
			return hSyncTask;
		}

		/// <summary>
		/// Runs each playlist's send task in turn through Run, and returns true whatever those runs
		/// report. Playlists that are not modified have nothing to save.
		/// </summary>
		private bool SendAll(WMAsyncTask Task, object Data) {
			foreach (DevicePlaylist Playlist in this) {
				WMD.IAsyncTask SendTask = Playlist.BeginSend(null, null);
				bool B = SendTask.Run();
			}
			return true;
		}

		/// <summary>
		/// If the file system has no items, no playlists are added and the state still ends as
		/// Synced.
		/// </summary>
		protected bool Sync(WMAsyncTask Task, object Data) {
			base.ListClear();
			_SyncState = ZALRELIN.Device.SyncStateType.Syncing;
			if (_ParentStorage.ParentDevice.VirtualFileSystem.Item != null) {
				if (_ParentStorage.ParentDevice.VirtualFileSystem.Item.Count > 0) {
					List<WUV.VirtualItem> Items = _ParentStorage.ParentDevice.VirtualFileSystem.GetAll();
					foreach (WUV.VirtualItem Item in Items) {
						if (Item != null) {
							if (Item.ItemType == WUV.VirtualItemType.Playlist) {
								Trace.WriteLine(string.Concat("Playlist: ", Item.Name, " Type: ", Item.ItemType));
								// Items of playlist type that are not VirtualPlaylist objects are
								// skipped with a trace message.
								WUV.VirtualPlaylist PlaylistFile = Item as WUV.VirtualPlaylist;
								if (PlaylistFile != null) {
									Add(PlaylistFile);
								} else {
									Trace.WriteLine("Unable to open playlist: " + Item.Name);
								}
							}
						}
					}
				}
			}
			// Entries are read only after every playlist has been added. Clearing each playlist's
			// change flag and then accepting changes records the freshly read data as unchanged.
			lock (this) {
				foreach (DevicePlaylist Playlist in this) {
					Playlist.Load();
					Playlist.ClearChangedFlag();
				}
				base.AcceptChanges();
			}
			_SyncState = ZALRELIN.Device.SyncStateType.Synced;
			return true;
		}

		/// <summary>
		/// Returns the Sync task without starting it.
		/// </summary>
		public WMD.IAsyncTask BeginSync(ZALRELIN.Device.SyncCompletedHandler ResultEvent, object State) {
			WMAsyncTask hSyncTask = new WMAsyncTask(new WMUtils.InvokeWithProgressMethod(Sync), null, ResultEvent, State);
			return hSyncTask;
		}

		#region KCI Members
		bool WMD.KCI.Contains(WMD.LCI item) {
			return base.Contains(item);
		}
		void WMD.KCI.Clear() {
			base.Clear();
		}
		bool WMD.KCI.Remove(WMD.LCI item) {
			return base.Remove(item);
		}
		void WMD.KCI.RemoveAt(int index) {
			base.RemoveAt(index);
		}
		WMD.LCI WMD.KCI.this[int index] {
			get { return base[index]; }
		}
		#endregion

		int WMD.VGK.SyncVersion {
			get { return base.SyncVersion; }
		}
	}

	/// <summary>
	/// A single playlist, stored as a playlist file on the device
	/// </summary>
	internal class DevicePlaylist : ZALRELIN.Device.DataItemObject<DevicePlaylist.DevicePlaylistData>, 
		WMD.LCI, WMD.AYH, WMD.GXH, WMD.FXH, WMD.HXH, WMD.VBI, WMD.FWH, WMD.GHK {
		private DevicePlaylistEntryCollection _Entries;
		private WUV.VirtualPlaylist _PlaylistFile;
		private DevicePlaylistCollection _Owner;
		/// <summary>
		/// This is separate from the base change flag. MarkModified and the title constructor set
		/// it, and it alone decides whether InnerSend saves.
		/// </summary>
		private bool _IsModified;

		public DevicePlaylist(DevicePlaylistCollection Owner) {
			_Owner = Owner;
			_Entries = new DevicePlaylistEntryCollection(this);
		}
		public DevicePlaylist(DevicePlaylistCollection Owner, WUV.VirtualPlaylist PlaylistFile) {
			_Owner = Owner;
			_Entries = new DevicePlaylistEntryCollection(this);
			_PlaylistFile = PlaylistFile;
			DD.Key = _PlaylistFile.ID;
			DD.Title = _PlaylistFile.Name;
		}
		/// <summary>
		/// A playlist made from a title has no file and an empty stored key. It starts modified so
		/// that its first send creates the file.
		/// </summary>
		public DevicePlaylist(DevicePlaylistCollection Owner, string Title) {
			_Owner = Owner;
			_Entries = new DevicePlaylistEntryCollection(this);
			_PlaylistFile = null;
			DD.Key = string.Empty;
			DD.Title = Title;
			_IsModified = true;
		}

		/// <summary>
		/// Appends one entry per file name read from the playlist file, each with a new random key;
		/// existing entries are not cleared first. It needs _PlaylistFile, which is set by the
		/// VirtualPlaylist constructor or by Save.
		/// </summary>
		public void Load() {
			List<string> Files = _PlaylistFile.ReadEntries();
			foreach (string File in Files) {
				DevicePlaylistEntry Entry = new DevicePlaylistEntry(File);
				// This uses the collection's own Add rather than the interface Add, so loading
				// does not mark the playlist as modified.
				_Entries.Add(Entry);
			}
			ClearChangedFlag();
		}

		object WMD.VBI.Key {
			get { return Key; }
		}
		public WUV.VirtualItem PlaylistFile {
			get { return _PlaylistFile; }
		}
		public string Key {
			get {
				if (_PlaylistFile != null) {
					return _PlaylistFile.ID;
				}
				return DD.Key;
			}
			set { DD.Key = value; }
		}
		public string Title {
			get {
				if (_PlaylistFile != null) {
					return _PlaylistFile.Name;
				}
				return DD.Title;
			}
			set { DD.Title = value; }
		}
		public WMD.PlaylistKind Kind {
			get { return WMD.PlaylistKind.None; }
		}
		public WMD.DisplayStyle UI {
			get { return WMD.DisplayStyle.Default; }
		}
		public WMD.ItemStatus Status {
			get { return WMD.ItemStatus.None; }
		}
		public WMD.PlaylistType Category {
			get { return WMD.PlaylistType.Playlist; }
		}
		WMD.PCI WMD.LCI.Entries {
			get { return _Entries; }
		}
		public DevicePlaylistEntryCollection Entries {
			get { return _Entries; }
		}

		public WMD.IAsyncTask BeginThumbnail(WMD.IStreamTarget Target, Size ImageSize, ZALRELIN.Device.SyncCompletedHandler ResultEvent, object State) {
			throw new NotSupportedException();
		}

		/// <summary>
		/// Builds the list of entry file names in their current order. If there is no file yet, it
		/// creates one named after the stored title in the "Playlists" folder under the first file
		/// system item. Otherwise it rewrites the entries of the existing file.
		/// </summary>
		private void Save() {
			List<string> Files = new List<string>();
			foreach (DevicePlaylistEntry Entry in _Entries) {
				Files.Add(ZALRELIN.ConversionHelpers.ToString(Entry.FileName));
			}
			if (_PlaylistFile == null) {
				WUV.VirtualFileSystem VFS = _Owner.ParentStorage.ParentDevice.VirtualFileSystem;
				WUV.VirtualFile Folder = VFS.GetItemByPath(string.Concat(VFS.Item[0].FullName, "/Playlists"));
				_PlaylistFile = new WUV.VirtualPlaylist(VFS, Folder, DD.Title, string.Empty);
				_PlaylistFile.Create(Files);
			} else {
				_PlaylistFile.Update(Files);
			}
		}

		/// <summary>
		/// Saves only when the playlist is modified. The flag is reset before saving, so a second
		/// send with no new edits writes nothing.
		/// </summary>
		protected virtual bool InnerSend(WMAsyncTask Task, object Data) {
			if (_IsModified) {
				_IsModified = false;
				Save();
				ClearChangedFlag();
			}
			return true;
		}
		private void SendCompleted(object Sender, ZALRELIN.Device.SyncCompletedEventArgs e) {
			if (e.Result == ZALRELIN.Device.TaskResultType.Success) {
				ClearChangedFlag();
			}
		}
		/// <summary>
		/// Returns the task without starting it; SendAll runs it through Run.
		/// </summary>
		public WMD.IAsyncTask BeginSend(ZALRELIN.Device.SyncItemCompletedHandler ItemResultEvent, object State) {
			WPSyncTask SyncTask = new WPSyncTask(new WMUtils.InvokeWithProgressMethod(InnerSend), null, new ZALRELIN.Device.SyncCompletedHandler(SendCompleted), State, ItemResultEvent, this);
			return SyncTask;
		}

		public bool IsReadOnly {
			get { throw new NotSupportedException(); }
		}
		public bool IsSmart {
			get { throw new NotSupportedException(); }
		}
		public bool IsShuffled {
			get { throw new NotSupportedException(); }
		}
		public bool IsRepeated {
			get { throw new NotSupportedException(); }
		}
		public object TS {
			get { throw new NotSupportedException(); }
		}
		public int Rating {
			get { throw new NotSupportedException(); }
		}
		public DateTime CreateDate {
			get { throw new NotSupportedException(); }
		}
		public DateTime Modified {
			get { throw new NotSupportedException(); }
		}
		public byte[] Thumbnail {
			get { throw new NotSupportedException(); }
		}
		public byte[] Artwork {
			get { throw new NotSupportedException(); }
		}
		public bool IsSystem {
			get { return false; }
		}
		public bool IsModified {
			get { return _IsModified; }
		}
		/// <summary>
		/// Called by each add and removal made through the entry collection's interface, and by
		/// RemoveKey.
		/// </summary>
		public void MarkModified() {
			_IsModified = true;
		}

		public class DevicePlaylistData : ZALRELIN.Device.DataItemData {
			public string Key;
			public string Title;

			public DevicePlaylistData() {
			}
		}
	}

	/// <summary>
	/// The entries of a <see cref="DevicePlaylist"/>
	/// </summary>
	internal class DevicePlaylistEntryCollection : ZALRELIN.Device.DataItemList<DevicePlaylistEntry, WMD.OCI>, 
		WMD.PCI, WMD.HWH {
		private DevicePlaylist _Owner;

		public DevicePlaylistEntryCollection(DevicePlaylist Owner) {
			_Owner = Owner;
		}

		/// <summary>
		/// Wraps the string form of Item in a new entry with a random key and marks the owning
		/// playlist as modified.
		/// </summary>
		WMD.OCI WMD.PCI.Add(object Item) {
			DevicePlaylistEntry Entry = new DevicePlaylistEntry(ZALRELIN.ConversionHelpers.ToString(Item));
			base.Add(Entry);
			if (!_Owner.IsModified) {
				_Owner.MarkModified();
			}
			return Entry;
		}
		/// <summary>
		/// Keys are boxed ints, so only an int argument with the same value matches. Example: an
		/// entry with key 42 is found by Find(42) but not by Find(42L) or Find("42").
		/// </summary>
		public WMD.OCI Find(object Key) {
			foreach (DevicePlaylistEntry Entry in this) {
				if (Entry.Key.Equals(Key)) {
					return Entry;
				}
			}
			return null;
		}
		/// <summary>
		/// Searches from the end and removes only the last match. Removal marks the owning
		/// playlist modified, so the next send saves it.
		/// </summary>
		public bool RemoveKey(object Key) {
			for (int Index = base.Count - 1; Index >= 0; Index--) {
				WMD.OCI Item = base[Index];
				// Matching works as in Find: the argument must be an int with the same value.
				if (((WMD.VBI) Item).Key.Equals(Key)) {
					base.RemoveAt(Index);
					_Owner.MarkModified();
					return true;
				}
			}
			return false;
		}

		#region PCI Members
		bool WMD.PCI.Contains(WMD.OCI item) {
			return base.Contains(item);
		}
		/// <summary>
		/// Clearing marks the playlist as modified, so the next send rewrites its file with no
		/// entries.
		/// </summary>
		void WMD.PCI.Clear() {
			base.Clear();
			_Owner.MarkModified();
		}
		bool WMD.PCI.Remove(WMD.OCI item) {
			if (!base.Remove(item)) {
				return false;
			}
			_Owner.MarkModified();
			return true;
		}
		void WMD.PCI.RemoveAt(int index) {
			base.RemoveAt(index);
			_Owner.MarkModified();
		}
		WMD.OCI WMD.PCI.this[int index] {
			get { return base[index]; }
		}
		#endregion
	}

	internal class DevicePlaylistEntry : ZALRELIN.Device.DataItemObject<DevicePlaylistEntry.DevicePlaylistEntryData>, 
		WMD.OCI, WMD.VBI, WMD.FWH, WMD.GHK {
		private WMD.MXH _StreamItem;

		/// <summary>
		/// The key comes from a Random seeded with a new GUID's hash, which gives a non-negative
		/// int below int.MaxValue. Two entries can draw the same key.
		/// </summary>
		public DevicePlaylistEntry(string FileName) {
			DD.FileName = FileName;
			DD.Key = new Random(Guid.NewGuid().GetHashCode()).Next();
		}

		public object FileName {
			get { return DD.FileName; }
		}
		public int Position {
			get { return DD.Position; }
			set { DD.Position = value; }
		}
		public bool Checked { get; set; }

		object WMD.VBI.Key {
			get { return DD.Key; }
		}
		public int Key {
			get { return DD.Key; }
			set { DD.Key = value; }
		}
		public WMD.MXH StreamItem {
			get { return _StreamItem; }
			set { _StreamItem = value; }
		}

		public WMD.IAsyncTask BeginSend(ZALRELIN.Device.SyncItemCompletedHandler ItemResultEvent, object State) {
			throw new NotSupportedException();
		}

		public class DevicePlaylistEntryData : ZALRELIN.Device.DataItemData {
			public int Key;
			public int Position;
			public string FileName;

			public DevicePlaylistEntryData() {
			}
		}
	}
}
