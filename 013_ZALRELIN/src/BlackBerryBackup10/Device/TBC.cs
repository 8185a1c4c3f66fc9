using System;
using System.Collections.Generic;
using System.Data.SQLite;
using VirtualFS;
using ZALRELIN;
using BlackBerryBackupDevice;
using Backup10;

namespace BlackBerryBackup10.Device
{
	internal partial class TBC: GTB<WBC>, PZH, FWH, RBI, GZH, GHK
	{
		#region Объявление членов

		private VAC owner;
		private TBC.EBC groups;
		private TBC.FBC fhValues;
		private TBC.FBC ghValues;
		private TBC.GBC hhValues;
		private TBC.FBC ohValues;
		private TBC.HBC addresses;
		private TBC.JBC jhValues;
		private TBC.KBC dates;
		private TBC.FBC khValues;
		private TBC.IBC lhValues;
		private TBC.IBC mhValues;

		#region Классы

		internal partial class ABC<T0,Z>: ZALRELIN.Device.DataItemList<T0, Z>, RZH<Z> where T0:class, FWH, Z, new() where Z:class, EAI
		{
			protected TBC owner;

			public ABC()
			{

			}

			public ABC(TBC owner)
			{
				this.owner=owner;
			}

			public ABC(TBC owner,IEnumerable<Z> items):this(items)
			{
				this.owner=owner;
			}

			public virtual T0 I()
			{
				T0 e=new T0();
				Add(e);
				return e;
			}
			Z RZH<Z>.I()
			{
				return I();
			}
			Z RZH<Z>.OD(int id)
			{
				return OD(id);
			}

			void RZH<Z>.RejectChanges()
			{
				base.RejectChanges();
			}
		}

		internal class BBC<TItem,TInterface>: TBC.ABC<TItem,TInterface>, TZH<TInterface> where TItem:class, TInterface, new() where TInterface:class, FAI
		{
			public BBC()
			{

			}

			public BBC(IEnumerable<TInterface> items):base(items)
			{

			}

			public TInterface NHB(string name)
			{
				foreach(TInterface item in (IEnumerable<TInterface>)this)
				{
					TItem entry=(TItem)item;
					if(RFC.I(entry.BE,name))
					{
						return entry;
					}
				}
				return null;
			}

			public TInterface I(string name)
			{
				TItem e=base.I();
				TInterface entry=e;
                // The name is set only after the item is already in the list.
                entry.BE = name;
				return entry;
			}

			public TInterface I(int id)
			{
				// A numeric id is stored as its decimal text, so I(5) and I("5") create the same
				// name.
				return this.I(id.ToString());
			}

			TInterface TZH<TInterface>.I(string name)
			{
				return this.I(name);
			}

			TInterface TZH<TInterface>.I(int id)
			{
				return this.I(id);
			}
		}

		internal class DBC<TItem,TInterface>: BBC<TItem,TInterface> where TItem:class, TInterface, new() where TInterface:class, IAI
		{
			public DBC()
			{
			}

			public DBC(IEnumerable<TInterface> items):base(items)
			{
			}

			public TInterface I(string name,string value)
			{
				TInterface e=this.I(name);
				TInterface entry=e;
                // The value is set after the item has been added under its name.
                entry.WH = value;
				return entry;
			}

			public TInterface I(int id,string value)
			{
				return this.I(id.ToString(),value);
			}
		}

		internal class EBC: ABC<TBC.LBC, HAI>, SZH, TBC.SBC
		{
			public EBC(TBC owner):base(owner)
			{

			}

			public EBC(TBC owner,IEnumerable<HAI> items):base(owner,items)
			{

			}

			/// <summary>
			/// The group keeps a reference to the owning contact, which BE needs later to resolve
			/// the group name.
			/// </summary>
			public HAI I(int groupId)
			{
				HAI e=new TBC.LBC(owner,groupId);
				Add(e);
				return e;
			}

			public bool Contains(int groupid)
			{
				foreach(TBC.LBC group in (IEnumerable<HAI>)this)
				{
					if(group.VH==groupid)
					{
						return true;
					}
				}
				return false;
			}

			/// <summary>
			/// Rekeys the item found by OD(id); an id with no item is ignored.
			/// </summary>
			public void TH(int id,int newId)
			{
				TBC.LBC e=OD(id);
				if(e!=null)
				{
					e.TB=newId;
				}
			}
		}

		internal class FBC: DBC<TBC.MBC, IAI>, VZH, TBC.SBC, UZH<IAI>, TZH<IAI>
		{
			public FBC()
			{

			}

			public FBC(IEnumerable<IAI> items):base(items)
			{

			}

			public void TH(int id,int newId)
			{
				TBC.MBC e=OD(id);
				if(e!=null)
				{
					e.TB=newId;
				}
			}
			
			IAI UZH<IAI>.I(string name,string value)
			{
				return this.I(name, value);
			}

			IAI UZH<IAI>.I(int id,string value)
			{
				return this.I(id,value);
			}
		}

		internal class GBC: DBC<TBC.NBC, JAI>, WZH, TBC.SBC, UZH<JAI>, TZH<JAI>
		{
			public GBC()
			{

			}

			public GBC(IEnumerable<JAI> items):base(items)
			{

			}

			public void TH(int id,int newId)
			{
				TBC.NBC e=OD(id);
				if(e!=null)
				{
					e.TB=newId;
				}
			}

			JAI UZH<JAI>.I(string name,string value)
			{
				return this.I(name, value);
			}

			JAI UZH<JAI>.I(int id,string value)
			{
				return this.I(id,value);
			}
		}

		internal class HBC: BBC<TBC.PBC, LAI>, AAI, TBC.SBC
		{
			public HBC()
			{

			}

			public HBC(IEnumerable<LAI> items):base(items)
			{

			}

			public void TH(int id,int newId)
			{
				TBC.PBC e=OD(id);
				if(e!=null)
				{
					e.TB=newId;
				}
			}
		}

		internal class IBC: ABC<TBC.OBC, KAI>, XZH, TBC.SBC
		{
			public IBC()
			{

			}

			public IBC(IEnumerable<KAI> items):base(items)
			{

			}

			public KAI I(string text)
			{
				TBC.OBC e=new TBC.OBC(text);
				Add(e);
				return e;
			}

			public void TH(int id,int newId)
			{
				TBC.OBC e=OD(id);
				if(e!=null)
				{
					e.TB=newId;
				}
			}
		}

		internal class JBC: BBC<TBC.QBC, MAI>, YZH, TBC.SBC
		{
			public JBC()
			{

			}

			public JBC(IEnumerable<MAI> items):base(items)
			{

			}

			public MAI I(string name,string primary,string secondary)
			{
				TBC.QBC e=new TBC.QBC(name,primary,secondary);
				Add(e);
				return e;
			}

			public MAI I(int id,string primary,string secondary)
			{
				return this.I(id.ToString(),primary,secondary);
			}

			public void TH(int id,int newId)
			{
				TBC.QBC e=OD(id);
				if(e!=null)
				{
					e.TB=newId;
				}
			}
		}

		internal class KBC: BBC<TBC.RBC, GAI>, ZZH, TBC.SBC
		{
			public KBC()
			{

			}

			public KBC(IEnumerable<GAI> items):base(items)
			{

			}

			public GAI I(string name,DateTime date)
			{
				GAI e=new TBC.RBC(name,date);
				Add(e);
				return e;
			}

			public GAI I(int id,DateTime date)
			{
				return this.I(id.ToString(),date);
			}

			public void TH(int id,int newId)
			{
				TBC.RBC e=OD(id);
				if(e!=null)
				{
					e.TB=newId;
				}
			}
		}

		internal class LBC: GTB<YBC>, HAI, EAI, ICloneable, RBI, FWH
		{
			private TBC owner;

			public LBC()
			{

			}

			internal LBC(TBC owner,int groupId)
			{
				this.owner=owner;
                // The group id lives in BT.I, and VH reads it back from there.
                BT.I = groupId;
			}

			public virtual object Clone()
			{
				TBC.LBC e=(TBC.LBC)MemberwiseClone();
				// Swaps in a cloned backing record so that edits to the clone do not reach the
				// original; the owner reference stays shared.
				e.BT=PHC.I(BT.Clone());
				return e;
			}

			public int TB
			{
				get
				{
					return ((XBC)BT).I;
				}
				set
				{
					((XBC)BT).I=value;
				}
			}

			public int VH
			{
				get
				{
					return BT.I;
				}
				set
				{
					BT.I=value;
				}
			}

			public string BE
			{
				get
				{
					// The name is looked up on each read through the owner's group list; an
					// unknown id gives an empty string. It would fail on an instance from the
					// parameterless constructor, because owner is null there.
					BAI group=owner.IGB.EH.OD(VH);
					if(group!=null)
					{
						return group.BE;
					}
					return string.Empty;
				}
			}
		}

		internal class MBC: GTB<BCC>, IAI, FAI, EAI, ICloneable, RBI, FWH
		{
			public MBC()
			{

			}

			public MBC(string name,string value)
			{
				((ACC)BT).I=name;
                // The name goes in through the ACC view of BT and the value through BT.Z.
                BT.Z = value;
			}

			public virtual object Clone()
			{
				TBC.MBC e=(TBC.MBC)MemberwiseClone();
				e.BT=QHC.I(BT.Clone());
				return e;
			}

			public int TB
			{
				get
				{
					return ((XBC)BT).I;
				}
				set
				{
					((XBC)BT).I=value;
				}
			}

			public string BE
			{
				get
				{
					return ((ACC)BT).I;
				}
				set
				{
					((ACC)BT).I=value;
				}
			}

			public string WH
			{
				get
				{
					return BT.Z;
				}
				set
				{
					BT.Z=value;
				}
			}

			public int XH
			{
				get
				{
					return BT.hn;
				}
				set
				{
					BT.hn=value;
				}
			}
		}

		internal class NBC: GTB<CCC>, JAI, IAI, FAI, EAI, ICloneable, RBI, FWH
		{
			public NBC()
			{

			}

			public NBC(string name,string value)
			{
				((ACC)BT).I=name;
                BT.Z = value;
			}

			public virtual object Clone()
			{
				TBC.NBC e=(TBC.NBC)MemberwiseClone();
				e.BT=RHC.I(BT.Clone());
				return e;
			}

			public int TB
			{
				get
				{
					return ((XBC)BT).I;
				}
				set
				{
					((XBC)BT).I=value;
				}
			}

            public string BE
			{
				get
				{
					return ((ACC)BT).I;
				}
				set
				{
					((ACC)BT).I=value;
				}
			}

			public string YH
			{
				get
				{
					return BT.I;
				}
				set
				{
					BT.I=value;
				}
			}

			public string WH
			{
				get
				{
					return BT.Z;
				}
				set
				{
					BT.Z=value;
				}
			}

		public int XH
		{
			       get
			       {
				    return BT.hn;
			       }
			       set
			       {
				    BT.hn=value;
			       }
		       }
		}

		internal class OBC: GTB<ZBC>, KAI, EAI, ICloneable, RBI, FWH
		{
			public OBC()
			{

			}

			public OBC(string text)
			{
                BT.I = text;
			}

			public virtual object Clone()
			{
				TBC.OBC e=(TBC.OBC)MemberwiseClone();
				e.BT=SHC.I(BT.Clone());
				return e;
			}

			public int TB
			{
				get
				{
					return ((XBC)BT).I;
				}
				set
				{
					((XBC)BT).I=value;
				}
			}

			public string WH
			{
				get
				{
					return BT.I;
				}
				set
				{
					BT.I=value;
				}
			}
		}

		internal class PBC: GTB<DCC>, LAI, FAI, EAI, ICloneable, RBI, FWH
		{
			public PBC()
			{

			}

			public PBC(string name)
			{
                ((ACC)BT).I = name;
			}

			public virtual object Clone()
			{
				TBC.PBC e=(TBC.PBC)MemberwiseClone();
				e.BT=THC.I(BT.Clone());
				return e;
			}

			public int TB
			{
				get
				{
					return ((XBC)BT).I;
				}
				set
				{
					((XBC)BT).I=value;
				}
			}

			public string BE
			{
				get
				{
					return ((ACC)BT).I;
				}
				set
				{
					((ACC)BT).I=value;
				}
			}

            public string ZH
			{
				get
				{
					return BT.CB;
				}
				set
				{
					BT.CB=value;
				}
			}

			public string AI
			{
				get
				{
					return BT.I;
				}
				set
				{
					BT.I=value;
				}
			}

			public string CI
			{
				get
				{
					return BT.Z;
				}
				set
				{
					BT.Z=value;
				}
			}

			public string DI
			{
				get
				{
					return BT.AB;
				}
				set
				{
					BT.AB=value;
				}
			}

			/// <summary>
			/// BI and II always read as empty strings, and writes to them are dropped.
			/// </summary>
			public string BI
			{
				get
				{
					return string.Empty;
				}
				set
				{

				}
			}

			public string EI
			{
				get
				{
					return BT.BB;
				}
				set
				{
					BT.BB=value;
				}
			}

			public string FI
			{
				get
				{
					return BT.DB;
				}
				set
				{
					BT.DB=value;
				}
			}

			public string GI
			{
				get
				{
					return BT.EB;
				}
				set
				{
					BT.EB=value;
				}
			}

			public string HI
			{
				get
				{
					return BT.FB;
				}
				set
				{
					BT.FB=value;
				}
			}

            public string II
			{
				get
				{
					return string.Empty;
				}
				set
				{
				}
			}
		}

		internal class QBC: GTB<ECC>, MAI, FAI, EAI, ICloneable, RBI, FWH
		{
			public QBC()
			{

			}

			public QBC(string name,string primary,string secondary)
			{
                ((ACC)BT).I = name;
                // primary and secondary go into BT.I and BT.BB, read back through KI and MI.
                BT.I = primary;
                BT.BB = secondary;
			}

			public virtual object Clone()
			{
				TBC.QBC e=(TBC.QBC)MemberwiseClone();
				e.BT=UHC.I(BT.Clone());
				return e;
			}

			public int TB
			{
				get
				{
					return ((XBC)BT).I;
				}
				set
				{
					((XBC)BT).I=value;
				}
			}

			public string BE
			{
				get
				{
					return ((ACC)BT).I;
				}
				set
				{
					((ACC)BT).I=value;
				}
			}

			public string JI
			{
				get
				{
					return BT.Z;
				}
				set
				{
					BT.Z=value;
				}
			}

			public string KI
			{
				get
				{
					return BT.I;
				}
				set
				{
					BT.I=value;
				}
			}

			public string LI
			{
				get
				{
					return BT.AB;
				}
				set
				{
					BT.AB=value;
				}
			}

			public string MI
			{
				get
				{
					return BT.BB;
				}
				set
				{
					BT.BB=value;
				}
			}

			public string NI
			{
				get
				{
					return BT.CB;
				}
				set
				{
					BT.CB=value;
				}
			}

			public string OI
			{
				get
				{
					return BT.DB;
				}
				set
				{
					BT.DB=value;
				}
			}

			public string PI
			{
				get
				{
					return BT.EB;
				}
				set
				{
					BT.EB=value;
				}
			}
		}

		internal class RBC: GTB<FCC>, GAI, FAI, EAI, ICloneable, RBI, FWH
		{
			public RBC()
			{

			}

			public RBC(string name,DateTime date)
			{
                ((ACC)BT).I = name;
                BT.I = date;
			}

			public virtual object Clone()
			{
				TBC.RBC e=(TBC.RBC)MemberwiseClone();
				e.BT=VHC.I(BT.Clone());
				return e;
			}

			public DateTime WH
			{
				get
				{
					return BT.I;
				}
				set
				{
					BT.I=value;
				}
			}

			public int TB
			{
				get
				{
					return ((XBC)BT).I;
				}
				set
				{
					((XBC)BT).I=value;
				}
			}

			public string BE
			{
				get
				{
					return ((ACC)BT).I;
				}
				set
				{
					((ACC)BT).I=value;
				}
			}
		}

		/// <summary>
		/// Lets an id be rekeyed in any of the contact's lists without knowing the list's item
		/// type.
		/// </summary>
		internal interface SBC
		{
			void TH(int id,int newId);
		}

		#endregion
		#endregion

		#region Конструкторы и финализаторы

		internal TBC(VAC owner)
		{
			this.owner=owner;
			// Only the group list gets the owner, because group names are resolved through it; the
			// other lists are created without one.
			groups=new TBC.EBC(this);
			fhValues=new TBC.FBC();
			ghValues=new TBC.FBC();
			hhValues=new TBC.GBC();
			ohValues=new TBC.FBC();
			addresses=new TBC.HBC();
			jhValues=new TBC.JBC();
			khValues=new TBC.FBC();
			lhValues=new TBC.IBC();
			mhValues=new TBC.IBC();
			dates=new TBC.KBC();
		}

		#endregion 

		#region Прочие методы

		public virtual object LG()
		{
            // The copy keeps the same owner, gets a cloned backing record, and gets new lists
            // built from the current items, so adding or removing items in the copy leaves this
            // contact's lists unchanged.
            TBC tbc = new TBC(owner);
            tbc.BT = OHC.I(BT.Clone());
            // The copied group list is bound to this instance rather than the copy.
            tbc.groups = new TBC.EBC(this, groups);
            tbc.fhValues = new TBC.FBC(fhValues);
            tbc.addresses = new TBC.HBC(addresses);
            tbc.ghValues = new TBC.FBC(ghValues);
            tbc.hhValues = new TBC.GBC(hhValues);
            tbc.jhValues = new TBC.JBC(jhValues);
            tbc.khValues = new TBC.FBC(khValues);
            tbc.lhValues = new TBC.IBC(lhValues);
            tbc.mhValues = new TBC.IBC(mhValues);
            tbc.dates = new TBC.KBC(dates);
            tbc.ohValues = new TBC.FBC(ohValues);
            return tbc;
		}

		public VAC IGB
		{
			get { return owner; }
		}

        public int TB
        {
            get
            {
                // The contact id is read from BT.I directly, whereas the nested items reach their
                // id through the XBC view of BT.
                return BT.I;
            }
            set
            {
                BT.I = value;
            }
        }

        public string MG
        {
            get
            {
                return BT.hf;
            }
            set
            {
                BT.hf = value;
            }
        }

        public string NG
        {
            get
            {
                return BT.hg;
            }
            set
            {
                BT.hg = value;
            }
        }

		public int NHB
		{
			get
			{
				return BT.Z;
			}
			set
			{
				BT.Z=value;
			}
		}

		public string OG
		{
			get
			{
				return BT.CB;
			}
			set
			{
				BT.CB=value;
			}
		}

		public string QG
		{
			get
			{
				return BT.DB;
			}
			set
			{
				BT.DB=value;
			}
		}

		public string RG
		{
			get
			{
				return BT.EB;
			}
			set
			{
				BT.EB=value;
			}
		}

		public string SG
		{
			get
			{
				return BT.hh;
			}
			set
			{
				BT.hh=value;
			}
		}

		public string TG
		{
			get
			{
				return BT.FB;
			}
			set
			{
				BT.FB=value;
			}
		}

		public string UG
		{
			get
			{
				return BT.GB;
			}
			set
			{
				BT.GB=value;
			}
		}

		public byte[] VG
		{
			get
			{
				return BT.hj;
			}
			set
			{
				BT.hj=value;
			}
		}

		public string WG
		{
			get
			{
				return BT.HB;
			}
			set
			{
				BT.HB=value;
			}
		}

		public DateTime XG
		{
			get
			{
				return BT.hk;
			}
			set
			{
				BT.hk=value;
			}
		}

        public DateTime SB
        {
            get
            {
                return BT.hl;
            }

            set
            {
                BT.hl = value;
            }
        }

		public string YG
		{
			get
			{
				return BT.IB;
			}
			set
			{
				BT.IB=value;
			}
		}

		public string ZG
		{
			get
			{
				return BT.JB;
			}
			set
			{
				BT.JB=value;
			}
		}

		public string AH
		{
			get
			{
				return BT.KB;
			}
			set
			{
				BT.KB=value;
			}
		}

		public string BH
		{
			get
			{
				return BT.LB;
			}
			set
			{
				BT.LB=value;
			}
		}

		public string CH
		{
			get
			{
				return BT.MB;
			}
			set
			{
				BT.MB=value;
			}
		}

		public bool DH
		{
			get
			{
				return BT.hm;
			}
			set
			{
				BT.hm=value;
			}
		}

		public SZH EH
		{
			get
			{
				return groups;
			}
		}

		public VZH FH
		{
			get
			{
				return fhValues;
			}
		}

		public VZH GH
		{
			get
			{
				return ghValues;
			}
		}

		public WZH HH
		{
			get
			{
				return hhValues;
			}
		}

		public AAI IH
		{
			get
			{
				return addresses;
			}
		}

		public YZH JH
		{
			get
			{
				return jhValues;
			}
		}

		public VZH KH
		{
			get
			{
				return khValues;
			}
		}

		public XZH LH
		{
			get
			{
				return lhValues;
			}
		}

		public XZH MH
		{
			get
			{
				return mhValues;
			}
		}

		public ZZH NH
		{
			get
			{
				return dates;
			}
		}

		public VZH OH
		{
			get
			{
				return ohValues;
			}
		}

		#endregion
	}
}
