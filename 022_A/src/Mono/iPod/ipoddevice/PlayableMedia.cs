/*
 * Wraps one media item as a `MediaRecord` in `BT`. Most fields are pass-through properties on its
 * `SMG` record `BT.I`, and string tags live in the `RDB` map keyed by `RRF`. An item is built
 * either from a file path, which marks it `SYNCADD` for adding, or from an existing `SMG` read
 * from the database. Sync work runs as nested tasks: `MPG` adds, replaces or removes the item
 * through the `VMG` database reached via the owner's `NHB`, and `NPG` fetches cover art. `MPG.TC`
 * clears the sync flags, reloads the record after a successful replace and releases
 * `syncInProgress`. `NHB` reads `owner.NHB`, so the owner must be set through `IAB` before any
 * task is created.
 */
using System;
using System.Drawing;
using System.IO;

namespace Mono.iPod.ipoddevice {
	internal class PlayableMedia : GTB<PlayableMedia.MediaRecord>, ORF, IPlayableMediaInfo, ICategorizedMedia, IMediaCache, IMediaTypeAndSize, IEditableTitle, IRecordTitle, ITimestampedItem, IDeviceItem, ISyncItem, IThumbnailSource, IMusicTags, IObjectIdentifiable, PRF {
		/// <summary>
		/// `SYNCADD` is set by the path constructor, `SYNCREPLACE` by `GB`, and `MANUAL` by `AF`
		/// for `KK` items. `MPG.TC` clears all three.
		/// </summary>
		private QXH syncStatus;
		private PlayableMediaList owner;
		/// <summary>
		/// The replace task created by `GB`. While `SYNCREPLACE` is set, `AF` hands this task back
		/// instead of building a new one.
		/// </summary>
		private MPG pendingReplace;
		/// <summary>
		/// Set by `AF` and cleared as the last step of `MPG.TC`. While it is true, `AF` returns
		/// null.
		/// </summary>
		private bool syncInProgress;

		/// <summary>
		/// `BT` must be assigned first, because the `Title` setter writes into `BT.I.RDB`. For
		/// "music/song.mp3", `Title` becomes "song", `MB` becomes "mp3" and `KB` keeps the full
		/// path. Both "song" and "song." have an empty extension and throw `ArgumentException`.
		/// </summary>
		public PlayableMedia (string path, ZALRELIN.Device.MediaCategoryType mediaCategoryType)
		{
			string extension = Path.GetExtension (path).TrimStart ('.');
			if (string.IsNullOrEmpty (extension))
				throw new ArgumentException ("Invalid File Extension", "path");
			
			this.BT = new MediaRecord ();
			this.Title = Path.GetFileNameWithoutExtension (path);
			this.MB = extension;
			this.KB = path;
			this.RM = mediaCategoryType;
			this.syncStatus = QXH.SYNCADD;
		}
		
		public PlayableMedia (SMG item)
		{
			this.ND (item);
		}
		/// <summary>
		/// Replaces the whole record. Through the `MediaRecord` constructor, `KB` becomes only the
		/// file name of `item.LB`.
		/// </summary>
		public void ND (SMG item)
		{
			this.BT = new MediaRecord (item);
		}
		/// <summary>
		/// Changes only the id of the current record.
		/// </summary>
		public void ND (long id)
		{
			this.BT.I.TB = id;
		}
		
		/// <summary>
		/// Gets the task from `AF` and queues it, unless it is `pendingReplace`, which `GB` has
		/// already queued. Returns null while a sync is running.
		/// </summary>
		public IDeviceTask AB (ZALRELIN.Device.SyncItemCompletedHandler completedHandler, object asyncState)
		{
			ITK asyncObj = this.AF (completedHandler, asyncState);
			if (asyncObj != null && !object.ReferenceEquals (asyncObj, this.pendingReplace))
				((APG) this.NHB).NHB.AB (asyncObj);
			return asyncObj;
		}
		
		/// <summary>
		/// Does not queue the task; the caller does that.
		/// </summary>
		internal ITK AF (ZALRELIN.Device.SyncItemCompletedHandler completedHandler, object asyncState)
		{
			if (this.syncInProgress)
				return null;
			
			// KK items are marked MANUAL so that the list-wide sync in iPodPlaylists skips them.
			if (this.FAB == IWH.KK)
				this.syncStatus |= QXH.MANUAL;

			// With a replace pending, no new task is made. The handler is added to the pending
			// task's `VF` so the caller hears when that queued task completes.
			if ((this.syncStatus & QXH.SYNCREPLACE) == QXH.SYNCREPLACE) {
				this.syncInProgress = true;
				this.pendingReplace.VF += completedHandler;
				return this.pendingReplace;
			}

			this.syncInProgress = true;
			MPG mpg = new MPG (this, completedHandler, asyncState);
			return mpg;
		}
		
		/// <summary>
		/// A second call while a replace is pending returns null. `fileTransferInfo` must be a
		/// `KJL`, or the cast throws `InvalidCastException`. The task is queued at once.
		/// </summary>
		public IDeviceTask GB (IDataSource fileTransferInfo, ZALRELIN.Device.SyncCompletedHandler completedHandler, object asyncArg)
		{
			if ((this.syncStatus & QXH.SYNCREPLACE) == QXH.SYNCREPLACE)
				return null;
			
			this.QB = ((KJL) fileTransferInfo).GAB;
			this.syncStatus |= QXH.SYNCREPLACE;
			this.pendingReplace = new MPG (this, fileTransferInfo, completedHandler, asyncArg);
			((APG) this.NHB).NHB.AB (this.pendingReplace);
			return this.pendingReplace;
		}
		
		/// <summary>
		/// The `NPG` task is passed to `NHB.I`, then `IB` is called on it before it is returned.
		/// </summary>
		public IDeviceTask HB (IDataTarget coverart, Size maxSize, ZALRELIN.Device.SyncCompletedHandler completedHandler, object asyncArg)
		{
			NPG asyncObj = new NPG (this, coverart, completedHandler, asyncArg);
			((APG) this.NHB).NHB.I (asyncObj);
			bool b = asyncObj.IB ();
			return asyncObj;
		}
		
		public IDeviceTask IB (IDataSource fileTransferInfo, ZALRELIN.Device.SyncCompletedHandler completedHandler, object asyncArg)
		{
			throw new NotSupportedException ();
		}
		
		public IDeviceTask FB (IDataTarget ExistingCoverArtFile, ZALRELIN.Device.SyncCompletedHandler completedHandler, object asyncArg)
		{
			// Delegates to `BNG.IF`, passing `VC.TB` and this item's `LB`.
			return BNG.IF (this.NHB.PS.VC.TB, this.LB, ExistingCoverArtFile, completedHandler, asyncArg);
		}
		
		public Stream EB (ZIL rawThumbnail, FileOptions fileOptions)
		{
			return this.NHB.PS.RC.EB (this.LB, rawThumbnail, fileOptions);
		}
		
		/// <summary>
		/// A missing tag gives an empty string rather than failing.
		/// </summary>
		protected string GetTagValue (RRF iDb3Tag)
		{
			string s;
			if (!this.RDB.TryGetValue (iDb3Tag, out s))
				s = string.Empty;
			return s;
		}
		
		/// <summary>
		/// Adds the tag or overwrites an existing value.
		/// </summary>
		protected void SetTagValue (RRF iDb3Tag, string value)
		{
			this.RDB [iDb3Tag] = value;
		}
		
		/// <summary>
		/// TB, MT and IObjectIdentifiable.TB all return the same record id.
		/// </summary>
		public long TB {
			get { return this.BT.I.TB; }
		}
		public long MT {
			get { return this.BT.I.TB; }
		}
		object IObjectIdentifiable.TB {
			get { return this.BT.I.TB; }
		}
		
		public int WM {
			get { return this.BT.I.WM; }
			set { this.BT.I.WM = value; }
		}
		public int OCB {
			get { return this.BT.I.OCB; }
			set { this.BT.I.OCB = value; }
		}
		public DateTime PCB {
			get { return this.BT.I.PCB; }
			set { this.BT.I.PCB = value; }
		}
		public int QCB {
			get { return this.BT.I.QCB; }
			set { this.BT.I.QCB = value; }
		}
		public int RCB {
			get { return this.BT.I.RCB; }
			set { this.BT.I.RCB = value; }
		}
		/// <summary>
		/// The stored integer is divided by 1000.0, so a stored value of 215000 reads as 215.0.
		/// </summary>
		public double PM {
			get { return this.BT.I.PM / 1000.0; }
		}
		public int SCB {
			get { return this.BT.I.SCB; }
			set { this.BT.I.SCB = value; }
		}
		/// <summary>
		/// `QB` is stored in the record's `FK` field. `GB` sets it from `KJL.GAB`.
		/// </summary>
		public long QB {
			get { return this.BT.I.FK; }
			set { this.BT.I.FK = value; }
		}
		public DateTime RB {
			get { return this.BT.I.RB; }
			set { this.BT.I.RB = value; }
		}
		public DateTime SB {
			get { return this.BT.I.SB; }
			set { this.BT.I.SB = value; }
		}
		public int UCB {
			get { return this.BT.I.UCB; }
			set { this.BT.I.UCB = value; }
		}
		public int VCB {
			get { return this.BT.I.VCB; }
			set { this.BT.I.VCB = value; }
		}
		public int WCB {
			get { return this.BT.I.WCB; }
			set { this.BT.I.WCB = value; }
		}
		public int XCB {
			get { return this.BT.I.XCB; }
			set { this.BT.I.XCB = value; }
		}
		public int YCB {
			get { return this.BT.I.YCB; }
			set { this.BT.I.YCB = value; }
		}
		public int ZCB {
			get { return this.BT.I.ZCB; }
			set { this.BT.I.ZCB = value; }
		}
		public DateTime ADB {
			get { return this.BT.I.ADB; }
			set { this.BT.I.ADB = value; }
		}
		public string NB {
			get { return this.BT.AB; }
		}		
		public string Title {
			get { return this.GetTagValue (RRF.Title); }
			set { this.RDB [RRF.Title] = value; }
		}
		public string SM {
			get { return this.GetTagValue (RRF.Album); }
			set { this.SetTagValue (RRF.Album, value); }
		}
		public string TM {
			get { return this.GetTagValue (RRF.Artist); }
			set { this.SetTagValue (RRF.Artist, value); }
		}
		public string BDB {
			get { return this.GetTagValue (RRF.Grouping); }
			set { this.SetTagValue (RRF.Grouping, value); }
		}
		public string UM {
			get { return this.GetTagValue (RRF.Genre); }
			set { this.SetTagValue (RRF.Genre, value); }
		}
		public string CT {
			get { return this.GetTagValue (RRF.Composer); }
			set { this.SetTagValue (RRF.Composer, value); }
		}
		public string CDB {
			get { return this.GetTagValue (RRF.Comment); }
			set { this.SetTagValue (RRF.Comment, value); }
		}
		/// <summary>
		/// Holds the full path for items built from a path, but only the file name for items built
		/// from an `SMG`.
		/// </summary>
		public string KB {
			get { return this.BT.SourcePath; }
			private set { this.BT.SourcePath = value; }
		}
		public string LB {
			get { return this.BT.I.LB; }
		}
		public string MB {
			get { return this.BT.Z; }
			set { this.BT.Z = value; }
		}
		public PXH JB {
			get { return this.BT.State; }
		}
		/// <summary>
		/// `PB` and `RM` convert between the stored form and the device enum through `IPG.NHB` and
		/// `IPG.OHB`.
		/// </summary>
		public ZALRELIN.Device.MediaType PB {
			get { return IPG.NHB (this.BT.I.PB); }
		}
		public QXH OB {
			get { return this.syncStatus; }
		}
		public ZALRELIN.Device.MediaCategoryType RM {
			get { return IPG.OHB (this.BT.I.RM); }
			set { this.BT.I.RM = IPG.NHB (value); }
		}
		
		/// <summary>
		/// Throws `NullReferenceException` until `IAB` has set the owner.
		/// </summary>
		public IPG NHB {
			get { return this.owner.NHB; }
		}
		
		public PlayableMediaList IAB {
			get { return this.owner; }
			internal set { this.owner = value; }
		}
		
		public bool DDB {
			get { return this.BT.I.DDB; }
			set { this.BT.I.DDB = value; }
		}
		public int EDB {
			get { return this.BT.I.EDB; }
			set { this.BT.I.EDB = value; }
		}
		public int FDB {
			get { return this.BT.I.FDB; }
			set { this.BT.I.FDB = value; }
		}
		public int GDB {
			get { return this.BT.I.GDB; }
			set { this.BT.I.GDB = value; }
		}
		public int HDB {
			get { return this.BT.I.HDB; }
			set { this.BT.I.HDB = value; }
		}
		public int IDB {
			get { return this.BT.I.IDB; }
			set { this.BT.I.IDB = value; }
		}
		public int JDB {
			get { return this.BT.I.JDB; }
			set { this.BT.I.JDB = value; }
		}
		public DateTime KDB {
			get { return this.BT.I.KDB; }
			set { this.BT.I.KDB = value; }
		}
		public DateTime LDB {
			get { return this.BT.I.LDB; }
			set { this.BT.I.LDB = value; }
		}
		public int MDB {
			get { return this.BT.I.MDB; }
			set { this.BT.I.MDB = value; }
		}
		public int NDB {
			get { return this.BT.I.NDB; }
			set { this.BT.I.NDB = value; }
		}
		public int ODB {
			get { return this.BT.I.ODB; }
			set { this.BT.I.ODB = value; }
		}
		public NRF PDB {
			get { return this.BT.I.PDB; }
		}
		public bool QDB {
			get { return this.BT.I.QDB; }
		}
		public QRF RDB {
			get { return this.BT.I.RDB; }
		}
		public bool TCB {
			get { return false; }
		}
		
		/// <summary>
		/// The parameterless constructor starts from an empty `SMG`. The other constructor takes an
		/// `SMG` and derives `SourcePath` and the extension `Z` (without its dot) from its `LB`.
		/// </summary>
		public class MediaRecord : HTB
		{
			public MediaRecord ()
			{
				this.I = new SMG ();
			}
			public MediaRecord (SMG ipodFileInfo)
			{
				this.I = ipodFileInfo;
				this.SourcePath = Path.GetFileName (ipodFileInfo.LB);
				this.Z = Path.GetExtension (ipodFileInfo.LB).TrimStart ('.');
			}
			/// <summary>
			/// Returns the held `SMG` `I` whatever `mediaFileType` is passed.
			/// </summary>
			public SMG EB (IWH mediaFileType)
			{
		    	return this.I;
			}
			
			public SMG I = null;
			public string SourcePath = null;
			public string Z = null;
			public string AB = string.Empty;
			public PXH State = PXH.YES;
		}
		
		/// <summary>
		/// There are two forms. The replace form carries the data source and a
		/// `SyncCompletedHandler`. The item form carries a `SyncItemCompletedHandler` and passes
		/// `ATG.I` to the base.
		/// </summary>
		class MPG : MKG, NGK
		{
			PlayableMedia item;
			IDataSource fileTransferInfo;
			ZALRELIN.Device.SyncItemCompletedHandler itemCompletedHandler;
			JHK removeResult;
			
			public MPG (PlayableMedia sender, IDataSource fileTransferInfo, ZALRELIN.Device.SyncCompletedHandler completedHandler, object asyncArg) : base (sender, asyncArg, completedHandler)
			{
				this.item = sender;
				this.fileTransferInfo = fileTransferInfo;
			}

			public MPG (PlayableMedia sender, ZALRELIN.Device.SyncItemCompletedHandler completedHandler, object asyncArg) : base (sender, asyncArg, ATG.I)
			{
				if (sender == null)
					throw new ArgumentNullException ("sender");

				this.item = sender;
				this.itemCompletedHandler = completedHandler;
			}

			/// <summary>
			/// Dispatches on `FAB`. `BK` replaces the file through `OB`, but only while
			/// `SYNCREPLACE` is set; otherwise, or when `OB` returns false, the task fails with a
			/// message and completes. `KK` and `TRACK` remove the item through `KB` or `JB`. An id
			/// of 0 means the item was never stored, so the task finishes at once with a
			/// not-in-database result. Any other `FAB` value just completes. The task itself is
			/// passed to each database call.
			/// </summary>
			protected override void WC ()
			{
				VMG iTunesDB = this.GetDatabase ();
				switch (this.item.FAB) {
				case IWH.BK:
					if ((this.item.syncStatus & QXH.SYNCREPLACE) == QXH.SYNCREPLACE && iTunesDB.OB (this.item.TB, this.item.Title, this.item.KB, this.item.LB, this.fileTransferInfo, IPG.NHB (this.item.RM), this))
						break;

					base.SC = IHK.Failed;
					((KTK) this).CB = "Unable to sync.";
					this.OC ();
					break;
				case IWH.KK:
					if (this.item.TB != 0) {
						if (!iTunesDB.KB (this.item.TB, this))
						{
							base.VF = "Error removing item.";
							base.VF = IHK.Failed;
							VPK.I ("Error Removing From ITunesDB!", UPK.Error);
						}
					}
					else {
						base.VF = IHK.Finished;
						this.removeResult = JHK.NotInDatabase;
						this.OC ();
					}					
					break;
				case IWH.TRACK:
					if (this.item.TB != 0) {
						if (!iTunesDB.JB (this.item.BT.EB (this.item.FAB), this))
						{
							base.VF = "Error removing item.";
							base.VF = IHK.Failed;
						}
					}
					else {
						base.VF = IHK.Finished;
						this.removeResult = JHK.TrackNotInDatabase;
						this.OC ();
					}
					break;				
				default:	
					this.OC ();
					break;
				}
			}
		
		    private VMG GetDatabase ()
		    {
		    	VMG iTunesDB = (this.item.NHB as APG).NHB;
		    	
		    	return iTunesDB;
		    }

			/// <summary>
			/// Clears the flags before anything else.
			/// </summary>
			protected override void TC (EventArgs e)
			{
				this.item.syncStatus &= ~(QXH.SYNCADD | QXH.SYNCREPLACE | QXH.MANUAL);
	
				if (base.SC == IHK.Finished) {
					// On a successful `BK` replace, `PB` yields a track id and `IB` reloads that
					// record. If `IB` returns null, the old record is kept.
					if (this.item.FAB == IWH.BK) {
						VMG iTunesDB = this.GetDatabase ();
						long trackID;
						bool B = iTunesDB.PB (this.item.TB, IPG.NHB (this.item.RM), out trackID);
						
						SMG updatedItem = iTunesDB.IB (trackID);
						if (updatedItem != null)
							this.item.ND (updatedItem);
					}
					this.item.AU ();
				}

				// The item handler gets both `VF` values of `MKG` and the remove result.
				if (this.itemCompletedHandler != null)
					this.itemCompletedHandler (this.item, new ZALRELIN.Device.SyncItemCompletedEventArgs (this.AsyncState, this.item, ((MKG) this).VF, 0, ((MKG) this).VF, this.removeResult));
				
				base.TC (e);
				
				// Cleared only after the handler and `base.TC` have run, so any `AF` call made
				// from inside them still returns null.
				this.item.syncInProgress = false;
			}
			
			/// <summary>
			/// `AF` adds handlers here with `+=` when it reuses a pending replace.
			/// </summary>
			public ZALRELIN.Device.SyncItemCompletedHandler VF {
				get { return this.itemCompletedHandler; }
				set { this.itemCompletedHandler = value; }
			}
			
			/// <summary>
			/// True only when the remove result is `RemoveOnlyFromDebInfo`.
			/// </summary>
			public bool LB {
				get { return this.removeResult == JHK.RemoveOnlyFromDebInfo; }
			}
		}
		
		/// <summary>
		/// Both `sender` and `coverart` are required. `WC` marks the task `Finished` only when the
		/// database `LB` call succeeds, and it passes `int.MaxValue` for both size limits.
		/// </summary>
		class NPG : MKG
		{
			PlayableMedia item;
			IDataTarget coverArt;
			
			public NPG (PlayableMedia sender, IDataTarget coverart, ZALRELIN.Device.SyncCompletedHandler completedHandler, object asyncArg) : base (sender, asyncArg, completedHandler)
			{
				if (sender == null || coverart == null)
					throw new ArgumentNullException ();
				
				this.item = sender;
				this.coverArt = coverart;
			}
			
			protected override void WC ()
			{
				if ((this.item.NHB as APG).NHB.LB (this.item.TB, this.coverArt, int.MaxValue, int.MaxValue, this))
					base.VF = IHK.Finished;
			}
		}
	}
}
