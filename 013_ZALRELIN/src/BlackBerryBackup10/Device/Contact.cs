/*
 * Models one contact as scalar values kept in BT plus eleven property lists, all created by the
 * constructor and exposed through interface-typed properties. The nested lists share a generic
 * base. PropertyList adds default items, NamedPropertyList adds lookup and creation by the BE
 * name, and NormalPropertyList also sets WH. Int ids become names through ToString. Each concrete
 * list implements SBC.TH to renumber one item's TB. The nested item classes reassign BT when
 * cloned, and LG copies the whole contact in the same way.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using VirtualFS;
using ZALRELIN;
using BlackBerryBackupDevice;
using Backup10;

namespace BlackBerryBackup10.Device
{
	internal partial class Contact: GTB<WBC>, PZH, IDeviceItem, IIntIdentifiable, GZH, ISyncItem
	{
		#region Объявление членов

		/// <summary>
		/// Returned by IGB. GroupProperty.BE reaches the EH list of this value through it to turn a
		/// stored group id into a name.
		/// </summary>
		private VAC owner;
		/// <summary>
		/// The only list built with a reference to this contact, which its GroupProperty items need
		/// for BE. The other lists are created without one.
		/// </summary>
		private Contact.GroupPropertyList groups;
		private Contact.NormalPropertyList fhValues;
		private Contact.NormalPropertyList ghValues;
		private Contact.IMPropertyList hhValues;
		private Contact.NormalPropertyList ohValues;
		private Contact.AddressPropertyList addresses;
		private Contact.OrganizationPropertyList jhValues;
		private Contact.DatePropertyList dates;
		private Contact.NormalPropertyList khValues;
		private Contact.StringPropertyList lhValues;
		private Contact.StringPropertyList mhValues;

		#region Классы

		internal partial class PropertyList<T0,Z>: ZALRELIN.Device.DataItemList<T0, Z>, RZH<Z> where T0:class, IDeviceItem, Z, new() where Z:class, EAI
		{
			/// <summary>
			/// Set only by the constructors that take a Contact. GroupPropertyList is the one list
			/// in this file that passes it, so in every other list here it stays null.
			/// </summary>
			protected Contact owner;

			public PropertyList()
			{

			}

			public PropertyList(Contact owner)
			{
				this.owner=owner;
			}

			public PropertyList(Contact owner,IEnumerable<Z> items):this(items)
			{
				this.owner=owner;
			}

			/// <summary>
			/// Creates the item through the new() constraint, appends it and returns it. The named
			/// lists build on this, so their items are already in the list before BE or WH is
			/// assigned.
			/// </summary>
			public virtual T0 I()
			{
				T0 e=new T0();
				Add(e);
				return e;
			}
			/// <summary>
			/// The explicit RZH members forward to the public I, OD and RejectChanges so the list
			/// can be driven through that interface.
			/// </summary>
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

		/// <summary>
		/// Adds name-based lookup and creation on top of PropertyList. The name lives in each
		/// item's BE.
		/// </summary>
		internal class NamedPropertyList<TItem,TInterface>: Contact.PropertyList<TItem,TInterface>, TZH<TInterface> where TItem:class, TInterface, new() where TInterface:class, FAI
		{
			public NamedPropertyList()
			{

			}

			public NamedPropertyList(IEnumerable<TInterface> items):base(items)
			{

			}

			/// <summary>
			/// Scans the list in order and returns the first item for which RFC.I accepts its BE
			/// together with the given name, or null when none does. When names repeat, only the
			/// first is reachable here.
			/// </summary>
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

			/// <summary>
			/// The item is appended by the base I() before its name is set.
			/// </summary>
			public TInterface I(string name)
			{
				TItem e=base.I();
				TInterface entry=e;
                entry.BE = name;
				return entry;
			}

			/// <summary>
			/// Numeric ids are stored as names: I(3) creates an item whose BE is "3".
			/// </summary>
			public TInterface I(int id)
			{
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

		/// <summary>
		/// The list items also carry a value in WH.
		/// </summary>
		internal class NormalPropertyList<TItem,TInterface>: NamedPropertyList<TItem,TInterface> where TItem:class, TInterface, new() where TInterface:class, IAI
		{
			public NormalPropertyList()
			{
			}

			public NormalPropertyList(IEnumerable<TInterface> items):base(items)
			{
			}

			/// <summary>
			/// Creates a named item through I(name) and then sets WH. For example, I(5, "x") yields
			/// an item with BE "5" and WH "x".
			/// </summary>
			public TInterface I(string name,string value)
			{
				TInterface e=this.I(name);
				TInterface entry=e;
                entry.WH = value;
				return entry;
			}

			public TInterface I(int id,string value)
			{
				return this.I(id.ToString(),value);
			}
		}

		/// <summary>
		/// Holds group memberships as GroupProperty items that store a group id and need the owning
		/// contact to resolve their names.
		/// </summary>
		internal class GroupPropertyList: PropertyList<Contact.GroupProperty, HAI>, SZH, Contact.SBC
		{
			public GroupPropertyList(Contact owner):base(owner)
			{

			}

			public GroupPropertyList(Contact owner,IEnumerable<HAI> items):base(owner,items)
			{

			}

			/// <summary>
			/// Bypasses the base I() so the item gets the owner and group id from GroupProperty's
			/// internal constructor. No check for an existing id is made here; Contains reports
			/// whether one is present.
			/// </summary>
			public HAI I(int groupId)
			{
				HAI e=new Contact.GroupProperty(owner,groupId);
				Add(e);
				return e;
			}

			/// <summary>
			/// Matches on VH, the stored group id, not on TB, and returns false for an empty list.
			/// Every item must be a GroupProperty, since the foreach casts each one.
			/// </summary>
			public bool Contains(int groupid)
			{
				foreach(Contact.GroupProperty group in (IEnumerable<HAI>)this)
				{
					if(group.VH==groupid)
					{
						return true;
					}
				}
				return false;
			}

			/// <summary>
			/// Finds the item with OD(id) and writes newId into its TB. An unknown id leaves the
			/// list unchanged. The TH methods of the other lists follow the same pattern.
			/// </summary>
			public void TH(int id,int newId)
			{
				Contact.GroupProperty e=OD(id);
				if(e!=null)
				{
					e.TB=newId;
				}
			}
		}

		/// <summary>
		/// Concrete list of NormalProperty items. The explicit UZH members forward to the inherited
		/// name/value creators.
		/// </summary>
		internal class NormalPropertyList: NormalPropertyList<Contact.NormalProperty, IAI>, VZH, Contact.SBC, UZH<IAI>, TZH<IAI>
		{
			public NormalPropertyList()
			{

			}

			public NormalPropertyList(IEnumerable<IAI> items):base(items)
			{

			}

			public void TH(int id,int newId)
			{
				Contact.NormalProperty e=OD(id);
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

		/// <summary>
		/// The same name/value list shape, for IMAddressProperty items exposed as WZH.
		/// </summary>
		internal class IMPropertyList: NormalPropertyList<Contact.IMAddressProperty, JAI>, WZH, Contact.SBC, UZH<JAI>, TZH<JAI>
		{
			public IMPropertyList()
			{

			}

			public IMPropertyList(IEnumerable<JAI> items):base(items)
			{

			}

			public void TH(int id,int newId)
			{
				Contact.IMAddressProperty e=OD(id);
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

		/// <summary>
		/// Address items are created by name only, through NamedPropertyList.I. Their other fields
		/// are set afterwards through the AddressProperty members.
		/// </summary>
		internal class AddressPropertyList: NamedPropertyList<Contact.AddressProperty, LAI>, AAI, Contact.SBC
		{
			public AddressPropertyList()
			{

			}

			public AddressPropertyList(IEnumerable<LAI> items):base(items)
			{

			}

			public void TH(int id,int newId)
			{
				Contact.AddressProperty e=OD(id);
				if(e!=null)
				{
					e.TB=newId;
				}
			}
		}

		/// <summary>
		/// Items carry only text in WH and have no BE, so this list has no lookup by name.
		/// </summary>
		internal class StringPropertyList: PropertyList<Contact.StringProperty, KAI>, XZH, Contact.SBC
		{
			public StringPropertyList()
			{

			}

			public StringPropertyList(IEnumerable<KAI> items):base(items)
			{

			}

			/// <summary>
			/// Builds the item through StringProperty(text) rather than the base I(), so the text
			/// is set before the item is added.
			/// </summary>
			public KAI I(string text)
			{
				Contact.StringProperty e=new Contact.StringProperty(text);
				Add(e);
				return e;
			}

			public void TH(int id,int newId)
			{
				Contact.StringProperty e=OD(id);
				if(e!=null)
				{
					e.TB=newId;
				}
			}
		}

		internal class OrganizationPropertyList: NamedPropertyList<Contact.OrganizationProperty, MAI>, YZH, Contact.SBC
		{
			public OrganizationPropertyList()
			{

			}

			public OrganizationPropertyList(IEnumerable<MAI> items):base(items)
			{

			}

			/// <summary>
			/// Constructs the item with all three values before adding it. Primary is read back as
			/// KI and secondary as MI. The int overload names the item with id.ToString().
			/// </summary>
			public MAI I(string name,string primary,string secondary)
			{
				Contact.OrganizationProperty e=new Contact.OrganizationProperty(name,primary,secondary);
				Add(e);
				return e;
			}

			public MAI I(int id,string primary,string secondary)
			{
				return this.I(id.ToString(),primary,secondary);
			}

			public void TH(int id,int newId)
			{
				Contact.OrganizationProperty e=OD(id);
				if(e!=null)
				{
					e.TB=newId;
				}
			}
		}

		internal class DatePropertyList: NamedPropertyList<Contact.DateProperty, GAI>, ZZH, Contact.SBC
		{
			public DatePropertyList()
			{

			}

			public DatePropertyList(IEnumerable<GAI> items):base(items)
			{

			}

			/// <summary>
			/// Adds a DateProperty whose BE is name and whose WH is date. The int overload names it
			/// with id.ToString().
			/// </summary>
			public GAI I(string name,DateTime date)
			{
				GAI e=new Contact.DateProperty(name,date);
				Add(e);
				return e;
			}

			public GAI I(int id,DateTime date)
			{
				return this.I(id.ToString(),date);
			}

			public void TH(int id,int newId)
			{
				Contact.DateProperty e=OD(id);
				if(e!=null)
				{
					e.TB=newId;
				}
			}
		}

		/// <summary>
		/// Membership entry that stores only a group id. Its name is resolved from the owner on
		/// each read of BE.
		/// </summary>
		internal class GroupProperty: GTB<YBC>, HAI, EAI, ICloneable, IIntIdentifiable, IDeviceItem
		{
			private Contact owner;

			public GroupProperty()
			{

			}

			/// <summary>
			/// The only constructor that sets owner. Items made with the parameterless constructor
			/// have a null owner, so reading BE on them throws NullReferenceException.
			/// </summary>
			internal GroupProperty(Contact owner,int groupId)
			{
				this.owner=owner;
                BT.I = groupId;
			}

			/// <summary>
			/// MemberwiseClone copies references, so without the next line the clone would share BT
			/// with this item. BT is reassigned from PHC.I(BT.Clone()), while owner stays shared
			/// with the original.
			/// </summary>
			public virtual object Clone()
			{
				Contact.GroupProperty e=(Contact.GroupProperty)MemberwiseClone();
				e.BT=PHC.I(BT.Clone());
				return e;
			}

			/// <summary>
			/// TB goes through the XBC cast of BT and is what TH rewrites. VH reads BT.I directly.
			/// </summary>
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

			/// <summary>
			/// Read-only. Looks up VH in the owner's EH list on every call and returns string.Empty
			/// when OD finds no group with that id.
			/// </summary>
			public string BE
			{
				get
				{
					BAI group=owner.IGB.EH.OD(VH);
					if(group!=null)
					{
						return group.BE;
					}
					return string.Empty;
				}
			}
		}

		internal class NormalProperty: GTB<BCC>, IAI, FAI, EAI, ICloneable, IIntIdentifiable, IDeviceItem
		{
			public NormalProperty()
			{

			}

			/// <summary>
			/// The name goes through the ACC cast of BT and is read back as BE. The value is read
			/// back as WH.
			/// </summary>
			public NormalProperty(string name,string value)
			{
				((ACC)BT).I=name;
                BT.Z = value;
			}

			/// <summary>
			/// Same cloning pattern as GroupProperty, using QHC.I for the new BT.
			/// </summary>
			public virtual object Clone()
			{
				Contact.NormalProperty e=(Contact.NormalProperty)MemberwiseClone();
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

		internal class IMAddressProperty: GTB<CCC>, JAI, IAI, FAI, EAI, ICloneable, IIntIdentifiable, IDeviceItem
		{
			public IMAddressProperty()
			{

			}

			public IMAddressProperty(string name,string value)
			{
				((ACC)BT).I=name;
                BT.Z = value;
			}

			public virtual object Clone()
			{
				Contact.IMAddressProperty e=(Contact.IMAddressProperty)MemberwiseClone();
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

		internal class StringProperty: GTB<ZBC>, KAI, EAI, ICloneable, IIntIdentifiable, IDeviceItem
		{
			public StringProperty()
			{

			}

			/// <summary>
			/// The text is the item's only data. It is stored in BT.I and read back as WH.
			/// </summary>
			public StringProperty(string text)
			{
                BT.I = text;
			}

			public virtual object Clone()
			{
				Contact.StringProperty e=(Contact.StringProperty)MemberwiseClone();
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

		internal class AddressProperty: GTB<DCC>, LAI, FAI, EAI, ICloneable, IIntIdentifiable, IDeviceItem
		{
			public AddressProperty()
			{

			}

			/// <summary>
			/// Only the name is set here; the address fields are assigned through the properties
			/// below.
			/// </summary>
			public AddressProperty(string name)
			{
                ((ACC)BT).I = name;
			}

			public virtual object Clone()
			{
				Contact.AddressProperty e=(Contact.AddressProperty)MemberwiseClone();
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
			/// BI has no storage: it always reads as an empty string, and assignments are
			/// discarded.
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

            /// <summary>
            /// II behaves like BI: reads give an empty string, and writes are ignored.
            /// </summary>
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

		internal class OrganizationProperty: GTB<ECC>, MAI, FAI, EAI, ICloneable, IIntIdentifiable, IDeviceItem
		{
			public OrganizationProperty()
			{

			}

			/// <summary>
			/// Primary lands in BT.I, which KI reads, and secondary lands in BT.BB, which MI reads.
			/// </summary>
			public OrganizationProperty(string name,string primary,string secondary)
			{
                ((ACC)BT).I = name;
                BT.I = primary;
                BT.BB = secondary;
			}

			public virtual object Clone()
			{
				Contact.OrganizationProperty e=(Contact.OrganizationProperty)MemberwiseClone();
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

		internal class DateProperty: GTB<FCC>, GAI, FAI, EAI, ICloneable, IIntIdentifiable, IDeviceItem
		{
			public DateProperty()
			{

			}

			/// <summary>
			/// The name is read back as BE and the date as WH.
			/// </summary>
			public DateProperty(string name,DateTime date)
			{
                ((ACC)BT).I = name;
                BT.I = date;
			}

			public virtual object Clone()
			{
				Contact.DateProperty e=(Contact.DateProperty)MemberwiseClone();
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
		/// Lets any of the contact's lists renumber an item in place. TH looks the item up by id
		/// and sets its TB to newId, doing nothing if no item matches.
		/// </summary>
		internal interface SBC
		{
			void TH(int id,int newId);
		}

		#endregion
		#endregion

		#region Конструкторы и финализаторы

		/// <summary>
		/// Creates every list up front, so each list accessor returns a list for a newly built
		/// contact. Only groups receives this contact.
		/// </summary>
		internal Contact(VAC owner)
		{
			this.owner=owner;
			groups=new Contact.GroupPropertyList(this);
			fhValues=new Contact.NormalPropertyList();
			ghValues=new Contact.NormalPropertyList();
			hhValues=new Contact.IMPropertyList();
			ohValues=new Contact.NormalPropertyList();
			addresses=new Contact.AddressPropertyList();
			jhValues=new Contact.OrganizationPropertyList();
			khValues=new Contact.NormalPropertyList();
			lhValues=new Contact.StringPropertyList();
			mhValues=new Contact.StringPropertyList();
			dates=new Contact.DatePropertyList();
		}

		#endregion 

		#region Прочие методы

		/// <summary>
		/// The copy is created with the same owner and gets BT from OHC.I(BT.Clone()). Each of the
		/// eleven lists its constructor just made is then replaced by one built from this contact's
		/// list through the IEnumerable constructor.
		/// </summary>
		public virtual object LG()
		{
            Contact tbc = new Contact(owner);
            tbc.BT = OHC.I(BT.Clone());
            tbc.groups = new Contact.GroupPropertyList(this, groups);
            tbc.fhValues = new Contact.NormalPropertyList(fhValues);
            tbc.addresses = new Contact.AddressPropertyList(addresses);
            tbc.ghValues = new Contact.NormalPropertyList(ghValues);
            tbc.hhValues = new Contact.IMPropertyList(hhValues);
            tbc.jhValues = new Contact.OrganizationPropertyList(jhValues);
            tbc.khValues = new Contact.NormalPropertyList(khValues);
            tbc.lhValues = new Contact.StringPropertyList(lhValues);
            tbc.mhValues = new Contact.StringPropertyList(mhValues);
            tbc.dates = new Contact.DatePropertyList(dates);
            tbc.ohValues = new Contact.NormalPropertyList(ohValues);
            return tbc;
		}

		public VAC IGB
		{
			get { return owner; }
		}

        /// <summary>
        /// The contact id is kept in BT.I. Each scalar property below reads and writes one member
        /// of BT with no conversion or validation.
        /// </summary>
        public int TB
        {
            get
            {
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

		/// <summary>
		/// The list properties return the contact's own list objects, so items added through them
		/// belong to this contact. LG is the only code here that swaps these lists, and only on the
		/// new copy.
		/// </summary>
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
