/*
 * Holds sync anchor and version pairs and reads and writes an SQLite voicemail database.
 * Statistics owns a fixed set of StatItem objects and exposes them through SEI properties. Its NHB
 * bumps the sync version and resets the items, and each StatItem keeps one anchor and version pair
 * plus an empty flag. VoicemailDB reads rows as IWB objects and copies each into an
 * IOSVoicemailRecord. On save it builds JWB parameter objects from the facade and its records and
 * routes them by the item's change state.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using WUL;
using ZALRELIN;
using ZALRELIN.Device;

namespace A
{
	internal class Statistics : PEI, ISyncVersioned
	{
		private CBI owner;
		private ZGK syncState;
		private int syncVersion;
		private StatItem hw;
		private StatItem hx;
		private StatItem AB;
		private StatItem BB;
		private StatItem hy;
		private StatItem DB;
		private StatItem EB;
		private StatItem FB;
		private StatItem GB;
		private StatItem HB;
		private StatItem IB;
		private StatItem JB;
		private StatItem KB;
		private StatItem LB;
		private StatItem MB;
		private StatItem NB;
		private StatItem OB;
		private StatItem PB;
		private StatItem QB;
		private StatItem RB;
		private StatItem SB;
		private StatItem TB;
		private StatItem UB;
		private StatItem VB;
		/// <summary>
		/// All 24 items are created here, so every property below returns a non-null item from
		/// construction on.
		/// </summary>
		internal Statistics(CBI I)
		{
			this.owner = I;
			this.hw = new StatItem();
			this.hx = new StatItem();
			this.AB = new StatItem();
			this.KB = new StatItem();
			this.BB = new StatItem();
			this.DB = new StatItem();
			this.hy = new StatItem();
			this.EB = new StatItem();
			this.GB = new StatItem();
			this.FB = new StatItem();
			this.HB = new StatItem();
			this.IB = new StatItem();
			this.JB = new StatItem();
			this.LB = new StatItem();
			this.MB = new StatItem();
			this.NB = new StatItem();
			this.OB = new StatItem();
			this.PB = new StatItem();
			this.QB = new StatItem();
			this.RB = new StatItem();
			this.SB = new StatItem();
			this.TB = new StatItem();
			this.UB = new StatItem();
			this.VB = new StatItem();
		}
		/// <summary>
		/// Increments syncVersion and sets syncState to ZGK.I before resetting the items, so after
		/// a reset SyncVersion differs from any value read earlier.
		/// </summary>
		internal void NHB()
		{
			this.syncVersion++;
			this.syncState = ZGK.I;
			this.hw.FB();
			this.hx.FB();
			this.AB.FB();
			this.KB.FB();
			this.BB.FB();
			this.DB.FB();
			this.hy.FB();
			this.EB.FB();
			this.GB.FB();
			this.FB.FB();
			this.HB.FB();
			this.IB.FB();
			this.LB.FB();
			this.MB.FB();
			this.NB.FB();
			this.OB.FB();
			this.PB.FB();
			this.QB.FB();
			this.RB.FB();
			this.SB.FB();
			this.TB.FB();
			this.UB.FB();
			this.VB.FB();
		}
		public IDeviceTask Z(SyncCompletedHandler I, object Z)
		{
			return new TTK(false, I, Z);
		}
		public ZGK SyncState
		{
			get
			{
				return this.syncState;
			}
		}
		public int SyncVersion
		{
			get
			{
				return this.syncVersion;
			}
		}
		public AHK CB
		{
			get
			{
				return AHK.Z;
			}
		}
		/// <summary>
		/// Property names do not follow field order. NQ returns KB, OQ returns EB, PQ returns BB,
		/// SQ returns FB, LD returns GB, SK returns IB and NK returns HB.
		/// </summary>
		public SEI KQ
		{
			get
			{
				return this.hw;
			}
		}
		public SEI LQ
		{
			get
			{
				return this.hx;
			}
		}
		public SEI MQ
		{
			get
			{
				return this.AB;
			}
		}
		public SEI NQ
		{
			get
			{
				return this.KB;
			}
		}
		public SEI OQ
		{
			get
			{
				return this.EB;
			}
		}
		public SEI PQ
		{
			get
			{
				return this.BB;
			}
		}
		public SEI JN
		{
			get
			{
				return this.hy;
			}
		}
		public SEI RQ
		{
			get
			{
				return this.DB;
			}
		}
		public SEI SQ
		{
			get
			{
				return this.FB;
			}
		}
		public SEI LD
		{
			get
			{
				return this.GB;
			}
		}
		public SEI SK
		{
			get
			{
				return this.IB;
			}
		}
		public SEI NK
		{
			get
			{
				return this.HB;
			}
		}
		public SEI TQ
		{
			get
			{
				return this.JB;
			}
		}
		/// <summary>
		/// This explicit interface property is reachable only through an ISyncVersioned reference.
		/// It returns LB and is separate from the internal method NHB.
		/// </summary>
		SEI ISyncVersioned.NHB
		{
			get
			{
				return this.LB;
			}
		}
		public SEI VD
		{
			get
			{
				return this.MB;
			}
		}
		public SEI MH
		{
			get
			{
				return this.NB;
			}
		}
		public SEI SS
		{
			get
			{
				return this.OB;
			}
		}
		public SEI LX
		{
			get
			{
				return this.PB;
			}
		}
		public SEI FX
		{
			get
			{
				return this.QB;
			}
		}
		public SEI RX
		{
			get
			{
				return this.RB;
			}
		}
		public SEI OHB
		{
			get
			{
				return this.SB;
			}
		}
		public SEI PHB
		{
			get
			{
				return this.TB;
			}
		}
		public SEI QHB
		{
			get
			{
				return this.UB;
			}
		}
		public SEI RHB
		{
			get
			{
				return this.VB;
			}
		}
	}
	internal class StatItem : SEI, TEI
	{
		private string name;
		private GFI type;
		/// <summary>
		/// -1 marks an unset anchor and version, and FB() restores both along with the empty flag.
		/// </summary>
		private long anchor = -1L;
		private int version = -1;
		internal ZGK ie;
		private bool isEmpty;
		public void FB()
		{
			this.version = -1;
			this.anchor = -1L;
			this.isEmpty = true;
		}
		/// <summary>
		/// Copies version and anchor from another SEI, while a null or non-SEI argument changes
		/// nothing. The empty flag is left alone, so FB(new StatItem(3, 42)) gives version 3 and
		/// anchor 42 and CB keeps its value.
		/// </summary>
		public void FB(object I)
		{
			SEI sEI = I as SEI;
			if (sEI != null)
			{
				this.version = sEI.Z;
				this.anchor = sEI.I;
			}
		}
		public StatItem()
		{
			this.isEmpty = true;
		}
		/// <summary>
		/// Sets ie to ZGK.AB; isEmpty keeps its default of false, so CB reports false.
		/// </summary>
		public StatItem(string I, GFI Z, int AB, long BB)
		{
			this.name = I;
			this.type = Z;
			this.version = AB;
			this.anchor = BB;
			this.ie = ZGK.AB;
		}
		public StatItem(int I, long Z)
		{
			this.version = I;
			this.anchor = Z;
			this.isEmpty = false;
		}
		public string DB
		{
			get
			{
				return this.name;
			}
			set
			{
				this.name = value;
			}
		}
		public GFI EB
		{
			get
			{
				return this.type;
			}
			set
			{
				this.type = value;
			}
		}
		public long I
		{
			get
			{
				return this.anchor;
			}
			set
			{
				this.anchor = value;
			}
		}
		public int Z
		{
			get
			{
				return this.version;
			}
			set
			{
				this.version = value;
			}
		}
		public bool CB
		{
			get
			{
				return this.isEmpty;
			}
			set
			{
				this.isEmpty = value;
			}
		}
	}
	public class BaseVoicemailRecord : BasePlayableMediaRecord
	{
		public string I;
		public FFI ih;
	}
	public class IOSVoicemailRecord : BaseVoicemailRecord
	{
		public long I;
		public string ii;
	}
	/// <summary>
	/// Voicemail facade: BE is the sender held on the BaseObjectRecord base, and JP is the callback number held
	/// on BaseVoicemailRecord.
	/// </summary>
	public abstract class BaseVoicemail<I> : BasePlayableMedia<I> where I : BaseVoicemailRecord, new()
	{
		public BaseVoicemail()
		{
		}
		public BaseVoicemail(I I) : base(I)
		{
		}
		public string BE
		{
			get
			{
				return ((BaseObjectRecord)base.BT).I;
			}
			set
			{
				((BaseObjectRecord)base.BT).I = value;
			}
		}
		public string JP
		{
			get
			{
				return base.BT.I;
			}
			set
			{
				base.BT.I = value;
			}
		}
		public FFI UX
		{
			get
			{
				return base.BT.ih;
			}
			set
			{
				base.BT.ih = value;
			}
		}
	}
	public class VoicemailDB : GWB, IDisposable
	{
		private static class HWB
		{
			public static string I = TWB.I(71699);
			public static string Z = TWB.I(72047);
		}
		private class IWB
		{
			public int id;
			public int uid;
			public DateTime addedtime;
			public string token;
			public string sender;
			public string number;
			public int duration;
			public int state;
			/// <summary>
			/// Hidden fields are chosen by cast. The int id goes to BasePlayableMediaRecord.I, uid
			/// to this class's long I, sender to BaseObjectRecord.I and number to
			/// BaseVoicemailRecord.I. addedtime fills both ek and BaseObjectRecord.Z.
			/// </summary>
			public void I(IOSVoicemailRecord I)
			{
				((BasePlayableMediaRecord)I).I = this.id;
				I.I = (long)this.uid;
				I.ek = (((BaseObjectRecord)I).Z = this.addedtime);
				I.ii = this.token;
				((BaseObjectRecord)I).I = this.sender;
				((BaseVoicemailRecord)I).I = this.number;
				I.em = this.duration;
				I.ih = (FFI)this.state;
				string text;
				((BaseFileMediaRecord)I).Z = (text = TWB.I(72090));
				string text2;
				((BaseFileMediaRecord)I).I = (text2 = this.uid.ToString() + TWB.I(72097));
				((BaseFileMediaRecord)I).AB = RPK.AB(TWB.I(72106), text2);
				I.ei = MediaType.Message;
				((BaseMediaRecord)I).I = MediaCategoryType.Camera;
				I.el = PXH.Z;
				I.BB = HQK.Z(text);
			}
		}
		private class JWB
		{
			public long ROWID;
			public long remote_uid;
			public long date;
			public string token;
			public string sender;
			public string callback_num;
			public int duration;
			public long expiration;
			public long trashed_date;
			public int flags;
			public JWB(EFI I, IOSVoicemailRecord Z)
			{
				this.ROWID = ((BasePlayableMediaRecord)Z).I;
				this.remote_uid = Z.I;
				this.sender = I.BE;
				this.callback_num = I.JP;
				this.duration = (int)((IPlayableMediaInfo)I).PM;
				this.flags = (int)I.UX;
				// A null or empty record token is replaced by a fixed default. date and expiration
				// both take the same converted RB timestamp, and trashed_date is always 0.
				if (string.IsNullOrEmpty(Z.ii))
				{
					this.token = TWB.I(72165);
				}
				else
				{
					this.token = Z.ii;
				}
				this.date = (this.expiration = (long)YNK.FB(((ITimestampedItem)I).RB));
				this.trashed_date = 0L;
			}
		}
		protected string ij;
		protected Version ik;
		protected ZKK il;
		private long lastRowId;
		~VoicemailDB()
		{
			EB(false);
		}
		/// <summary>
		/// Takes the version before the path, the reverse of ReminderDB's constructor order.
		/// </summary>
		public VoicemailDB(Version I, string Z)
		{
			this.ik = I;
			this.ij = Z;
			this.il = new ZKK(this.ij, SQLiteDateFormats.UnixEpoch, DateTimeKind.Utc, SQLiteJournalModeEnum.Wal, SQLiteConnectionFlags.LogCallbackException | SQLiteConnectionFlags.NoBindFunctions);
		}
		public void Dispose()
		{
			EB(true);
			GC.SuppressFinalize(this);
		}
		public void EB(bool I)
		{
			if (this.il != null)
			{
				this.il.Dispose();
			}
		}
		private int EB()
		{
			return this.il.Z(TWB.I(71479), new SQLiteParameter[0]);
		}
		public int Z()
		{
			return this.il.Z(TWB.I(71544), new SQLiteParameter[0]);
		}
		public IList<IOSVoicemailRecord> AB()
		{
			List<IOSVoicemailRecord> list = new List<IOSVoicemailRecord>();
			if (this.I)
			{
				List<VoicemailDB.IWB> list2 = this.il.I<VoicemailDB.IWB>(VoicemailDB.HWB.I);
				if (list2 != null && list2.Count > 0)
				{
					foreach (VoicemailDB.IWB current in list2)
					{
						IOSVoicemailRecord eWB = new IOSVoicemailRecord();
						current.I(eWB);
						list.Add(eWB);
					}
				}
			}
			return list;
		}
		public int BB(EFI I)
		{
			int result = 0;
			switch (((IDeviceItem)I).FAB)
			{
			case IWH.Added:
			{
				VoicemailDB.JWB parameter = new VoicemailDB.JWB(I, AZB.I(((IDeviceItem)I).BT));
				// The new row id is one more than the value from EB(), so 41 gives 42. lastRowId
				// is updated only when the statement changed at least one row.
				parameter.ROWID = this.EB() + 1L;
				result = this.EB(TWB.I(71605), (IDeviceItem)I, parameter);
				if (result > 0)
				{
					this.lastRowId = parameter.ROWID;
				}
				break;
			}
			case IWH.Deleted:
				return this.EB(I);
			case IWH.Modified:
			{
				// Modified sends the previous record JGB first and the current BT second, through
				// the same statement used for Added. States other than Added, Deleted and Modified
				// return 0.
				VoicemailDB.JWB parameter = new VoicemailDB.JWB(I, AZB.I(((IDeviceItem)I).JGB));
				VoicemailDB.JWB parameter2 = new VoicemailDB.JWB(I, AZB.I(((IDeviceItem)I).BT));
				result = this.EB(TWB.I(71605), (IDeviceItem)I, parameter, parameter2);
				break;
			}
			}
			return result;
		}
		public int CB()
		{
			return this.il.I(VoicemailDB.HWB.Z);
		}
		public void DB()
		{
		}
		/// <summary>
		/// Unlike ReminderDB, the id is read through IObjectIdentifiable.
		/// </summary>
		private int EB(EFI I)
		{
			return this.il.I(TWB.I(71624), new SQLiteParameter[]
			{
				new SQLiteParameter(TWB.I(204), ((IObjectIdentifiable)I).TB)
			});
		}
		private long jq()
		{
			return this.il.I();
		}
		internal int EB(string I, IDeviceItem Z, object AB)
		{
			return this.EB(I, Z, null, AB);
		}
		/// <summary>
		/// After an Added change that touched at least one row, the item's TB is filled from jq()
		/// when it implements TBI.
		/// </summary>
		internal int EB(string I, IDeviceItem Z, object AB, object BB)
		{
			int num = SqliteHelperHelper.I(this.il, I, Z.FAB, AB, BB);
			if (num > 0 && Z.FAB == IWH.Added)
			{
				TBI tBI = Z as TBI;
				if (tBI != null)
				{
					tBI.TB = this.jq();
				}
			}
			return num;
		}
		public bool I
		{
			get
			{
				return File.Exists(this.ij);
			}
		}
	}
}
