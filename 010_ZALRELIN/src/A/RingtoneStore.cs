/*
 * Keeps a list of ringtone entries in step with a stored collection. XQ clears the list and
 * rebuilds it from the ZFB object that zza.RC returns. IR writes the list back through the same
 * zza.RC as a fresh ZFB. RingtoneEntryList owns the entries and numbers new ones from its own
 * counter. Each RingtoneEntry reaches zza.RC through its owner and keeps its UI value in the
 * wrapped record's Type field. Before starting base.Z, XO records in WO's stat whether SyncState
 * was SUCCESS.
 */
using ZALRELIN;
using System;
using System.IO;
using System.Collections.Generic;
using ZALRELIN.Device;

namespace A
{
	internal partial class RingtoneStore:ReadWriteSync,WCI,NBI,OEI,IDeviceModule,ILoadable,IEditable,ISyncVersioned,ICommittable,IFormatSupport
	{

		/// <summary>
		/// Shared by every instance. GC returns this same array, so any write into it is seen by
		/// all ringtone stores.
		/// </summary>
		private static String[] capacityNames=new string[]{KHB.I(1),KHB.I(1240),KHB.I(1247),
				KHB.I(1254),KHB.I(1261),
				KHB.I(1268),KHB.I(1275),
				KHB.I(1284),
				KHB.I(1291)};

		private const string listName="Ringtones.list";
		private XZ zza;
		private RingtoneEntryList recordList;
		/// <summary>
		/// Set by each XO call to ZGK.SUCCESS or ZGK.NONE and exposed unchanged through WO.
		/// </summary>
		private StatItem autoBackupWillDo=new StatItem();

		public RingtoneStore(XZ xz):base()
		{
			this.zza=xz;
			recordList=new RingtoneEntryList(this);
		}

		public IDeviceTask XO(ZALRELIN.Device.SyncCompletedHandler handler,object args)
		{
			// The stat reflects SyncState as it stands when XO is called, before base.Z begins.
			if(this.SyncState==ZGK.SUCCESS)
			{
				autoBackupWillDo.I=ZGK.SUCCESS;
			}
			else
				autoBackupWillDo.I=ZGK.NONE;

			// The caller's handler runs first and BX after it. With a null handler, only BX is
			// invoked.
			return base.Z(XHB.I(Delegate.Combine(handler,new ZALRELIN.Device.SyncCompletedHandler(BX))),args);
		}


		protected override bool XQ(ITK evt, object arg)
		{
			// The list is emptied first, so a null read leaves no entries from a previous load.
			recordList.ListClear();

			ZFB dBS = this.zza.RC.NHB<ZFB>(KHB.I(1686));

			if(dBS!=null)
			{
				AGB ring;
				AGB[] rings=dBS.Ringtones;

				// Each AGB becomes one RingtoneEntry in stored order. AU is called after the entry
				// is in the list.
				for(int i=0;i<rings.Length;i++)
				{
					ring=rings[i];

					RingtoneEntry item=new RingtoneEntry(this,ring);
					recordList.ListAdd(item);

					item.AU();
				}
			}

			// Returns true even when nothing was read.
			return true;
		}

		protected override bool IR(ITK evt, object arg)
		{
			ZFB dBS=new ZFB();

			// Changes are accepted both before the snapshot and after a successful write. A failed
			// write skips the second call and returns false.
			recordList.AcceptChanges();

			dBS.Ringtones=recordList.GetRecords<AGB>();

			bool noError=this.zza.RC.NHB(KHB.I(1686),dBS);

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
				return zza;
			}
		}

		public XCI FX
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
				// Built anew from the current screen size on every read.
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
		/// The NBI members pass straight through to the ReadWriteSync base.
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
	/// Holds the RingtoneEntry objects of one RingtoneStore, and creates new ones with ids from
	/// tableIndex.
	/// </summary>
	internal class RingtoneEntryList:ObjectKeyMediaList<RingtoneEntry,YCI>,XCI,System.Collections.ICollection,System.Collections.IEnumerable,HWH,IEnumerable<YCI>
	{

		private const string doName="Ringtones";
		readonly RingtoneStore zza;

		/// <summary>
		/// Starts at 0 for each list and changes only in I, which pre-increments it. The first
		/// entry created gets id 1, the next 2. Ids of loaded entries are not read here.
		/// </summary>
		long tableIndex;

		internal RingtoneEntryList(RingtoneStore zab)
		{
			this.zza=zab;
		}

		/// <summary>
		/// Entries created through this overload get the RINGTONE category.
		/// </summary>
		public YCI I(string obj)
		{
			return this.I(obj,ZALRELIN.Device.MediaCategoryType.RINGTONE);
		}

		public YCI I(string obj,MediaCategoryType type)
		{
			string filename;
			// If RPK.AB yields null or empty for obj, the name combines zza.PS.CC.UQ.CB with
			// KHB.I(1715) and ZOK.AB of obj. Otherwise ZOK.AB of obj is used by itself.
			if(string.IsNullOrEmpty(RPK.AB(obj)))
			{
				filename=RPK.AB(zza.PS.CC.UQ.CB,RPK.AB(KHB.I(1715),ZOK.AB(obj)));
			}
			else
			{
				filename=ZOK.AB(obj);
			}

			RingtoneEntry item=new RingtoneEntry(this.zza,++tableIndex,filename,MediaCategoryType.RINGTONE);

			this.Add(item);
			return item;
		}

		public long NHB
		{
			get
			{
				long totalSize=0;

				// Sums QB over the IEnumerable<YCI> view. An empty list gives 0.
				using(IEnumerator<YCI> i=((IEnumerable<YCI>)this).GetEnumerator())
				{
					while(i.MoveNext())
					{
						YCI current=i.Current;
						totalSize+=((IMediaTypeAndSize)current).QB;
					}
				}
				return totalSize;
			}
		}

		/// <summary>
		/// The XCI members forward to the base list.
		/// </summary>
		void XCI.Clear()
		{
			base.Clear();
		}

		bool XCI.RN(YCI obj)
		{
			return base.Remove(obj);
		}

		void XCI.RemoveAt(int i)
		{
			base.RemoveAt(i);
		}

		YCI XCI.OD(object recordId)
		{
			return base.OD(recordId);
		}

		YCI XCI.get_SN(int index)
		{
			return base[index];
		}
	}

	/// <summary>
	/// Wraps one AGB record as a playable item. UI and ND both work on the record's Type field.
	/// </summary>
	internal class RingtoneEntry:PlayableMedia<AGB>,YCI,IPlayableMediaInfo,ICategorizedMedia,IMediaCache,IMediaTypeAndSize,IEditableTitle,IRecordTitle,ITimestampedItem,IDeviceItem,ISyncItem,IThumbnailSource,IMusicTags,IObjectIdentifiable
	{
		readonly RingtoneStore zza;
		/// <summary>
		/// BT is set before JB is derived from LB.
		/// </summary>
		public RingtoneEntry(RingtoneStore zza,AGB ringtone):base()
		{
			this.zza=zza;
			this.BT=ringtone;

			JB=Util.I(zza.PS.CC,LB);
		}

		/// <summary>
		/// Used by RingtoneEntryList.I, with PB fixed to MediaType.RINGTONE.
		/// </summary>
		public RingtoneEntry(RingtoneStore zza,long id,string name,MediaCategoryType type):base(name,type)
		{
			this.zza=zza;
			this.TB=id;
			this.PB=MediaType.RINGTONE;
			this.JB=Util.I(zza.PS.CC,LB);
		}



		public override void ND(object recordId)
		{
			base.ND(recordId);

			// Only when recordId is a YCI is its UI copied into BT.Type after the base call. Any
			// other object gets just the base handling.
			YCI ringtoneInfo=recordId as YCI;
			if(ringtoneInfo!=null)
			{
				BT.Type=ringtoneInfo.UI;
			}
		}

		public override FileManager ZQ
		{
			get
			{
				// Shares the store's zza.RC, the same object used for loading and saving the list.
				return zza.PS.RC;
			}
		}

		/// <summary>
		/// Reads and writes BT.Type directly, so this setter and ND change the same field.
		/// </summary>
		public ZCI UI
		{
			get
			{
				return BT.Type;
			}
			set
			{
				BT.Type=value;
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
		/// Both title interfaces map to MI, so an edit made through IEditableTitle shows through
		/// IRecordTitle.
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

		object IObjectIdentifiable.TB
		{
			get
			{
				return base.TB;
			}

		}
	}
}
