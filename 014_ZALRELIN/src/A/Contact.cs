/*
 * Wraps a device contact record for editing and sync. Scalar fields read and write straight
 * through the record. Each repeated section is held as a list of small wrapper objects around the
 * record's own sub-records: groups, emails, phone numbers, IM addresses, SIP entries, addresses,
 * organizations, websites, nicknames, notes and dates. When a contact is built from a loaded
 * record, each sub-record is placed into a new wrapper in the matching list. Reading the record
 * back turns every list into record arrays again, so the lists hold the authoritative data. All
 * eleven lists report changes to one handler.
 */
using System;
using System.Collections.Generic;
using ZALRELIN.Device.BlackBerry.Serialization;
using ZALRELIN.Device;

namespace A
{
	internal class Contact : DeviceObject<ContactRecord>, PZH, IDeviceItem, IIntIdentifiable, GZH, ISyncItem
	{
		#region NestedType

		#region PropertyRecords
		internal class Property<I> : GTB<I>, IDeviceItem, IIntIdentifiable, EAI, ICloneable where I : ContactRecord.PropertyRecord, new()
		{
			public Property()
			{
			}

			public int TB
			{
				get
				{
					return this.BT.Id;
				}
				set
				{
					this.BT.Id = value;
				}
			}

			/// <summary>
			/// Copies state from A by replacing this wrapper's record with a clone of A's record,
			/// so the two wrappers do not share one record object afterwards.
			/// </summary>
			public virtual void ND(Property<I> A)
			{
				this.BT = (I)A.BT.Clone();
			}

			/// <summary>
			/// Creates an instance of the runtime type rather than Property&lt;I&gt;, so subclasses
			/// clone as themselves; this needs a parameterless constructor on each subclass, which
			/// every subclass here has.
			/// </summary>
			public virtual object Clone()
			{
				Property<I> RecordItem = (Property<I>)Activator.CreateInstance(this.GetType());
				RecordItem.ND(this);
				return RecordItem;
			}
		}

		/// <summary>
		/// Adds the sub-record's Name as BE; the named lists create and search entries by this
		/// name.
		/// </summary>
		internal class NamedProperty<Z> : Property<Z>, IDeviceItem, IIntIdentifiable, EAI, FAI where Z : ContactRecord.NamedPropertyRecord, new()
		{


			public NamedProperty()
			{
			}

			public string BE
			{
				get
				{
					return this.BT.Name;
				}
				set
				{
					this.BT.Name = value;
				}
			}
		}

		internal class NormalProperty<AB> : NamedProperty<AB>, IDeviceItem, IIntIdentifiable, EAI, FAI, IAI where AB : ContactRecord.NormalPropertyRecord, new()
		{

			public NormalProperty()
			{
			}

			public string WH
			{
				get
				{
					return this.BT.Value;
				}
				set
				{
					this.BT.Value = value;
				}
			}

			public int XH
			{
				get
				{
					return this.BT.Primary;
				}
				set
				{
					this.BT.Primary = value;
				}
			}
		}

		internal class IMAddressProperty : NormalProperty<ContactRecord.IMAddressPropertyRecord>, JAI
		{
			public IMAddressProperty()
			{
			}

			public string YH
			{
				get
				{
					return this.BT.ServiceProvider;
				}
				set
				{
					this.BT.ServiceProvider = value;
				}
			}
		}

		internal class GroupProperty : Property<ContactRecord.GroupPropertyRecord>, IDeviceItem, IIntIdentifiable, EAI, HAI
		{
			/// <summary>
			/// Owning contact, used only to resolve the group name; it stays null after the
			/// parameterless constructor until GroupPropertyList.Add sets it.
			/// </summary>
			internal Contact I;

			public GroupProperty()
			{
			}

			public GroupProperty(Contact I)
			{
				this.I = I;
			}

			public int VH
			{
				get
				{
					return this.BT.GroupId;
				}
				set
				{
					this.BT.GroupId = value;
				}
			}

			public string BE
			{
				get
				{
					BAI Group = this.I.I.EH.OD(VH);
					if (Group != null)
						return Group.BE;

					return string.Empty;
				}
			}
		}

		/// <summary>
		/// Non-generic form used for the email, phone number, SIP and website lists.
		/// </summary>
		internal class NormalProperty : NormalProperty<ContactRecord.NormalPropertyRecord>
		{
			public NormalProperty()
			{
			}
		}

		/// <summary>
		/// Unnamed single-value wrapper used for the nickname and note lists.
		/// </summary>
		internal class StringProperty : Property<ContactRecord.StringPropertyRecord>, IDeviceItem, IIntIdentifiable, EAI, KAI
		{

			public StringProperty()
			{
			}

			public StringProperty(string I)
			{
				this.BT.Value = I;
			}

			public string WH
			{
				get
				{
					return this.BT.Value;
				}
				set
				{
					this.BT.Value = value;
				}
			}
		}

		internal class AddressProperty : NamedProperty<ContactRecord.AddressPropertyRecord>, IDeviceItem, IIntIdentifiable, EAI, FAI, LAI
		{
			public AddressProperty()
			{
			}

			public AddressProperty(string I)
			{
				this.BT.Name = I;
			}

			public string AI
			{
				get
				{
					return this.BT.Country;
				}
				set
				{
					this.BT.Country = value;
				}
			}

			public string CI
			{
				get
				{
					return this.BT.Province;
				}
				set
				{
					this.BT.Province = value;
				}
			}

			public string DI
			{
				get
				{
					return this.BT.City;
				}
				set
				{
					this.BT.City = value;
				}
			}

			/// <summary>
			/// No record field backs BI: reads always give an empty string and writes are
			/// discarded. II below behaves the same way.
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
					return this.BT.Street;
				}
				set
				{
					this.BT.Street = value;
				}
			}

			public string ZH
			{
				get
				{
					return this.BT.Address;
				}
				set
				{
					this.BT.Address = value;
				}
			}

			public string FI
			{
				get
				{
					return this.BT.PostalCode;
				}
				set
				{
					this.BT.PostalCode = value;
				}
			}

			public string GI
			{
				get
				{
					return this.BT.POBox;
				}
				set
				{
					this.BT.POBox = value;
				}
			}

			public string HI
			{
				get
				{
					return this.BT.ExtendedData;
				}
				set
				{
					this.BT.ExtendedData = value;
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

		internal class OrganizationProperty : NamedProperty<ContactRecord.OrganizationPropertyRecord>, IDeviceItem, IIntIdentifiable, EAI, FAI, MAI
		{
			public OrganizationProperty()
			{
			}

			public OrganizationProperty(string I, string Z, string AB)
			{
				this.BT.Name = I;
				this.BT.Company = Z;
				this.BT.Title = AB;
			}

			public string KI
			{
				get
				{
					return this.BT.Company;
				}
				set
				{
					this.BT.Company = value;
				}
			}

			public string JI
			{
				get
				{
					return this.BT.Department;
				}
				set
				{
					this.BT.Department = value;
				}
			}

			public string LI
			{
				get
				{
					return this.BT.Job;
				}
				set
				{
					this.BT.Job = value;
				}
			}

			public string MI
			{
				get
				{
					return this.BT.Title;
				}
				set
				{
					this.BT.Title = value;
				}
			}

			public string NI
			{
				get
				{
					return this.BT.Symbol;
				}
				set
				{
					this.BT.Symbol = value;
				}
			}

			public string OI
			{
				get
				{
					return this.BT.CompanyPronunciation;
				}
				set
				{
					this.BT.CompanyPronunciation = value;
				}
			}

			public string PI
			{
				get
				{
					return this.BT.OfficeLocation;
				}
				set
				{
					this.BT.OfficeLocation = value;
				}
			}
		}

		internal class DateProperty : NamedProperty<ContactRecord.DatePropertyRecord>, IDeviceItem, IIntIdentifiable, EAI, FAI, GAI
		{
			public DateProperty()
			{
			}

			public DateProperty(string I, DateTime Z)
			{
				this.BT.Name = I;
				// The date is stored on the record in the form RJC.I produces; WH converts it back
				// through RJC.Z on each read.
				this.BT.Value = RJC.I(Z);
			}

			public DateTime WH
			{
				get
				{
					return RJC.Z(this.BT.Value);
				}
				set
				{
					this.BT.Value = RJC.I(value);
				}
			}
		}
		#endregion

		#region ListSet
		/// <summary>
		/// Base list for the sub-record wrappers. Contact is set only by the constructor that takes
		/// a Contact.
		/// </summary>
		internal class PropertyList<BB, CB> : DataItemList<BB, CB>, RZH<CB> where BB : class, CB, IDeviceItem, new() where CB : class, EAI
		{
			/// <summary>
			/// Only GroupPropertyList passes a contact, so in every other list this stays null.
			/// </summary>
			protected Contact Contact;

			public PropertyList()
			{

			}

			public PropertyList(Contact I) : this()
			{
				Contact = I;
			}

			/// <summary>
			/// Creates an empty wrapper and adds it through Add, so an override such as
			/// GroupPropertyList.Add still sees the item; the Contact constructor uses this to fill
			/// its lists before swapping in each loaded sub-record.
			/// </summary>
			public virtual BB I()
			{
				BB Item = new BB();
				this.Add(Item);
				return Item;
			}

			#region Interface
			/// <summary>
			/// The explicit interface members forward to the class members, so callers holding only
			/// RZH work on the same list.
			/// </summary>
			CB RZH<CB>.I()
			{
				return this.I();
			}

			CB RZH<CB>.OD(int I)
			{
				return this.OD(I);
			}

			void RZH<CB>.RejectChanges()
			{
				this.RejectChanges();
			} 
			#endregion
		}

		internal class GroupPropertyList : PropertyList<GroupProperty, HAI>, SZH
		{
			public GroupPropertyList(Contact I)
				: base(I)
			{

			}

			public override void Add(GroupProperty item)
			{
				// Ties every added group wrapper to this list's contact, however the wrapper was
				// created, so its BE lookup has an owner.
				item.I = Contact;
				base.Add(item);
			}

			public HAI I(int I)
			{
				GroupProperty Group = new GroupProperty(Contact);
				Group.VH = I;
				this.Add(Group);
				return Group;
			}

			public bool Contains(int groupid)
			{
				// Linear scan over the group ids; an empty list gives false.
				foreach (GroupProperty Group in (IEnumerable<HAI>)this)
				{
					if (Group.VH == groupid)
						return true;
				}

				return false;
			}
		}

		internal class NamedPropertyList<DB, EB> : PropertyList<DB, EB>, TZH<EB> where DB : class, EB, new() where EB : class, FAI
		{
			public NamedPropertyList()
			{

			}

			public EB I(int I)
			{
				// Uses the number's decimal text as the name, so 3 becomes "3".
				return Add(I.ToString());
			}

			public EB Add(string name)
			{
				DB Item = I();
				EB Element = Item;
				Element.BE = name;
				return Element;
			}

			public EB NHB(string I)
			{
				DB Item;
				foreach (EB Element in (IEnumerable<EB>)this)
				{
					Item = (DB)Element;
					if (Item.BE == I)
						return Item;
				}

				return null;
			}

			#region Interface
			EB TZH<EB>.I(string I)
			{
				return this.Add(I);
			}

			EB TZH<EB>.I(int I)
			{
				return this.I(I);
			} 
			#endregion
		}

		internal class NormalPropertyList<FB, GB> : NamedPropertyList<FB, GB> where FB : class, GB, new() where GB : class, IAI
		{
			public NormalPropertyList()
			{

			}

			/// <summary>
			/// Adds an entry named I, then sets its value to Z; for example, I(2, "x") through the
			/// int overload adds name "2" with value "x".
			/// </summary>
			public GB I(string I, string Z)
			{
				GB Item = Add(I);
				GB El = Item;
				El.WH = Z;
				return El;
			}

			public GB I(int I, string Z)
			{
				return this.I(I.ToString(), Z);
			}
		}

		internal class NormalPropertyList : NormalPropertyList<NormalProperty, IAI>, VZH
		{
			public NormalPropertyList()
			{

			}

			#region Interface
			IAI UZH<IAI>.I(string I, string Z)
			{
				return this.I(I, Z);
			}

			IAI UZH<IAI>.I(int I, string Z)
			{
				return this.I(I, Z);
			} 
			#endregion
		}

		internal class IMPropertyList : NormalPropertyList<IMAddressProperty, JAI>, WZH
		{
			public IMPropertyList()
			{

			}

			public void TH(int I, int Z)
			{
				IMAddressProperty El = OD(I);
				if (El != null)
					El.TB = Z;
			}

			#region Interface
			JAI UZH<JAI>.I(string I, string Z)
			{
				return this.I(I, Z);
			}

			JAI UZH<JAI>.I(int I, string Z)
			{
				return this.I(I, Z);
			} 
			#endregion
		}

		internal class AddressPropertyList : NamedPropertyList<AddressProperty, LAI>, AAI
		{
			public AddressPropertyList()
			{
			}

			public void TH(int I, int Z)
			{
				AddressProperty El = OD(I);
				if (El != null)
					El.TB = Z;
			}
		}

		internal class StringPropertyList : PropertyList<StringProperty, KAI>, XZH
		{
			public StringPropertyList()
			{

			}

			public KAI I(string I)
			{
				// The text becomes the value; string entries carry no name.
				StringProperty note = new StringProperty(I);
				this.Add(note);

				return note;
			}

			public void TH(int I, int Z)
			{
				StringProperty El = OD(I);
				if (El != null)
					El.TB = Z;
			}
		}

		internal class OrganizationPropertyList : NamedPropertyList<OrganizationProperty, MAI>, YZH
		{
			public OrganizationPropertyList()
			{
			}

			public MAI I(string I, string Z, string AB)
			{
				// Builds the entry with name, company and title already set, then adds it, instead
				// of going through Add(string).
				OrganizationProperty El = new OrganizationProperty(I, Z, AB);
				base.Add(El);

				return El;
			}

			public MAI I(int I, string Z, string AB)
			{
				return this.I(I.ToString(), Z, AB);
			}

			public void TH(int I, int Z)
			{
				OrganizationProperty El = OD(I);
				if (El != null)
					El.TB = Z;
			}
		}

		internal class DatePropertyList : NamedPropertyList<DateProperty, GAI>, ZZH
		{
			public DatePropertyList()
			{

			}

			public GAI I(string I, DateTime Z)
			{
				// Builds the entry with name and converted date already set, then adds it.
				DateProperty El = new DateProperty(I, Z);
				Add(El);
				return El;
			}

			public GAI I(int I, DateTime Z)
			{
				return this.I(I.ToString(), Z);
			}

			public void TH(int I, int Z)
			{
				DateProperty El = OD(I);
				if (El != null)
					El.TB = Z;
			}
		}
		#endregion

		#endregion

		#region Fields
		/// <summary>
		/// Context passed in by the owner; nested GroupProperty reaches group names through its EH.
		/// </summary>
		private ALC I;
		/// <summary>
		/// As used by the constructor and by BT: cg holds groups, ch phone numbers, Z emails, ci
		/// addresses, AB websites, cj IM addresses, ck organizations, cl dates, cm nicknames, cn
		/// notes and BB SIP entries.
		/// </summary>
		private GroupPropertyList cg;
		private NormalPropertyList ch;
		private NormalPropertyList Z;
		private AddressPropertyList ci;
		private NormalPropertyList AB;
		private IMPropertyList cj;
		private OrganizationPropertyList ck;
		private DatePropertyList cl;
		private StringPropertyList cm;
		private StringPropertyList cn;
		private NormalPropertyList BB;
		#endregion

		#region Constructor

		public Contact(ALC I)
		{
			this.I = I;

			this.cg = new GroupPropertyList(this);
			this.Z = new NormalPropertyList();
			this.ch = new NormalPropertyList();
			this.cj = new IMPropertyList();
			this.BB = new NormalPropertyList();
			this.ci = new AddressPropertyList();
			this.ck = new OrganizationPropertyList();
			this.AB = new NormalPropertyList();
			this.cm = new StringPropertyList();
			this.cn = new StringPropertyList();
			this.cl = new DatePropertyList();

			// Each list is subscribed once here, so every list change reaches the handler a single
			// time.
			this.NHB();
		}

		public Contact(ALC I, ContactRecord Z)
			: this(I)
		{
			// The record is set before the lists are filled. Each wrapper then takes the loaded
			// sub-record object itself, not a copy, in place of the record it was created with.
			this.BT = Z;
			//GroupPropertyRecord
			foreach (var ele in Z.Groups)
			{
				var item = cg.I();
				item.BT = ele;
			}

			foreach (var ele in Z.Emails)
			{
				var item = this.Z.I();
				item.BT = ele;
			}

			foreach (var ele in Z.PhoneNumbers)
			{
				var item = ch.I();
				item.BT = ele;
			}

			foreach (var ele in Z.IMAddresses)
			{
				var item = cj.I();
				item.BT = ele;
			}

			foreach (var ele in Z.Sips)
			{
				var item = BB.I();
				item.BT = ele;
			}

			foreach (var ele in Z.Addresses)
			{
				var item = ci.I();
				item.BT = ele;
			}

			foreach (var ele in Z.Organizations)
			{
				var item = ck.I();
				item.BT = ele;
			}

			foreach (var ele in Z.Websites)
			{
				var item = AB.I();
				item.BT = ele;
			}

			foreach (var ele in Z.NickNames)
			{
				var item = cm.I();
				item.BT = ele;
			}

			foreach (var ele in Z.Notes)
			{
				var item = cn.I();
				item.BT = ele;
			}

			foreach (var ele in Z.Dates)
			{
				var item = cl.I();
				item.BT = ele;
			}
		}

		private void NHB()
		{
			this.cg.OHB += new MWH(this.NHB);
			this.Z.OHB += new MWH(this.NHB);
			this.ch.OHB += new MWH(this.NHB);
			this.cj.OHB += new MWH(this.NHB);
			this.BB.OHB += new MWH(this.NHB);
			this.ci.OHB += new MWH(this.NHB);
			this.ck.OHB += new MWH(this.NHB);
			this.AB.OHB += new MWH(this.NHB);
			this.cm.OHB += new MWH(this.NHB);
			this.cn.OHB += new MWH(this.NHB);
			this.cl.OHB += new MWH(this.NHB);
		}

		private void NHB(object I, NWH Z)
		{
			// For change kinds A, B and C, calls the base BAB only when the base FAB is IWH.C;
			// other kinds and other states are ignored.
			JWH AB = Z.I;
			switch (AB)
			{
				case JWH.A:
				case JWH.B:
				case JWH.C:
					if (base.FAB == IWH.C)
						base.BAB();
					break;
			}
		} 
		#endregion

		#region Overload
		public override ContactRecord BT
		{
			get
			{
				// Each read overwrites the record's eleven collections with GetRecords from the
				// lists, so anything put into those collections directly is replaced. Scalar
				// accessors such as OG also read through this getter and trigger the refresh.
				var I = base.BT;
				I.Groups = this.cg.GetRecords<ContactRecord.GroupPropertyRecord>();
				I.Emails = this.Z.GetRecords<ContactRecord.NormalPropertyRecord>();
				I.PhoneNumbers = this.ch.GetRecords<ContactRecord.NormalPropertyRecord>();
				I.IMAddresses = this.cj.GetRecords<ContactRecord.IMAddressPropertyRecord>();
				I.Sips = this.BB.GetRecords<ContactRecord.NormalPropertyRecord>();
				I.Addresses = this.ci.GetRecords<ContactRecord.AddressPropertyRecord>();
				I.Organizations = this.ck.GetRecords<ContactRecord.OrganizationPropertyRecord>();
				I.Websites = this.AB.GetRecords<ContactRecord.NormalPropertyRecord>();
				I.NickNames = this.cm.GetRecords<ContactRecord.StringPropertyRecord>();
				I.Notes = this.cn.GetRecords<ContactRecord.StringPropertyRecord>();
				I.Dates = this.cl.GetRecords<ContactRecord.DatePropertyRecord>();

				return I;
			}
		}


		public override void AU()
		{
			// Accepts changes on the base first, then on each list. ContactList calls this right
			// after loading, so loaded data starts out unchanged.
			base.AU();

			this.cg.AcceptChanges();
			this.Z.AcceptChanges();
			this.ch.AcceptChanges();
			this.cj.AcceptChanges();
			this.BB.AcceptChanges();
			this.ci.AcceptChanges();
			this.ck.AcceptChanges();
			this.AB.AcceptChanges();
			this.cm.AcceptChanges();
			this.cn.AcceptChanges();
			this.cl.AcceptChanges();
		}
		#endregion
		#region Properties
		public string OG
		{
			get
			{
				return BT.GivenName;
			}
			set
			{
				BT.GivenName = value;
			}
		}

		public string QG
		{
			get
			{
				return BT.MiddleName;
			}
			set
			{
				BT.MiddleName = value;
			}
		}

		public string RG
		{
			get
			{
				return BT.FamilyName;
			}
			set
			{
				BT.FamilyName = value;
			}
		}

		public string TG
		{
			get
			{
				return BT.FormalName;
			}
			set
			{
				BT.FormalName = value;
			}
		}

		public byte[] VG
		{
			get
			{
				return BT.PictureData;
			}
			set
			{
				BT.PictureData = value;
			}
		}

		public string UG
		{
			get
			{
				return BT.Picture;
			}
			set
			{
				BT.Picture = value;
			}
		}

		public string WG
		{
			get
			{
				return BT.RingTone;
			}
			set
			{
				BT.RingTone = value;
			}
		}

		public DateTime XG
		{
			get
			{
				// The time is kept on the record in RJC form and converted on every read and
				// write; SB below does the same for ModifiedTime.
				return RJC.Z(BT.CreateTime);
			}
			set
			{
				BT.CreateTime = RJC.I(value);
			}
		}

		public DateTime SB
		{
			get
			{
				return RJC.Z(BT.ModifiedTime);
			}
			set
			{
				BT.ModifiedTime = RJC.I(value);
			}
		}

		public string YG
		{
			get
			{
				return BT.Prefix;
			}
			set
			{
				BT.Prefix = value;
			}
		}

		public string ZG
		{
			get
			{
				return BT.Suffix;
			}
			set
			{
				BT.Suffix = value;
			}
		}

		public string AH
		{
			get
			{
				return BT.GivenPronunciation;
			}
			set
			{
				BT.GivenPronunciation = value;
			}
		}

		public string BH
		{
			get
			{
				return BT.FamilyPronunciation;
			}
			set
			{
				BT.FamilyPronunciation = value;
			}
		}

		public string CH
		{
			get
			{
				return BT.MiddlePronunciation;
			}
			set
			{
				BT.MiddlePronunciation = value;
			}
		}

		public bool DH
		{
			get
			{
				return BT.Favorited;
			}
			set
			{
				BT.Favorited = value;
			}
		}

		public SZH EH
		{
			// The list accessors return the internal lists themselves behind interfaces, so edits
			// made through them change this contact and reach the record on its next read.
			get { return cg; }
		}


		public VZH GH
		{
			get { return ch; }
		}

		public VZH FH
		{
			get { return Z; }
		}

		public WZH HH
		{
			get { return cj; }
		}

		public AAI IH
		{
			get { return ci; }
		}

		public YZH JH
		{
			get { return ck; }
		}

		public VZH KH
		{
			get { return AB; }
		}

		public XZH LH
		{
			get { return cm; }
		}

		public XZH MH
		{
			get { return cn; }
		}

		public ZZH NH
		{
			get { return cl; }
		}


		public VZH OH
		{
			get { return BB; }
		}

		#endregion

		#region IDeviceItem 成员

		/// <summary>
		/// Id of the whole contact; ContactList assigns new ids from its own counter.
		/// </summary>
		public int TB
		{
			get
			{
				return BT.Id;
			}
			set
			{
				BT.Id = value;
			}
		}

		public string MG
		{
			get
			{
				return BT.AccountName;
			}
			set
			{
				BT.AccountName = value;
			}
		}

		public string NG
		{
			get
			{
				return BT.AccountType;
			}
			set
			{
				BT.AccountType = value;
			}
		}

		public string SG
		{
			get
			{
				// Reads return ETB.Z's result from the stored full name plus the name parts, while
				// writes store only FullName, so a value read back need not equal the value
				// written.
				return ETB.Z(BT.FullName, OG, QG, RG, YG, ZG, true, NAI.A);
			}
			set
			{
				BT.FullName = value;
			}
		}

		#endregion

		#region ISyncItem 成员

		/// <summary>
		/// Explicit ISyncItem member that forwards to the base AB.
		/// </summary>
		IDeviceTask ISyncItem.AB(ZALRELIN.Device.SyncItemCompletedHandler I, object Z)
		{
			return this.AB(I, Z);
		}

		#endregion
	}
}
