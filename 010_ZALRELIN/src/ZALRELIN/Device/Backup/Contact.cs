namespace ZALRELIN.Device.Backup {
	using System;
	using ZALRELIN.Device;
	using ZALRELIN.Device.Backup.Serialization;

	/// <summary>
	/// A contact of the backup: the record holds the name fields, and each kind of property (numbers,
	/// emails, addresses...) is a list of its own that is copied back into the record when the record
	/// is read.
	/// </summary>
	internal class Contact : DeviceObject<ContactRecord>, IContact, IMobileItemSync {
		private ContactManager owner;

		private GroupPropertyList groups;
		private NormalPropertyList numbers;
		private NormalPropertyList emails;
		private IMPropertyList ims;
		private NormalPropertyList sips;
		private AddressPropertyList addresses;
		private OrganizationPropertyList organizations;
		private NormalPropertyList websites;
		private StringPropertyList nickNames;
		private StringPropertyList notes;
		private DatePropertyList dates;

		public Contact(ContactManager owner) {
			this.owner = owner;
			this.groups = new GroupPropertyList(this);
			this.numbers = new NormalPropertyList();
			this.emails = new NormalPropertyList();
			this.ims = new IMPropertyList();
			this.sips = new NormalPropertyList();
			this.addresses = new AddressPropertyList();
			this.organizations = new OrganizationPropertyList();
			this.websites = new NormalPropertyList();
			this.nickNames = new StringPropertyList();
			this.notes = new StringPropertyList();
			this.dates = new DatePropertyList();
			this.HookSubChanged();
		}

		/// <summary>
		/// Fills the property lists from the record's arrays; an array the file left out stays an
		/// empty list.
		/// </summary>
		public Contact(ContactManager owner, ContactRecord record)
			: this(owner) {
			this.Record = record;
			Fill(this.groups, record.Groups);
			Fill(this.numbers, record.PhoneNumbers);
			Fill(this.emails, record.Emails);
			Fill(this.ims, record.IMAddresses);
			Fill(this.sips, record.Sips);
			Fill(this.addresses, record.Addresses);
			Fill(this.organizations, record.Organizations);
			Fill(this.websites, record.Websites);
			Fill(this.nickNames, record.NickNames);
			Fill(this.notes, record.Notes);
			Fill(this.dates, record.Dates);
		}

		private static void Fill<T, TI, R>(PropertyList<T, TI> list, R[] records)
			where T : Property<R>, TI, new()
			where TI : class, IContactProperty
			where R : ContactRecord.PropertyRecord, new() {
			if (records != null) {
				foreach (R record in records) {
					T item = list.Add();
					item.Record = record;
				}
			}
		}

		/// <summary>
		/// The record read here carries every property list as it is now, so a saved contact keeps
		/// the numbers, emails... added since it was loaded.
		/// </summary>
		public override ContactRecord Record {
			get {
				ContactRecord record = base.Record;
				if (this.groups != null) {
					record.Groups = this.groups.GetRecords<ContactRecord.GroupPropertyRecord>();
					record.PhoneNumbers = this.numbers.GetRecords<ContactRecord.NormalPropertyRecord>();
					record.Emails = this.emails.GetRecords<ContactRecord.NormalPropertyRecord>();
					record.IMAddresses = this.ims.GetRecords<ContactRecord.IMAddressPropertyRecord>();
					record.Sips = this.sips.GetRecords<ContactRecord.NormalPropertyRecord>();
					record.Addresses = this.addresses.GetRecords<ContactRecord.AddressPropertyRecord>();
					record.Organizations = this.organizations.GetRecords<ContactRecord.OrganizationPropertyRecord>();
					record.Websites = this.websites.GetRecords<ContactRecord.NormalPropertyRecord>();
					record.NickNames = this.nickNames.GetRecords<ContactRecord.StringPropertyRecord>();
					record.Notes = this.notes.GetRecords<ContactRecord.StringPropertyRecord>();
					record.Dates = this.dates.GetRecords<ContactRecord.DatePropertyRecord>();
				}
				return record;
			}
			set { base.Record = value; }
		}

		public int Id {
			get { return base.Record.Id; }
			set { base.Record.Id = value; }
		}

		/// <summary>
		/// A stored full name wins; otherwise the given, middle and family names that are set,
		/// joined by spaces.
		/// </summary>
		public string FullName {
			get {
				string fullName = base.Record.FullName;
				if (!string.IsNullOrEmpty(fullName)) {
					return fullName;
				}
				string result = string.Empty;
				foreach (string part in new string[] { this.GivenName, this.MiddleName, this.FamilyName }) {
					if (!string.IsNullOrEmpty(part)) {
						result = result.Length == 0 ? part : result + " " + part;
					}
				}
				return result;
			}
			set { base.Record.FullName = value; }
		}

		public string GivenName {
			get { return base.Record.GivenName; }
			set { base.Record.GivenName = value; }
		}

		public string MiddleName {
			get { return base.Record.MiddleName; }
			set { base.Record.MiddleName = value; }
		}

		public string FamilyName {
			get { return base.Record.FamilyName; }
			set { base.Record.FamilyName = value; }
		}

		public string AccountName {
			get { return base.Record.AccountName; }
			set { base.Record.AccountName = value; }
		}

		public string AccountType {
			get { return base.Record.AccountType; }
			set { base.Record.AccountType = value; }
		}

		public byte[] PictureData {
			get { return base.Record.PictureData; }
			set { base.Record.PictureData = value; }
		}

		public string Picture {
			get { return base.Record.Picture; }
			set { base.Record.Picture = value; }
		}

		public string RingTone {
			get { return base.Record.RingTone; }
			set { base.Record.RingTone = value; }
		}

		/// <summary>
		/// The file keeps times in UTC; callers see local time.
		/// </summary>
		public DateTime CreateTime {
			get { return Util.UtcToLocal(base.Record.CreateTime); }
			set { base.Record.CreateTime = Util.LocalToUtc(value); }
		}

		public DateTime ModifiedTime {
			get { return Util.UtcToLocal(base.Record.ModifiedTime); }
			set { base.Record.ModifiedTime = Util.LocalToUtc(value); }
		}

		public string Prefix {
			get { return base.Record.Prefix; }
			set { base.Record.Prefix = value; }
		}

		public string Suffix {
			get { return base.Record.Suffix; }
			set { base.Record.Suffix = value; }
		}

		public string GivenPronunciation {
			get { return base.Record.GivenPronunciation; }
			set { base.Record.GivenPronunciation = value; }
		}

		public string FamilyPronunciation {
			get { return base.Record.FamilyPronunciation; }
			set { base.Record.FamilyPronunciation = value; }
		}

		public string MiddlePronunciation {
			get { return base.Record.MiddlePronunciation; }
			set { base.Record.MiddlePronunciation = value; }
		}

		public bool Favorited {
			get { return base.Record.Favorited; }
			set { base.Record.Favorited = value; }
		}

		public IContactGroupPropertyList Groups {
			get { return this.groups; }
		}

		public IContactNormalPropertyList PhoneNumbers {
			get { return this.numbers; }
		}

		public IContactNormalPropertyList Emails {
			get { return this.emails; }
		}

		public IContactIMPropertyList IMAddresses {
			get { return this.ims; }
		}

		public IContactNormalPropertyList Sips {
			get { return this.sips; }
		}

		public IContactAddressPropertyList Addresses {
			get { return this.addresses; }
		}

		public IContactOrganizationPropertyList Organizations {
			get { return this.organizations; }
		}

		public IContactNormalPropertyList Websites {
			get { return this.websites; }
		}

		public IContactStringPropertyList NickNames {
			get { return this.nickNames; }
		}

		public IContactStringPropertyList Notes {
			get { return this.notes; }
		}

		public IContactDatePropertyList Dates {
			get { return this.dates; }
		}

		private void HookSubChanged() {
			DataItemChangeEventHandler handler = new DataItemChangeEventHandler(this.SubItemChanged);
			this.groups.ItemChanged += handler;
			this.numbers.ItemChanged += handler;
			this.emails.ItemChanged += handler;
			this.ims.ItemChanged += handler;
			this.sips.ItemChanged += handler;
			this.addresses.ItemChanged += handler;
			this.organizations.ItemChanged += handler;
			this.websites.ItemChanged += handler;
			this.nickNames.ItemChanged += handler;
			this.notes.ItemChanged += handler;
			this.dates.ItemChanged += handler;
		}

		/// <summary>
		/// A property added to, removed from or changed in an unchanged contact marks the contact
		/// modified; a new contact stays new, and commits and rollbacks change nothing.
		/// </summary>
		private void SubItemChanged(object sender, DataItemChangeEventArgs e) {
			switch (e.Action) {
				case DataItemAction.Add:
				case DataItemAction.Delete:
				case DataItemAction.Change:
					if (this.ItemState == DataItemState.Unchanged) {
						this.SetModified();
					}
					break;
			}
		}

		public override void AcceptChanges() {
			base.AcceptChanges();
			this.groups.AcceptChanges();
			this.numbers.AcceptChanges();
			this.emails.AcceptChanges();
			this.ims.AcceptChanges();
			this.sips.AcceptChanges();
			this.addresses.AcceptChanges();
			this.organizations.AcceptChanges();
			this.websites.AcceptChanges();
			this.nickNames.AcceptChanges();
			this.notes.AcceptChanges();
			this.dates.AcceptChanges();
		}

		#region Properties

		internal class Property<T> : DataItem<T>, IContactProperty where T : ContactRecord.PropertyRecord, new() {
			public int Id {
				get { return this.Record.Id; }
				set { this.Record.Id = value; }
			}
		}

		internal class NamedProperty<T> : Property<T>, INamedProperty where T : ContactRecord.NamedPropertyRecord, new() {
			public string Name {
				get { return this.Record.Name; }
				set { this.Record.Name = value; }
			}
		}

		internal class NormalProperty<T> : NamedProperty<T>, IContactNormalProperty where T : ContactRecord.NormalPropertyRecord, new() {
			public string Value {
				get { return this.Record.Value; }
				set { this.Record.Value = value; }
			}

			public int Primary {
				get { return this.Record.Primary; }
				set { this.Record.Primary = value; }
			}
		}

		internal class NormalProperty : NormalProperty<ContactRecord.NormalPropertyRecord> {
		}

		internal class IMAddressProperty : NormalProperty<ContactRecord.IMAddressPropertyRecord>, IContactIMProperty {
			public string ServiceProvider {
				get { return this.Record.ServiceProvider; }
				set { this.Record.ServiceProvider = value; }
			}
		}

		internal class StringProperty : Property<ContactRecord.StringPropertyRecord>, IContactStringProperty {
			public string Value {
				get { return this.Record.Value; }
				set { this.Record.Value = value; }
			}
		}

		/// <summary>
		/// Membership of one group; the name is looked up in the contact manager's groups.
		/// </summary>
		internal class GroupProperty : Property<ContactRecord.GroupPropertyRecord>, IContactGroupProperty {
			internal Contact owner;

			public int GroupId {
				get { return this.Record.GroupId; }
				set { this.Record.GroupId = value; }
			}

			public string Name {
				get {
					IContactGroup group = ((ContactGroupList)this.owner.owner.Groups).Find(this.GroupId);
					return group != null ? group.Name : string.Empty;
				}
			}
		}

		internal class AddressProperty : NamedProperty<ContactRecord.AddressPropertyRecord>, IAddressProperty {
			public string Country {
				get { return this.Record.Country; }
				set { this.Record.Country = value; }
			}

			public string Province {
				get { return this.Record.Province; }
				set { this.Record.Province = value; }
			}

			public string City {
				get { return this.Record.City; }
				set { this.Record.City = value; }
			}

			public string Street {
				get { return this.Record.Street; }
				set { this.Record.Street = value; }
			}

			public string Address {
				get { return this.Record.Address; }
				set { this.Record.Address = value; }
			}

			public string PostalCode {
				get { return this.Record.PostalCode; }
				set { this.Record.PostalCode = value; }
			}

			public string POBox {
				get { return this.Record.POBox; }
				set { this.Record.POBox = value; }
			}

			public string ExtendedData {
				get { return this.Record.ExtendedData; }
				set { this.Record.ExtendedData = value; }
			}
		}

		internal class OrganizationProperty : NamedProperty<ContactRecord.OrganizationPropertyRecord>, IOrganizationProperty {
			public string Company {
				get { return this.Record.Company; }
				set { this.Record.Company = value; }
			}

			public string Department {
				get { return this.Record.Department; }
				set { this.Record.Department = value; }
			}

			public string Job {
				get { return this.Record.Job; }
				set { this.Record.Job = value; }
			}

			public string Title {
				get { return this.Record.Title; }
				set { this.Record.Title = value; }
			}

			public string Symbol {
				get { return this.Record.Symbol; }
				set { this.Record.Symbol = value; }
			}

			public string CompanyPronunciation {
				get { return this.Record.CompanyPronunciation; }
				set { this.Record.CompanyPronunciation = value; }
			}

			public string OfficeLocation {
				get { return this.Record.OfficeLocation; }
				set { this.Record.OfficeLocation = value; }
			}
		}

		/// <summary>
		/// A dated property (a birthday...), kept in UTC in the file like the contact's times.
		/// </summary>
		internal class DateProperty : NamedProperty<ContactRecord.DatePropertyRecord>, IContactDateProperty {
			public DateTime Value {
				get { return Util.UtcToLocal(this.Record.Value); }
				set { this.Record.Value = Util.LocalToUtc(value); }
			}
		}

		#endregion

		#region Property lists

		internal class PropertyList<T, TI> : DataItemList<T, TI>, IContactPropertyList<TI>
			where T : class, IDataItem, TI, new()
			where TI : class, IContactProperty {
			/// <summary>
			/// A new property gets the next id after the highest one in the list.
			/// </summary>
			public virtual T Add() {
				T item = new T();
				int id = 0;
				foreach (TI property in this) {
					id = Math.Max(id, property.Id);
				}
				((TI)item).Id = id + 1;
				this.Add(item);
				return item;
			}

			TI IContactPropertyList<TI>.Add() {
				return this.Add();
			}

			public T Find(int id) {
				foreach (T item in this.ToArray()) {
					if (((TI)item).Id == id) {
						return item;
					}
				}
				return null;
			}

			TI IContactPropertyList<TI>.Find(int id) {
				return this.Find(id);
			}
		}

		internal class GroupPropertyList : PropertyList<GroupProperty, IContactGroupProperty>, IContactGroupPropertyList {
			private Contact owner;

			public GroupPropertyList(Contact owner) {
				this.owner = owner;
			}

			public override void Add(GroupProperty item) {
				item.owner = this.owner;
				base.Add(item);
			}

			public IContactGroupProperty Add(int groupid) {
				GroupProperty property = this.Add();
				property.GroupId = groupid;
				return property;
			}

			public bool Contains(int groupid) {
				foreach (IContactGroupProperty property in this) {
					if (property.GroupId == groupid) {
						return true;
					}
				}
				return false;
			}
		}

		internal class NamedPropertyList<T, TI> : PropertyList<T, TI>, INamedPropertyList<TI>
			where T : class, IDataItem, TI, new()
			where TI : class, INamedProperty {
			public TI Add(string name) {
				TI item = this.Add();
				item.Name = name;
				return item;
			}

			/// <summary>
			/// The label id is kept as the property's name, as the labels list names it.
			/// </summary>
			public TI Add(int labelId) {
				return this.Add(labelId.ToString());
			}
		}

		internal class NormalPropertyList<T, TI> : NamedPropertyList<T, TI>, IContactNormalPropertyList<TI>
			where T : class, IDataItem, TI, new()
			where TI : class, IContactNormalProperty {
			public TI Add(string name, string value) {
				TI item = this.Add(name);
				item.Value = value;
				return item;
			}

			public TI Add(int labelId, string value) {
				return this.Add(labelId.ToString(), value);
			}
		}

		internal class NormalPropertyList : NormalPropertyList<NormalProperty, IContactNormalProperty>, IContactNormalPropertyList {
		}

		internal class IMPropertyList : NormalPropertyList<IMAddressProperty, IContactIMProperty>, IContactIMPropertyList {
		}

		internal class AddressPropertyList : NamedPropertyList<AddressProperty, IAddressProperty>, IContactAddressPropertyList {
		}

		internal class StringPropertyList : PropertyList<StringProperty, IContactStringProperty>, IContactStringPropertyList {
			public IContactStringProperty Add(string value) {
				StringProperty property = this.Add();
				property.Value = value;
				return property;
			}
		}

		internal class OrganizationPropertyList : NamedPropertyList<OrganizationProperty, IOrganizationProperty>, IContactOrganizationPropertyList {
			public IOrganizationProperty Add(string name, string company, string title) {
				IOrganizationProperty property = this.Add(name);
				property.Company = company;
				property.Title = title;
				return property;
			}

			public IOrganizationProperty Add(int labelId, string company, string title) {
				return this.Add(labelId.ToString(), company, title);
			}
		}

		internal class DatePropertyList : NamedPropertyList<DateProperty, IContactDateProperty>, IContactDatePropertyList {
			public IContactDateProperty Add(string name, DateTime value) {
				IContactDateProperty property = this.Add(name);
				property.Value = value;
				return property;
			}

			public IContactDateProperty Add(int labelId, DateTime value) {
				return this.Add(labelId.ToString(), value);
			}
		}

		#endregion
	}
}
