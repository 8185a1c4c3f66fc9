/*
 * Reads a backup file on disk and serves it through the same interfaces a connected device uses.
 * BackupFileInfo wraps the file and builds a BlackBerryDevice over its full path only when PS is
 * first read. The device creates a BackupConnection at once, and creates each module the first
 * time it is read. All modules share one SMC store, built from the file path, and read typed
 * record arrays from it through PHB. The call log and photo loaders turn those records into list
 * items, converting stored times and grouping photo files by directory. XMC and WMC read an
 * embedded resource once, optionally decrypt and inflate it, and hand out length-prefixed UTF-16
 * strings from the resulting byte table.
 */
using System;
using System.Text;
using System.IO;
using System.Collections.Generic;

using ZALRELIN.Device;
using ZALRELIN.Device.BlackBerry;
using ZALRELIN.Device.BlackBerry.Serialization;
using ZALRELIN.Utilities;
using ZALRELIN.Device.Tasks;

namespace A
{
	/// <summary>
	/// Presents one backup file through the file-info interfaces; the device object over it is
	/// built only when PS is first read and torn down by GF.
	/// </summary>
	public class BackupFileInfo : HNK, IBBBackupFileInfo, XVH, LJL, OJL, JJL, KJL, MJL
	{
		/// <summary>
		/// Null until PS is first read; GF replaces it with ZMC.I after shutting the device down.
		/// </summary>
		private BlackBerryDevice backup;

		public BackupFileInfo(string fileName) : base(fileName)
		{
		}

		public string OS
		{
			get
			{
				return (((BNK)this).I.FullName);
			}
		}

		/// <summary>
		/// Shuts down the device only if PS created one. WC calls the store's OHB through RC, so it
		/// runs before Dispose while the device is still usable. base.GF runs in every case, even
		/// when no device was ever made.
		/// </summary>
		public void GF()
		{
			if (this.backup != null)
			{
				this.backup.WC();
				this.backup.Dispose();
				this.backup = ZMC.I;
			}
			base.GF();
		}

		/// <summary>
		/// On the first read this creates the device, passing the file's FullName as the backup
		/// path; later reads return that same instance.
		/// </summary>
		public CBI PS
		{
			get 
			{
				if (this.backup == null)
				{
					this.backup = new BlackBerryDevice(((BNK)this).I.FullName);
				}
				return this.backup;
			}
		}

		/// <summary>
		/// Does not bring the device into existence: it returns false until PS has been read, then
		/// forwards the store's QS, and reading RC builds the store if needed.
		/// </summary>
		public bool QS
		{
			get 
			{
				if (this.backup != null)
				{
					return this.backup.RC.QS;
				}
				return false;
			}
		}

		/// <summary>
		/// This Proberty returns the size of the respective file in bytes.
		/// </summary>
		public long PackageSize
		{
			get
			{
				return (((BNK)this).I.Length);
			}
		}

		/// <summary>
		/// IsBB10Packet, BlackBerryId, DevicePin and Decompressed return fixed answers; nothing is
		/// read from the file for them.
		/// </summary>
		public bool IsBB10Packet
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// This Proberty returns the BlackberryId in a associated file.
		/// </summary>
		public string BlackBerryId
		{
			get 
			{
				return string.Empty;
			} 
		}

		/// <summary>
		/// This Proberty returns the BlackBerry DevicePin in a associated file.
		/// </summary>
		public string DevicePin
		{
			get
			{
				return string.Empty;
			}
		}

		public bool Decompressed
		{
			get
			{
				return true;
			}
		}
	}

	/// <summary>
	/// Minimal file-info object that BackupConnection hands to its base; every string passed to the
	/// base constructor except the path is empty and the flag is false, so only the path carries
	/// information.
	/// </summary>
	internal class BackupBaseInfo : DNB, PWH, System.IDisposable
	{
		/// <summary>
		/// Default BackupBaseInfo construtor
		/// </summary>
		public BackupBaseInfo(string path) : base(path, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, TUD.I, string.Empty, string.Empty, false)
		{
		}

		#region DNB Overrides

		protected override void RS(bool disposing)
		{
			base.RS(disposing);
		}

		#endregion

		#region IVirtualFile Members

		/// <summary>
		/// The path is read-only here: assigning it throws NotSupportedException.
		/// </summary>
		public string LB
		{
			get { return base.TB; }
			set { throw new NotSupportedException(); }
		}

		/// <summary>
		/// Timestamps are read from disk on every access, using the path from LB; for a missing
		/// file File.GetCreationTime and GetLastWriteTime return a fixed default time instead of
		/// throwing.
		/// </summary>
		public DateTime RB
		{
			get { return File.GetCreationTime(this.LB); }
		}

		public DateTime SB
		{
			get { return File.GetLastWriteTime(this.LB); }
		}

		#endregion

		/// <summary>
		/// GF is not supported on this object and always throws.
		/// </summary>
		public void GF()
		{
			throw new NotSupportedException ();
		}		
	}

	/// <summary>
	/// Connection over a backup file path; opening succeeds by asking the owner device's SC module,
	/// and the reported state depends only on whether the file exists.
	/// </summary>
	internal class BackupConnection : ZNB
	{
		private BlackBerryDevice owner;
		private string filePath;

		public BackupConnection(BlackBerryDevice owner,string filePath) : base(new BackupBaseInfo(filePath), XVD.I)
		{
			this.owner = owner;
			this.filePath = filePath;
		}

		/// <summary>
		/// The command, handle and mode are ignored; success is whatever task.UE returns for the
		/// owner's SC.NHB task, and FD is set to YVD.I only on success.
		/// </summary>
		protected override bool MB(KGK task, BWD command, IntPtr handle, MWD mode)
		{
			bool result = task.UE(this.owner.SC.NHB(null, ANC.I));
			if (result)
			{
				this.FD = YVD.I;
			}
			return result;
		}

		/// <summary>
		/// Checked on every call, so deleting the file changes the answer; an empty path counts as
		/// missing and gives CWD.I.
		/// </summary>
		public override CWD BB()
		{
			if (this.FileExists)
				return CWD.B;
			else
				return CWD.I;
		}

		protected override bool DB(KGK task, AWD command, MWD mode)
		{
			return FileExists;
		}

		public string GE
		{
			get { return filePath; }
		}

		/// <summary>
		/// The IsNullOrEmpty guard runs first so File.Exists never sees an empty path; File.Exists
		/// also returns false for an inaccessible path rather than throwing.
		/// </summary>
		internal bool FileExists
		{
			get { return !string.IsNullOrEmpty(filePath) && File.Exists(filePath); }
		}
	}
	
	/// <summary>
	/// Device over one backup file: the connection is made in the constructor, and each module is
	/// created on first read and cached in a field, so repeated reads return the same object.
	/// Modules receive this device as owner and reach the file through RC.
	/// </summary>
	internal class BlackBerryDevice : CBI, System.IDisposable
	{
		/// <summary>
		/// The module fields below stay null until their property is first read.
		/// </summary>
		private BackupConnection file;
		private SMC store;
		private CalllogManager callLogs;
		private ALC ecProvider;
		private SMSManager kbProvider;
		private PhotoManager pictures;
		private DeviceInfo scProvider;
		private UMC ccProvider;

		public BlackBerryDevice(string fileName)
		{
			this.file = new BackupConnection(this, fileName);
		}

		/// <summary>
		/// ReleaseResources does no work for either value of disposing, so Dispose releases neither
		/// the connection nor the cached modules; SuppressFinalize follows the standard dispose
		/// pattern.
		/// </summary>
		public void Dispose()
		{
			this.ReleaseResources(true);
			GC.SuppressFinalize(this);
		}

		private void ReleaseResources(bool disposing)
		{
			if (disposing)
			{
			}
		}

		/// <summary>
		/// Runs the connection's VB with command BWD.E and a zero handle through the CNB view, and
		/// reports the task's BE result.
		/// </summary>
		public bool VC()
		{
			IDeviceTask result = ((CNB)this.file).VB(BWD.E, IntPtr.Zero, MWD.I, null, ANC.I);
			return result.BE();
		}

		/// <summary>
		/// Reading RC here creates the store if it did not exist, so OHB always runs on a live
		/// store; the result is true whatever OHB does.
		/// </summary>
		public bool WC()
		{
			this.RC.OHB();
			return true;
		}

		public System.Drawing.Bitmap Z()
		{
			return null;
		}

		/// <summary>
		/// The explicit CBI.FC below returns this same connection typed as QVD.
		/// </summary>
		public BackupConnection FC
		{
			get
			{
				return this.file;
			}
		}

		QVD CBI.FC
		{
			get
			{
				return this.file;
			}
		}

		/// <summary>
		/// Built on first use from this device and the connection's file path; every PHB record
		/// read by the modules goes through this one instance.
		/// </summary>
		internal SMC RC
		{
			get
			{
				if (this.store == null)
				{
					this.store = new SMC(this, this.file.GE);
				}
				return this.store;
			}
		}

		/// <summary>
		/// Modules this device does not provide either return null (IB, PB, ZB, MB, AC, NB) or
		/// throw (OB, GB, and RB through XB), so callers must check before use.
		/// </summary>
		public FYH IB
		{
			get
			{
				return null;
			}
		}

		public MYH PB
		{
			get
			{
				return null;
			}
		}

		public ICallLogModule QB
		{
			get
			{
				if (this.callLogs == null)
				{
					this.callLogs = new CalllogManager(this);
				}
				return this.callLogs;
			}
		}

		public IBI DB
		{
			get
			{
				return (IBI) 112;
			}
		}

		public FZH EC
		{
			get
			{
				if (this.ecProvider == null)
				{
					this.ecProvider = new ALC(this);
				}
				return this.ecProvider;
			}
		}

		public EWH ZB
		{
			get
			{
				return null;
			}
		}

		/// <summary>
		/// Forwards to the public SC so both views share one DeviceInfo instance.
		/// </summary>
		OWH CBI.SC
		{
			get
			{
				return this.SC;
			}
		}

		public DeviceInfo SC
		{
			get
			{
				if (this.scProvider == null)
				{
					this.scProvider = new DeviceInfo(this);
				}
				return this.scProvider;
			}
		}

		/// <summary>
		/// Returns the store field directly and does not create it, unlike the internal RC property
		/// above.
		/// </summary>
		RAI CBI.RC
		{
			get
			{
				return this.store;
			}
		}

		public bool I
		{
			get
			{
				return true;
			}
		}

		public UXH OB
		{
			get
			{
				throw new NotImplementedException();
			}
		}

		public IMediaModule MB
		{
			get
			{
				return null;
			}
		}

		public LDI LB
		{
			get
			{
				if (this.pictures == null)
				{
					this.pictures = new PhotoManager(this);
				}
				return this.pictures;
			}
		}

		public WDI KB
		{
			get
			{
				if (this.kbProvider == null)
				{
					this.kbProvider = new SMSManager(this);
				}
				return this.kbProvider;
			}
		}

		public PEI AC
		{
			get
			{
				return null;
			}
		}

		public VEI CC
		{
			get
			{
				if (this.ccProvider == null)
				{
					this.ccProvider = new UMC(this);
				}
				return this.ccProvider;
			}
		}

		public ADI NB
		{
			get
			{
				return null;
			}
		}

		public TDI GB
		{
			get
			{
                throw new NotImplementedException();
			}
		}

		public WCI RB
		{
			get
			{
				throw new NotSupportedException();
			}
		}

		public YVH SB
		{
			get
			{
				throw new NotSupportedException();
			}
		}

		public INotesModule TB
		{
			get
			{
				throw new NotSupportedException();
			}
		}

		public YEI UB
		{
			get
			{
				throw new NotSupportedException();
			}
		}

		public CFI VB
		{
			get
			{
				throw new NotSupportedException();
			}
		}

		public QCI WB
		{
			get
			{
				throw new NotSupportedException();
			}
		}

		public SVH XB
		{
			get
			{
				throw new NotSupportedException();
			}
		}
	}

	/// <summary>
	/// Call log module; XB builds a task whose body is Load, which resets the list and calls
	/// ZJC.NHB.
	/// </summary>
	internal class CalllogManager : ICallLogModule, IDeviceModule
	{
		private BlackBerryDevice owner;
		private ZJC callLogs;

		public CalllogManager(BlackBerryDevice owner)
		{
			this.owner = owner;
			this.callLogs = new ZJC(this);
		}

		/// <summary>
		/// Wraps Load in a new ITK together with the completion handler and state, and returns that
		/// task.
		/// </summary>
		public IDeviceTask XB(SyncCompletedHandler completed, object state)
		{
			ITK task = new ITK(Load, null, completed, state);
			return task;
		}

		/// <summary>
		/// The list is cleared and SyncState set to ZGK.C before NHB runs; the result is true
		/// regardless of what NHB does.
		/// </summary>
		private bool Load(ITK task, object state)
		{
			this.callLogs.ListClear();
			this.callLogs.SyncState = ZGK.C;
			this.callLogs.NHB();
			return true;
		}

		public IDeviceTask YB(OBI options, SyncCompletedHandler completed, object state)
		{
			throw new NotImplementedException();
		}

		public BlackBerryDevice PS
		{
			get
			{
				return this.owner;
			}
		}

		public ZYH GE
		{
			get
			{
				return this.callLogs;
			}
		}

		public IDeviceTask HE(SyncCompletedHandler completed)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Subscriptions to IE are accepted and dropped, so no handler is ever called.
		/// </summary>
		public event CZH IE
		{
			add { }
			remove{ }
		}

		public YYH IC
		{
			get { return YYH.I; }
		}
	}

	/// <summary>
	/// Call log list loaded from the store's CalllogRecord entries; lastId tracks the largest id
	/// seen so that new entries get ids that do not clash with loaded ones.
	/// </summary>
	internal class ZJC : OUB<AKC, AZH>, ZYH, System.Collections.ICollection, System.Collections.IEnumerable, ILoadable, IEditable, ISyncVersioned, ICommittable, HWH
	{
		private const string CallLogFileName = "Calllogs.list";
		private CalllogManager folder;
		private int lastId;

		public ZJC(CalllogManager folder)
		{
			this.folder = folder;
		}

		/// <summary>
		/// Each record is wrapped in an AKC, added, then AU is called on it, and lastId is raised
		/// to the largest id. A null array leaves an empty list and still returns true. lastId is
		/// never lowered, so it only grows across reloads.
		/// </summary>
		protected override bool XQ(ITK task, object state)
		{
			base.ListClear();
			CalllogRecord[] records = this.folder.PS.RC.PHB<CalllogRecord>();
			if (records != null)
			{
				foreach (CalllogRecord record in records)
				{
					AKC item = new AKC(this.folder, record);
					base.ListAdd(item);
					item.AU();
					if (item.TB > this.lastId)
						this.lastId = item.TB;
				}
			}
			return true;
		}

		/// <summary>
		/// Creates and adds a new call. Example: after loading records with ids 3 and 7, lastId is
		/// 7, so the first new call gets id 8 and the next gets 9.
		/// </summary>
		public AZH I(string number, DateTime time, TimeSpan duration, CallKind callType)
		{
			AKC item = new AKC(this.folder, number, time, duration, callType);
			// New ids continue from a counter that starts at 0 for each instance and is raised past
			// the loaded records, which keep the ids stored in the backup.
			item.TB = (this.lastId = this.lastId + 1);
			Add(item);
			return item;
		}

		/// <summary>
		/// Linear scan that returns the first item whose id matches, or null when none does.
		/// </summary>
		public AZH OD(int id)
		{
			AZH found = null;
			foreach (AZH item in ((IEnumerable<AZH>)this))
			{
				if (((IWritableIntIdentifiable)item).TB == id)
				{
					found = item;
					break;
				}
			}
			return found;
		}

		public IDeviceTask AB(SyncCompletedHandler completed, SyncItemCompletedHandler itemCompleted, object state)
		{
			throw new NotImplementedException();
		}

		public DHK BB
		{
			get { return DHK.I; }
		}

		public IDeviceTask AB(SyncCompletedHandler completed, object state)
		{
			throw new NotImplementedException();
		}

		#region ZYH Members

		/// <summary>
		/// The explicit ZYH members forward to the base list's Contains, Clear, Remove, RemoveAt
		/// and indexer.
		/// </summary>
		bool ZYH.QN(AZH item)
		{
			return Contains(item);
		}

		void ZYH.Clear()
		{
			Clear();
		}

		bool ZYH.RN(AZH item)
		{
			return Remove(item);
		}

		void ZYH.RemoveAt(int index)
		{
			RemoveAt(index);
		}

		AZH ZYH.this[int index]
		{
			get { return base[index]; }
		}

		#endregion
	}

	/// <summary>
	/// Wraps one CalllogRecord; times are stored in UTC and read back in local time through RJC,
	/// and the duration is stored as a count of seconds.
	/// </summary>
	internal class AKC : DeviceObject<CalllogRecord>, AZH, IDeviceItem, IWritableIntIdentifiable, ISyncItem
	{
		private CalllogManager folder;

		public AKC(CalllogManager folder, CalllogRecord record)
		{
			this.folder = folder;
			this.BT = record;
		}

        /// <summary>
        /// For calls created here Read is set true, and ContactId and ContactName are not set.
        /// </summary>
        public AKC(CalllogManager folder, string number, DateTime time, TimeSpan duration, CallKind callType)
		{
			this.folder = folder;
            this.BT.Number = number;
			this.BT.Time = RJC.I(time);
			// Stored as TotalSeconds, so a duration of one minute thirty becomes 90 and 1.5
			// seconds stays 1.5; PM rebuilds it with TimeSpan.FromSeconds.
			this.BT.Duration = duration.TotalSeconds;
			this.BT.CallType = callType;
			this.BT.Read = true;
		}

		public string JP
		{
			get
			{
				return this.BT.Number;
			}
		}

		public DateTime OP
		{
			get
			{
				return RJC.Z(this.BT.Time);
			}
		}

		public TimeSpan PM
		{
			get
			{
                return TimeSpan.FromSeconds(this.BT.Duration);
			}
		}

		public CallKind WT
		{
			get
			{
                return this.BT.CallType;
			}
		}

		public int RP
		{
			get
			{
                return this.BT.ContactId;
			}
		}

		public string JE
		{
			get
			{
                return this.BT.ContactName;
			}
		}

		/// <summary>
		/// XT is always empty.
		/// </summary>
		public string XT
		{
			get
			{
				return string.Empty;
			}
		}

		/// <summary>
		/// The record's Id; ZJC.I uses this setter to assign new ids.
		/// </summary>
		public int TB
		{
			get
            {
                return this.BT.Id;
			}
			set
			{
                this.BT.Id = (int)value;
			}
		}

		public bool UP
		{
			get
			{
                return this.BT.Read;
			}
			set
			{
                this.BT.Read = value;
			}
        }

		IDeviceTask ISyncItem.AB(SyncItemCompletedHandler itemCompleted, object state)
		{
			return AB(itemCompleted, state);
		}
	}

	/// <summary>
	/// Photo module built from FileRecord entries. LoadPictures keeps records that have a local
	/// path and a listed picture extension, groups them by device directory into albums, and
	/// numbers photos across all albums. Favorites are a separate list that loads empty.
	/// </summary>
	internal class PhotoManager : QUB, LDI, IDeviceModule, ILoadable, IEditable, ISyncVersioned, ICommittable, TXH, IFormatSupport
	{
		/// <summary>
		/// Returned by GC; its first entry is a placeholder, and the other eight match the instance
		/// list used for filtering.
		/// </summary>
		private static string[] supportedExtensions;
		private BlackBerryDevice owner;
		private PhotoFolderList albums;
		private FavoriteFolders folders;
		/// <summary>
		/// Lower-case extensions without dots, compared against each record's local-path extension
		/// in LoadPictures.
		/// </summary>
		private List<string> photoExtensions;

		public PhotoManager(BlackBerryDevice owner)
		{
			this.photoExtensions = new List<string>();
			this.photoExtensions.Add("jpg");
			this.photoExtensions.Add("jpeg");
			this.photoExtensions.Add("jpe");
			this.photoExtensions.Add("gif");
			this.photoExtensions.Add("png");
			this.photoExtensions.Add("bmp");
			this.photoExtensions.Add("tif");
			this.photoExtensions.Add("tiff");
			this.owner = owner;
			this.albums = new PhotoFolderList(this);
			this.folders = new FavoriteFolders(this);
		}

		static PhotoManager()
		{
			PhotoManager.supportedExtensions = new string[9] { "Shouldnotbeused", "jpg",
									"jpeg",             
									"jpe","gif","png", "bmp","tif","tiff"
								  };
		}

		public PhotoFolderList MW
		{
			get
			{
				return this.albums;
			}
		}

		RDI LDI.MW
		{
			get
			{
				return MW;
			}
		}

		IFavoriteAlbumCollection TXH.TN
		{
			get
			{
				return this.folders;
			}
		}

		public FavoriteFolders Folders
		{
			get
			{
				return this.folders;
			}
		}

		/// <summary>
		/// Sums photo counts over every album, casting each entry to PhotoFolder; an entry of any
		/// other type throws InvalidCastException.
		/// </summary>
		public int VN
		{
			get
			{
				int count = 0;
				foreach (QDI entry in this.albums)
				{
					PhotoFolder album = (PhotoFolder)entry;
					count += album.HBB.Count;
				}
				return count;
			}
		}

		/// <summary>
		/// Count for the single album given by albums.NHB, or 0 when that album is null.
		/// </summary>
		public int NHB
		{
			get
			{
				int count = 0;
				PhotoFolder album = albums.NHB;
				if (album != null)
					count = album.HBB.Count;
				return count;
			}
		}

		public IDeviceTask AB(SyncCompletedHandler completed, SyncItemCompletedHandler itemCompleted, object state)
		{
			throw new NotSupportedException();
		}

		public DHK BB
		{
			get { return DHK.I; }
		}

		public IDeviceTask AB(SyncCompletedHandler completed, object state)
		{
			throw new NotSupportedException();
		}

		public IFavoriteAlbumCollection TN
		{
			get
			{
				return folders;
			}
		}

		public IDeviceTask XB(SyncCompletedHandler completed, object state)
		{
			throw new NotSupportedException();
		}

		public IDeviceTask YB(OBI options, SyncCompletedHandler completed, object state)
		{
			throw new NotImplementedException();

		}

		public string[] GC
		{
			get
			{
				return PhotoManager.supportedExtensions;
			}
		}

		public IEncodeParameters HC
		{
			get
			{
				return null;
			}
		}

		public BlackBerryDevice PS
		{
			get
			{
				return this.owner;
			}
		}

		public WXH IC
		{
			get { return (WXH)7; }
		}

		protected override bool XQ(ITK task, object state)
		{
			return LoadPictures();
		}

		/// <summary>
		/// The state is ZGK.B while loading and ZGK.C at the end, even when the store returns null.
		/// An exception from disk access leaves it at B.
		/// </summary>
		protected bool LoadPictures()
		{
			this.albums.ListClear();
			base.I = ZGK.B;
			FileRecord[] records = this.PS.RC.PHB<FileRecord>();
			Dictionary<string, List<FileRecord>> directories = new Dictionary<string, List<FileRecord>>();
			if (records != null)
			{
				foreach(FileRecord record in records)
				{
					string extension;
					string extensionName;
					
					// The photofile which dont have proper header information are coming back. so to avoid this first we check whether 
					// the LocalPath is Null or not
					if (String.IsNullOrEmpty(record.LocalPath))
					{
						continue;
					}
					
					// A path without an extension yields an empty name and is skipped; ".JPG"
					// trims to "JPG".
					extension = Path.GetExtension(record.LocalPath);
					extensionName = extension.Trim('.');
					// The match ignores case, so "JPG" is found in the lower-case list.
					if (!string.IsNullOrEmpty(extensionName) && this.photoExtensions.Contains(extensionName.ToLowerInvariant()))
					{
						// Grouping uses the device path (record.Path), not the local copy, so
						// album names follow device folders; "a/Camera/x.jpg" and "a/Camera/y.png"
						// share the key "a/Camera".
						string directory = Path.GetDirectoryName(record.Path);
						if (!directories.ContainsKey(directory))
						{
							directories.Add(directory, new List<FileRecord>() { record });
						}
						else
						{
							directories[directory].Add(record);
						}
					}

				}

				if (directories.Count > 0)
				{
					// photoId is shared by all albums in one load: ids run 1, 2, 3 and on across
					// albums in dictionary enumeration order, and restart at 1 on every load.
					int photoId = 0;
					foreach (KeyValuePair<string, List<FileRecord>> entry in directories)
					{
						EYH category = (EYH)0;
						string folderName = Path.GetFileName(entry.Key);
						// Only a folder named camera, in any letter case, gets category 2; every
						// other folder gets 0. ToLower uses the current culture.
						if (folderName.ToLower() == "camera")
						{
							category = (EYH)2;
						}
						PhotoFolder album = this.albums.I(entry.Key, category);
						foreach (FileRecord photoRecord in entry.Value)
						{
							// The name, creation time and size come from the local copy, not from
							// the record; FileInfo.Length throws FileNotFoundException if that
							// file is gone, which ends the load.
							FileInfo info = new FileInfo(photoRecord.LocalPath);
							BackupPhotoInfo photo = new BackupPhotoInfo(++photoId, Path.GetFileNameWithoutExtension(info.Name), photoRecord.LocalPath, info.CreationTime, PhotoType.Photo, info.Length);
							Photo item = new Photo(photo, album);
							album.HBB.Add(item);
						}
						// AcceptChanges runs once per album, after all its photos are added, and
						// AU runs after it.
						album.HBB.AcceptChanges();
						album.AU();
					}
				}
			}
			base.I = ZGK.C;
			return true;
		}
	}

	internal class FavoriteFolders : OUB<Favorite, IFavoriteAlbum>, IFavoriteAlbumCollection, System.Collections.ICollection, System.Collections.IEnumerable, ILoadable, IEditable, ISyncVersioned, ICommittable, HWH
	{
		internal PhotoManager owner;

		public FavoriteFolders(PhotoManager owner)
		{
			this.owner = owner;
		}

		/// <summary>
		/// Both sync overloads return null rather than a task.
		/// </summary>
		public IDeviceTask AB(SyncCompletedHandler completed, object state)
		{
			return null;
		}

		public IDeviceTask AB(SyncCompletedHandler completed, SyncItemCompletedHandler itemCompleted, object state)
		{
			return null;
		}

		/// <summary>
		/// The id must box an int, or the cast throws InvalidCastException; it becomes the new
		/// album's reference id (PU).
		/// </summary>
		public IFavoriteAlbum I(object id, string title)
		{
			Favorite folder = new Favorite(this, (int)id, title);
			base.Add(folder);
			return folder;
		}

		/// <summary>
		/// The id may box an int or a long; it is converted to a long.
		/// </summary>
		IFavoriteAlbum IFavoriteAlbumCollection.OD(object id)
		{
			return OD(Convert.ToInt64(id));
		}

		public IFavoriteAlbum OD(long id)
		{
			foreach (IFavoriteAlbum item in (IEnumerable<IFavoriteAlbum>)this)
			{
				Favorite folder = (Favorite)item;
				if (folder.TB == id)
					return folder;
			}
			return null;
		}

		public DHK BB
		{
			get { return (DHK)1; }
		}

		/// <summary>
		/// Loading only clears the list; nothing is read from the store.
		/// </summary>
		protected override bool XQ(ITK task, object state)
		{
			base.ListClear();
			return true;
		}

		public IFavoriteAlbum I(object id, GCI kind, string title)
		{
			throw new NotImplementedException();
		}

		#region IFavoriteAlbumCollection Members

		bool IFavoriteAlbumCollection.QN(IFavoriteAlbum item)
		{
			return base.Contains(item);
		}

		void IFavoriteAlbumCollection.Clear()
		{
			Clear();
		}

		bool IFavoriteAlbumCollection.RN(IFavoriteAlbum item)
		{
			return base.Remove(item);
		}

		void IFavoriteAlbumCollection.RemoveAt(int index)
		{
			this.RemoveAt(index);
		}

		IFavoriteAlbum IFavoriteAlbumCollection.this[int index]
		{
			get { return base[index]; }
		}

		#endregion
	}
    internal class XMC
    {
        internal static readonly byte[] strings;

        /// <summary>
        /// Runs once per type: the Base64 text becomes a UTF-8 resource name, the stream is read
        /// from this assembly, and WMC turns it into the byte table. A missing resource gives a
        /// null stream, and the failure surfaces as a TypeInitializationException.
        /// </summary>
        static XMC()
        {
            if (XMC.strings == null)
            {
                String resourceName;
                Byte[] nameBytes;
                Stream resource;

                resourceName = "QmxhY2tCZXJyeUJhY2t1cERldmljZSQ=";
                nameBytes = Convert.FromBase64String(resourceName);
                resourceName = Encoding.UTF8.GetString(nameBytes, 0, nameBytes.Length);
                resource = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName);
                XMC.strings = WMC.I((long)97L, resource);
            }
        }

        public XMC()
        {
        }

        /// <summary>
        /// The prefix size comes from the top bits of the first byte. Top bit clear means a
        /// one-byte length (0 to 127). Bits 10 mean two bytes with the top bit masked off, and bits
        /// 11 mean four bytes with both top bits masked. Example: 0x81 0x02 gives (0x01 &lt;&lt; 8)
        /// | 0x02 = 258.
        /// </summary>
        internal static string I(int offset)
        {
            int length;
            string text;
            length = 0;
            if ((XMC.strings[offset] & 128) == 0)
            {
                length = XMC.strings[offset];
                offset++;
            }
            else if ((XMC.strings[offset] & 64) == 0)
            {
                // -129 is ~0x80 and -193 is ~0xC0, so these masks drop only the marker bits.
                length = ((XMC.strings[offset] & -129) << 8);
                length |= XMC.strings[offset + 1];
                offset = offset + 2;
            }
            else
            {
                length = ((XMC.strings[offset] & -193) << 24);
                length |= (XMC.strings[offset + 1] << 16);
                length |= (XMC.strings[offset + 2] << 8);
                length |= XMC.strings[offset + 3];
                offset = offset + 4;
            }
            // The length counts bytes, not characters, so 6 bytes decode to 3 UTF-16 characters; a
            // zero length returns empty without decoding.
            if (length < 1)
            {
                return String.Empty;
            }
            text = Encoding.Unicode.GetString(XMC.strings, offset, length);
            // Interning makes repeated reads of the same text share one string instance.
            return String.Intern(text);
        }

    }
    internal static class RJC
	{
		/// <summary>
		/// MinValue passes through unchanged in both directions, so an unset time round-trips as
		/// MinValue. Other values become UTC, and ToUniversalTime treats Unspecified kind as local
		/// time.
		/// </summary>
		public static DateTime I(DateTime time)
		{
			DateTime result;
			if (time == DateTime.MinValue)
			{
				result = time;
			}
			else
			{
				result = time.ToUniversalTime();
			}

			return result;
		}

		public static DateTime Z(DateTime time)
		{
			DateTime result;
			if (time == DateTime.MinValue)
			{
				result = time;
			}
			else
			{
				result = time.ToLocalTime();
			}

			return result;
		}

		/// <summary>
		/// Checks the prefixes in order UQ, VQ, DD and returns the first match; null, empty or
		/// unmatched paths give PXH.E. StartsWith with one string argument is case-sensitive and
		/// culture-sensitive.
		/// </summary>
		public static PXH I(VEI folders,string path)
		{
			if (!String.IsNullOrEmpty(path) && path.StartsWith(folders.UQ.CB))
			{
				return PXH.BB;
			}

			if (!String.IsNullOrEmpty(path) && path.StartsWith(folders.VQ.CB))
			{
				return PXH.CB;
			}

			if(!String.IsNullOrEmpty(path) && path.StartsWith(folders.DD.CB))
			{
				return PXH.I;
			}

			return PXH.E;
		}

	}

	internal class Favorite : GTB<Favorite.ItemRecord>, IFavoriteAlbum, AYH, IEditableTitle, IRecordTitle, ECI, IObjectIdentifiable, IDeviceItem, ISyncItem, IThumbnailSource
	{
		private FavoriteFolders owner;
		private FavoriteItems items;
        private QXH state = (QXH)391;

	    #region Favorite Constructors
        /// <summary>
        /// ND runs before the reference id is set and resets state to 0, so albums built from
        /// backup data start with no flags.
        /// </summary>
        public Favorite(FavoriteFolders owner, int referenceId, IBackupAlbumInfo data)
        {
            this.ND(data);
            this.BT.Z = referenceId;
            this.items = new FavoriteItems(this);
            this.owner = owner;
        }

        /// <summary>
        /// Albums created by title keep the initial flags and add flag 8, which NHB later clears.
        /// </summary>
        public Favorite(FavoriteFolders owner, int referenceId, string title)
        {
            this.state |= (QXH)8;

            this.BT = new Favorite.ItemRecord()
            {
                Z = referenceId,
                v = title
            };

            this.items = new FavoriteItems(this);
            this.owner = owner;
        }

        /// <summary>
        /// Copies the id and title from the backup data; the reference id is left as it is.
        /// </summary>
        internal void ND(IBackupAlbumInfo data)
        {
            this.state = 0;
            this.BT.I = data.Id;
            this.BT.v = data.Title;
        }
        #endregion

	    internal void ND(int id)
		{
			this.BT.I = id;
		}

		internal void NHB()
        {
            this.state &= ~(QXH)8;
		}

		/// <summary>
		/// This returns the id of category folder
		/// </summary>
		object IObjectIdentifiable.TB
		{
			get
			{
				return this.BT.I;
			}
		}

		/// <summary>
		/// Both TB views return record field I, while PU returns Z.
		/// </summary>
		public int TB
		{
			get
			{
				return this.BT.I;
			}
		}

		/// <summary>
		/// This returns the reference Id.
		/// </summary>
		object IFavoriteAlbum.PU
		{
			get
			{
				return this.BT.Z;
			}
		}

		/// <summary>
		/// This returns the reference Id.
		/// </summary>
		public int PU
		{
			get
			{
				return this.BT.Z;
			}
		}

		/// <summary>
		/// This returns the name of category or folder
		/// </summary>
		public string Title
		{
			get
			{
				return this.BT.v;
			}
			set
			{
				this.BT.v = value;
			}
		}

		/// <summary>
		/// This returns Category
		/// </summary>
		public EYH Category
		{
			// Category and Kind are constants, independent of the record.
			get
			{
                return (EYH)4;
			}
		}

        /// <summary>
        /// This returns kind.
        /// </summary>
        public BYH Kind
        {
            get
            {
                return (BYH)0;
            }
        }

        /// <summary>
        /// This returns items in collection.
        /// </summary>
        ICI IFavoriteAlbum.HBB
        {
            get
            {
                return this.items;
            }
        }

        /// <summary>
        /// This returns item collection.
        /// </summary>
        public FavoriteItems HBB
        {
            get
            {
                return this.items;
            }
        }

        /// <summary>
        /// This returns DataState.
        /// </summary>
        public QXH OB
        {
            get
            {
                return this.state;
            }
        }

        /// <summary>
        /// This returns the collection which, contain this folder
        /// </summary>
        public FavoriteFolders IAB
        {
            get
            {
                return this.owner;
            }
        }

        #region IFavoriteAlbum Members

        public IDeviceTask AB(SyncItemCompletedHandler itemCompleted, object state)
        {
            throw new NotImplementedException();
        }

        public IDeviceTask HB(IDataTarget options, System.Drawing.Size size, SyncCompletedHandler completed, object state)
        {
            throw new NotImplementedException();
        }

        public IDeviceTask IB(IDataSource options, SyncCompletedHandler completed, object state)
        {
            throw new NotSupportedException();
        }

        public GCI QU
        {
            get
            {
                return GCI.C;
            }
        }

        /// <summary>
        /// RU throws on both get and set.
        /// </summary>
        public object RU
        {
            get
            {
                throw new NotImplementedException();
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Plain field holder whose fields Favorite reads and writes directly.
        /// </summary>
        public class ItemRecord : HTB
		{
			public int I;

			public int Z;

			public string v;
		}

        #endregion
    }

	/// <summary>
	/// Items of one favorite album; each item is created with that album as owner.
	/// </summary>
	internal class FavoriteItems : DataItemList<FavoriteItem, JCI>, ICI, System.Collections.ICollection, System.Collections.IEnumerable
	{
		private Favorite owner;

        internal FavoriteItems(Favorite owner)
        {
            this.owner = owner;
        }

		/// <summary>
		/// Both ids must box ints; any other boxed type throws InvalidCastException.
		/// </summary>
		JCI ICI.I(object id, object referenceId)
		{
			return this.I((int)id, (int)referenceId);
		}

		public JCI I(int id, int referenceId)
		{
			JCI item = new FavoriteItem(this.owner, id, referenceId);
			base.Add(item);
			return item;
		}

		JCI ICI.QL(object key)
		{
			return QL((FavoriteItem.FavoriteItemId)key);
		}

		/// <summary>
		/// Linear scan that compares each item's id, cast to FavoriteItemId, with the key through
		/// FavoriteItemId.I; returns the first match or null.
		/// </summary>
		public JCI QL(FavoriteItem.FavoriteItemId key)
		{
			foreach (JCI item in (IEnumerable<JCI>)this)
			{
				if (FavoriteItem.FavoriteItemId.I((FavoriteItem.FavoriteItemId)((IObjectIdentifiable)item).TB, key))
				{
					return item;
				}
			}
			return null;
		}

		public bool SL(object item)
		{
			throw new NotImplementedException();
		}

		#region ICI Members

		bool ICI.QN(JCI item)
		{
			return base.Contains(item);
		}

		void ICI.Clear()
		{
			Clear();
		}

		bool ICI.RN(JCI item)
		{
			return base.Remove(item);
		}

		void ICI.RemoveAt(int index)
		{
			RemoveAt(index);
		}

		JCI ICI.this[int index]
		{
			get { return base[index]; }
		}

		#endregion
	}

    /// <summary>
    /// Decoder for a stream with a four-byte header whose first byte, bit-inverted, holds flags:
    /// 0x2 means DES-encrypted and 0x8 means deflate-compressed. The static buffers are shared
    /// across calls, which is why I(Stream) takes a lock.
    /// </summary>
    internal class WMC
    {
        private static readonly object syncRoot;
        private static readonly int decryptCapacity;
        private static readonly int inflateCapacity;
        private static readonly MemoryStream decryptBuffer;
        private static readonly MemoryStream inflateBuffer;
        /// <summary>
        /// Never assigned, so it keeps its default 0; both buffers start with zero capacity and
        /// grow as they are written.
        /// </summary>
        private static readonly byte initialCapacity;

        static WMC()
        {
            WMC.decryptBuffer = ZOC.I;
            WMC.inflateBuffer = ZOC.I;
            WMC.decryptCapacity = Int32.MaxValue;
            WMC.inflateCapacity = Int32.MinValue;
            WMC.decryptBuffer = new MemoryStream(WMC.initialCapacity);
            WMC.inflateBuffer = new MemoryStream(WMC.initialCapacity);
            WMC.syncRoot = new object();
        }

        public WMC()
        {
        }

        /// <summary>
        /// Reads the 16 hex digits after "PublicKeyToken=" in the assembly's full name and returns
        /// them as 8 bytes in text order. Digits 0102030405060708 parse to a long whose bytes,
        /// reversed on a little-endian machine, are 01 through 08. A null token returns APC.I, and
        /// any parse error returns null.
        /// </summary>
        private static byte[] GetPublicKeyToken(System.Reflection.Assembly assembly)
        {
            try
            {
                String fullName;
                int index;
                String tokenText;
                long token;
                Byte[] tokenBytes;
                fullName = assembly.FullName;
                index = fullName.IndexOf("PublicKeyToken=");
                if (index < 0)
                {
                    index = fullName.IndexOf("publickeytoken=");
                }
                if (index < 0)
                {
                    return APC.I;
                }
                // 15 is the length of "PublicKeyToken=", so index now points at the first hex
                // digit.
                index = index + 15;
                if ((fullName[index] == 'n') || (fullName[index] == 'N'))
                {
                    return APC.I;
                }
                tokenText = fullName.Substring(index, 16);
                token = Int64.Parse(tokenText, System.Globalization.NumberStyles.HexNumber);
                tokenBytes = BitConverter.GetBytes(token);
                Array.Reverse(tokenBytes);
                return tokenBytes;
            }
            catch
            {
            }
            return null;
        }

        internal static byte[] I(Stream input)
        {
            byte[] result;
            // Serializes use of the shared static buffers.
            lock (WMC.syncRoot)
            {
                result = WMC.Z((long)0x61L, input);
            }
            return result;
        }

        /// <summary>
        /// Delegates to the locked overload; only a HostProtectionException from it falls back to
        /// calling Z without the lock.
        /// </summary>
        internal static byte[] I(long seed, Stream input)
        {
            try
            {
                return WMC.I(input);
            }
            catch (System.Security.HostProtectionException)
            {
            }
            return WMC.Z((long)0x61L, input);
        }

        /// <summary>
        /// ReadByte returns -1 at end of stream, which inverts to 0, so an empty stream has no
        /// flags. A first byte of 0xF5 inverts to 0xFF0A, which has both 0x2 and 0x8 set. The three
        /// bytes after the flag byte are skipped.
        /// </summary>
        internal static byte[] Z(long seed, Stream input)
        {
            ushort flags;
            byte[] result;
            int index;
            Stream source;
            MemoryStream output;
            flags = (ushort)input.ReadByte();
            flags = (ushort)~flags;
            for (index = 0x01; index < 0x04; index++)
            {
                input.ReadByte();
            }
            source = input;
            output = ZOC.I;

            if ((flags & 0x2) != 0)
            {
                System.Security.Cryptography.ICryptoTransform decryptor;
                Byte[] iv;
                Byte[] key;
                bool keyIsEmpty;
                byte[] keyBytes;
                int position;
                byte value;
                System.Security.Cryptography.DESCryptoServiceProvider provider;
                provider = new System.Security.Cryptography.DESCryptoServiceProvider();
                // After the header come the 8-byte IV and then the 8-byte key, so the ciphertext
                // starts at byte 20.
                iv = OOC.I(0x8);
                input.Read(iv, 0, 8);
                provider.IV = iv;
                key = OOC.I(0x08);
                input.Read(key, 0, 8);
                keyIsEmpty = true;
                keyBytes = key;

                // Scans the key for a nonzero byte; only when every byte is zero is the key
                // replaced by this assembly's public key token.
                for (position = 0; position < LOC.I(keyBytes); position++)
                {
                    value = keyBytes[position];

                    if (value != 0)
                    {
                        keyIsEmpty = false;
                        break;
                    }
                }

                if (keyIsEmpty)
                {
                    key = WMC.GetPublicKeyToken(System.Reflection.Assembly.GetExecutingAssembly());
                }
                provider.Key = key;

                if (WMC.decryptBuffer == null)
                {
                    if (WMC.decryptCapacity == Int32.MaxValue)
                    {
                        WMC.decryptBuffer.Capacity = (int)input.Length;
                    }
                    else
                    {
                        WMC.decryptBuffer.Capacity = WMC.decryptCapacity;
                    }
                }
                // The position is reset so that each call writes from the start of the shared
                // buffer.
                WMC.decryptBuffer.Position = 0L;
                decryptor = provider.CreateDecryptor();
                int inputBlockSize = decryptor.InputBlockSize;
                int outputBlockSize = decryptor.OutputBlockSize;
                Byte[] outputBlock = OOC.I(decryptor.OutputBlockSize);
                Byte[] inputBlock = OOC.I(decryptor.InputBlockSize);
                int offset = (int)input.Position;

                // Example: a stream of length 44 with offset 20 and a block of 8 passes blocks at
                // 20 and 28 here (36 < 44, then 44 is not below 44), leaving the last 8 bytes for
                // TransformFinalBlock.
                while (offset + inputBlockSize < input.Length)
                {
                    input.Read(inputBlock, 0, inputBlockSize);
                    // Uses the count TransformBlock returns, since a decrypting transform may hold
                    // back data until the final call.
                    int written = decryptor.TransformBlock(inputBlock, 0, inputBlockSize, outputBlock, 0);
                    WMC.decryptBuffer.Write(outputBlock, 0, written);
                    offset += inputBlockSize;
                }

                input.Read(inputBlock, 0, (int)(input.Length - offset));
                // Handles the last 1 to 8 bytes and removes padding; ciphertext that is not a
                // whole number of blocks makes it throw CryptographicException.
                byte[] finalBlock = decryptor.TransformFinalBlock(inputBlock, 0, (int)(input.Length - offset));
                WMC.decryptBuffer.Write(finalBlock, 0, (int)LOC.I(finalBlock));
                // The decrypted bytes become the input for the inflate step and the provisional
                // output.
                source = WMC.decryptBuffer;
                source.Position = 0L;
                output = WMC.decryptBuffer;
            }

            // Inflates the source, which is the decrypted buffer or else the raw input after the
            // header, in 1000-byte reads; the loop stops at the first read that returns fewer than
            // 1000 bytes.
            if ((flags & 0x8) != 0)
            {
                try
                {
                    if (WMC.inflateBuffer == null)
                    {
                        if (WMC.inflateCapacity == Int32.MinValue)
                        {
                            WMC.inflateBuffer.Capacity = ((int)source.Length) * 2;
                        }
                        else
                        {
                            WMC.inflateBuffer.Capacity = WMC.inflateCapacity;
                        }
                    }
                    WMC.inflateBuffer.Position = 0L;
                    System.IO.Compression.DeflateStream inflater = new System.IO.Compression.DeflateStream(source, System.IO.Compression.CompressionMode.Decompress);
                    int bufferSize = 0x3E8;
                    byte[] buffer = OOC.I(bufferSize);
                    int count;
                    do
                    {
                        count = inflater.Read(buffer, 0, bufferSize);
                        if (count > 0)
                        {
                            WMC.inflateBuffer.Write(buffer, 0, count);
                        }
                    }
                    while (count >= bufferSize);
                    output = WMC.inflateBuffer;
                }
                catch (System.Exception)
                {
                }
            }
            // When output is null, the rest of the input is read and returned unchanged; otherwise
            // the buffer's full contents are copied out.
            if (output != null)
            {
                return output.ToArray();
            }
            result = OOC.I((int)(input.Length - input.Position));
            input.Read(result, 0, (int)LOC.I(result));
            return result;
        }
    }

}
