/*
 * Models BlackBerry contacts as editable objects built on stored records. A Contact wraps one
 * ContactRecord. Its single-valued fields read and write that record directly. Its multi-valued
 * fields (phones, emails, groups, dates and so on) live in typed property lists whose items each
 * wrap one sub-record. Any add, remove or property change inside a list raises ItemChanged, which
 * marks the owning contact modified, and every read of Record copies the lists' current
 * sub-records back into the contact record. ContactList loads contact and group records through
 * the device FileManager, wraps them, clears their change state and tracks the highest id so new
 * contacts get fresh ids.
 */
using System;
using System.Collections.Generic;

using ZALRELIN.Device.Backup;
using ZALRELIN.Device.BlackBerry.Serialization;

namespace ZALRELIN.Device.BlackBerry
{
    #region Contacts

    /// <summary>
    /// Keeps the eleven multi-valued fields outside the inherited record and merges them back into
    /// it each time Record is read, so the lists, not the record's own collections, are what
    /// callers edit.
    /// </summary>
    internal class Contact : DeviceObject<ContactRecord>, IContact, IMobileItemSync
    {
        /// <summary>
        /// The ContactManager this contact belongs to; GroupProperty.Name reaches the manager's
        /// Groups through this field.
        /// </summary>
        private ContactManager owner;
        /// <summary>
        /// The only list built with a reference to this contact, so its items can resolve group
        /// names through the owner.
        /// </summary>
        private GroupPropertyList groups;
        private NormalPropertyList numbers;
        private NormalPropertyList emails;
        private AddressPropertyList addresses;
        private NormalPropertyList websites;
        private IMPropertyList ims;
        private OrganizationPropertyList organizations;
        private DatePropertyList dates;
        private StringPropertyList nicknames;
        private StringPropertyList notes;
        private NormalPropertyList sip;

        #region IContact Members

        /// <summary>
        /// Every list must exist before HookSubChanged runs, because it casts and subscribes to
        /// each field in turn; a field left null would throw there.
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

            HookSubChanged();
        }

        /// <summary>
        /// Chaining to this(owner) creates and hooks the lists before the loops run, so each item
        /// added below passes through SubItemChanged. Each wrapper is created empty by Add() and
        /// then has its Record replaced by the loaded sub-record.
        /// </summary>
        public Contact(ContactManager owner, ContactRecord record)
            : this(owner)
        {
            this.Record = record;

            // Each record collection feeds exactly one list; for example Sips goes to sip and
            // PhoneNumbers goes to numbers, matching the pairs that the Record getter writes back.
            foreach (ContactRecord.GroupPropertyRecord item in record.Groups)
            {
                // groups.Add() calls the virtual Add(item), which GroupPropertyList overrides to
                // set the item's owner, so loaded group items can resolve their names as well.
                GroupProperty prop = this.groups.Add();
                prop.Record = item;
            }

            foreach (ContactRecord.NormalPropertyRecord item in record.Emails)
            {
                NormalProperty prop = this.emails.Add();
                prop.Record = item;
            }

            foreach (ContactRecord.NormalPropertyRecord item in record.PhoneNumbers)
            {
                NormalProperty prop = this.numbers.Add();
                prop.Record = item;
            }

            foreach (ContactRecord.IMAddressPropertyRecord item in record.IMAddresses)
            {
                IMAddressProperty prop = this.ims.Add();
                prop.Record = item;
            }

            foreach (ContactRecord.NormalPropertyRecord item in record.Sips)
            {
                NormalProperty prop = this.sip.Add();
                prop.Record = item;
            }

            foreach (ContactRecord.AddressPropertyRecord item in record.Addresses)
            {
                AddressProperty prop = this.addresses.Add();
                prop.Record = item;
            }

            foreach (ContactRecord.OrganizationPropertyRecord item in record.Organizations)
            {
                OrganizationProperty prop = this.organizations.Add();
                prop.Record = item;
            }

            foreach (ContactRecord.NormalPropertyRecord item in record.Websites)
            {
                NormalProperty prop = this.websites.Add();
                prop.Record = item;
            }

            foreach (ContactRecord.StringPropertyRecord item in record.NickNames)
            {
                StringProperty prop = this.nicknames.Add();
                prop.Record = item;
            }

            foreach (ContactRecord.StringPropertyRecord item in record.Notes)
            {
                StringProperty prop = this.notes.Add();
                prop.Record = item;
            }

            foreach (ContactRecord.DatePropertyRecord item in record.Dates)
            {
                DateProperty prop = this.dates.Add();
                prop.Record = item;
            }

        }

        /// <summary>
        /// One handler serves all eleven lists. A list that is not subscribed here would change
        /// without marking the contact modified.
        /// </summary>
        private void HookSubChanged()
        {
            ((DataItemListInternal)this.groups).ItemChanged += new DataItemChangeEventHandler(SubItemChanged);
            ((DataItemListInternal)this.emails).ItemChanged += new DataItemChangeEventHandler(SubItemChanged);
            ((DataItemListInternal)this.numbers).ItemChanged += new DataItemChangeEventHandler(SubItemChanged);
            ((DataItemListInternal)this.ims).ItemChanged += new DataItemChangeEventHandler(SubItemChanged);
            ((DataItemListInternal)this.sip).ItemChanged += new DataItemChangeEventHandler(SubItemChanged);
            ((DataItemListInternal)this.addresses).ItemChanged += new DataItemChangeEventHandler(SubItemChanged);
            ((DataItemListInternal)this.organizations).ItemChanged += new DataItemChangeEventHandler(SubItemChanged);
            ((DataItemListInternal)this.websites).ItemChanged += new DataItemChangeEventHandler(SubItemChanged);
            ((DataItemListInternal)this.nicknames).ItemChanged += new DataItemChangeEventHandler(SubItemChanged);
            ((DataItemListInternal)this.notes).ItemChanged += new DataItemChangeEventHandler(SubItemChanged);
            ((DataItemListInternal)this.dates).ItemChanged += new DataItemChangeEventHandler(SubItemChanged);
        }

        /// <summary>
        /// Turns changes inside any sub-list into a change of the contact itself.
        /// </summary>
        private void SubItemChanged(object sender, DataItemChangeEventArgs e)
        {
            DataItemAction action = e.Action;
            // Only PropertyChanged, Add and Remove count; any other action from a sub-list leaves
            // the contact's state untouched.
            if (action != DataItemAction.PropertyChanged
                && action != DataItemAction.Add
                && action != DataItemAction.Remove)
            {
                return;
            }
            // Only an Unmodified contact is moved to modified; a contact already in any other
            // state keeps that state.
            if (ItemState == DataItemState.Unmodified)
            {
                SetModified();
            }
        }

        /// <summary>
        /// Rebuilds the record's collections from the lists on every read, so callers always get
        /// the lists' current contents.
        /// </summary>
        public override ContactRecord Record
        {
            get
            {
                // The base record object is filled in place and returned. Every scalar property
                // below reads or writes through this getter, so each access also reassigns all
                // eleven collections.
                ContactRecord record = base.Record;
                record.Groups = groups.GetRecords<ContactRecord.GroupPropertyRecord>();
                record.Emails = emails.GetRecords<ContactRecord.NormalPropertyRecord>();
                record.PhoneNumbers = numbers.GetRecords<ContactRecord.NormalPropertyRecord>();
                record.IMAddresses = ims.GetRecords<ContactRecord.IMAddressPropertyRecord>();
                record.Sips = sip.GetRecords<ContactRecord.NormalPropertyRecord>();
                record.Addresses = addresses.GetRecords<ContactRecord.AddressPropertyRecord>();
                record.Organizations = organizations.GetRecords<ContactRecord.OrganizationPropertyRecord>();
                record.Websites = websites.GetRecords<ContactRecord.NormalPropertyRecord>();
                record.NickNames = nicknames.GetRecords<ContactRecord.StringPropertyRecord>();
                record.Notes = notes.GetRecords<ContactRecord.StringPropertyRecord>();
                record.Dates = dates.GetRecords<ContactRecord.DatePropertyRecord>();
                return record;
            }
        }

        /// <summary>
        /// Clears the contact's own state first and then each list's state. ContactList.OnLoad
        /// calls this right after adding a loaded contact, so any change state gathered while the
        /// constructor filled the lists is cleared.
        /// </summary>
        public override void AcceptChanges()
        {
            base.AcceptChanges();

            groups.AcceptChanges();
            emails.AcceptChanges();
            numbers.AcceptChanges();
            ims.AcceptChanges();
            sip.AcceptChanges();
            addresses.AcceptChanges();
            organizations.AcceptChanges();
            websites.AcceptChanges();
            nicknames.AcceptChanges();
            notes.AcceptChanges();
            dates.AcceptChanges();
        }

        /// <summary>
        /// The scalar properties from here on forward to fields of the same name on Record; because
        /// Record is the overriding getter, each one also refreshes the list collections.
        /// </summary>
        public string GivenName
        {
            get { return Record.GivenName; }
            set { Record.GivenName = value; }
        }

        public string MiddleName
        {
            get { return Record.MiddleName; }
            set { Record.MiddleName = value; }
        }

        public string FamilyName
        {
            get { return Record.FamilyName; }
            set { Record.FamilyName = value; }
        }

        public string FormalName
        {
            get { return Record.FormalName; }
            set { Record.FormalName = value; }
        }

        public byte[] PictureData
        {
            get { return Record.PictureData; }
            set { Record.PictureData = value; }
        }

        public string Picture
        {
            get { return Record.Picture; }
            set { Record.Picture = value; }
        }

        public string RingTone
        {
            get { return Record.RingTone; }
            set { Record.RingTone = value; }
        }

        /// <summary>
        /// The record holds these times in UTC. Util converts them on the way out and on the way
        /// in, so callers work with local times.
        /// </summary>
        public DateTime CreateTime
        {
            get { return Util.UtcToLocal(Record.CreateTime); }
            set { Record.CreateTime = Util.LocalToUtc(value); }
        }

        public DateTime ModifiedTime
        {
            get { return Util.UtcToLocal(Record.ModifiedTime); }
            set { Record.ModifiedTime = Util.LocalToUtc(value); }
        }

        public string Prefix
        {
            get { return Record.Prefix; }
            set { Record.Prefix = value; }
        }

        public string Suffix
        {
            get { return Record.Suffix; }
            set { Record.Suffix = value; }
        }

        public string GivenPronunciation
        {
            get { return Record.GivenPronunciation; }
            set { Record.GivenPronunciation = value; }
        }

        public string FamilyPronunciation
        {
            get { return Record.FamilyPronunciation; }
            set { Record.FamilyPronunciation = value; }
        }

        public string MiddlePronunciation
        {
            get { return Record.MiddlePronunciation; }
            set { Record.MiddlePronunciation = value; }
        }

        public bool Favorited
        {
            get { return Record.Favorited; }
            set { Record.Favorited = value; }
        }

        public IContactGroupPropertyList Groups
        {
            get { return this.groups; }
        }

        public IContactNormalPropertyList PhoneNumbers
        {
            get { return this.numbers; }
        }

        public IContactNormalPropertyList Emails
        {
            get { return this.emails; }
        }

        public IContactIMPropertyList IMAddresses
        {
            get { return ims; }
        }

        public IContactAddressPropertyList Addresses
        {
            get { return this.addresses; }
        }

        public IContactOrganizationPropertyList Organizations
        {
            get { return this.organizations; }
        }

        public IContactNormalPropertyList Websites
        {
            get { return websites; }
        }

        public IContactStringPropertyList NickNames
        {
            get { return nicknames; }
        }

        public IContactStringPropertyList Notes
        {
            get { return notes; }
        }

        public IContactDatePropertyList Dates
        {
            get { return dates; }
        }

        public IContactNormalPropertyList Sips
        {
            get { return this.sip; }
        }

        /// <summary>
        /// The key used by ContactList.Find and assigned by ContactList.Add from its running maxId.
        /// </summary>
        public int Id
        {
            get { return Record.Id; }
            set { Record.Id = value; }
        }

        public string AccountName
        {
            get { return Record.AccountName; }
            set { Record.AccountName = value; }
        }

        public string AccountType
        {
            get { return Record.AccountType; }
            set { Record.AccountType = value; }
        }

        /// <summary>
        /// Only the stored FullName is written. Reading passes that stored value, together with the
        /// name parts and NameOrder.GFMS, to ContactName.GetFullName.
        /// </summary>
        public string FullName
        {
            get { return ContactName.GetFullName(Record.FullName, this.GivenName, this.MiddleName, this.FamilyName, this.Prefix, this.Suffix, true, NameOrder.GFMS); }
            set { Record.FullName = value; }
        }

        #endregion

        #region Property

        /// <summary>
        /// Base for every sub-item. T must be a PropertyRecord type with a parameterless
        /// constructor, and Id lives on that record.
        /// </summary>
        internal class Property<T> : DataItem<T>, IContactProperty where T : ContactRecord.PropertyRecord, new()
        {
            #region IContactProperty Members

            public int Id
            {
                get { return Record.Id; }
                set { Record.Id = value; }
            }

            /// <summary>
            /// Replaces this item's record with a clone of the source's record, so the two items do
            /// not share one record object.
            /// </summary>
            public virtual void Assign(Property<T> source)
            {
                this.Record = (T)source.Record.Clone();
            }

            /// <summary>
            /// Creates an instance of the runtime type through its parameterless constructor and
            /// copies only the record into it, so fields outside the record, such as
            /// GroupProperty.owner, are not carried over.
            /// </summary>
            public virtual object Clone()
            {
                Property<T> instance = (Property<T>)Activator.CreateInstance(this.GetType());
                instance.Assign(this);
                return instance;
            }

            #endregion
        }


        /// <summary>
        /// Adds a Name label stored on the record. NamedPropertyList.Add(int) stores numeric label
        /// ids here as text.
        /// </summary>
        internal class NamedProperty<T> : Property<T>, INamedProperty where T : ContactRecord.NamedPropertyRecord, new()
        {
            #region INamedProperty Members

            public string Name
            {
                get { return Record.Name; }
                set { Record.Name = value; }
            }

            #endregion
        }

        /// <summary>
        /// Adds a string Value and an integer Primary flag, both held on the record.
        /// </summary>
        internal class NormalProperty<T> : NamedProperty<T>, IContactNormalProperty where T : ContactRecord.NormalPropertyRecord, new()
        {
            #region IContactNormalProperty Members

            public string Value
            {
                get { return Record.Value; }
                set { Record.Value = value; }
            }

            public int Primary
            {
                get { return Record.Primary; }
                set { Record.Primary = value; }
            }

            #endregion
        }

        #endregion

        #region NormalProperty

        /// <summary>
        /// Concrete item type used for phone numbers, emails, websites and sips.
        /// </summary>
        internal class NormalProperty : NormalProperty<ContactRecord.NormalPropertyRecord>{}

        #endregion

        #region StringProperty

        /// <summary>
        /// Unlabelled text item used for nicknames and notes.
        /// </summary>
        internal class StringProperty : Property<ContactRecord.StringPropertyRecord>, IContactStringProperty
        {
            #region IContactStringProperty Members

            public StringProperty() { }

            /// <summary>
            /// Used by StringPropertyList.Add(string) to create the item with its value already
            /// set.
            /// </summary>
            public StringProperty(string value)
            {
                Record.Value = value;
            }

            public string Value
            {
                get { return Record.Value; }
                set { Record.Value = value; }
            }
            #endregion
        }

        #endregion

        #region GroupProperty

        /// <summary>
        /// Refers to a contact group by GroupId only; the group's name is looked up when asked for.
        /// </summary>
        internal class GroupProperty : Property<ContactRecord.GroupPropertyRecord>, IContactGroupProperty
        {
            #region IContactGroupProperty Members

            /// <summary>
            /// Internal so that GroupPropertyList can set it on items that were built with the
            /// parameterless constructor.
            /// </summary>
            internal Contact owner;

            public GroupProperty() { }

            public GroupProperty(Contact owner)
            {
                this.owner = owner;
            }

            public int GroupId
            {
                get { return Record.GroupId; }
                set { Record.GroupId = value; }
            }

            /// <summary>
            /// Read-only and resolved on every read, so a renamed group shows its new name.
            /// </summary>
            public string Name
            {
                get
                {
                    // Goes through the contact's manager to its Groups. If owner was never set
                    // this throws a NullReferenceException. A group id with no match returns
                    // String.Empty rather than null.
                    IContactGroup g = owner.owner.Groups.Find(GroupId);
                    return g == null ? String.Empty : g.Name;
                }
            }

            #endregion
        }

        #endregion

        #region IMAddressProperty

        /// <summary>
        /// An IM entry is a normal labelled value plus a ServiceProvider field.
        /// </summary>
        internal class IMAddressProperty : NormalProperty<ContactRecord.IMAddressPropertyRecord>, IContactIMProperty
        {
            #region IContactIMProperty Members

            public string ServiceProvider
            {
                get { return Record.ServiceProvider; }
                set { Record.ServiceProvider = value; }
            }
            #endregion
        }

        #endregion

        #region AddressProperty

        /// <summary>
        /// Postal address item. Every field is a plain string on the record.
        /// </summary>
        internal class AddressProperty : NamedProperty<ContactRecord.AddressPropertyRecord>, IAddressProperty
        {
            #region IAddressProperty Members

            public AddressProperty() { }
            /// <summary>
            /// Sets only the label; all address fields keep the record's defaults.
            /// </summary>
            public AddressProperty(string name)
            {
                Record.Name = name;
            }

            public string Country
            {
                get { return Record.Country; }
                set { Record.Country = value; }
            }

            public string Province
            {
                get { return Record.Province; }
                set { Record.Province = value; }
            }

            public string City
            {
                get { return Record.City; }
                set { Record.City = value; }
            }

            public string Street
            {
                get { return Record.Street; }
                set { Record.Street = value; }
            }

            public string Address
            {
                get { return Record.Address; }
                set { Record.Address = value; }
            }

            public string PostalCode
            {
                get { return Record.PostalCode; }
                set { Record.PostalCode = value; }
            }

            public string POBox
            {
                get { return Record.POBox; }
                set { Record.POBox = value; }
            }

            public string ExtendedData
            {
                get { return Record.ExtendedData; }
                set { Record.ExtendedData = value; }
            }

            #endregion
        }

        #endregion

        #region OrganizationProperty
        /// <summary>
        /// Work entry item with company, department, title and related fields.
        /// </summary>
        internal class OrganizationProperty : NamedProperty<ContactRecord.OrganizationPropertyRecord>, IOrganizationProperty
        {
            public OrganizationProperty() { }

            /// <summary>
            /// Used by OrganizationPropertyList.Add. Department, Job, Symbol, CompanyPronunciation
            /// and OfficeLocation keep the record's defaults.
            /// </summary>
            public OrganizationProperty(string name, string company, string title)
            {
                Record.Name = name;
                Record.Company = company;
                Record.Title = title;
            }

            #region IOrganizationProperty Members

            public string Company
            {
                get { return Record.Company; }
                set { Record.Company = value; }
            }

            public string Department
            {
                get { return Record.Department; }
                set { Record.Department = value; }
            }

            public string Job
            {
                get { return Record.Job; }
                set { Record.Job = value; }
            }

            public string Title
            {
                get { return Record.Title; }
                set { Record.Title = value; }
            }

            public string Symbol
            {
                get { return Record.Symbol; }
                set { Record.Symbol = value; }
            }

            public string CompanyPronunciation
            {
                get { return Record.CompanyPronunciation; }
                set { Record.CompanyPronunciation = value; }
            }

            public string OfficeLocation
            {
                get { return Record.OfficeLocation; }
                set { Record.OfficeLocation = value; }
            }

            #endregion
        }

        #endregion

        #region DateProperty

        /// <summary>
        /// Labelled date item whose value is kept in UTC on the record and exposed as local time.
        /// </summary>
        internal class DateProperty : NamedProperty<ContactRecord.DatePropertyRecord>, IContactDateProperty
        {
            public DateProperty() { }

            /// <summary>
            /// Converts the local value to UTC before storing it, the same way the Value setter
            /// does.
            /// </summary>
            public DateProperty(string name, DateTime value)
            {
                Record.Name = name;
                Record.Value = Util.LocalToUtc(value);
            }

            #region IContactDateProperty Members

            public DateTime Value
            {
                get { return Util.UtcToLocal(Record.Value); }
                set { Record.Value = Util.LocalToUtc(value); }
            }

            #endregion
        }

        #endregion

        #region PropertyList<T, TI>

        /// <summary>
        /// Generic list of sub-items. T is the concrete item and must implement TI and have a
        /// parameterless constructor so Add() can create it; TI is the interface handed out to
        /// callers.
        /// </summary>
        internal class PropertyList<T, TI> : DataItemList<T, TI>, IContactPropertyList<TI>
            where T : class, IDataItem, TI, new()
            where TI : class, IContactProperty
        {
            protected Contact owner;

            public PropertyList() { }

            public PropertyList(Contact owner)
                : this()
            {
                this.owner = owner;
            }

            /// <summary>
            /// Creates a fresh item and passes it to the virtual Add(T). For groups that call
            /// reaches GroupPropertyList's override, which attaches the owner.
            /// </summary>
            public virtual T Add()
            {
                T item = new T();
                Add(item);
                return item;
            }

            #region IContactPropertyList<TI> Members
            /// <summary>
            /// The explicit interface versions route to the typed members above and to the base
            /// methods, casting the result to the interface type.
            /// </summary>
            TI IContactPropertyList<TI>.Add()
            {
                return (TI)(object)Add();
            }

            TI IContactPropertyList<TI>.Find(int id)
            {
                return (TI)(object)Find(id);
            }

            /// <summary>
            /// Exposes the inherited RejectChanges through the interface.
            /// </summary>
            void IContactPropertyList<TI>.RejectChanges()
            {
                base.RejectChanges();
            }

            #endregion
        }

        #endregion

        #region GroupPropertyList

        /// <summary>
        /// The list of groups a contact belongs to. It is built with the owning contact so that
        /// every item can resolve its group name.
        /// </summary>
        internal class GroupPropertyList : PropertyList<GroupProperty, IContactGroupProperty>, IContactGroupPropertyList
        {
            public GroupPropertyList(Contact owner) : base(owner) { }

            /// <summary>
            /// Every item added through Add(item), including those made by the inherited Add(),
            /// gets this list's contact as its owner before it is stored.
            /// </summary>
            public override void Add(Contact.GroupProperty item)
            {
                item.owner = this.owner;
                base.Add(item);
            }

            #region IContactGroupPropertyList Members

            /// <summary>
            /// Builds the item with its owner already set, then adds it through base.Add. It does
            /// not check Contains first, so the same group id can be added twice.
            /// </summary>
            public IContactGroupProperty Add(int groupid)
            {
                GroupProperty property = new GroupProperty(this.owner);
                property.GroupId = groupid;
                base.Add(property);
                return property;
            }

            /// <summary>
            /// Linear scan that returns true at the first item with a matching GroupId, and false
            /// for an empty list.
            /// </summary>
            public bool Contains(int groupid)
            {
                foreach (IContactGroupProperty prop in this)
                {
                    if (prop.GroupId == groupid)
                    {
                        return true;
                    }
                }
                return false;
            }

            #endregion
        }


        #endregion

        #region NamedPropertyList<T, TI>

        /// <summary>
        /// Adds label-based creation and lookup to PropertyList for items that carry a Name.
        /// </summary>
        internal class NamedPropertyList<T, TI> : PropertyList<T, TI>, INamedPropertyList<TI>
            where T : class, IDataItem, TI, new()
            where TI : class, INamedProperty
        {
            #region INamedPropertyList<TI> Members

            /// <summary>
            /// A numeric label is stored as its decimal text; for example labelId 2 creates an item
            /// named "2".
            /// </summary>
            public TI Add(int labelId)
            {
                return Add(labelId.ToString());
            }

            [System.Reflection.Obfuscation]
            public TI Add(string name)
            {
                TI item = base.Add();
                item.Name = name;
                return item;
            }

            /// <summary>
            /// Compares with the string == operator, so the match is ordinal and case-sensitive. It
            /// returns the first match in list order, or null if none matches.
            /// </summary>
            public TI FindByName(string name)
            {
                foreach (T item in this)
                {
                    if (item.Name == name)
                    {
                        return item;
                    }
                }
                return null;
            }

            /// <summary>
            /// Explicit interface forms that forward to the public overloads above.
            /// </summary>
            TI INamedPropertyList<TI>.Add(string name)
            {
                return Add(name);
            }

            TI INamedPropertyList<TI>.Add(int labelId)
            {
                return Add(labelId);
            }

            #endregion
        }

        #endregion

        #region NormalPropertyList<T, TI>

        /// <summary>
        /// Adds creation of a labelled value in one call for items that carry Value.
        /// </summary>
        internal class NormalPropertyList<T, TI> : NamedPropertyList<T, TI>
            where T : class, IDataItem, TI, new()
            where TI : class, IContactNormalProperty
        {
            /// <summary>
            /// Adds the labelled item first and then sets its value, so the item is already in the
            /// list when Value changes.
            /// </summary>
            public TI Add(string name, string value)
            {
                TI item = Add(name);
                item.Value = value;
                return item;
            }

            /// <summary>
            /// For example Add(1, "x") stores an item named "1" with value "x".
            /// </summary>
            public TI Add(int labelId, string value)
            {
                return Add(labelId.ToString(), value);
            }
        }
        #endregion

        #region NormalPropertyList

        /// <summary>
        /// Concrete list for phones, emails, websites and sips; it only forwards the interface
        /// overloads to the generic ones.
        /// </summary>
        internal class NormalPropertyList : NormalPropertyList<NormalProperty, IContactNormalProperty>, IContactNormalPropertyList
        {
            #region IContactNormalPropertyList Members

            IContactNormalProperty IContactNormalPropertyList<IContactNormalProperty>.Add(string name, string value)
            {
                return Add(name, value);
            }

            IContactNormalProperty IContactNormalPropertyList<IContactNormalProperty>.Add(int labelId, string value)
            {
                return Add(labelId, value);
            }

            #endregion
        }

        #endregion

        #region IMPropertyList

        /// <summary>
        /// Concrete list for IM addresses. Beyond the forwarded Add overloads it adds UpdateId.
        /// </summary>
        internal class IMPropertyList : NormalPropertyList<IMAddressProperty, IContactIMProperty>, IContactIMPropertyList
        {
            #region IContactIMPropertyList Members

            /// <summary>
            /// Changes the Id of the item that Find(oldid) returns; if none is found, nothing
            /// happens.
            /// </summary>
            public void UpdateId(int oldid, int newid)
            {
                IMAddressProperty prop = Find(oldid);
                if (prop != null) { prop.Id = newid; }
            }

            IContactIMProperty IContactNormalPropertyList<IContactIMProperty>.Add(string name, string value)
            {
                return Add(name, value);
            }

            IContactIMProperty IContactNormalPropertyList<IContactIMProperty>.Add(int labelId, string value)
            {
                return Add(labelId, value);
            }

            #endregion
        }

        #endregion

        #region AddressPropertyList

        /// <summary>
        /// Concrete list of postal addresses; items are created by label through the inherited Add
        /// overloads.
        /// </summary>
        internal class AddressPropertyList : NamedPropertyList<AddressProperty, IAddressProperty>, IContactAddressPropertyList
        {

            #region IContactAddressPropertyList Members

            /// <summary>
            /// Same re-keying as the IM list: the found item takes newid, and a missing oldid is
            /// ignored.
            /// </summary>
            public void UpdateId(int oldid, int newid)
            {
                AddressProperty prop = Find(oldid);
                if (prop != null) { prop.Id = newid; }
            }

            #endregion
        }

        #endregion

        #region StringPropertyList

        /// <summary>
        /// Unlabelled list of text items, so it derives from PropertyList directly rather than from
        /// NamedPropertyList.
        /// </summary>
        internal class StringPropertyList : PropertyList<StringProperty, IContactStringProperty>, IContactStringPropertyList
        {
            #region IContactStringPropertyList Members

            /// <summary>
            /// Builds the item with its value and adds it through base.Add, so no empty item is
            /// created first.
            /// </summary>
            public IContactStringProperty Add(string value)
            {
                StringProperty item = new StringProperty(value);
                base.Add(item);
                return item;
            }

            /// <summary>
            /// Re-keys the item found by oldid; a missing oldid is ignored.
            /// </summary>
            public void UpdateId(int oldid, int newid)
            {
                StringProperty prop = Find(oldid);
                if (prop != null) { prop.Id = newid; }
            }
            #endregion
        }

        #endregion

        #region OrganizationPropertyList

        /// <summary>
        /// Work-entry list with creation from label, company and title in one call.
        /// </summary>
        internal class OrganizationPropertyList : NamedPropertyList<OrganizationProperty, IOrganizationProperty>, IContactOrganizationPropertyList
        {
            #region IContactOrganizationPropertyList Members

            /// <summary>
            /// Builds the item through its three-argument constructor, so the other organization
            /// fields start at the record's defaults.
            /// </summary>
            public IOrganizationProperty Add(string name, string company, string title)
            {
                OrganizationProperty item = new OrganizationProperty(name, company, title);
                base.Add(item);
                return item;
            }

            /// <summary>
            /// The label id is turned into text, as in the other lists; for example 3 becomes "3".
            /// </summary>
            public IOrganizationProperty Add(int labelId, string company, string title)
            {
                return Add(labelId.ToString(), company, title);
            }

            /// <summary>
            /// Re-keys the item found by oldid and ignores a missing one.
            /// </summary>
            public void UpdateId(int oldid, int newid)
            {
                OrganizationProperty prop = Find(oldid);
                if (prop != null) { prop.Id = newid; }
            }

            #endregion
        }

        #endregion

        #region DatePropertyList

        /// <summary>
        /// List of labelled dates whose values are stored in UTC.
        /// </summary>
        internal class DatePropertyList : NamedPropertyList<DateProperty, IContactDateProperty>, IContactDatePropertyList
        {
            #region IContactDatePropertyList Members

            /// <summary>
            /// The caller passes local time; DateProperty's constructor converts it to UTC before
            /// storing it.
            /// </summary>
            public IContactDateProperty Add(string name, DateTime value)
            {
                IContactDateProperty item = new DateProperty(name, value);
                base.Add(item);
                return item;
            }

            /// <summary>
            /// Same label-id-to-text step as the other lists before the date item is created.
            /// </summary>
            public IContactDateProperty Add(int labelId, DateTime value)
            {
                return Add(labelId.ToString(), value);
            }

            /// <summary>
            /// Re-keys the item found by oldid and ignores a missing one.
            /// </summary>
            public void UpdateId(int oldid, int newid)
            {
                DateProperty prop = Find(oldid);
                if (prop != null) { prop.Id = newid; }
            }

            #endregion
        }

        #endregion

        #region IMobileItemSync implemention
        /// <summary>
        /// Explicit IMobileItemSync entry that forwards straight to the inherited Save with the
        /// same callback and state.
        /// </summary>
        IAsyncTask IMobileItemSync.Save(SyncItemCompletedHandler completed, object userState)
        {
            return this.Save(completed, userState);
        }
        #endregion
    }

    #region ContactList class

    /// <summary>
    /// Holds all contacts of one ContactManager and creates new contacts with increasing ids.
    /// </summary>
    internal class ContactList : ReadWriteSyncItemList<Contact, IContact>, IContactList
    {
        private const string ContactListName = "Contacts.list";

        /// <summary>
        /// Gives access to the device's FileManager for loading, and to the manager's Groups and
        /// Accounts collections that OnLoad fills.
        /// </summary>
        private ContactManager owner;

        /// <summary>
        /// Highest contact id seen so far; it starts at 0, so the first new contact on an empty
        /// list gets id 1.
        /// </summary>
        private int maxId;

        public ContactList(ContactManager owner)
        {
            this.owner = owner;
        }

        /// <summary>
        /// Loads contacts, then contact groups, then registers one local account, and reports
        /// success.
        /// </summary>
        protected override bool OnLoad(AsyncTask task, object userState)
        {
            // Empties the list first so that loading again does not duplicate contacts.
            ListClear();

            // A null result means no contacts are added; groups and the account are still loaded
            // after this block.
            ContactRecord[] records = owner.Device.FileManager.LoadContent<ContactRecord>();
            if (records != null)
            {
                foreach (ContactRecord record in records)
                {
                    Contact item = new Contact(this.owner, record);
                    ListAdd(item);
                    // Runs after ListAdd so that the contact enters the list with its change state
                    // cleared, as a record that was read rather than newly created.
                    item.AcceptChanges();
                    // For example, loaded ids 4, 9 and 2 leave maxId at 9, so the next Add gives
                    // 10.
                    maxId = Math.Max(maxId, item.Id);
                }
            }

            // Each group record is wrapped, given "BlackBerry" as both account name and account
            // type, added to the manager's Groups, and then has its change state cleared.
            ContactGroupRecord[] gRecords = owner.Device.FileManager.LoadContent<ContactGroupRecord>();
            foreach (ContactGroupRecord gRecord in gRecords)
            {
                ContactGroup group = new ContactGroup(owner, gRecord);
                group.AccountName = "BlackBerry";
                group.AccountType = "BlackBerry";
                this.owner.Groups.Add(group);
                group.AcceptChanges();
            }

            // Registers a phone account named "BlackBerry" with type "Local" each time OnLoad
            // runs.
            IContactAccount account
                = new ContactAccount("BlackBerry", "Local", AccountKind.Phone, true);
            this.owner.Accounts.Add(account);

            return true;
        }

        protected override bool OnSave(AsyncTask task, object userState)
        {
            return true;
        }

        /// <summary>
        /// Creates an empty contact bound to this list's manager, assigns the next id, and adds it
        /// to the list.
        /// </summary>
        public Contact Add()
        {
            Contact item = new Contact(this.owner);
            // Ids come from maxId, which OnLoad raises to the highest loaded id, so a new
            // contact never reuses an id that was read.
            item.Id = ++maxId;
            base.Add(item);
            return item;
        }

        #region IContactList Members

        IContact IContactList.Add()
        {
            return this.Add();
        }

        /// <summary>
        /// Gets its id from Add() first and then sets only the three name parts; all other fields
        /// keep the new record's defaults.
        /// </summary>
        public IContact Add(string givenName, string middleName, string familyName)
        {
            Contact item = Add();
            item.GivenName = givenName;
            item.MiddleName = middleName;
            item.FamilyName = familyName;
            return item;
        }

        /// <summary>
        /// Linear scan by id through IIntIdKeyDataItem that returns the first match, or null if
        /// none matches.
        /// </summary>
        public IContact Find(int id)
        {
            foreach (IContact item in this)
            {
                if (((IIntIdKeyDataItem)item).Id == id)
                {
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// Checks every phone number of every contact in list order and returns the first contact
        /// with any number that PhoneNumberUtils.compare accepts, or null.
        /// </summary>
        public IContact FindByNumber(string number)
        {
            foreach (Contact item in this)
            {
                foreach (IContactNormalProperty prop in item.PhoneNumbers)
                {
                    if (ZALRELIN.Common.PhoneNumberUtils.compare(prop.Value, number, false))
                    {
                        return item;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Explicit interface forms that forward removal and indexed access to the base list.
        /// </summary>
        void IContactList.RemoveAt(int index)
        {
            base.RemoveAt(index);
        }

        /// <summary>
        /// Returns the contact at that position as IContact; the index is handled by the base
        /// indexer.
        /// </summary>
        IContact IContactList.this[int index]
        {
            get { return this[index]; }
        }

        #endregion
    }

    #endregion

    #endregion
}
