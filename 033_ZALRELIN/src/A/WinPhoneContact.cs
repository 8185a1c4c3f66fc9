/*
 * Wraps a ContactRecord as a change-tracked contact item that keeps eleven typed lists for groups,
 * emails, phone numbers, IM addresses, SIPs, addresses, organizations, websites, nicknames, notes
 * and dates. The record constructor splits each array of the record into list items, and the BT
 * getter writes every list back into the record's arrays on each read. Each list's OHB event goes
 * to OnPartChanged, which marks the contact itself changed. AU accepts changes on the base and on
 * every list. The nested Property classes are views over one property record each, and the
 * PropertyList classes create, name, find and renumber them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ZALRELIN.Device;
using ZALRELIN.Device.WinPhone.Serialization;

namespace A
{
	/// <summary>
	/// WinPhone联系人数据项类。<br/>
	/// </summary>
	internal class WinPhoneContact : KML<ContactRecord>,
		PZH, IDeviceItem, IIntIdentifiable, GZH, ISyncItem
	{
		/// <summary>
		/// Used only by GroupProperty.BE, through the owner field, to turn a group id into a group name.
		/// </summary>
		private WinPhoneContactManager device;

		/// <summary>
		/// Built with this contact as owner, so its Add can give every group item the owner it
		/// needs to look up group names.
		/// </summary>
		private GroupPropertyList groups;

		private NormalPropertyList phoneNumbers;

		private NormalPropertyList emails;

		private AddressPropertyList addresses;

		private NormalPropertyList websites;

		private IMPropertyList imAddresses;

		private OrganizationPropertyList organizations;

		private DatePropertyList dates;

		private StringPropertyList nickNames;

		private StringPropertyList notes;

		private NormalPropertyList sips;

		/// <summary>
		/// 用默认值初始化<see cref="WinPhoneContact"/>类的新实例。<br/>
		/// </summary>
		public WinPhoneContact(WinPhoneContactManager device)
		{
			this.device = device;

			// This is the only list given the contact; the other ten lists are built with no
			// owner.
			groups = new GroupPropertyList(this);
			emails = new NormalPropertyList();
			phoneNumbers = new NormalPropertyList();
			imAddresses = new IMPropertyList();
			sips = new NormalPropertyList();
			addresses = new AddressPropertyList();
			organizations = new OrganizationPropertyList();
			websites = new NormalPropertyList();
			nickNames = new StringPropertyList();
			notes = new StringPropertyList();
			dates = new DatePropertyList();

			// The record constructor runs after this one, so the handlers are already attached
			// while it fills the lists.
			AttachChangeHandlers();
		}

		/// <summary>
		/// 初始化<see cref="WinPhoneContact"/>类的新实例。<br/>
		/// </summary>
		public WinPhoneContact(WinPhoneContactManager device, ContactRecord record)
			: this(device)
		{
			// The base record is stored first. The loops below then copy each array into list
			// items, and from then on the lists, not these arrays, are the source the BT getter
			// uses.
			BT = record;

			// A null array leaves its list empty. Each record becomes one item through I(), which
			// creates and adds the item, and then receives the record through BT.
			if (record.Groups != null) {
				foreach (ContactRecord.GroupPropertyRecord groupRecord in record.Groups) {
					GroupProperty group = groups.I();
					group.BT = groupRecord;
				}
			}

			if (record.Emails != null) {
				foreach (ContactRecord.NormalPropertyRecord emailRecord in record.Emails) {
					// An email whose Value is null never becomes an item. It is therefore also
					// missing from the Emails array that the BT getter rebuilds.
					if (emailRecord.Value != null) {
						NormalProperty email = emails.I();
						email.BT = emailRecord;
					}
				}
			}

			if (record.PhoneNumbers != null) {
				foreach (ContactRecord.NormalPropertyRecord phoneRecord in record.PhoneNumbers) {
					// Phone numbers with a null Value are skipped for the same reason as emails.
					if (phoneRecord.Value != null) {
						NormalProperty phone = phoneNumbers.I();
						phone.BT = phoneRecord;
					}
				}
			}

			if (record.IMAddresses != null) {
				foreach (ContactRecord.IMAddressPropertyRecord imRecord in record.IMAddresses) {
					IMAddressProperty im = imAddresses.I();
					im.BT = imRecord;
				}
			}

			if (record.Sips != null) {
				foreach (ContactRecord.NormalPropertyRecord sipRecord in record.Sips) {
					NormalProperty sip = sips.I();
					sip.BT = sipRecord;
				}
			}

			// Addresses with every address field null are dropped in the same way. IM addresses,
			// SIPs and all other lists keep every entry.
			if (record.Addresses != null) {
				foreach (ContactRecord.AddressPropertyRecord addressRecord in record.Addresses) {
					// One non-null field among these eight keeps the address. For example, a
					// record with only PostalCode set is kept, while a record with only a Name is
					// dropped.
					if (addressRecord.Street != null || addressRecord.City != null || addressRecord.PostalCode != null || addressRecord.Province != null
						|| addressRecord.Country != null || addressRecord.Address != null || addressRecord.POBox != null || addressRecord.ExtendedData != null) {
						AddressProperty address = addresses.I();
						address.BT = addressRecord;
					}
				}
			}

			if (record.Organizations != null) {
				foreach (ContactRecord.OrganizationPropertyRecord organizationRecord in record.Organizations) {
					OrganizationProperty organization = organizations.I();
					organization.BT = organizationRecord;
				}
			}

			if (record.Websites != null) {
				foreach (ContactRecord.NormalPropertyRecord websiteRecord in record.Websites) {
					NormalProperty website = websites.I();
					website.BT = websiteRecord;
				}
			}

			if (record.NickNames != null) {
				foreach (ContactRecord.StringPropertyRecord nickNameRecord in record.NickNames) {
					StringProperty nickName = nickNames.I();
					nickName.BT = nickNameRecord;
				}
			}

			if (record.Notes != null) {
				foreach (ContactRecord.StringPropertyRecord noteRecord in record.Notes) {
					StringProperty note = notes.I();
					note.BT = noteRecord;
				}
			}

			if (record.Dates != null) {
				foreach (ContactRecord.DatePropertyRecord dateRecord in record.Dates) {
					DateProperty date = dates.I();
					date.BT = dateRecord;
				}
			}
		}

		/// <summary>
		/// Each list is cast to FTB to reach its OHB event. A list added to this class needs a line
		/// here, or its edits will not mark the contact changed.
		/// </summary>
		private void AttachChangeHandlers()
		{
			((FTB)groups).OHB += new MWH(OnPartChanged);
			((FTB)emails).OHB += new MWH(OnPartChanged);
			((FTB)phoneNumbers).OHB += new MWH(OnPartChanged);
			((FTB)imAddresses).OHB += new MWH(OnPartChanged);
			((FTB)sips).OHB += new MWH(OnPartChanged);
			((FTB)addresses).OHB += new MWH(OnPartChanged);
			((FTB)organizations).OHB += new MWH(OnPartChanged);
			((FTB)websites).OHB += new MWH(OnPartChanged);
			((FTB)nickNames).OHB += new MWH(OnPartChanged);
			((FTB)notes).OHB += new MWH(OnPartChanged);
			((FTB)dates).OHB += new MWH(OnPartChanged);
		}

		private void OnPartChanged(object sender, NWH e)
		{
			// Only Modified, Detached and Unchanged notifications act; every other kind falls to
			// default and is ignored.
			switch (e.I) {
			default:
				break;
			case JWH.Modified:
			case JWH.Detached:
			case JWH.Unchanged:
				// BAB runs only while the contact's own state is Unchanged, so a contact already
				// in another state keeps that state.
				if (base.FAB == IWH.Unchanged) {
					BAB();
				}
				break;
			}
		}

		/// <summary>
		/// 获取或设置联系人数据项关联的当前数据记录。<br/>
		/// </summary>
		/// <value>
		/// 联系人的数据记录。
		/// </value>
		public override ContactRecord BT {
			// Every read rebuilds all eleven arrays from the lists through GetRecords and assigns
			// them into the base record before returning it. This includes each get or set of the
			// scalar properties below, since they all go through BT.
			get {
				ContactRecord Record = base.BT;
				Record.Groups = groups.GetRecords<ContactRecord.GroupPropertyRecord>();
				Record.Emails = emails.GetRecords<ContactRecord.NormalPropertyRecord>();
				Record.PhoneNumbers = phoneNumbers.GetRecords<ContactRecord.NormalPropertyRecord>();
				Record.IMAddresses = imAddresses.GetRecords<ContactRecord.IMAddressPropertyRecord>();
				Record.Sips = sips.GetRecords<ContactRecord.NormalPropertyRecord>();
				Record.Addresses = addresses.GetRecords<ContactRecord.AddressPropertyRecord>();
				Record.Organizations = organizations.GetRecords<ContactRecord.OrganizationPropertyRecord>();
				Record.Websites = websites.GetRecords<ContactRecord.NormalPropertyRecord>();
				Record.NickNames = nickNames.GetRecords<ContactRecord.StringPropertyRecord>();
				Record.Notes = notes.GetRecords<ContactRecord.StringPropertyRecord>();
				Record.Dates = dates.GetRecords<ContactRecord.DatePropertyRecord>();
				return Record;
			}
		}

		public override void AU()
		{
			// The base accepts first, then each list in turn, so both the contact and all its
			// parts end up accepted.
			base.AU();
			groups.AcceptChanges();
			emails.AcceptChanges();
			phoneNumbers.AcceptChanges();
			imAddresses.AcceptChanges();
			sips.AcceptChanges();
			addresses.AcceptChanges();
			organizations.AcceptChanges();
			websites.AcceptChanges();
			nickNames.AcceptChanges();
			notes.AcceptChanges();
			dates.AcceptChanges();
		}

		#region  零散

		/// <summary>
		/// 获取或设置用于名字的值。<br/>
		/// </summary>
		/// <value>
		/// 名字值，默认为null。
		/// </value>
		public string OG
		{
			get {
				// Like every scalar property here, this reads through the BT getter, so each
				// access also rebuilds the list arrays.
				return BT.GivenName;
			}

			set {
				BT.GivenName = value;
			}
		}

		/// <summary>
		/// 获取或设置用于中间名的值。<br/>
		/// </summary>
		/// <value>
		/// 中间名，默认为null。
		/// </value>
		public string QG
		{
			get {
				return BT.MiddleName;
			}

			set {
				BT.MiddleName = value;
			}
		}

		/// <summary>
		/// 获取或设置用于姓氏的值。<br/>
		/// </summary>
		/// <value>
		/// 姓氏，默认为null。
		/// </value>
		public string RG
		{
			get {
				return BT.FamilyName;
			}

			set {
				BT.FamilyName = value;
			}
		}

		/// <summary>
		/// 获取或设置用于完整姓名的值。<br/>
		/// </summary>
		/// <value>
		/// 完整姓名，默认为null。
		/// </value>
		public string TG
		{
			get {
				return BT.FormalName;
			}

			set {
				BT.FormalName = value;
			}
		}

		/// <summary>
		/// 获取或设置用于关联图片的二进制数据的值。<br/>
		/// </summary>
		/// <value>
		/// 关联图片二进制数据，默认为null。
		/// </value>
		public byte[] VG
		{
			get {
				return BT.PictureData;
			}

			set {
				BT.PictureData = value;
			}
		}

		/// <summary>
		/// 获取或设置用于关联图片的值。<br/>
		/// </summary>
		/// <value>
		/// 关联图片，默认为null。
		/// </value>
		public string UG
		{
			get {
				return BT.Picture;
			}

			set {
				BT.Picture = value;
			}
		}

		/// <summary>
		/// 获取或设置用于联系人默认响铃的值。<br/>
		/// </summary>
		/// <value>
		/// 默认响铃的值，默认为null。
		/// </value>
		public string WG
		{
			get {
				return BT.RingTone;
			}

			set {
				BT.RingTone = value;
			}
		}

		/// <summary>
		/// 获取或设置数据项的创建日期及时间。<br/>
		/// </summary>
		/// <value>
		/// 数据项创建日期及时间。
		/// </value>
		public DateTime XG
		{
			get {
				// Times are stored in the record's own form, and WinPhoneUtil converts them in both
				// directions.
				return WinPhoneUtil.UtcToLocal(BT.CreateTime);
			}
			set {
				// The setter stores the local value converted by LocalToUtc, the reverse of the
				// getter.
				BT.CreateTime = WinPhoneUtil.LocalToUtc(value);
			}
		}

		/// <summary>
		/// 获取或设置数据项的修改日期及时间。<br/>
		/// </summary>
		/// <value>
		/// 数据项修改日期及时间。
		/// </value>
		public DateTime SB
		{
			get {
				// The same conversion pair as XG, applied to the modification time.
				return WinPhoneUtil.UtcToLocal(BT.ModifiedTime);
			}
			set {
				BT.ModifiedTime = WinPhoneUtil.LocalToUtc(value);
			}
		}

		/// <summary>
		/// 获取或设置用于名字前缀的值。<br/>
		/// </summary>
		/// <value>
		/// 名字前缀，默认为null。
		/// </value>
		public string YG
		{
			get {
				return BT.Prefix;
			}
			set {
				BT.Prefix = value;
			}
		}

		/// <summary>
		/// 获取或设置用于名字后缀的值。<br/>
		/// </summary>
		/// <value>
		/// 名字后缀，默认为null。
		/// </value>
		public string ZG
		{
			get {
				return BT.Suffix;
			}

			set {
				BT.Suffix = value;
			}
		}

		/// <summary>
		/// 获取或设置用于名字发音的值。<br/>
		/// </summary>
		/// <value>
		/// 名字发音，默认为null。
		/// </value>
		public string AH
		{
			get {
				return BT.GivenPronunciation;
			}

			set {
				BT.GivenPronunciation = value;
			}
		}

		/// <summary>
		/// 获取或设置用于姓氏发音的值。<br/>
		/// </summary>
		/// <value>
		/// 姓氏发音，默认为null。
		/// </value>
		public string BH
		{
			get {
				return BT.FamilyPronunciation;
			}

			set {
				BT.FamilyPronunciation = value;
			}
		}

		/// <summary>
		/// 获取或设置用于中间名发音的值。<br/>
		/// </summary>
		/// <value>
		/// 中间名发音，默认为null。
		/// </value>
		public string CH
		{
			get {
				return BT.MiddlePronunciation;
			}

			set {
				BT.MiddlePronunciation = value;
			}
		}

		/// <summary>
		/// 获取或设置用于联系人是否收藏（是否为最喜爱联系人）的值。<br/>
		/// </summary>
		/// <value>
		/// 最喜爱联系人标志。
		/// </value>
		public bool DH
		{
			get {
				return BT.Favorited;
			}

			set {
				BT.Favorited = value;
			}
		}

		#endregion 零散

		#region  集合

		/// <summary>
		/// Each collection property returns the live list, not a copy, as its interface type. Edits
		/// made through it therefore raise the list's event and reach OnPartChanged.
		/// </summary>
		public SZH EH
		{
			get {
				return groups;
			}
		}

		public VZH GH
		{
			get {
				return phoneNumbers;
			}
		}

		public VZH FH
		{
			get {
				return emails;
			}
		}

		public WZH HH
		{
			get {
				return imAddresses;
			}
		}

		public AAI IH
		{
			get {
				return addresses;
			}
		}

		public YZH JH
		{
			get {
				return organizations;
			}
		}

		public VZH KH
		{
			get {
				return websites;
			}
		}

		public XZH LH
		{
			get {
				return nickNames;
			}
		}

		public XZH MH
		{
			get {
				return notes;
			}
		}

		public ZZH NH
		{
			get {
				return dates;
			}
		}

		public VZH OH
		{
			get {
				return sips;
			}
		}

		#endregion 集合

		public int TB
		{
			get {
				// The contact's identifier is the Id held in the record.
				return BT.Id;
			}
			set {
				BT.Id = value;
			}
		}

		public string MG
		{
			get {
				return BT.AccountName;
			}
			set {
				BT.AccountName = value;
			}
		}

		public string NG
		{
			get {
				return BT.AccountType;
			}
			set {
				BT.AccountType = value;
			}
		}

		public string SG
		{
			get {
				// A stored FullName that is neither null nor empty wins. Otherwise ETB receives
				// that empty FullName plus the given, middle and family names, and its EB is the
				// result. The setter writes FullName only.
				string name = BT.FullName;
				if (!string.IsNullOrEmpty(name)) {
					return name;
				}

				ETB nameBuilder = new ETB(BT.FullName, BT.GivenName, BT.MiddleName, BT.FamilyName);
				return nameBuilder.EB;
			}
			set {
				BT.FullName = value;
			}
		}

		IDeviceTask ISyncItem.AB(SyncItemCompletedHandler callback, object state)
		{
			// The explicit ISyncItem member forwards the callback and state to the AB this class
			// inherits.
			return AB(callback, state);
		}

		/// <summary>
		/// 表示一个联系人属性项数据基类。<br/>
		/// </summary>
		/// <typeparam name="TRecord">任何一个联系人属性项数据类型。</typeparam>
		internal class Property<TRecord> : GTB<TRecord>, EAI, ICloneable, IIntIdentifiable, IDeviceItem
			where TRecord : ContactRecord.PropertyRecord, new()
		{
			/// <summary>
			/// 获取或设置属性项的数据标识。<br/>
			/// </summary>
			/// <value>
			/// 属性项的数据标识。
			/// </value>
			public int TB
			{
				get {
					// Each property item's identifier is the Id inside its own record, separate
					// from the contact's Id.
					return BT.Id;
				}

				set {
					BT.Id = value;
				}
			}

			/// <summary>
			/// 用属性项记录数据同步属性的值。<br/>
			/// </summary>
			/// <param name="source">属性项数据项引用。</param>
			public virtual void ND(Property<TRecord> source)
			{
				// The item takes the result of Clone on the source's record, cast to TRecord,
				// rather than the source record object itself.
				BT = (TRecord)source.BT.Clone();
			}

			/// <summary>
			/// 创建数据同步属性副本。<br/>
			/// </summary>
			/// <returns>
			/// 一个新的数据项记录数据同步属性副本。
			/// </returns>
			public virtual object Clone()
			{
				// The derived type needs a public parameterless constructor. A GroupProperty made this way
				// has no owner until GroupPropertyList.Add assigns one.
				Property<TRecord> copy = (Property<TRecord>) Activator.CreateInstance(GetType());
				// The new instance receives its record through ND. An override of ND in a derived
				// type therefore also decides what Clone copies.
				copy.ND(this);
				return copy;
			}
		}

		/// <summary>
		/// 表示一个联系人属性项数据基类。<br/>
		/// </summary>
		/// <typeparam name="TRecord">任何一个需要名称属性的联系人属性项数据类型。</typeparam>
		internal class NamedProperty<TRecord> : Property<TRecord>, FAI
			where TRecord : ContactRecord.NamedPropertyRecord, new()
		{
			/// <summary>
			/// 获取或设置属性项的名称。<br/>
			/// </summary>
			/// <value>
			/// 属性项的名称。
			/// </value>
			public string BE
			{
				get {
					// The name is stored in the record's Name field. NamedPropertyList uses it to
					// label items, including index numbers written as text.
					return BT.Name;
				}
				set {
					BT.Name = value;
				}
			}
		}

		/// <summary>
		/// 类型为<see cref="ZALRELIN.Device.WinPhone.Serialization.ContactRecord.NormalPropertyRecord"/>的联系人属性类型基类。<br/>
		/// </summary>
		/// <typeparam name="TRecord">类型为<see cref="ZALRELIN.Device.WinPhone.Serialization.ContactRecord.NormalPropertyRecord"/>的类型参数。</typeparam>
		internal class NormalProperty<TRecord> : NamedProperty<TRecord>, IAI
			where TRecord : ContactRecord.NormalPropertyRecord, new()
		{
			/// <summary>
			/// 获取或设置属性项的数据值。<br/>
			/// </summary>
			/// <value>
			/// 属性项的数据值。
			/// </value>
			public string WH
			{
				get {
					return BT.Value;
				}
				set {
					BT.Value = value;
				}
			}

			public int XH
			{
				get {
					// Primary is stored as an int taken straight from the record, with no
					// conversion.
					return BT.Primary;
				}
				set {
					BT.Primary = value;
				}
			}
		}

		/// <summary>
		/// 表示一个WinPhone联系人常规属性项数据类。<br/>
		/// </summary>
		internal class NormalProperty : NormalProperty<ContactRecord.NormalPropertyRecord>
		{
		}

		/// <summary>
		/// 表示一个WinPhone联系人字符串属性项数据类。<br/>
		/// </summary>
		internal class StringProperty : Property<ContactRecord.StringPropertyRecord>, KAI
		{
			public StringProperty()
			{
			}

			/// <summary>
			/// 初始化<see cref="StringProperty"/>类的新实例。<br/>
			/// </summary>
			public StringProperty(string value)
			{
				// The value goes straight into the record. StringPropertyList.I(string) uses this
				// constructor instead of the parameterless one.
				BT.Value = value;
			}

			/// <summary>
			/// 获取或设置属性项的数据值。<br/>
			/// </summary>
			public string WH
			{
				get {
					return BT.Value;
				}
				set {
					BT.Value = value;
				}
			}
		}

		/// <summary>
		/// 表示一个联系人分组属性项列表项类。<br/>
		/// </summary>
		internal class GroupProperty : Property<ContactRecord.GroupPropertyRecord>, HAI
		{
			/// <summary>
			/// Set either by the owner constructor or by GroupPropertyList.Add. An item made any
			/// other way has null here until it is added to a list.
			/// </summary>
			internal WinPhoneContact owner;

			public GroupProperty()
			{
			}

			public GroupProperty(WinPhoneContact owner)
			{
				this.owner = owner;
			}

			/// <summary>
			/// 属性群组Id。
			/// </summary>
			public int VH
			{
				get {
					// Only the group id is stored in the record. The group's name is looked up
					// from it.
					return BT.GroupId;
				}

				set {
					BT.GroupId = value;
				}
			}

			/// <summary>
			/// 获取属性群组的名称。
			/// </summary>
			public string BE
			{
				get {
					// This needs owner to be set. GroupPropertyList.Add sets it for every item added through the
					// list.
					BAI group = owner.device.EH.OD(VH);
					// An id that the group lookup cannot resolve gives an empty name instead of
					// null.
					if (group != null) {
						return group.BE;
					}

					return string.Empty;
				}
			}
		}

		/// <summary>
		/// 表示一个联系人网路联络属性值项类。<br/>
		/// </summary>
		internal class IMAddressProperty : NormalProperty<ContactRecord.IMAddressPropertyRecord>, JAI
		{
			public string YH
			{
				get {
					// The IM provider sits beside the inherited name, value and primary fields of
					// the same record.
					return BT.ServiceProvider;
				}

				set {
					BT.ServiceProvider = value;
				}
			}
		}

		/// <summary>
		/// 表示一个联系人地址属性值项类。<br/>
		/// </summary>
		internal class AddressProperty : NamedProperty<ContactRecord.AddressPropertyRecord>, LAI
		{
			/// <summary>
			/// 初始化<see cref="AddressProperty"/>类的新实例。<br/>
			/// </summary>
			public AddressProperty()
			{
			}

			/// <summary>
			/// 初始化<see cref="AddressProperty"/>类的新实例。<br/>
			/// </summary>
			public AddressProperty(string name)
			{
				// Only the name is set here. All address fields stay as the new record holds them.
				BT.Name = name;
			}

			public string AI
			{
				get {
					return BT.Country;
				}
				set {
					BT.Country = value;
				}
			}

			public string CI
			{
				get {
					return BT.Province;
				}
				set {
					BT.Province = value;
				}
			}

			public string DI
			{
				get{
					return BT.City;
				}
				set {
					BT.City = value;
				}
			}

			public string BI
			{
				// BI stores nothing: reads always return an empty string and writes are dropped.
				get {
					return string.Empty;
				}
				set {
				}
			}

			public string EI
			{
				get {
					return BT.Street;
				}
				set {
					BT.Street = value;
				}
			}

			public string ZH
			{
				get {
					return BT.Address;
				}
				set {
					BT.Address = value;
				}
			}

			public string FI
			{
				get {
					return BT.PostalCode;
				}
				set {
					BT.PostalCode = value;
				}
			}

			public string GI
			{
				get {
					return BT.POBox;
				}
				set {
					BT.POBox = value;
				}
			}

			public string HI
			{
				get {
					return BT.ExtendedData;
				}
				set {
					BT.ExtendedData = value;
				}
			}

			public string II
			{
				get {
					// II, like BI, has no backing field. It always reads empty and ignores writes.
					return string.Empty;
				}
				set {
				}
			}
		}

		/// <summary>
		/// 表示一个组织的联系方式属性值项类。<br/>
		/// </summary>
		internal class OrganizationProperty : NamedProperty<ContactRecord.OrganizationPropertyRecord>, MAI
		{
			/// <summary>
			/// 初始化<see cref="OrganizationProperty"/>类的新实例。<br/>
			/// </summary>
			public OrganizationProperty()
			{
			}

			/// <summary>
			/// 初始化<see cref="OrganizationProperty"/>类的新实例。<br/>
			/// </summary>
			public OrganizationProperty(string name, string company, string title)
			{
				// Company and title are set together with the name. OrganizationPropertyList.I
				// uses this to create an entry in one call.
				BT.Name = name;
				BT.Company = company;
				BT.Title = title;
			}

			public string KI
			{
				get {
					return BT.Company;
				}
				set {
					BT.Company = value;
				}
			}

			/// <summary>
			/// 获取或设置组织部门的值。<br/>
			/// </summary>
			/// <value>
			/// 组织部门名。
			/// </value>
			public string JI
			{
				get {
					return BT.Department;
				}
				set {
					BT.Department = value;
				}
			}

			/// <summary>
			/// 获取或设置组织工作的值。<br/>
			/// </summary>
			/// <value>
			/// 组织工作名。
			/// </value>
			public string LI
			{
				get {
					return BT.Job;
				}
				set {
					BT.Job = value;
				}
			}

			/// <summary>
			/// 获取或设置组织标题的值。<br/>
			/// </summary>
			/// <value>
			/// 组织标题名。
			/// </value>
			public string MI
			{
				get {
					return BT.Title;
				}
				set {
					BT.Title = value;
				}
			}

			/// <summary>
			/// 获取或设置组织标志的值。<br/>
			/// </summary>
			/// <value>
			/// 组织标志。
			/// </value>
			public string NI
			{
				get {
					return BT.Symbol;
				}
				set {
					BT.Symbol = value;
				}
			}

			/// <summary>
			/// 获取或设置组织发音的值。<br/>
			/// </summary>
			/// <value>
			/// 组织发音。
			/// </value>
			public string OI
			{
				get {
					return BT.CompanyPronunciation;
				}
				set {
					BT.CompanyPronunciation = value;
				}
			}

			/// <summary>
			/// 获取或设置组织位置的值。<br/>
			/// </summary>
			/// <value>
			/// 组织位置。
			/// </value>
			public string PI
			{
				get {
					return BT.OfficeLocation;
				}
				set {
					BT.OfficeLocation = value;
				}
			}
		}

		/// <summary>
		/// 表示一个WinPhone联系人日期属性项数据类。<br/>
		/// </summary>
		internal class DateProperty : NamedProperty<ContactRecord.DatePropertyRecord>, GAI
		{
			public DateProperty()
			{
			}

			/// <summary>
			/// 初始化<see cref="DateProperty"/>类的新实例。<br/>
			/// </summary>
			public DateProperty(string name, DateTime value)
			{
				BT.Name = name;
				// The date is stored in the record's form through LocalToUtc, and WH converts it
				// back with UtcToLocal.
				BT.Value = WinPhoneUtil.LocalToUtc(value);
			}

			/// <summary>
			/// 获取或设置属性项的数据值。<br/>
			/// </summary>
			/// <value>
			/// 属性项的数据值。
			/// </value>
			public DateTime WH
			{
				get {
					return WinPhoneUtil.UtcToLocal(BT.Value);
				}
				set {
					BT.Value = WinPhoneUtil.LocalToUtc(value);
				}
			}
		}

		internal class PropertyList<TItem, TModel> : DataItemList<TItem, TModel>, RZH<TModel>
			where TItem : class, IDeviceItem, TModel, new()
			where TModel : class, EAI
		{
			/// <summary>
			/// Set only through the owner constructor. Of the lists in this class, only
			/// GroupPropertyList passes an owner, so in all others this stays null.
			/// </summary>
			protected WinPhoneContact owner;

			public PropertyList()
			{
			}

			public PropertyList(WinPhoneContact owner)
				: this()
			{
				this.owner = owner;
			}

			public virtual TItem I()
			{
				// The item is created through its parameterless constructor and added through Add.
				// Overrides of Add, such as GroupPropertyList's, therefore still run.
				TItem item = Activator.CreateInstance<TItem>();
				Add(item);
				return item;
			}

			TModel RZH<TModel>.I()
			{
				// The explicit interface members forward to the typed I, OD and the base
				// RejectChanges, so callers holding RZH reach the same lists.
				return I();
			}

			TModel RZH<TModel>.OD(int id)
			{
				return OD(id);
			}

			void RZH<TModel>.RejectChanges()
			{
				base.RejectChanges();
			}
		}

		/// <summary>
		/// 类型为<see cref="WinPhoneContact.GroupProperty"/>的对象列表项类。<br/>
		/// </summary>
		internal class GroupPropertyList : PropertyList<WinPhoneContact.GroupProperty, HAI>, SZH
		{
			public GroupPropertyList(WinPhoneContact owner)
				: base(owner)
			{
			}

			public override void Add(GroupProperty item)
			{
				// The owner is stamped before the base adds the item. Every group item reaching
				// the list, whether from I(), I(int) or a clone, can then resolve its name.
				item.owner = owner;
				base.Add(item);
			}

			public HAI I(int groupId)
			{
				// The group is built with the owner and its id set before Add. No duplicate check
				// is made, so adding id 5 twice gives two items; Contains can be checked first.
				GroupProperty group = new GroupProperty(owner);
				group.VH = groupId;
				Add(group);
				return group;
			}

			public bool Contains(int groupid)
			{
				// This is a linear scan comparing each item's VH. For ids {3, 7}, Contains(7)
				// returns true on the second item, and Contains(4) returns false after both.
				foreach (HAI model in (IEnumerable<HAI>)this) {
					GroupProperty group = (GroupProperty)model;
					if (group.VH == groupid) {
						return true;
					}
				}

				return false;
			}
		}

		/// <summary>
		/// 带名称的属性项对象列表项类。<br/>
		/// </summary>
		internal class NamedPropertyList<TItem, TModel> : PropertyList<TItem, TModel>, TZH<TModel>
			where TModel : class, FAI
			where TItem : class, TModel, new()
		{
			public TModel I(int index)
			{
				// The index becomes the name as decimal text, so I(2) adds an item named "2".
				return Add(index.ToString());
			}

			public TModel Add(string name)
			{
				// The item is created and added through I() first, and only then named. The name
				// is therefore set on an item that is already in the list.
				TItem created = I();
				TModel item = created;
				item.BE = name;
				return item;
			}

			public TModel NHB(string name)
			{
				// Returns the first item whose name matches under POL.I, in list order, or null if
				// none matches.
				foreach (TModel model in (IEnumerable<TModel>)this) {
					TItem item = (TItem)model;
					string itemName = item.BE;
					if (POL.I(itemName, name)) {
						return item;
					}
				}

				return null;
			}

			TModel TZH<TModel>.I(string name)
			{
				return Add(name);
			}

			TModel TZH<TModel>.I(int index)
			{
				return this.I(index);
			}
		}

		/// <summary>
		/// 带数据值的属性项对象列表项类。<br/>
		/// </summary>
		internal class NormalPropertyList<TItem, TModel> : NamedPropertyList<TItem, TModel>
			where TModel : class, IAI
			where TItem : class, TModel, new()
		{
			public TModel I(string name, string value)
			{
				// Add(name) creates, adds and names the item before the value is written, so a
				// later Add override still runs first.
				TModel created = Add(name);
				TModel item = created;
				item.WH = value;
				return item;
			}

			public TModel I(int index, string value)
			{
				// Turns the index into its decimal name text and then follows the same path as
				// I(name, value).
				return this.I(index.ToString(), value);
			}
		}

		/// <summary>
		/// 类型为<see cref="NormalProperty"/>的属性联系方式列表项类。<br/>
		/// </summary>
		internal class NormalPropertyList : NormalPropertyList<NormalProperty, IAI>, VZH
		{
			IAI UZH<IAI>.I(string name, string value)
			{
				return this.I(name, value);
			}
			
			IAI UZH<IAI>.I(int index, string value)
			{
				return this.I(index, value);
			}
		}

		/// <summary>
		/// 类型为<see cref="IMAddressProperty"/>的属性即时IM消息地址列表项类。<br/>
		/// </summary>
		internal class IMPropertyList : NormalPropertyList<IMAddressProperty, JAI>, WZH
		{
			public void TH(int id, int newId)
			{
				// Changes the identifier of the item found by OD(id) to newId. If no item has that
				// id, nothing changes. The address, string, organization and date lists do the
				// same.
				IMAddressProperty item = OD(id);
				if (item != null) {
					item.TB = newId;
				}
			}
			
			JAI UZH<JAI>.I(string name, string value)
			{
				return this.I(name, value);
			}
			
			JAI UZH<JAI>.I(int index, string value)
			{
				return this.I(index, value);
			}
		}

		/// <summary>
		/// 类型为<see cref="AddressProperty"/>的属性联系方式地址列表项类。<br/>
		/// </summary>
		internal class AddressPropertyList : NamedPropertyList<AddressProperty, LAI>, AAI
		{
			public void TH(int id, int newId)
			{
				AddressProperty item = OD(id);
				if (item != null) {
					item.TB = newId;
				}
			}
		}

		/// <summary>
		/// 类型为<see cref="StringProperty"/>的属性字符串列表项类。<br/>
		/// </summary>
		internal class StringPropertyList : PropertyList<StringProperty, KAI>, XZH
		{
			public KAI I(string value)
			{
				// The item is built with its value and then added, instead of going through I(),
				// so it is added already filled.
				StringProperty item = new StringProperty(value);
				Add(item);
				return item;
			}

			public void TH(int id, int newId)
			{
				StringProperty item = OD(id);
				if (item != null) {
					item.TB = newId;
				}
			}
		}

		/// <summary>
		/// 类型为<see cref="OrganizationProperty"/>的属性联系方式组织单位列表项类。<br/>
		/// </summary>
		internal class OrganizationPropertyList : NamedPropertyList<OrganizationProperty, MAI>, YZH
		{
			public MAI I(string name, string company, string title)
			{
				// The organization is built with name, company and title set before Add, so it
				// enters the list complete.
				OrganizationProperty item = new OrganizationProperty(name, company, title);
				Add(item);
				return item;
			}

			public MAI I(int index, string company, string title)
			{
				// The index becomes the name as decimal text, the same as in NamedPropertyList.I(int).
				return this.I(index.ToString(), company, title);
			}

			public void TH(int id, int newId)
			{
				OrganizationProperty item = OD(id);
				if (item != null) {
					item.TB = newId;
				}
			}
		}

		/// <summary>
		/// 类型为<see cref="DateProperty"/>的属性联系方式日期列表项类。<br/>
		/// </summary>
		internal class DatePropertyList : NamedPropertyList<DateProperty, GAI>, ZZH
		{
			public GAI I(string name, DateTime value)
			{
				// The date goes through the DateProperty constructor, which converts it with
				// LocalToUtc before the item is added.
				DateProperty item = new DateProperty(name, value);
				Add(item);
				return item;
			}

			public GAI I(int index, DateTime value)
			{
				// The index becomes the name as decimal text, so I(1, d) adds a date named "1".
				return this.I(index.ToString(), value);
			}

			public void TH(int id, int newId)
			{
				DateProperty item = OD(id);
				if (item != null) {
					item.TB = newId;
				}
			}
		}
	}
}
