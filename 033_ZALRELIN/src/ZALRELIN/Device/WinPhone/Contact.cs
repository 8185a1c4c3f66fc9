/*
 * Holds one Windows Phone contact as an editable object over a ContactRecord. Single-valued fields
 * such as names, times and account data are read from and written to the record. Multi-valued
 * fields such as numbers, emails, addresses and groups live in eleven typed property lists, which
 * the loading constructor fills from the record and the Record getter writes back into it. Each
 * list raises ItemChanged into SubItemChanged, so adding, removing or clearing entries marks an
 * unchanged contact as modified. AcceptChanges settles the contact and then every list. The nested
 * classes define the entry types and the lists that hold them.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using ZALRELIN.Device.Backup;
using ZALRELIN.Device.WinPhone.Serialization;

namespace ZALRELIN.Device.WinPhone
{
    /// <summary>
    /// Contact is a DeviceObject over ContactRecord, so its change state and saving come from that
    /// base. The eleven list fields hold every multi-valued field, and each access to Record writes
    /// their current entries back into the record.
    /// </summary>
    class Contact : DeviceObject<ContactRecord>,
        IContact, IMobileItemSync
    {
        /// <summary>
        /// The ContactManager that created this contact; GroupProperty.Name uses it to resolve
        /// group ids into group names.
        /// </summary>
        ContactManager owner;

        const int SM_DBCSENABLED = 42;

        /// <summary>
        /// The only list built with a back-reference to this contact, because group entries need
        /// the contact's manager to look up their names.
        /// </summary>
        GroupPropertyList groups;
        /// <summary>
        /// Phone numbers; entries whose Value is null are dropped by the loading constructor.
        /// </summary>
        NormalPropertyList numbers;
        /// <summary>
        /// Email entries; like numbers, entries whose Value is null are not loaded.
        /// </summary>
        NormalPropertyList emails;
        /// <summary>
        /// Postal addresses; an address whose eight fields are all null is not loaded.
        /// </summary>
        AddressPropertyList addresses;
        NormalPropertyList websites;
        /// <summary>
        /// Instant-messaging addresses, typed as IMAddressProperty so they also carry a
        /// ServiceProvider.
        /// </summary>
        IMPropertyList ims;
        OrganizationPropertyList organizations;
        DatePropertyList dates;
        StringPropertyList nicknames;
        StringPropertyList notes;
        /// <summary>
        /// SIP addresses, stored as plain name and value entries and exposed through Sips.
        /// </summary>
        NormalPropertyList sip;

        [DllImport("user32.dll")]
        private static extern int GetSystemMetrics(int nIndex);

        /// <summary>
        /// Builds an empty contact. It creates every list and then subscribes to their change
        /// events, so the loading constructor's adds already pass through SubItemChanged.
        /// </summary>
        public Contact(ContactManager owner)
        {
            this.owner = owner;

            // Create Property list
            groups = new GroupPropertyList(this);
            // The other ten lists have no owner. Only group entries need a path back to the
            // ContactManager.
            emails = new NormalPropertyList();
            numbers = new NormalPropertyList();
            ims = new IMPropertyList();
            sip = new NormalPropertyList();
            addresses = new AddressPropertyList();
            organizations = new OrganizationPropertyList();
            websites = new NormalPropertyList();
            nicknames = new StringPropertyList();
            notes = new StringPropertyList();
            dates = new DatePropertyList();

            // Subscribes only after all eleven lists exist, because HookSubChanged reads every
            // field.
            HookSubChanged();
        }

        /// <summary>
        /// 构造方法，用于载入记录
        /// </summary>
        /// <param name="record"></param>
        public Contact(ContactManager owner, ContactRecord record)
            : this(owner)
        {
            // Stores the record before the lists are filled. The lists own their entries from here
            // on, and the Record getter later overwrites the record's list fields with them.
            Record = record;

            // Load the Property List
            if (record.Groups != null)
            {
                // Every group record is loaded as is. groups.Add() goes through
                // GroupPropertyList.Add, which gives the new entry this contact as owner.
                foreach (var r in record.Groups)
                {
                    var v = groups.Add();
                    v.Record = r;
                }
            }
            if (record.Emails != null)
            {
                foreach (var r in record.Emails)
                {
                    // A null Value skips the entry. For example, three email records where one has
                    // Value null load as two entries, and the next Record read writes back only
                    // those two.
                    if (r.Value == null)
                        continue;

                    var v = emails.Add();
                    v.Record = r;
                }
            }
            if (record.PhoneNumbers != null)
            {
                foreach (var r in record.PhoneNumbers)
                {
                    // Same rule as for emails: numbers with a null Value are left out of the list
                    // and so out of later writes.
                    if (r.Value == null)
                        continue;
                    var v = numbers.Add();
                    v.Record = r;
                }
            }
            if (record.IMAddresses != null)
            {
                foreach (var r in record.IMAddresses)
                {
                    // IM, SIP, organization, website, nickname, note and date entries have no
                    // filter, so each record in those arrays becomes an entry.
                    var v = ims.Add();
                    v.Record = r;
                }
            }
            if (record.Sips != null)
            {
                foreach (var r in record.Sips)
                {
                    var v = sip.Add();
                    v.Record = r;
                }
            }
            if (record.Addresses != null)
            {
                // Unlike emails and numbers, an address is judged by all of its fields, not by a
                // single Value.
                foreach (var r in record.Addresses)
                {
                    // Addresses are kept when any address field is not null; an address with
                    // every field null is discarded on load.
                    if (r.Street == null && r.City == null && r.PostalCode == null && r.Province == null
                        && r.Country == null && r.Address == null && r.POBox == null && r.ExtendedData == null)
                        continue;

                    var v = addresses.Add();
                    v.Record = r;
                }
            }
            if (record.Organizations != null)
            {
                foreach (var r in record.Organizations)
                {
                    var v = organizations.Add();
                    v.Record = r;
                }
            }
            if (record.Websites != null)
            {
                foreach (var r in record.Websites)
                {
                    var v = websites.Add();
                    v.Record = r;
                }
            }
            if (record.NickNames != null)
            {
                foreach (var r in record.NickNames)
                {
                    var v = nicknames.Add();
                    v.Record = r;
                }
            }
            if (record.Notes != null)
            {
                foreach (var r in record.Notes)
                {
                    var v = notes.Add();
                    v.Record = r;
                }
            }
            if (record.Dates != null)
            {
                foreach (var r in record.Dates)
                {
                    var v = dates.Add();
                    v.Record = r;
                }
            }
        }

        /// <summary>
        /// Routes every list's ItemChanged to the one handler, so a change in any multi-valued
        /// field reaches the contact's own state.
        /// </summary>
        void HookSubChanged()
        {
            groups.ItemChanged += SubItemChanged;
            emails.ItemChanged += SubItemChanged;
            numbers.ItemChanged += SubItemChanged;
            ims.ItemChanged += SubItemChanged;
            sip.ItemChanged += SubItemChanged;
            addresses.ItemChanged += SubItemChanged;
            organizations.ItemChanged += SubItemChanged;
            websites.ItemChanged += SubItemChanged;
            nicknames.ItemChanged += SubItemChanged;
            notes.ItemChanged += SubItemChanged;
            dates.ItemChanged += SubItemChanged;
        }

        /// <summary>
        /// Marks the contact modified when a list gains, loses or clears entries. Editing a field
        /// of an existing entry raises no action handled here, so it does not change the contact's
        /// state through this path.
        /// </summary>
        void SubItemChanged(object sender, DataItemChangeEventArgs e)
        {
            // Any other action falls through the switch and does nothing.
            switch (e.Action)
            {
                case DataItemAction.Add:
                case DataItemAction.Clear:
                case DataItemAction.Remove:
                    // 修改记录
                    if (ItemState == DataItemState.Unchanged)
                    {
                        // Runs only from Unchanged, so a contact in another state, such as newly
                        // added, keeps that state instead of becoming Modified.
                        SetModified();
                    }
                    break;
            }
        }

        /// <summary>
        /// 操作系统内部使用的原始记录
        /// </summary>
        public override ContactRecord Record
        {
            // Takes the base record and replaces each of its eleven list arrays with the lists'
            // current records, so callers always see the entries as they stand now. The scalar
            // properties below read and write through this getter too.
            get
            {
                ContactRecord record = base.Record;

                // Update Property list
                record.Groups = groups.GetRecords<ContactRecord.GroupPropertyRecord>();
                // Emails, phone numbers, SIP addresses and websites are all written as
                // NormalPropertyRecord arrays, matching the NormalPropertyList type they share.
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

                // The returned record carries both the scalar fields and the refreshed lists,
                // which is the form the rest of the program stores or sends.
                return record;
            }
        }

        /// <summary>
        /// Settles pending changes on the contact first and then on each of the eleven lists, so
        /// the contact and its entries reach the same baseline together.
        /// </summary>
        public override void AcceptChanges()
        {
            base.AcceptChanges();

            // The order here matches the field list; each call settles only the entries of its own
            // list.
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

        #region IContact 成员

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

        public DateTime CreateTime
        {
            // The record keeps this time in UTC. The getter passes it through Util.UtcToLocal and
            // the setter through Util.LocalToUtc, so callers work in local time.
            get { return Util.UtcToLocal(Record.CreateTime); }

            set { Record.CreateTime = Util.LocalToUtc(value); }
        }

        public DateTime ModifiedTime
        {
            // Same conversion pair as CreateTime: UTC in the record, local time at this property.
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

        /// <summary>
        /// The list properties return the live lists, not copies, so callers add and remove entries
        /// directly and those edits mark the contact through SubItemChanged.
        /// </summary>
        public IContactGroupPropertyList Groups
        {
            get { return groups; }
        }

        public IContactNormalPropertyList PhoneNumbers
        {
            get { return numbers; }
        }

        public IContactNormalPropertyList Emails
        {
            get { return emails; }
        }

        public IContactIMPropertyList IMAddresses
        {
            get { return ims; }
        }

        public IContactAddressPropertyList Addresses
        {
            get { return addresses; }
        }

        public IContactOrganizationPropertyList Organizations
        {
            get { return organizations; }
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
            get { return sip; }
        }

        #endregion

        #region IIntIdKeyDataItem 成员

        /// <summary>
        /// The contact's id lives in the record; the id of each entry in a list is a separate Id on
        /// that entry.
        /// </summary>
        public int Id
        {
            get { return Record.Id; }
            set { Record.Id = value; }
        }

        #endregion

        #region IAccount 成员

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

        #endregion

        /// <summary>
        /// Returns the stored full name when it is set. Otherwise it builds one from the name
        /// parts.
        /// </summary>
        public string FullName
        {
            get
            {
                // A null or empty stored value falls through to ContactName; the setter stores the
                // value as given, including null.
                string value = Record.FullName;
                if (!String.IsNullOrEmpty(value))
                    return value;

                // FullName is passed in as well even though it is null or empty here. The result
                // is whatever ContactName.Full builds from the given, middle and family names.
                var name = new ContactName(Record.FullName, Record.GivenName, Record.MiddleName, Record.FamilyName);
                return name.Full;
            }
            set
            {
                Record.FullName = value;
            }
        }

        #region IMobileItemSync Members

        /// <summary>
        /// The explicit interface member forwards to the inherited Save, so syncing code and direct
        /// callers share one save path.
        /// </summary>
        IAsyncTask IMobileItemSync.Save(SyncItemCompletedHandler completed, object userState)
        {
            return Save(completed, userState);
        }

        #endregion

        #region Contact sub-item defination

        /// <summary>
        /// Base for every list entry. It wraps a record derived from PropertyRecord and exposes its
        /// Id. It can copy itself by cloning that record.
        /// </summary>
        internal class Property<T> :
            DataItem<T>,
            IContactProperty,
            ICloneable
            where T : ContactRecord.PropertyRecord, new()
        {
            #region Property

            public int Id
            {
                get { return Record.Id; }
                set { Record.Id = value; }
            }

            #endregion

            public virtual void Assign(Property<T> source)
            {
                // Copies by cloning the source record, so the two entries share no record object.
                // Only the record is copied; other fields, such as GroupProperty.owner, are not.
                Record = (T)source.Record.Clone();
            }

            #region ICloneable members

            public virtual object Clone()
            {
                // Creates the runtime type through its parameterless constructor, so every entry
                // type must keep one. Each type shown here has one, either declared or implicit.
                var obj = (Property<T>)Activator.CreateInstance(GetType());
                obj.Assign(this);
                return obj;
            }

            #endregion
        }

        /// <summary>
        /// Adds a Name, which holds the entry's label; the lists' Add(int) overloads store a label
        /// id here as a decimal string.
        /// </summary>
        internal class NamedProperty<T> :
            Property<T>,
            INamedProperty
            where T : ContactRecord.NamedPropertyRecord, new()
        {
            #region INamedProperty Property

            /// <summary>
            /// Name is what FindByName compares against, with an exact, case-sensitive string
            /// match.
            /// </summary>
            public string Name
            {
                get { return Record.Name; }
                set { Record.Name = value; }
            }

            #endregion

        }

        /// <summary>
        /// A labelled entry with a string Value and an int Primary, used for emails, numbers,
        /// websites, SIP and, through IMAddressProperty, IM addresses.
        /// </summary>
        internal class NormalProperty<T> :
            NamedProperty<T>,
            IContactNormalProperty
            where T : ContactRecord.NormalPropertyRecord, new()
        {
            #region IContactNormalProperty Property

            /// <summary>
            /// The loading constructor drops email and number entries where this Value is null.
            /// </summary>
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

        /// <summary>
        /// Closes the generic over the plain NormalPropertyRecord, so NormalPropertyList can create
        /// entries with new T().
        /// </summary>
        internal class NormalProperty :
            NormalProperty<ContactRecord.NormalPropertyRecord>
        {
        }

        /// <summary>
        /// An unlabelled entry with one string Value, used for nicknames and notes.
        /// </summary>
        internal class StringProperty :
            Property<ContactRecord.StringPropertyRecord>, IContactStringProperty
        {
            public StringProperty()
            {
            }

            /// <summary>
            /// Sets Value on the record that the base class already provides.
            /// </summary>
            public StringProperty(string value)
            {
                Record.Value = value;
            }

            #region Property

            public string Value
            {
                get { return Record.Value; }
                set { Record.Value = value; }
            }

            #endregion
        }

        /// <summary>
        /// Links the contact to a group by GroupId. The group's name is looked up on each read, not
        /// stored.
        /// </summary>
        internal class GroupProperty :
            Property<ContactRecord.GroupPropertyRecord>,
            IContactGroupProperty
        {
            /// <summary>
            /// Set by the constructor or by GroupPropertyList.Add. Name needs it, because it
            /// reaches the ContactManager through this contact.
            /// </summary>
            internal Contact owner;

            public GroupProperty()
            {
            }

            /// <summary>
            /// StringPropertyList and the other lists never use this constructor.
            /// GroupPropertyList.Add(int) does, and GroupPropertyList.Add also sets the owner
            /// again.
            /// </summary>
            public GroupProperty(Contact owner)
            {
                this.owner = owner;
            }

            #region GroupProperite Property

            public int GroupId
            {
                get { return Record.GroupId; }
                set { Record.GroupId = value; }
            }

            /// <summary>
            /// Read-only: the name is taken from the manager's group list on each read, so renaming
            /// a group shows here without any change to this entry.
            /// </summary>
            public string Name
            {
                get
                {
                    // Goes from this entry to its contact, from the contact to its ContactManager,
                    // and from there to the group list, searching by GroupId.
                    var group = owner.owner.Groups.Find(GroupId);
                    if (group != null)
                        return group.Name;

                    // An id with no matching group gives an empty string, not null.
                    return string.Empty;
                }
            }

            #endregion
        }

        /// <summary>
        /// Adds ServiceProvider on top of the normal name, value and primary fields.
        /// </summary>
        internal class IMAddressProperty :
            NormalProperty<ContactRecord.IMAddressPropertyRecord>,
            IContactIMProperty
        {
            #region IMAddressProperty Property

            public string ServiceProvider
            {
                get { return Record.ServiceProvider; }
                set { Record.ServiceProvider = value; }
            }

            #endregion
        }

        /// <summary>
        /// A labelled postal address with eight text fields. The loading constructor tests all
        /// eight of them for null.
        /// </summary>
        internal class AddressProperty :
            NamedProperty<ContactRecord.AddressPropertyRecord>,
            IAddressProperty
        {
            public AddressProperty()
            {
            }

            /// <summary>
            /// Sets only the label; every address field stays as the new record leaves it.
            /// </summary>
            public AddressProperty(string name)
            {
                Record.Name = name;
            }

            #region IContactAddressProperty Property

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

        /// <summary>
        /// A labelled organization entry with seven text fields.
        /// </summary>
        internal class OrganizationProperty :
            NamedProperty<ContactRecord.OrganizationPropertyRecord>,
            IOrganizationProperty
        {
            public OrganizationProperty()
            {
            }

            /// <summary>
            /// Sets the name, company and title. Department, Job, Symbol, CompanyPronunciation and
            /// OfficeLocation stay as the new record leaves them.
            /// </summary>
            public OrganizationProperty(string name, string company, string title)
            {
                Record.Name = name;
                Record.Company = company;
                Record.Title = title;
            }

            #region IOrganizationsProperty Property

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

        /// <summary>
        /// A labelled date. Like the contact's times, it is stored in UTC and shown in local time.
        /// </summary>
        internal class DateProperty :
            NamedProperty<ContactRecord.DatePropertyRecord>,
            IContactDateProperty
        {
            public DateProperty()
            {
            }

            /// <summary>
            /// The value given is treated as local time and converted before storing.
            /// </summary>
            public DateProperty(string name, DateTime value)
            {
                Record.Name = name;
                Record.Value = Util.LocalToUtc(value);
            }

            #region IContactDateProperty Property

            /// <summary>
            /// Converts on each read and write, so callers never see the UTC value held in the
            /// record.
            /// </summary>
            public DateTime Value
            {
                get { return Util.UtcToLocal(Record.Value); }
                set { Record.Value = Util.LocalToUtc(value); }
            }

            #endregion
        }

        #endregion

        #region Contact sub-item-list define

        /// <summary>
        /// Shared base of all eleven lists. It creates entries of type T and exposes them through
        /// interface TI. The new() constraint is what lets Add() build entries without arguments.
        /// </summary>
        internal class PropertyList<T, TI> :
            DataItemList<T, TI>,
            IContactPropertyList<TI>
            where T : class, IDataItem, TI ,new()
            where TI : class, IContactProperty
        {
            /// <summary>
            /// Only GroupPropertyList passes an owner; in the other lists it stays null.
            /// </summary>
            protected Contact owner;

            public PropertyList()
                : base()
            {
            }

            public PropertyList(Contact owner)
                : this()
            {
                this.owner = owner;
            }

            /// <summary>
            /// Creates an entry with its default record and then appends it through Add(T). That
            /// call is virtual, so GroupPropertyList's override runs and sets the owner on group
            /// entries.
            /// </summary>
            public virtual T Add()
            {
                var item = new T();
                // Appending through the base list is what raises ItemChanged with the Add action,
                // which SubItemChanged uses to mark the contact.
                Add(item);
                return item;
            }

            /// <summary>
            /// The first entry with the id, or null.
            /// </summary>
            public T Find(int id)
            {
                // A linear scan in list order. If two entries share an id, the earlier one wins,
                // and an id that is not present returns null.
                foreach (T item in this)
                {
                    if (item.Id == id)
                    {
                        return item;
                    }
                }
                return null;
            }

            #region IContactPropertyList<TI> Members

            /// <summary>
            /// The interface members forward to the public ones, so code that only holds an
            /// IContactPropertyList still gets the same add and lookup behavior.
            /// </summary>
            TI IContactPropertyList<TI>.Add()
            {
                return Add();
            }

            TI IContactPropertyList<TI>.Find(int id)
            {
                return Find(id);
            }

            /// <summary>
            /// Exposes the base list's RejectChanges through the interface and adds no extra steps
            /// of its own.
            /// </summary>
            void IContactPropertyList<TI>.RejectChanges()
            {
                base.RejectChanges();
            }

            #endregion
        }

        /// <summary>
        /// Group list of a contact. It adds entries by group id, checks whether a group is present,
        /// and gives every entry the owning contact.
        /// </summary>
        internal class GroupPropertyList :
            PropertyList<GroupProperty, IContactGroupProperty>,
            IContactGroupPropertyList
        {
            public GroupPropertyList(Contact owner)
                : base(owner)
            {
            }

            /// <summary>
            /// Every way of adding a group entry ends here, including Add() during loading, so each
            /// entry gets this list's contact as owner before it joins the list.
            /// </summary>
            public override void Add(GroupProperty item)
            {
                // Overwrites any owner the entry already had, so a cloned or foreign entry is tied
                // to this contact.
                item.owner = owner;

                base.Add(item);
            }

            #region IContactGroupPropertyList Members

            /// <summary>
            /// Builds the entry with its owner and group id set before calling Add, so the entry is
            /// complete by the time ItemChanged is raised.
            /// </summary>
            public IContactGroupProperty Add(int groupid)
            {
                var item = new GroupProperty(owner);
                item.GroupId = groupid;
                Add(item);
                return item;
            }

            /// <summary>
            /// Compares GroupId, not the entry Id. For example, with entries for groups 3 and 7,
            /// Contains(7) is true and Contains(5) is false.
            /// </summary>
            public bool Contains(int groupid)
            {
                foreach (var item in this)
                {
                    if (item.GroupId == groupid)
                        return true;
                }
                return false;
            }

            #endregion
        }

        /// <summary>
        /// Adds creation and lookup by label on top of PropertyList for entries that have a Name.
        /// </summary>
        internal class NamedPropertyList<T, TI> :
            PropertyList<T, TI>,
            INamedPropertyList<TI>
            where T : class, IDataItem, TI,new()
            where TI : class, INamedProperty
        {
            #region INamedPropertyList<T> Members

            /// <summary>
            /// The label id is turned into a decimal string; for example, labelId 2 gives an entry
            /// whose Name is "2".
            /// </summary>
            public TI Add(int labelId)
            {
                // Goes through the interface cast, which forwards to the public Add(string), so
                // both overloads end in the same code.
                return ((INamedPropertyList<TI>)this).Add(labelId.ToString());
            }

            [System.Reflection.Obfuscation]
            public TI Add(string name)
            {
                // Takes the default entry from PropertyList.Add() and then labels it. ItemChanged
                // is raised before the name is set.
                var item = base.Add();
                item.Name = name;
                return item;
            }

            /// <summary>
            /// Returns the first entry whose Name equals the given text exactly, or null when none
            /// matches.
            /// </summary>
            public TI FindByName(string name)
            {
                foreach (T item in this)
                {
                    if (item.Name == name)
                        return item;
                }
                return null;
            }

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

        /// <summary>
        /// Adds overloads that set the label and Value in one call.
        /// </summary>
        internal class NormalPropertyList<T, TI> :
            NamedPropertyList<T, TI>
            where T : class, IDataItem, TI ,new()
            where TI : class, IContactNormalProperty
        {
            /// <summary>
            /// For example, Add("2", "x") creates an entry with Name "2" and Value "x" and appends
            /// it to the list.
            /// </summary>
            public TI Add(string name, string value)
            {
                var item = Add(name);
                item.Value = value;
                return item;
            }

            /// <summary>
            /// Same as the string overload after turning the label id into a decimal string.
            /// </summary>
            public TI Add(int labelId, string value)
            {
                return Add(labelId.ToString(), value);
            }
        }

        /// <summary>
        /// Concrete list for emails, numbers, websites and SIP addresses. Its explicit members only
        /// forward to the overloads it inherits.
        /// </summary>
        internal class NormalPropertyList :
            NormalPropertyList<NormalProperty, IContactNormalProperty>,
            IContactNormalPropertyList
        {
            #region IContactNormalPropertyList<IContactNormalProperty> Members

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

        /// <summary>
        /// IM list; besides the shared adds it can change an entry's id.
        /// </summary>
        internal class IMPropertyList :
            NormalPropertyList<IMAddressProperty, IContactIMProperty>,
            IContactIMPropertyList
        {
            #region IContactNormalPropertyList<IContactIMProperty> Members

            /// <summary>
            /// Changes the Id of the first entry that has oldid; when no entry has it, nothing
            /// happens. Find raises no list action, so this change does not mark the contact
            /// through SubItemChanged.
            /// </summary>
            public void UpdateId(int oldid, int newid)
            {
                var item = Find(oldid);
                if (item != null)
                {
                    item.Id = newid;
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

            #endregion
        }

        /// <summary>
        /// Address list; it adds only the id update to the shared label-based members.
        /// </summary>
        internal class AddressPropertyList :
            NamedPropertyList<AddressProperty, IAddressProperty>,
            IContactAddressPropertyList
        {
            #region IAddressPropertyList Members

            /// <summary>
            /// Same rule as the other UpdateId methods: the first match is changed, and a missing
            /// id is ignored.
            /// </summary>
            public void UpdateId(int oldid, int newid)
            {
                var item = Find(oldid);
                if (item != null)
                {
                    item.Id = newid;
                }
            }
            #endregion
        }

        /// <summary>
        /// Nickname and note list; entries have no label, so it builds on PropertyList rather than
        /// NamedPropertyList.
        /// </summary>
        internal class StringPropertyList :
            PropertyList<StringProperty, IContactStringProperty>,
            IContactStringPropertyList
        {
            #region IContactStringPropertyList Members

            /// <summary>
            /// Builds the entry with its value already set and then appends it, so ItemChanged sees
            /// the finished entry.
            /// </summary>
            public IContactStringProperty Add(string value)
            {
                var property = new StringProperty(value);
                Add(property);
                return property;
            }

            /// <summary>
            /// Same first-match id update as the other lists; a missing id is a no-op.
            /// </summary>
            public void UpdateId(int oldid, int newid)
            {
                var item = Find(oldid);
                if (item != null)
                {
                    item.Id = newid;
                }
            }

            #endregion
        }

        /// <summary>
        /// Organization list; it can add an entry with name, company and title in one call.
        /// </summary>
        internal class OrganizationPropertyList :
            NamedPropertyList<OrganizationProperty, IOrganizationProperty>,
            IContactOrganizationPropertyList
        {
            /// <summary>
            /// Unlike NamedPropertyList.Add(string), the fields are set in the constructor before
            /// the entry is appended.
            /// </summary>
            public IOrganizationProperty Add(string name, string company, string title)
            {
                var item = new OrganizationProperty(name, company, title);
                Add(item);
                return item;
            }

            /// <summary>
            /// The label id becomes a decimal string used as the name, as in the other label-id
            /// overloads.
            /// </summary>
            public IOrganizationProperty Add(int labelId, string company, string title)
            {
                return Add(labelId.ToString(), company, title);
            }

            /// <summary>
            /// Changes the Id of the first entry with oldid and does nothing when there is none.
            /// </summary>
            public void UpdateId(int oldid, int newid)
            {
                var item = Find(oldid);
                if (item != null)
                {
                    item.Id = newid;
                }
            }
        }

        /// <summary>
        /// Date list; it adds entries from a label and a local DateTime.
        /// </summary>
        internal class DatePropertyList :
            NamedPropertyList<DateProperty, IContactDateProperty>,
            IContactDatePropertyList
        {
            #region IContactDatePropertyList Members

            /// <summary>
            /// The date goes through DateProperty's constructor, which stores it in UTC before the
            /// entry is appended.
            /// </summary>
            public IContactDateProperty Add(string name, DateTime value)
            {
                var item = new DateProperty(name, value);
                Add(item);
                return item;
            }

            /// <summary>
            /// For example, labelId 4 with a local date creates an entry named "4" with that date
            /// converted for storage.
            /// </summary>
            public IContactDateProperty Add(int labelId, DateTime value)
            {
                return Add(labelId.ToString(), value);
            }

            /// <summary>
            /// Same first-match id update as the other lists, and silent when oldid is not present.
            /// </summary>
            public void UpdateId(int oldid, int newid)
            {
                var item = Find(oldid);
                if (item != null)
                {
                    item.Id = newid;
                }
            }
            #endregion
        }
        #endregion
    }
}
