/*
 * Wraps a ContactRecord as an editable contact whose multi-valued parts (groups, phone numbers,
 * e-mails, IM addresses, SIP entries, addresses, organizations, websites, nicknames, notes and
 * dates) live in eleven typed property lists, each item of which wraps its own sub-record. Loading
 * copies the sub-records of a ContactRecord into new list items. Reading Record reverses this,
 * writing the lists' current records back onto the base record before returning it. Every list's
 * ItemChanged event goes to one handler that marks the contact modified, and AcceptChanges commits
 * the contact before its lists. Scalar properties pass straight through to Record, converting
 * times between UTC storage and local values.
 */
using System;
using ZALRELIN.Device.Backup;
using System.Runtime.InteropServices;
using ZALRELIN.Device.BlackBerryBackupDevice.Serialization;

namespace ZALRELIN.Device.BlackBerryBackupDevice
{
    /// <summary>
    /// Scalar fields are kept only in the record. The eleven lists below hold the multi-valued
    /// parts and are the source the Record getter rebuilds those collections from.
    /// </summary>
    class Contact : DeviceObject<ContactRecord> , IContact
    {
        /// <summary>
        /// The manager that owns this contact. GroupProperty.Name reaches the manager's Groups
        /// collection through this field to turn a group id into a name.
        /// </summary>
        private ContactManager owner;

        /// <summary>
        /// Only this list is built with the contact as owner, so each group item can later reach
        /// the manager through it.
        /// </summary>
        private GroupPropertyList groups;
        private NormalPropertyList numbers;
        private NormalPropertyList emails;
        private IMPropertyList ims;
        private NormalPropertyList sip;
        private AddressPropertyList addresses;
        private OrganizationPropertyList organizations;
        private NormalPropertyList websites;
        private StringPropertyList nicknames;
        private StringPropertyList notes;
        private DatePropertyList dates;
        /// <summary>
        /// Passed to GetSystemMetrics only by FullName, where a nonzero result switches the name
        /// order.
        /// </summary>
        private const int SM_DBCSENABLED = 42;
        private const string iMobileDeviceLib = "@executable_path/../MonoBundle/iMobileDevice.dylib";
        [DllImport(iMobileDeviceLib, EntryPoint = "GetSystemMetrics", ExactSpelling = true, CharSet = CharSet.Auto)]
		private extern static int GetSystemMetrics(int nIndex);

        /// <summary>
        /// Creates empty lists and subscribes to their change events. The record constructor chains
        /// here first, so the lists exist and are hooked before any item is added.
        /// </summary>
        public Contact(ContactManager owner)
        {
            this.owner = owner;

            this.groups = new GroupPropertyList(this);
            this.emails = new NormalPropertyList();
            this.numbers = new NormalPropertyList();
            this.ims = new IMPropertyList();
            this.sip = new NormalPropertyList();
            this.addresses = new AddressPropertyList();
            this.organizations = new OrganizationPropertyList();
            this.websites = new NormalPropertyList();
            this.nicknames = new StringPropertyList();
            this.notes = new StringPropertyList();
            this.dates = new DatePropertyList();

            // Hooking happens in the constructor that every path runs, so every list is subscribed
            // from the start.
            this.HookSubChanged();
        }

        /// <summary>
        /// Loads an existing record. The record is stored through the base Record setter, since
        /// this class overrides only the getter, and then each sub-record collection is copied into
        /// the matching list one item at a time.
        /// </summary>
        public Contact(ContactManager owner, ContactRecord record)
            : this(owner)
        {
            this.Record = record;
            // Each loop calls the list's parameterless Add, which creates and adds an empty item,
            // then replaces that item's record with the loaded one. The same pattern repeats for
            // all eleven collections.
            foreach (ContactRecord.GroupPropertyRecord record2 in record.Groups)
            {
                // PropertyList.Add() calls the virtual Add(item), which GroupPropertyList
                // overrides, so the new group item gets this contact as its owner before its
                // record is set.
                GroupProperty item = this.groups.Add();
                item.Record = record2;
            }
            foreach (ContactRecord.NormalPropertyRecord record3 in record.Emails)
            {
                NormalProperty property2 = this.emails.Add();
                property2.Record = record3;
            }
            foreach (ContactRecord.NormalPropertyRecord record4 in record.PhoneNumbers)
            {
                NormalProperty property3 = this.numbers.Add();
                property3.Record = record4;
            }
            foreach (ContactRecord.IMAddressPropertyRecord record5 in record.IMAddresses)
            {
                IMAddressProperty property4 = this.ims.Add();
                property4.Record = record5;
            }
            foreach (ContactRecord.NormalPropertyRecord record6 in record.Sips)
            {
                NormalProperty property5 = this.sip.Add();
                property5.Record = record6;
            }
            foreach (ContactRecord.AddressPropertyRecord record7 in record.Addresses)
            {
                AddressProperty property6 = this.addresses.Add();
                property6.Record = record7;
            }
            foreach (ContactRecord.OrganizationPropertyRecord record8 in record.Organizations)
            {
                OrganizationProperty property7 = this.organizations.Add();
                property7.Record = record8;
            }
            foreach (ContactRecord.NormalPropertyRecord record9 in record.Websites)
            {
                NormalProperty property8 = this.websites.Add();
                property8.Record = record9;
            }
            foreach (ContactRecord.StringPropertyRecord record10 in record.NickNames)
            {
                StringProperty property9 = this.nicknames.Add();
                property9.Record = record10;
            }
            foreach (ContactRecord.StringPropertyRecord record11 in record.Notes)
            {
                StringProperty property10 = this.notes.Add();
                property10.Record = record11;
            }
            foreach (ContactRecord.DatePropertyRecord record12 in record.Dates)
            {
                DateProperty property11 = this.dates.Add();
                property11.Record = record12;
            }
        }

        /// <summary>
        /// Returns the base record after overwriting each of its eleven collections with GetRecords
        /// from the live lists, so list edits made since loading show up in the result. Every
        /// scalar accessor below goes through this getter, so each of them also runs those eleven
        /// GetRecords calls.
        /// </summary>
        public override ContactRecord Record
        {
            get
            {
                // The collections are assigned onto whatever base.Record returns, replacing that
                // record's lists rather than merging into them.
                ContactRecord record = base.Record;
                record.Groups = this.groups.GetRecords<ZALRELIN.Device.BlackBerryBackupDevice.Serialization.ContactRecord.GroupPropertyRecord>();
                record.Emails = this.emails.GetRecords<ZALRELIN.Device.BlackBerryBackupDevice.Serialization.ContactRecord.NormalPropertyRecord>();
                record.PhoneNumbers = this.numbers.GetRecords<ZALRELIN.Device.BlackBerryBackupDevice.Serialization.ContactRecord.NormalPropertyRecord>();
                record.IMAddresses = this.ims.GetRecords<ZALRELIN.Device.BlackBerryBackupDevice.Serialization.ContactRecord.IMAddressPropertyRecord>();
                record.Sips = this.sip.GetRecords<ZALRELIN.Device.BlackBerryBackupDevice.Serialization.ContactRecord.NormalPropertyRecord>();
                record.Addresses = this.addresses.GetRecords<ZALRELIN.Device.BlackBerryBackupDevice.Serialization.ContactRecord.AddressPropertyRecord>();
                record.Organizations = this.organizations.GetRecords<ZALRELIN.Device.BlackBerryBackupDevice.Serialization.ContactRecord.OrganizationPropertyRecord>();
                record.Websites = this.websites.GetRecords<ZALRELIN.Device.BlackBerryBackupDevice.Serialization.ContactRecord.NormalPropertyRecord>();
                record.NickNames = this.nicknames.GetRecords<ZALRELIN.Device.BlackBerryBackupDevice.Serialization.ContactRecord.StringPropertyRecord>();
                record.Notes = this.notes.GetRecords<ZALRELIN.Device.BlackBerryBackupDevice.Serialization.ContactRecord.StringPropertyRecord>();
                record.Dates = this.dates.GetRecords<ZALRELIN.Device.BlackBerryBackupDevice.Serialization.ContactRecord.DatePropertyRecord>();
                return record;
            }
        }

        
        /// <summary>
        /// The name, picture, ring tone, account and flag properties read and write record fields
        /// directly with no checks. Null and empty values pass through unchanged.
        /// </summary>
        public string GivenName
        {
            get
            {
                return Record.GivenName;
            }
            set
            {
                Record.GivenName = value;
            }
        }

        public string MiddleName
        {
            get
            {
                return Record.MiddleName;
            }
            set
            {
                Record.MiddleName = value;
            }
        }

        public string FamilyName
        {
            get
            {
                return Record.FamilyName;
            }
            set
            {
                Record.FamilyName = value;
            }
        }

        public string FormalName
        {
            get
            {
                return Record.FormalName;
            }
            set
            {
                Record.FormalName = value;
            }
        }

        public byte[] PictureData
        {
            get
            {
                return Record.PictureData;
            }
            set
            {
                Record.PictureData = value;
            }
        }

        public string Picture
        {
            get
            {
                return Record.Picture;
            }
            set
            {
                Record.Picture = value;
            }
        }

        public string RingTone
        {
            get
            {
                return Record.RingTone;
            }
            set
            {
                Record.RingTone = value;
            }
        }

        /// <summary>
        /// The record keeps the time in UTC. This property exposes it in local time, converting
        /// through Util on both read and write.
        /// </summary>
        public DateTime CreateTime
        {
            get
            {
                return Util.UtcToLocal(Record.CreateTime);
            }
            set
            {
                Record.CreateTime = Util.LocalToUtc(value);
            }
        }

        public DateTime ModifiedTime
        {
            get
            {
                return Util.UtcToLocal(Record.ModifiedTime);
            }
            set
            {
                Record.ModifiedTime = Util.LocalToUtc(value);
            }
        }

        public string Prefix
        {
            get
            {
                return Record.Prefix;
            }
            set
            {
                Record.Prefix = value;
            }
        }

        public string Suffix
        {
            get
            {
                return Record.Suffix;
            }
            set
            {
                Record.Suffix = value;
            }
        }

        public string GivenPronunciation
        {
            get
            {
                return Record.GivenPronunciation;
            }
            set
            {
                Record.GivenPronunciation = value;
            }
        }

        public string FamilyPronunciation
        {
            get
            {
                return Record.FamilyPronunciation;
            }
            set
            {
                Record.FamilyPronunciation = value;
            }
        }

        public string MiddlePronunciation
        {
            get
            {
                return Record.MiddlePronunciation;
            }
            set
            {
                Record.MiddlePronunciation = value;
            }
        }

        public bool Favorited
        {
            get
            {
                return Record.Favorited;
            }
            set
            {
                Record.Favorited = value;
            }
        }

        public IContactGroupPropertyList Groups
        {
            get
            {
                return groups;
            }
        }

        public IContactNormalPropertyList PhoneNumbers
        {
            get
            {
                return numbers;
            }
        }

        public IContactNormalPropertyList Emails
        {
            get
            {
                return emails;
            }
        }

        public IContactIMPropertyList IMAddresses
        {
            get
            {
                return ims;
            }
        }

        public IContactAddressPropertyList Addresses
        {
            get
            {
                return addresses;
            }
        }

        public IContactOrganizationPropertyList Organizations
        {
            get
            {
                return organizations;
            }
        }

        public IContactNormalPropertyList Websites
        {
            get
            {
                return websites;
            }
        }

        public IContactStringPropertyList NickNames
        {
            get
            {
                return nicknames;
            }
        }

        public IContactStringPropertyList Notes
        {
            get
            {
                return notes;
            }
        }

        public IContactDatePropertyList Dates
        {
            get
            {
                return dates;
            }
        }

        public IContactNormalPropertyList Sips
        {
            get
            {
                return sip;
            }
        }

        /// <summary>
        /// The contact's id lives in the record alongside the scalar fields.
        /// </summary>
        public int Id
        {
            get
            {
                return Record.Id;
            }
            set
            {
                Record.Id = value;
            }
        }

        public string AccountName
        {
            get
            {
                return Record.AccountName;
            }
            set
            {
                Record.AccountName = value;
            }
        }

        public string AccountType
        {
            get
            {
                return Record.AccountType;
            }
            set
            {
                Record.AccountType = value;
            }
        }

        /// <summary>
        /// A composed name is built only when the record holds no full name. Set writes only the
        /// record field, so a non-empty value set here wins over the composed form on later reads.
        /// </summary>
        public string FullName
        {
            get
            {
                string fullName = Record.FullName;
                if (!string.IsNullOrEmpty(fullName))
                {
                    return fullName;
                }
                // When the native GetSystemMetrics call with SM_DBCSENABLED returns nonzero, the
                // family name comes first. Otherwise the given name does.
                if (Contact.GetSystemMetrics(SM_DBCSENABLED) != 0)
                {
                    if (!string.IsNullOrEmpty(MiddleName))
                    {
                        // The middle name sits between the two outer parts and is known to be
                        // non-empty here, so Trim only needs to remove the gaps left by an empty
                        // family or given name. For example, an empty family name gives " Middle
                        // Given", which trims to "Middle Given".
                        return string.Format("{0} {1} {2}", FamilyName, MiddleName, GivenName).Trim();
                    }
                    // The middle name is left out of the format when it is empty, so no double
                    // space appears. For example, family "Family" with an empty given name gives
                    // "Family ", which Trim turns into "Family".
                    return string.Format("{0} {1}", FamilyName, GivenName).Trim();
                }
                if (!string.IsNullOrEmpty(MiddleName))
                {
                    return string.Format("{0} {1} {2}", GivenName, MiddleName, FamilyName).Trim();
                }
                // Example: given "Given", middle null and family "Family" give "Given Family".
                // With only the family name set, the format yields " Family" and Trim returns
                // "Family". With all three empty, the result is the empty string.
                return string.Format("{0} {1}", GivenName, FamilyName).Trim();
            }
            set
            {
                Record.FullName = value;
            }
        }

        /// <summary>
        /// Attaches the same handler to all eleven lists. The handler ignores sender, so a change
        /// in any list has the same effect on the contact.
        /// </summary>
        private void HookSubChanged()
        {
            this.groups.ItemChanged += new DataItemChangeEventHandler(this.SubItemChanged);
            this.emails.ItemChanged += new DataItemChangeEventHandler(this.SubItemChanged);
            this.numbers.ItemChanged += new DataItemChangeEventHandler(this.SubItemChanged);
            this.ims.ItemChanged += new DataItemChangeEventHandler(this.SubItemChanged);
            this.sip.ItemChanged += new DataItemChangeEventHandler(this.SubItemChanged);
            this.addresses.ItemChanged += new DataItemChangeEventHandler(this.SubItemChanged);
            this.organizations.ItemChanged += new DataItemChangeEventHandler(this.SubItemChanged);
            this.websites.ItemChanged += new DataItemChangeEventHandler(this.SubItemChanged);
            this.nicknames.ItemChanged += new DataItemChangeEventHandler(this.SubItemChanged);
            this.notes.ItemChanged += new DataItemChangeEventHandler(this.SubItemChanged);
            this.dates.ItemChanged += new DataItemChangeEventHandler(this.SubItemChanged);
        }

        /// <summary>
        /// Add, remove and change actions are handled alike. Any other action matches no case and
        /// does nothing.
        /// </summary>
        private void SubItemChanged(object sender, DataItemChangeEventArgs e)
        {
            switch (e.Action)
            {
                case ZALRELIN.Device.DataItemAction.AddItem:
                case ZALRELIN.Device.DataItemAction.RemoveItem:
                case ZALRELIN.Device.DataItemAction.ChangeItem:
                    // Only an Unchanged contact is moved to modified. A contact already in any
                    // other state keeps it, so a change to a sub-item cannot overwrite that state.
                    if (base.ItemState == ZALRELIN.Device.DataItemState.Unchanged)
                    {
                        base.SetModified();
                    }
                    break;
            }
        }

        /// <summary>
        /// Commits the contact's own state first, then each list in turn. Without the list calls,
        /// the sub-items would keep their pending states after the contact is accepted.
        /// </summary>
        public override void AcceptChanges()
        {
            base.AcceptChanges();
            this.groups.AcceptChanges();
            this.emails.AcceptChanges();
            this.numbers.AcceptChanges();
            this.ims.AcceptChanges();
            this.sip.AcceptChanges();
            this.addresses.AcceptChanges();
            this.organizations.AcceptChanges();
            this.websites.AcceptChanges();
            this.nicknames.AcceptChanges();
            this.notes.AcceptChanges();
            this.dates.AcceptChanges();
        }

        /// <summary>
        /// The unqualified Save here resolves to a Save method other than this explicit
        /// IMobileItemSync member, since an explicit interface member cannot be called by its
        /// simple name.
        /// </summary>
        IAsyncTask ZALRELIN.Device.IMobileItemSync.Save(SyncItemCompletedHandler callback, object userState)
        {
            return Save(callback, userState);
        }

        /// <summary>
        /// Base of every sub-item type: it wraps a PropertyRecord and exposes its Id. The new()
        /// constraint lets T be created without arguments.
        /// </summary>
        internal class Property<T> : DataItem<T>, IContactProperty where T : ContactRecord.PropertyRecord, new()
        {
            public Property()
            {
            }

            public int Id
            {
                get
                {
                    return Record.Id;
                }
                set
                {
                    Record.Id = value;
                }
            }

            /// <summary>
            /// Replaces this item's record with the result of the source record's Clone, cast back
            /// to T.
            /// </summary>
            public virtual void Assign(Contact.Property<T> source)
            {
                Record = (T)source.Record.Clone();
            }

            /// <summary>
            /// Creates an instance of the runtime subtype through its public parameterless
            /// constructor, so a cloned AddressProperty stays an AddressProperty, then fills it
            /// through Assign. Every subtype shown here declares such a constructor.
            /// </summary>
            public virtual object Clone()
            {
                Contact.Property<T> property = (Contact.Property<T>)Activator.CreateInstance(base.GetType());
                property.Assign(this);
                return property;
            }
        }

        /// <summary>
        /// Adds a Name stored in the record. NamedPropertyList uses it for labels and for
        /// FindByName.
        /// </summary>
        internal class NamedProperty<T> : Contact.Property<T>, INamedProperty, IContactProperty where T : ContactRecord.NamedPropertyRecord, new()
        {
            public NamedProperty()
            {
            }

            public string Name
            {
                get
                {
                    return Record.Name;
                }
                set
                {
                    Record.Name = value;
                }
            }
        }

        /// <summary>
        /// A named entry with a string Value and an integer Primary, both read from the record.
        /// IMAddressProperty builds on it.
        /// </summary>
        internal class NormalProperty<T> : Contact.NamedProperty<T>, IContactNormalProperty, INamedProperty, IContactProperty
            where T : ContactRecord.NormalPropertyRecord, new()
        {
            public NormalProperty()
            {
            }

            public string Value
            {
                get
                {
                    return Record.Value;
                }
                set
                {
                    Record.Value = value;
                }
            }

            public int Primary
            {
                get
                {
                    return Record.Primary;
                }
                set
                {
                    Record.Primary = value;
                }
            }
        }

        /// <summary>
        /// The non-generic form used for e-mails, phone numbers, SIP entries and websites.
        /// </summary>
        internal class NormalProperty : Contact.NormalProperty<ContactRecord.NormalPropertyRecord>
        {
            public NormalProperty()
            {
            }
        }

        /// <summary>
        /// A bare value with no name, used for nicknames and notes.
        /// </summary>
        internal class StringProperty : Contact.Property<ContactRecord.StringPropertyRecord>, IContactStringProperty, IContactProperty
        {
            public StringProperty()
            {
            }

            /// <summary>
            /// Sets the value on the record right after construction.
            /// StringPropertyList.Add(string) builds its items this way.
            /// </summary>
            public StringProperty(string value)
            {
                Record.Value = value;
            }

            public string Value
            {
                get
                {
                    return Record.Value;
                }
                set
                {
                    Record.Value = value;
                }
            }
        }

        /// <summary>
        /// Links the contact to a group by id. The group's name is not stored; it is looked up on
        /// each read through the owning contact's manager.
        /// </summary>
        internal class GroupProperty : Contact.Property<ContactRecord.GroupPropertyRecord>, IContactGroupProperty, IContactProperty
        {
            /// <summary>
            /// Set by GroupPropertyList.Add(GroupProperty) for every item added through that list,
            /// including items made by the parameterless Add.
            /// </summary>
            internal Contact owner;

            public GroupProperty()
            {
            }

            public GroupProperty(Contact owner)
            {
                this.owner = owner;
            }

            public int GroupId
            {
                get
                {
                    return Record.GroupId;
                }
                set
                {
                    Record.GroupId = value;
                }
            }

            /// <summary>
            /// Read-only: resolves GroupId through the manager's Groups.Find on each read and
            /// returns the empty string when Find returns null.
            /// </summary>
            public string Name
            {
                get
                {
                    IContactGroup group = this.owner.owner.Groups.Find(this.GroupId);
                    if (group != null)
                    {
                        return group.Name;
                    }
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// An IM entry with a name, value and primary flag, plus the service provider held in the
        /// record.
        /// </summary>
        internal class IMAddressProperty : Contact.NormalProperty<ContactRecord.IMAddressPropertyRecord>, IContactIMProperty, IContactNormalProperty, INamedProperty, IContactProperty
        {
            public IMAddressProperty()
            {
            }

            public string ServiceProvider
            {
                get
                {
                    return Record.ServiceProvider;
                }
                set
                {
                    Record.ServiceProvider = value;
                }
            }
        }

        /// <summary>
        /// A postal address whose parts are separate record fields. The string constructor sets
        /// only the name.
        /// </summary>
        internal class AddressProperty : Contact.NamedProperty<ContactRecord.AddressPropertyRecord>, IAddressProperty, INamedProperty, IContactProperty
        {
            public AddressProperty()
            {
            }

            public AddressProperty(string name)
            {
                Record.Name = name;
            }

            public string Country
            {
                get
                {
                    return Record.Country;
                }
                set
                {
                    Record.Country = value;
                }
            }

            public string Province
            {
                get
                {
                    return Record.Province;
                }
                set
                {
                    Record.Province = value;
                }
            }

            public string City
            {
                get
                {
                    return Record.City;
                }
                set
                {
                    Record.City = value;
                }
            }

            public string Street
            {
                get
                {
                    return Record.Street;
                }
                set
                {
                    Record.Street = value;
                }
            }

            public string Address
            {
                get
                {
                    return Record.Address;
                }
                set
                {
                    Record.Address = value;
                }
            }

            public string PostalCode
            {
                get
                {
                    return Record.PostalCode;
                }
                set
                {
                    Record.PostalCode = value;
                }
            }

            public string POBox
            {
                get
                {
                    return Record.POBox;
                }
                set
                {
                    Record.POBox = value;
                }
            }

            public string ExtendedData
            {
                get
                {
                    return Record.ExtendedData;
                }
                set
                {
                    Record.ExtendedData = value;
                }
            }
        }

        /// <summary>
        /// The three-argument constructor fills name, company and title. Department, job, symbol
        /// and the remaining fields stay as the new record has them.
        /// </summary>
        internal class OrganizationProperty : Contact.NamedProperty<ContactRecord.OrganizationPropertyRecord>, IOrganizationProperty, INamedProperty, IContactProperty
        {
            public OrganizationProperty()
            {
            }

            public OrganizationProperty(string name, string company, string title)
            {
                Record.Name = name;
                Record.Company = company;
                Record.Title = title;
            }

            public string Company
            {
                get
                {
                    return Record.Company;
                }
                set
                {
                    Record.Company = value;
                }
            }

            public string Department
            {
                get
                {
                    return Record.Department;
                }
                set
                {
                    Record.Department = value;
                }
            }

            public string Job
            {
                get
                {
                    return Record.Job;
                }
                set
                {
                    Record.Job = value;
                }
            }

            public string Title
            {
                get
                {
                    return Record.Title;
                }
                set
                {
                    Record.Title = value;
                }
            }

            public string Symbol
            {
                get
                {
                    return Record.Symbol;
                }
                set
                {
                    Record.Symbol = value;
                }
            }

            public string CompanyPronunciation
            {
                get
                {
                    return Record.CompanyPronunciation;
                }
                set
                {
                    Record.CompanyPronunciation = value;
                }
            }

            public string OfficeLocation
            {
                get
                {
                    return Record.OfficeLocation;
                }
                set
                {
                    Record.OfficeLocation = value;
                }
            }
        }

        /// <summary>
        /// A named date held in UTC in the record and exposed in local time. Both the constructor
        /// and the Value setter convert with Util.LocalToUtc.
        /// </summary>
        internal class DateProperty : Contact.NamedProperty<ContactRecord.DatePropertyRecord>, IContactDateProperty, INamedProperty, IContactProperty
        {
            public DateProperty()
            {
            }

            public DateProperty(string name, DateTime value)
            {
                Record.Name = name;
                Record.Value = Util.LocalToUtc(value);
            }

            public DateTime Value
            {
                get
                {
                    return Util.UtcToLocal(Record.Value);
                }
                set
                {
                    Record.Value = Util.LocalToUtc(value);
                }
            }
        }

        /// <summary>
        /// Generic list base over DataItemList. T is the concrete item class and TI is the
        /// interface handed to callers, so the explicit interface members below forward to the
        /// typed methods and return T as TI.
        /// </summary>
        internal class PropertyList<T, TI> : DataItemList<T, TI>, IContactPropertyList<TI> where T : class, TI, IDataItem, new() where TI : class, IContactProperty
        {
            /// <summary>
            /// Set only through the owner constructor, which only GroupPropertyList uses in this
            /// file. The other lists leave it null.
            /// </summary>
            protected Contact owner;

            public PropertyList()
            {
            }

            public PropertyList(Contact owner)
                : this()
            {
                this.owner = owner;
            }

            /// <summary>
            /// Creates T through its parameterless constructor and adds it via the virtual Add(T),
            /// so a subclass override of Add(T) also runs for items made here.
            /// </summary>
            public virtual T Add()
            {
                T item = Activator.CreateInstance<T>();
                Add(item);
                return item;
            }

            /// <summary>
            /// Add, Find and RejectChanges are forwarded for callers holding the
            /// IContactPropertyList interface. Find returns whatever the base list's Find gives for
            /// the id.
            /// </summary>
            TI IContactPropertyList<TI>.Add()
            {
                return Add();
            }

            TI IContactPropertyList<TI>.Find(int id)
            {
                return Find(id);
            }

            void IContactPropertyList<TI>.RejectChanges()
            {
                base.RejectChanges();
            }
        }

        internal class GroupPropertyList : Contact.PropertyList<Contact.GroupProperty, IContactGroupProperty>, IContactGroupPropertyList
        {
            public GroupPropertyList(Contact owner)
                : base(owner)
            {
            }

            /// <summary>
            /// Every group item entering the list gets this list's owner before the base list
            /// stores it, whichever constructor made the item.
            /// </summary>
            public override void Add(Contact.GroupProperty item)
            {
                item.owner = base.owner;
                base.Add(item);
            }

            /// <summary>
            /// Builds a group item for the given group id and adds it through the override above.
            /// This method does not call Contains first.
            /// </summary>
            public IContactGroupProperty Add(int groupid)
            {
                Contact.GroupProperty property = new Contact.GroupProperty(this.owner);
                property.GroupId = groupid;
                this.Add(property);
                return property;
            }

            /// <summary>
            /// Scans the items in order and returns true on the first item whose GroupId equals
            /// groupid. An empty list gives false.
            /// </summary>
            public bool Contains(int groupid)
            {
                foreach (Contact.GroupProperty property in this)
                {
                    if (property.GroupId == groupid)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        internal class NamedPropertyList<T, TI> : Contact.PropertyList<T, TI>, INamedPropertyList<TI> where T : class, TI, new() where TI : class, INamedProperty
        {
            public NamedPropertyList()
            {
            }

            /// <summary>
            /// Uses the decimal text of a numeric label as the item name, so label 2 becomes the
            /// name "2".
            /// </summary>
            public TI Add(int labelId)
            {
                return Add(labelId.ToString());
            }

            /// <summary>
            /// Creates the item through the base Add, which already puts it in the list, and then
            /// sets its name.
            /// </summary>
            public TI Add(string name)
            {
                TI item = base.Add();
                item.Name = name;
                return item;
            }

            /// <summary>
            /// Returns the first item whose Name equals name by ordinal string equality, so case
            /// matters. Returns null when nothing matches or the list is empty.
            /// </summary>
            public TI FindByName(string name)
            {
                foreach (TI item in this)
                {
                    if (item.Name == name)
                    {
                        return item;
                    }
                }
                return null;
            }
        }

        internal class NormalPropertyList<T, TI> : Contact.NamedPropertyList<T, TI> where T : class, TI, new() where TI : class, IContactNormalProperty
        {
            public NormalPropertyList()
            {
            }

            /// <summary>
            /// Adds a named item and then sets its value. The int overload turns the label into
            /// text first; for example, label 1 with value "x" yields name "1" and value "x".
            /// </summary>
            public TI Add(string name, string value)
            {
                TI item = Add(name);
                item.Value = value;
                return item;
            }

            public TI Add(int labelId, string value)
            {
                return Add(labelId.ToString(), value);
            }
        }

        /// <summary>
        /// The concrete list of NormalProperty used for four of Contact's fields. The explicit
        /// members expose the typed Add overloads through IContactNormalPropertyList.
        /// </summary>
        internal class NormalPropertyList : Contact.NormalPropertyList<Contact.NormalProperty, IContactNormalProperty>, IContactNormalPropertyList
        {
            public NormalPropertyList()
            {
            }

            IContactNormalProperty IContactNormalPropertyList<IContactNormalProperty>.Add(string name, string value)
            {
                return Add(name, value);
            }

            IContactNormalProperty IContactNormalPropertyList<IContactNormalProperty>.Add(int labelId, string value)
            {
                return Add(labelId, value);
            }
        }

        /// <summary>
        /// The list of IM addresses. Its explicit Add members return the items as
        /// IContactIMProperty.
        /// </summary>
        internal class IMPropertyList : Contact.NormalPropertyList<Contact.IMAddressProperty, IContactIMProperty>, IContactIMPropertyList
        {
            public IMPropertyList()
            {
            }

            /// <summary>
            /// Gives the item found by oldid the id newid. When Find returns null for oldid, the
            /// call does nothing. The address, string, organization and date lists carry the same
            /// method.
            /// </summary>
            public void UpdateId(int oldid, int newid)
            {
                Contact.IMAddressProperty property = this.Find(oldid);
                if (property != null)
                {
                    property.Id = newid;
                }
            }

            IContactIMProperty IContactNormalPropertyList<IContactIMProperty>.Add(string name, string value)
            {
                return Add(name, value);
            }

            IContactIMProperty IContactNormalPropertyList<IContactIMProperty>.Add(int labelId, string value)
            {
                return Add(labelId, value);
            }
        }

        internal class AddressPropertyList : Contact.NamedPropertyList<Contact.AddressProperty, IAddressProperty>, IContactAddressPropertyList
        {
            public AddressPropertyList()
            {
            }

            public void UpdateId(int oldid, int newid)
            {
                Contact.AddressProperty property = this.Find(oldid);
                if (property != null)
                {
                    property.Id = newid;
                }
            }
        }

        /// <summary>
        /// Unnamed values, used for nicknames and notes.
        /// </summary>
        internal class StringPropertyList : Contact.PropertyList<Contact.StringProperty, IContactStringProperty>, IContactStringPropertyList
        {
            public StringPropertyList()
            {
            }

            /// <summary>
            /// Builds the item with its value already set, then adds it through the base list.
            /// </summary>
            public IContactStringProperty Add(string value)
            {
                Contact.StringProperty property = new Contact.StringProperty(value);
                base.Add(property);
                return property;
            }

            public void UpdateId(int oldid, int newid)
            {
                Contact.StringProperty property = this.Find(oldid);
                if (property != null)
                {
                    property.Id = newid;
                }
            }
        }

        internal class OrganizationPropertyList : Contact.NamedPropertyList<Contact.OrganizationProperty, IOrganizationProperty>, IContactOrganizationPropertyList
        {
            public OrganizationPropertyList()
            {
            }

            /// <summary>
            /// Builds the item with name, company and title set before adding it. The int overload
            /// converts the label to its decimal text first, as NamedPropertyList does.
            /// </summary>
            public IOrganizationProperty Add(string name, string company, string title)
            {
                Contact.OrganizationProperty property = new Contact.OrganizationProperty(name, company, title);
                base.Add(property);
                return property;
            }

            public IOrganizationProperty Add(int labelId, string company, string title)
            {
                return Add(labelId.ToString(), company, title);
            }

            public void UpdateId(int oldid, int newid)
            {
                Contact.OrganizationProperty property = this.Find(oldid);
                if (property != null)
                {
                    property.Id = newid;
                }
            }
        }

        internal class DatePropertyList : Contact.NamedPropertyList<Contact.DateProperty, IContactDateProperty>, IContactDatePropertyList
        {
            public DatePropertyList()
            {
            }

            /// <summary>
            /// The local date is converted to UTC in the DateProperty constructor before the item
            /// is added. The int overload names the item with the label's decimal text.
            /// </summary>
            public IContactDateProperty Add(string name, DateTime value)
            {
                IContactDateProperty item = new Contact.DateProperty(name, value);
                base.Add(item);
                return item;
            }

            public IContactDateProperty Add(int labelId, DateTime value)
            {
                return Add(labelId.ToString(), value);
            }

            public void UpdateId(int oldid, int newid)
            {
                Contact.DateProperty property = this.Find(oldid);
                if (property != null)
                {
                    property.Id = newid;
                }
            }
        }
    }
}
