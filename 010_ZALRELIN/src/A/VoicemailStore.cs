using ZALRELIN;
using System;
using System.IO;
using System.Collections.Generic;
using ZALRELIN.Device;

namespace A
{
	internal class VoicemailStore:CFI,NBI,IDeviceModule,IFormatSupport
	{

		/// <summary>
		/// Shared by every instance. GC returns this array itself.
		/// </summary>
		private static String[] capacityNames=new string[]{KHB.I(1),KHB.I(1240),KHB.I(1247),KHB.I(1254),
				KHB.I(1261),KHB.I(1268),KHB.I(1275),
				KHB.I(1284),KHB.I(1291)
			};

		private XZ zza;
		private VoicemailEntryList recordList;

		public VoicemailStore(XZ zqa):base()
		{
			this.zza=zqa;
			recordList=new VoicemailEntryList(this);
		}

		/// <summary>
		/// Builds an ITK around ReloadRecords with a null state, the caller's handler and args, and
		/// returns it. YB takes this path for SYNC_ALL.
		/// </summary>
		public IDeviceTask XB(ZALRELIN.Device.SyncCompletedHandler handler,object args)
		{
			ITK task=new ITK(new USK(this.ReloadRecords),null,handler,args);
			return task;
		}

		private bool ReloadRecords(ITK evt,object args)
		{

			recordList.ListClear();
			// The flag is set after clearing and before recordList.NHB() is called. YB's
			// SYNC_MODIFIED check reads this same flag.
			recordList.SyncState=ZGK.SUCCESS;

			recordList.NHB();

			return true;
		}

		public IDeviceTask YB(OBI type,ZALRELIN.Device.SyncCompletedHandler handler,object args)
		{
			// UPDATE_DEVICE always gets a TTK built with true. SYNC_MODIFIED gets one too when the
			// list's SyncState is SUCCESS, and otherwise runs the list's Z. SYNC_ALL goes through
			// XB. Any other value throws ArgumentOutOfRangeException.
			switch(type)
			{
				case OBI.UPDATE_DEVICE:
					return new TTK(true,handler,args);
				case OBI.SYNC_MODIFIED:
					if(recordList.SyncState==ZGK.SUCCESS)
					{
						return new TTK(true,handler,args);
					}
					else
						return recordList.Z(handler,args);
				case OBI.SYNC_ALL:
					return this.XB(handler,args);
				default:
					throw new ArgumentOutOfRangeException(KHB.I(67));
			}
		}

		public IDeviceTask ZB(OBI type,ZALRELIN.Device.SyncCompletedHandler handler,object args)
		{
			// Returns null for every type, so callers of ZB on this store must handle a null task.
			return null;
		}

		public XZ PS
		{
			get
			{
				return this.zza;
			}
		}

		public DFI RX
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
				// Recomputed from the current screen size on each read.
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
	}

	internal class VoicemailEntryList:PUB<VoicemailEntry,EFI>,DFI,System.Collections.ICollection,System.Collections.IEnumerable,ILoadable,IEditable,ISyncVersioned,ICommittable,HWH,IEnumerable<EFI>
	{
		private const string listName="Voicemails.list";
		private VoicemailStore zza;
		private long recordIndex;

		public VoicemailEntryList(VoicemailStore zza):base()
		{
			this.zza=zza;
		}



		protected override bool IR(ITK evt,object arg)
		{
			DGB dBS=new DGB();

			// No AcceptChanges runs before the snapshot here. Changes are accepted only after a
			// successful write, and a failed write returns false.
			dBS.Voicemails=GetRecords<EGB>();

			bool noError=this.zza.PS.RC.NHB(KHB.I(1786),dBS);

			if(noError)
			{
				this.AcceptChanges();
			}

			return noError;
		}

		protected override bool XQ(ITK evt,object arg)
		{
			ListClear();

			DGB dBS=this.zza.PS.RC.NHB<DGB>(KHB.I(1786));

			if(dBS!=null)
			{
				// Both the container and its Voicemails array are null-checked. In either null
				// case the method still returns true with an empty list.
				if(dBS.Voicemails!=null)
				{
					EGB memo;
					EGB[] memos=dBS.Voicemails;
					for(int i=0;i<memos.Length;i++)
					{
						memo=memos[i];

						VoicemailEntry item=new VoicemailEntry(this.zza,memo);
						this.ListAdd(item);

						item.AU();

						// Example: loaded ids 4, 9 and 2 leave recordIndex at 9, unless it already
						// held a larger value.
						long loadedId=Convert.ToInt64(item.TB);
						if(loadedId>this.recordIndex)
							this.recordIndex=loadedId;
					}
				}

				return true;

			}
			else
				return true;
		}

		public EFI I(string uniqueID,string number,DateTime dateAddedToLibrary,double duration,FFI state)
		{
			// Two increments happen per call. With recordIndex at 5, the path is built from 6 and
			// TB becomes 7, leaving recordIndex at 7. The number in the path and the entry's id
			// therefore differ by one.
			long id=++this.recordIndex;
			// RPK.Z receives the new id as text and RPK.CB of the caller's unique id. Its result
			// replaces uniqueID and becomes the last path part.
			uniqueID=RPK.Z(id.ToString(),RPK.CB(uniqueID));

			string title_path=RPK.EB(this.zza.PS.CC.UQ.CB,KHB.I(1817),uniqueID);

			VoicemailEntry memo=new VoicemailEntry(this.zza,title_path,number,dateAddedToLibrary,duration,state);
			id=++this.recordIndex;
			memo.TB=id;
			this.Add(memo);
			return memo;
		}

		/// <summary>
		/// Linear search that returns the first entry whose TB equals recordId, or null.
		/// object.Equals compares boxed types, so a boxed int 9 does not match a TB holding the
		/// long 9 set by I.
		/// </summary>
		public EFI OD(object recordId)
		{
			EFI record=null;

			using(IEnumerator<EFI> i=((IEnumerable<EFI>)this).GetEnumerator())
			{
				while(i.MoveNext())
				{
					EFI current=i.Current;
					if(object.Equals(current.TB,recordId))
					{
						record=current;
						break;
					}
				}
			}

			return record;
		}
		/// <summary>
		/// The DFI members forward to the base list.
		/// </summary>
		void DFI.RemoveAt(int i)
		{
			base.RemoveAt(i);
		}

		EFI DFI.get_SN(int index)
		{
			return base[index];
		}



	}

	internal class VoicemailEntry:PlayableMedia<EGB>,EFI,IPlayableMediaInfo,ICategorizedMedia,IMediaCache,IMediaTypeAndSize,IEditableTitle,IRecordTitle,ITimestampedItem,IDeviceItem,ISyncItem,IThumbnailSource,IMusicTags,IObjectIdentifiable
	{
		readonly VoicemailStore zza;
		/// <summary>
		/// Only BT is set here. JB is not assigned in either constructor.
		/// </summary>
		public VoicemailEntry(VoicemailStore zza,EGB memo):base()
		{
			this.zza=zza;
			this.BT=(memo);
		}

		public VoicemailEntry(VoicemailStore zza,string filename,string callerId,DateTime dateCreated,double duration,FFI state):base(filename,MediaCategoryType.VOICEMAIL)
		{
			this.zza=zza;
			// callerId fills both Number and Name, so BE and JP start equal until one is changed.
			// The base receives the VOICEMAIL category while PB becomes MediaType.RINGTONE.
			this.BT.Number=callerId;
			this.BT.Name=callerId;
			this.BT.AddedTime=dateCreated;
			this.BT.Duration=duration;
			this.BT.State=state;

			PB=MediaType.RINGTONE;
		}

		public override FileManager ZQ
		{
			get
			{
				// Uses the same zza.PS.RC through which the list loads and saves.
				return zza.PS.RC;
			}
		}

		/// <summary>
		/// BE, JP and UX read and write the wrapped record's Name, Number and State directly.
		/// </summary>
		public string BE
		{
			get
			{
				return this.BT.Name;
			}
			set
			{
				this.BT.Name=value;
			}
		}

		public string JP
		{
			get
			{
				return this.BT.Number;
			}
			set
			{
				this.BT.Number=value;
			}
		}

		public FFI UX
		{
			get
			{
				return this.BT.State;
			}
			set
			{
				this.BT.State=value;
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
		/// Both title interfaces map to MI, so an edit through one is seen through the other.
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

		IDeviceTask IThumbnailSource.HB(IDataTarget itemHandler,System.Drawing.Size screenSize,SyncCompletedHandler handler,object args)
		{
			return base.HB(itemHandler,screenSize,handler,args);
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
