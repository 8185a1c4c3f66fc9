/*
 * Keeps a list of recording entries in step with a stored collection. XQ clears the list and
 * rebuilds it from the BGB object that zza.RC returns. IR writes the list back through the same
 * zza.RC as a fresh BGB. RecordingEntryList owns the entries and hands out new ones with rising
 * ids, and each RecordingEntry reaches that same zza.RC through its owner's PS. Before starting
 * base.Z, XO records whether the store's SyncState was SUCCESS into the stat that WO exposes, with
 * BX chained after the caller's handler.
 */
using ZALRELIN;
using System;
using System.IO;
using System.Drawing;
using System.Collections.Generic;
using ZALRELIN.Device;

namespace A{
	internal partial class RecordingStore:ReadWriteSync,YEI,NBI,OEI,IDeviceModule,ILoadable,IEditable,ISyncVersioned,ICommittable,IFormatSupport
	{

		/// <summary>
		/// Shared by every instance. GC hands out this same array, so a caller that writes into it
		/// changes it for all recording stores.
		/// </summary>
		private static String[] capacityNames=new string[]{KHB.I(1),KHB.I(1240),KHB.I(1247),
				KHB.I(1254),KHB.I(1261),
				KHB.I(1268),KHB.I(1275),
				KHB.I(1284),
				KHB.I(1291)};

		private const string listName="Recordings.list";
		private XZ zza;
		private RecordingEntryList recordList;
		/// <summary>
		/// Holds ZGK.SUCCESS or ZGK.NONE, set at the start of each XO call. WO returns this same
		/// object, not a copy.
		/// </summary>
		private StatItem autoBackupWillDo=new StatItem();

		public RecordingStore(XZ xz):base()
		{
			this.zza=xz;
			recordList=new RecordingEntryList(this);
		}

		public IDeviceTask XO(ZALRELIN.Device.SyncCompletedHandler handler,object args)
		{
			// The value comes from SyncState at the moment XO is called, before base.Z starts, so
			// it describes the state left behind by earlier work.
			if(this.SyncState==ZGK.SUCCESS)
			{
				autoBackupWillDo.I=ZGK.SUCCESS;
			}
			else
				autoBackupWillDo.I=ZGK.NONE;

			// Delegate.Combine runs the caller's handler first and BX after it. When handler is
			// null, the combination is just BX.
			return base.Z(XHB.I(Delegate.Combine(handler,new ZALRELIN.Device.SyncCompletedHandler(BX))),args);
		}

		protected override bool XQ(ITK evt,object arg)
		{
			// Clearing first means that a null read leaves the list empty rather than holding
			// entries from an earlier load.
			recordList.ListClear();

			BGB dBS=zza.RC.NHB<BGB>(KHB.I(1734));

			if(dBS!=null)
			{
				CGB recording;
				CGB[] recordings=dBS.Recordings;

				// Entries keep the stored order. AU runs on each entry only after it has been
				// added to the list.
				for(int i=0;i<recordings.Length;i++)
				{
					recording=recordings[i];

					RecordingEntry callRecord=new RecordingEntry(this,recording);

					recordList.ListAdd(callRecord);

					callRecord.AU();
				}
			}

			// Returns true whether or not anything was read.
			return true;
		}

		protected override bool IR(ITK evt,object arg)
		{
			BGB dBS=new BGB();

			// Changes are accepted before the snapshot is taken and again after a successful
			// write. When the write fails, only this first call has happened and the method
			// returns false.
			recordList.AcceptChanges();

			dBS.Recordings=recordList.GetRecords<CGB>();

			bool noError=this.zza.RC.NHB(KHB.I(1734),dBS);

			if(noError)
			{
				recordList.AcceptChanges();
			}

			return noError;

		}

		public XZ PS
		{
			get
			{
				return this.zza;
			}
		}

		public AFI LX
		{
			get
			{
				return recordList;
			}
		}

		public string[] GC
		{
			get
			{
				return capacityNames;
			}
		}

		public IEncodeParameters HC
		{
			get
			{
				// A new value is built on every read from the current screen size.
				return RQI.AB(this.zza.SC.ScreenSize,MediaType.RINGTONE,TUD.ALL);
			}
		}

		public WXH IC
		{
			get
			{
				return WXH.TITLE|WXH.COLUMN|WXH.RESOLUTION;
			}
		}

		public SEI WO
		{
			get
			{
				return autoBackupWillDo;
			}
		}

		/// <summary>
		/// These explicit NBI members forward unchanged to the ReadWriteSync base.
		/// </summary>
		IDeviceTask NBI.XB(ZALRELIN.Device.SyncCompletedHandler handler,object args)
		{
			return base.XB(handler,args);
		}

		IDeviceTask NBI.YB(OBI type,ZALRELIN.Device.SyncCompletedHandler handler,object args)
		{
			return base.YB(type,handler,args);
		}

		IDeviceTask NBI.ZB(OBI type,ZALRELIN.Device.SyncCompletedHandler handler,object args)
		{
			return base.ZB(type,handler,args);
		}
	}

	/// <summary>
	/// Owns the RecordingEntry objects for one RecordingStore. The owner's PS supplies the path
	/// parts for new entries, and tableIndex carries the last id handed out.
	/// </summary>
	internal class RecordingEntryList:ObjectKeyMediaList<RecordingEntry,BFI>,AFI,ZEI,System.Collections.ICollection,System.Collections.IEnumerable,HWH,IEnumerable<BFI>
	{
		private const string doName="Recordings";
		readonly RecordingStore zza;

		long tableIndex;

		internal RecordingEntryList(RecordingStore owner)
		{
			this.zza=owner;
		}

		/// <summary>
		/// Entries created through this overload get the VOICE_MEMO category.
		/// </summary>
		public BFI I(string obj)
		{
			return this.I(obj,ZALRELIN.Device.MediaCategoryType.VOICE_MEMO);
		}

		public BFI I(string filename,MediaCategoryType type)
		{
			string title_path;
			// When RPK.AB gives null or empty for the name, the path combines zza.PS.CC.UQ.CB with
			// KHB.I(1765) and ZOK.AB of the name. Otherwise ZOK.AB of the name is used alone.
			if(string.IsNullOrEmpty(RPK.AB(filename)))
			{
				title_path=RPK.AB(zza.PS.CC.UQ.CB,RPK.AB(KHB.I(1765),ZOK.AB(filename)));
			}
			else
			{
				title_path=ZOK.AB(filename);
			}
			// Ids start at 1 and keep rising past the highest id already in this list.
			foreach(BFI r in this)
			{
				tableIndex=Math.Max(tableIndex,Convert.ToInt64(((IObjectIdentifiable)r).TB));
			}
			// Example: with ids 3 and 7 in the list and tableIndex at 5, the scan lifts tableIndex
			// to 7 and the new entry gets 8.
			RecordingEntry item=new RecordingEntry(zza,++tableIndex,title_path,MediaCategoryType.VOICE_MEMO);

			this.Add(item);
			return item;
		}

		public long NHB
		{
			get
			{
				long totalSize=0;

				// The explicit cast picks the IEnumerable<BFI> enumerator, and the using block
				// disposes it. An empty list yields 0.
				using(IEnumerator<BFI> i=((IEnumerable<BFI>)this).GetEnumerator())
				{
					while(i.MoveNext())
					{
						BFI current=i.Current;
						totalSize+=((IMediaTypeAndSize)current).QB;
					}
				}

				return totalSize;
			}
		}

		/// <summary>
		/// The ZEI members forward to the base list.
		/// </summary>
		void ZEI.Clear()
		{
			base.Clear();
		}

		bool ZEI.RN(BFI obj)
		{
			return base.Remove(obj);
		}

		void ZEI.RemoveAt(int i)
		{
			base.RemoveAt(i);
		}

		BFI ZEI.OD(object recordId)
		{
			return base.OD(recordId);
		}

		BFI ZEI.get_SN(int index)
		{
			return base[index];
		}
	}

	/// <summary>
	/// Wraps one CGB record as a playable item. Both constructors set the owner first and then
	/// derive JB from LB through Util.I.
	/// </summary>
	internal class RecordingEntry:PlayableMedia<CGB>,BFI,IPlayableMediaInfo,ICategorizedMedia,IMediaCache,IMediaTypeAndSize,IEditableTitle,IRecordTitle,ITimestampedItem,IDeviceItem,ISyncItem,IThumbnailSource,IMusicTags,IObjectIdentifiable
	{
		readonly RecordingStore zza;
		public RecordingEntry(RecordingStore owner,CGB recording)
		{
			this.zza=owner;
			// BT is assigned before JB is derived from LB.
			this.BT=recording;

			JB=Util.I(zza.PS.CC,LB);
		}

		/// <summary>
		/// Used by RecordingEntryList.I for new items, with PB set to MediaType.RINGTONE.
		/// </summary>
		public RecordingEntry(RecordingStore owner,long id,string name,MediaCategoryType type):base(name,type)
		{
			this.zza=owner;
			this.TB=id;
			this.PB=MediaType.RINGTONE;
			this.JB=Util.I(zza.PS.CC,LB);
		}

		public override void ND(object recordId)
		{
			base.ND(recordId);
		}

		public override FileManager ZQ
		{
			get
			{
				// Entries use the same zza.RC object through which the store reads and writes its
				// list.
				return zza.PS.RC;
			}
		}

		double IPlayableMediaInfo.PM
		{
			get
			{
				return base.PM;
			}

		}

		MediaCategoryType ICategorizedMedia.RM
		{
			get
			{
				return base.RM;
			}

		}

		string IMediaCache.KB
		{
			get
			{
				return base.KB;
			}

		}

		string IMediaCache.LB
		{
			get
			{
				return base.LB;
			}

		}

		string IMediaCache.MB
		{
			get
			{
				return base.MB;
			}

		}

		string IMediaCache.NB
		{
			get
			{
				return base.NB;
			}

		}

		PXH IMediaCache.JB
		{
			get
			{
				return base.JB;
			}

		}

		QXH IMediaCache.OB
		{
			get
			{
				return base.OB;
			}

		}

		Stream IMediaCache.EB(ZIL state,FileOptions options)
		{
			return base.EB(state,options);
		}

		IDeviceTask IMediaCache.FB(IDataTarget itemHandler,SyncCompletedHandler handler,object args)
		{
			return base.FB(itemHandler,handler,args);
		}

		IDeviceTask IMediaCache.GB(IDataSource target,SyncCompletedHandler handler,object args)
		{
			return base.GB(target,handler,args);
		}

		MediaType IMediaTypeAndSize.PB
		{
			get
			{
				return base.PB;
			}

		}

		long IMediaTypeAndSize.QB
		{
			get
			{
				return base.QB;
			}

		}

		/// <summary>
		/// IEditableTitle and IRecordTitle both map to MI, so a title set through one is read back
		/// through the other.
		/// </summary>
		string IEditableTitle.Title
		{
			get
			{
				return base.MI;
			}
			set
			{
				base.MI=value;
			}
		}

		string IRecordTitle.Title
		{
			get
			{
				return base.MI;
			}

		}

		System.DateTime ITimestampedItem.RB
		{
			get
			{
				return base.RB;
			}

		}

		System.DateTime ITimestampedItem.SB
		{
			get
			{
				return base.SB;
			}

		}

		IDeviceTask ISyncItem.AB(SyncItemCompletedHandler itemCompleted,object args)
		{
			return base.AB(itemCompleted,args);
		}

		IDeviceTask IThumbnailSource.HB(IDataTarget itemHandler,System.Drawing.Size screenSize,SyncCompletedHandler syncCompletedHandler,object args)
		{
			return base.HB(itemHandler,screenSize,syncCompletedHandler,args);
		}

		IDeviceTask IThumbnailSource.IB(IDataSource target,SyncCompletedHandler handler,object args)
		{
			return base.IB(target,handler,args);
		}

		string IMusicTags.SM
		{
			get
			{
				return base.SM;
			}
			set
			{
				base.SM=value;
			}
		}

		string IMusicTags.TM
		{
			get
			{
				return base.TM;
			}
			set
			{
				base.TM=value;
			}
		}

		string IMusicTags.UM
		{
			get
			{
				return base.UM;
			}
			set
			{
				base.UM=value;
			}
		}

		int IMusicTags.WM
		{
			get
			{
				return base.WM;
			}
			set
			{
				base.WM=value;
			}
		}

		/// <summary>
		/// This is the value that RecordingEntryList.I passes to Convert.ToInt64 when it picks the
		/// next id.
		/// </summary>
		object IObjectIdentifiable.TB
		{
			get
			{
				return base.TB;
			}

		}
	}
}
