/*
 * Wraps a ContactRecord as an editable contact. Scalar properties such as names, picture and times
 * read and write the record directly. Multi-valued data such as emails, numbers, addresses,
 * organizations and dates lives in typed property lists that each contact creates for itself.
 * Building a contact from a record also fills the nickname, note, organization and birthday lists
 * from flat record fields, and calls AcceptChanges on each of those entries. When an item is
 * added, deleted or changed in a hooked list, SubItemChanged runs and can move an unchanged
 * contact to modified. The nested property classes wrap PropertyRecord subtypes, and Clone copies
 * a clone of the record into a new instance of the same runtime type.
 */
using System;

using ZALRELIN.Device.iTunesBackup.Common;
using ZALRELIN.Component.iTunesLibrary;


namespace ZALRELIN.Device.iTunesBackup
{
    internal partial class Contact : DataItem<ContactRecord>, IContact
    {
        /// <summary>
        /// The ContactManager this contact belongs to. It supplies the local account at
        /// construction, and GroupProperty.Name reaches its Groups through this field.
        /// </summary>
        private ContactManager owner;
        /// <summary>
        /// The only list built with a reference to this contact, so that its GroupProperty items
        /// can reach owner for name lookup.
        /// </summary>
        private GroupPropertyList groups;
        private NormalPropertyList emails;
        private NormalPropertyList numbers;
        private IMPropertyList ims;
        private NormalPropertyList sip;
        private AddressPropertyList addresses;
        private OrganizationPropertyList organizations;
        private DatePropertyList dates;
        private NormalPropertyList websites;
        private StringPropertyList nicknames;
        private StringPropertyList notes;
        /// <summary>
        /// Kept in a field rather than in Record, unlike AccountName, so it is not part of the
        /// record and is only set from the local account or through AccountId.
        /// </summary>
        private int accountId;
        private string accountType;
        /// <summary>
        /// Created with the other lists but not subscribed in HookSubChanged, so changes here do
        /// not reach SubItemChanged.
        /// </summary>
        private NormalPropertyList relatedContacts;
        private IMPropertyList socialMedias;

        /// <summary>
        /// Builds an empty contact. Account values come from the manager's local account. If there
        /// is no local account, accountId stays 0, accountType stays null and AccountName is not
        /// written. Every list must exist before HookSubChanged runs, because it subscribes to each
        /// list's event.
        /// </summary>
        internal Contact(ContactManager owner)
        {
            this.owner = owner;
            ContactAccount localAccount = owner.Accounts.LocalAccount;
            if (localAccount != null)
            {
                this.accountId = localAccount.ID;
                // AccountName is stored in Record, not in a field, so this writes into whatever
                // record the contact holds at this point.
                this.AccountName = localAccount.Name;
                this.accountType = localAccount.Type;
            }
            // groups gets this contact so that items added through GroupPropertyList carry an
            // owner for resolving group names.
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
            this.relatedContacts = new NormalPropertyList();
            this.socialMedias = new IMPropertyList();
            // Must stay after all list creations; moving it earlier would dereference lists that
            // are still null.
            this.HookSubChanged();
        }

        /// <summary>
        /// Runs the empty-contact constructor first, so all lists exist and are hooked, then swaps
        /// in the loaded record and fills lists from its flat fields.
        /// </summary>
        internal Contact(ContactManager owner, ContactRecord record)
            : this(owner)
        {
            this.Record = record;
            // The first constructor wrote AccountName into the record that has just been replaced,
            // so the local account name is written again. This puts it onto the loaded record and
            // replaces that record's own accountname.
            ContactAccount localAccount = owner.Accounts.LocalAccount;
            if (localAccount != null)
            {
                this.accountId = localAccount.ID;
                this.AccountName = localAccount.Name;
                this.accountType = localAccount.Type;
            }
            // A null or empty nickname adds nothing. Otherwise exactly one StringProperty holding
            // the record's nickname is added.
            if (!string.IsNullOrEmpty(record.nickname))
            {
                StringProperty nickname = new StringProperty(record.nickname);
                this.nicknames.ListAdd(nickname);
                // Each entry seeded from the record gets AcceptChanges right after ListAdd.
                // Entries added later through the list Add methods do not.
                nickname.AcceptChanges();
            }
            if (!string.IsNullOrEmpty(record.notes))
            {
                StringProperty note = new StringProperty(record.notes);
                this.notes.ListAdd(note);
                note.AcceptChanges();
            }
            // One organization is created if any of the three fields is non-empty. For example, if
            // only department is "Sales", the entry has department "Sales" and the record's
            // companyname and jobtitle, whatever they hold.
            if (!string.IsNullOrEmpty(record.jobtitle) || !string.IsNullOrEmpty(record.department) || !string.IsNullOrEmpty(record.companyname))
            {
                // The label name is the string "2". The argument order is name, department,
                // company, jobtitle, and jobtitle is stored in the record's title field, not in
                // job.
                OrganizationProperty organization = new OrganizationProperty(2.ToString(), record.department, record.companyname, record.jobtitle);
                this.organizations.ListAdd(organization);
                organization.AcceptChanges();
            }
            // DateTime.MinValue means no birthday, so no date entry is added. Otherwise the
            // entry's name is the string "11". Its IsBirthDay flag is left false.
            if (record.birthday != DateTime.MinValue)
            {
                DateProperty birthday = new DateProperty(11.ToString(), record.birthday);
                this.dates.ListAdd(birthday);
                birthday.AcceptChanges();
            }
        }

        /// <summary>
        /// Subscribes SubItemChanged to ItemChanged on eleven lists, cast to DataItemListInternal.
        /// A list added to Contact must be subscribed here for its changes to affect ItemState.
        /// </summary>
        private void HookSubChanged()
        {
            ((DataItemListInternal)this.groups).ItemChanged += new DataItemChangeEventHandler(this.SubItemChanged);
            ((DataItemListInternal)this.emails).ItemChanged += new DataItemChangeEventHandler(this.SubItemChanged);
            ((DataItemListInternal)this.numbers).ItemChanged += new DataItemChangeEventHandler(this.SubItemChanged);
            ((DataItemListInternal)this.ims).ItemChanged += new DataItemChangeEventHandler(this.SubItemChanged);
            ((DataItemListInternal)this.sip).ItemChanged += new DataItemChangeEventHandler(this.SubItemChanged);
            ((DataItemListInternal)this.addresses).ItemChanged += new DataItemChangeEventHandler(this.SubItemChanged);
            ((DataItemListInternal)this.organizations).ItemChanged += new DataItemChangeEventHandler(this.SubItemChanged);
            ((DataItemListInternal)this.websites).ItemChanged += new DataItemChangeEventHandler(this.SubItemChanged);
            ((DataItemListInternal)this.nicknames).ItemChanged += new DataItemChangeEventHandler(this.SubItemChanged);
            ((DataItemListInternal)this.notes).ItemChanged += new DataItemChangeEventHandler(this.SubItemChanged);
            ((DataItemListInternal)this.dates).ItemChanged += new DataItemChangeEventHandler(this.SubItemChanged);
        }

        /// <summary>
        /// Handles ItemChanged from any hooked list. Only Add, Delete and Change actions count, and
        /// the contact moves to modified only when it is currently Unchanged. Any other state is
        /// left as it is, so a contact in a non-Unchanged state is not overwritten by SetModified.
        /// </summary>
        private void SubItemChanged(object sender, DataItemChangeEventArgs e)
        {
            DataItemAction action = e.Action;
            if (action == DataItemAction.Add || action == DataItemAction.Delete || action == DataItemAction.Change)
            {
                if (this.ItemState == DataItemState.Unchanged)
                {
                    this.SetModified();
                }
            }
        }

        public IAsyncTask Save(SyncItemCompletedHandler completed, Object userState)
        {
            return null;
        }

        internal AsyncTask GetSaveTask(SyncItemCompletedHandler completed, Object userState)
        {
            return null;
        }

        /// <summary>
        /// Exposes the manager for code that needs the owning collections of this contact.
        /// </summary>
        internal ContactManager Owner
        {
            get
            {
                return this.owner;
            }
        }

        /// <summary>
        /// Like the other scalar properties below, the setter writes straight into Record and does
        /// not call SetModified. Only sub-list events go through SubItemChanged.
        /// </summary>
        public int Id
        {
            get
            {
                return this.Record.Id;
            }
            set
            {
                this.Record.Id = value;
            }
        }

        public string AccountName
        {
            get
            {
                return this.Record.accountname;
            }
            set
            {
                this.Record.accountname = value;
            }
        }

        public int NameId
        {
            get
            {
                return this.Record.nameid;
            }
            set
            {
                this.Record.nameid = value;
            }
        }

        public string GivenName
        {
            get
            {
                return this.Record.firstname;
            }
            set
            {
                this.Record.firstname = value;
            }
        }

        public string MiddleName
        {
            get
            {
                return this.Record.middlename;
            }
            set
            {
                this.Record.middlename = value;
            }
        }

        public string FamilyName
        {
            get
            {
                return this.Record.lastname;
            }
            set
            {
                this.Record.lastname = value;
            }
        }

        /// <summary>
        /// Delegates to the record's FullName member. The name is not built here from the given,
        /// middle and family parts.
        /// </summary>
        public string FullName
        {
            get
            {
                return this.Record.FullName;
            }
            set
            {
                this.Record.FullName = value;
            }
        }

        public string FormalName
        {
            get
            {
                return this.Record.formalname;
            }
            set
            {
                this.Record.formalname = value;
            }
        }

        /// <summary>
        /// Picture maps to the record's picture field and PictureData to its image bytes. The two
        /// are separate values and neither setter updates the other.
        /// </summary>
        public string Picture
        {
            get
            {
                return this.Record.picture;
            }
            set
            {
                this.Record.picture = value;
            }
        }

        public byte[] PictureData
        {
            get
            {
                return this.Record.image;
            }
            set
            {
                this.Record.image = value;
            }
        }

        public string RingTone
        {
            get
            {
                return this.Record.ringtone;
            }
            set
            {
                this.Record.ringtone = value;
            }
        }

        public DateTime CreateTime
        {
            get
            {
                return this.Record.createTime;
            }
            set
            {
                this.Record.createTime = value;
            }
        }

        public DateTime ModifiedTime
        {
            get
            {
                return this.Record.modifyTime;
            }
            set
            {
                this.Record.modifyTime = value;
            }
        }

        public string Prefix
        {
            get
            {
                return this.Record.prefix;
            }
            set
            {
                this.Record.prefix = value;
            }
        }

        public string Suffix
        {
            get
            {
                return this.Record.suffix;
            }
            set
            {
                this.Record.suffix = value;
            }
        }

        /// <summary>
        /// The three pronunciation properties map to firstnameyomi, lastnameyomi and middlenameyomi
        /// on the record.
        /// </summary>
        public string GivenPronunciation
        {
            get
            {
                return this.Record.firstnameyomi;
            }
            set
            {
                this.Record.firstnameyomi = value;
            }
        }

        public string FamilyPronunciation
        {
            get
            {
                return this.Record.lastnameyomi;
            }
            set
            {
                this.Record.lastnameyomi = value;
            }
        }

        public string MiddlePronunciation
        {
            get
            {
                return this.Record.middlenameyomi;
            }
            set
            {
                this.Record.middlenameyomi = value;
            }
        }

        public bool Favorited
        {
            get
            {
                return this.Record.favorited;
            }
            set
            {
                this.Record.favorited = value;
            }
        }

        /// <summary>
        /// The public getter returns the concrete list type. The explicit IContact implementation
        /// below returns the same instance under the interface type, and the other list pairs
        /// follow the same pattern.
        /// </summary>
        public GroupPropertyList Groups
        {
            get
            {
                return this.groups;
            }
        }

        IContactGroupPropertyList IContact.Groups
        {
            get
            {
                return this.groups;
            }
        }

        public NormalPropertyList Emails
        {
            get
            {
                return this.emails;
            }
        }

        IContactNormalPropertyList IContact.Emails
        {
            get
            {
                return this.emails;
            }
        }

        public NormalPropertyList PhoneNumbers
        {
            get
            {
                return this.numbers;
            }
        }

        IContactNormalPropertyList IContact.PhoneNumbers
        {
            get
            {
                return this.numbers;
            }
        }

        public IMPropertyList IMAddresses
        {
            get
            {
                return this.ims;
            }
        }

        IContactIMPropertyList IContact.IMAddresses
        {
            get
            {
                return this.ims;
            }
        }

        /// <summary>
        /// Addresses returns the same AddressPropertyList instance that the constructor created and
        /// hooked. It is never replaced, so callers may keep a reference to it.
        /// </summary>
        public AddressPropertyList Addresses
        {
            get
            {
                return this.addresses;
            }
        }

        IContactAddressPropertyList IContact.Addresses
        {
            get
            {
                return this.addresses;
            }
        }

        public OrganizationPropertyList Organizations
        {
            get
            {
                return this.organizations;
            }
        }

        IContactOrganizationPropertyList IContact.Organizations
        {
            get
            {
                return this.organizations;
            }
        }

        public NormalPropertyList Websites
        {
            get
            {
                return this.websites;
            }
        }

        IContactNormalPropertyList IContact.Websites
        {
            get
            {
                return this.websites;
            }
        }

        public StringPropertyList NickNames
        {
            get
            {
                return this.nicknames;
            }
        }

        IContactStringPropertyList IContact.NickNames
        {
            get
            {
                return this.nicknames;
            }
        }

        public StringPropertyList Notes
        {
            get
            {
                return this.notes;
            }
        }

        IContactStringPropertyList IContact.Notes
        {
            get
            {
                return this.notes;
            }
        }

        public DatePropertyList Dates
        {
            get
            {
                return this.dates;
            }
        }

        IContactDatePropertyList IContact.Dates
        {
            get
            {
                return this.dates;
            }
        }

        /// <summary>
        /// Sips exposes the sip field, which is a NormalPropertyList like emails and numbers.
        /// </summary>
        public NormalPropertyList Sips
        {
            get
            {
                return this.sip;
            }
        }

        IContactNormalPropertyList IContact.Sips
        {
            get
            {
                return this.sip;
            }
        }

        /// <summary>
        /// Internal access to the record's Key. The record defines what it holds.
        /// </summary>
        internal string Key
        {
            get
            {
                return this.Record.Key;
            }
            set
            {
                this.Record.Key = value;
            }
        }

        /// <summary>
        /// Backed by the accountType field, not by Record, so setting it does not change the
        /// record.
        /// </summary>
        public string AccountType
        {
            get
            {
                return this.accountType;
            }
            set
            {
                this.accountType = value;
            }
        }

        public int AccountId
        {
            get
            {
                return this.accountId;
            }
            set
            {
                this.accountId = value;
            }
        }

        /// <summary>
        /// RelatedContacts and SocialMedias have no IContact counterparts, and the record
        /// constructor does not fill them.
        /// </summary>
        public NormalPropertyList RelatedContacts
        {
            get
            {
                return this.relatedContacts;
            }
        }

        public IMPropertyList SocialMedias
        {
            get
            {
                return this.socialMedias;
            }
        }

        /// <summary>
        /// Base wrapper for one contact property backed by a PropertyRecord subtype T. The new()
        /// constraint lets the parameterless constructors rely on a record already existing, and
        /// Clone needs a parameterless constructor on every runtime type it copies.
        /// </summary>
        internal class Property<T> : DataItem<T>, IContactProperty where T : ContactRecord.PropertyRecord, new()
        {
            public Property()
            {
            }

            /// <summary>
            /// Takes the given record as this property's backing store, so the record is shared
            /// with the caller.
            /// </summary>
            public Property(T record)
            {
                this.Record = record;
            }

            public int Id
            {
                get
                {
                    return this.Record.Id;
                }
                set
                {
                    this.Record.Id = value;
                }
            }


            /// <summary>
            /// ownerId is a string, while Id is an int.
            /// </summary>
            public string OwnerId
            {
                get
                {
                    return this.Record.ownerId;
                }
                set
                {
                    this.Record.ownerId = value;
                }
            }

            /// <summary>
            /// Replaces this property's record with source.Record.Clone() cast to T. Only the
            /// record is copied, and any fields held outside it on the subclass are not.
            /// </summary>
            public virtual void Assign(Property<T> source)
            {
                this.Record = (T)source.Record.Clone();
            }

            #region ICloneable Members
            /// <summary>
            /// Creates a new instance of the actual runtime type through its parameterless
            /// constructor, then copies the record into it with Assign. A subclass that adds
            /// non-record state must override Assign or Clone to carry that state over.
            /// </summary>
            public virtual object Clone()
            {
                Property<T> newProperty = (Property<T>)Activator.CreateInstance(this.GetType());
                newProperty.Assign(this);
                return newProperty;
            }
            #endregion
        }

        /// <summary>
        /// Adds a name and a label. These map to the separate record fields name and label.
        /// FindByName and Add(name) in the lists work on Name only.
        /// </summary>
        internal class NamedProperty<T> : Property<T>, INamedProperty where T : ContactRecord.NamedPropertyRecord, new()
        {
            public NamedProperty() : base()
            {
            }

            public NamedProperty(T record) : base(record)
            {
            }

            public string Name
            {
                get
                {
                    return this.Record.name;
                }
                set
                {
                    this.Record.name = value;
                }
            }

            public string LabelName
            {
                get
                {
                    return this.Record.label;
                }
                set
                {
                    this.Record.label = value;
                }
            }
        }

        /// <summary>
        /// Adds a string value and an int Primary flag on top of a named property.
        /// </summary>
        internal class NormalProperty<T> : NamedProperty<T>, IContactNormalProperty where T : ContactRecord.NormalPropertyRecord, new()
        {
            public NormalProperty()
            {
            }

            public NormalProperty(T record)
                : base(record)
            {
            }

            public string Value
            {
                get
                {
                    return this.Record.value;
                }
                set
                {
                    this.Record.value = value;
                }
            }

            /// <summary>
            /// Primary is an int, not a bool. The code here does not limit its values.
            /// </summary>
            public int Primary
            {
                get
                {
                    return this.Record.primary;
                }
                set
                {
                    this.Record.primary = value;
                }
            }
        }

        /// <summary>
        /// The concrete type stored in NormalPropertyList for emails, numbers, websites, sip and
        /// related contacts.
        /// </summary>
        internal class NormalProperty : NormalProperty<ContactRecord.NormalPropertyRecord>
        {
            public NormalProperty()
            {
            }

            /// <summary>
            /// Calls the parameterless base constructor, then writes name and value into the record
            /// that the base construction left in place.
            /// </summary>
            public NormalProperty(string name, string value)
                : base()
            {
                this.Record.name = name;
                this.Record.value = value;
            }

            public NormalProperty(ContactRecord.NormalPropertyRecord record)
                : base(record)
            {
            }
        }

        /// <summary>
        /// A property with only a string value, used for nicknames and notes.
        /// </summary>
        internal class StringProperty : Property<ContactRecord.StringPropertyRecord>, IContactStringProperty
        {
            public StringProperty()
            {
            }

            public StringProperty(ContactRecord.StringPropertyRecord record)
                : base(record)
            {
            }

            public StringProperty(String value)
                : base()
            {
                this.Record.value = value;
            }

            public string Value
            {
                get
                {
                    return this.Record.value;
                }
                set
                {
                    this.Record.value = value;
                }
            } 
        }

        /// <summary>
        /// Stores only a group id in its record. The display name is looked up each time Name is
        /// read.
        /// </summary>
        internal class GroupProperty : Property<ContactRecord.GroupPropertyRecord>, IContactGroupProperty
        {
            /// <summary>
            /// The contact this membership belongs to. It is set by the owner constructor or by
            /// GroupPropertyList.Add, and it must be set before Name is read.
            /// </summary>
            internal Contact owner;

            public GroupProperty()
            {
            }

            public GroupProperty(ContactRecord.GroupPropertyRecord record)
                : base(record)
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
                    return this.Record.GroupId;
                }
                set
                {
                    this.Record.GroupId = value;
                }
            }

            /// <summary>
            /// Resolves GroupId through the contact's manager. If no group has that id, it returns
            /// an empty string.
            /// </summary>
            public string Name
            {
                get
                {
                    // Two hops: the GroupProperty's contact, then that contact's ContactManager,
                    // then the manager's group collection.
                    IContactGroup grp = this.owner.owner.Groups.Find(this.GroupId);
                    if (grp != null)
                    {
                        return grp.Name;
                    }
                    return string.Empty;
                } 
            }
        }

        /// <summary>
        /// An instant-messaging entry. Value maps to the record's user field and ServiceProvider to
        /// its service field.
        /// </summary>
        internal class IMAddressProperty : NamedProperty<ContactRecord.IMAddressPropertyRecord>, IContactIMProperty
        {
            public IMAddressProperty()
            {
            }

            /// <summary>
            /// The value argument is stored in the record's user field.
            /// </summary>
            public IMAddressProperty(String name, String value)
                : base()
            {
                this.Record.name = name;
                this.Record.user = value;
            }

            public IMAddressProperty(ContactRecord.IMAddressPropertyRecord record)
                : base(record)
            {
            }

            public String ServiceProvider
            {
                get
                {
                    return this.Record.service;
                }

                set
                {
                    this.Record.service = value;
                }
            }

            public string Value
            {
                get
                {
                    return this.Record.user;
                }
                set
                {
                    this.Record.user = value;
                }
            }

            public int Primary
            {
                get
                {
                    return this.Record.primary;
                }
                set
                {
                    this.Record.primary = value;
                }
            }
        }

        /// <summary>
        /// A postal address. Province maps to the record's state field. Address is a separate field
        /// from street, city and the other parts, and nothing here keeps them in sync.
        /// </summary>
        internal class AddressProperty : NamedProperty<ContactRecord.AddressPropertyRecord>, IAddressProperty
        {
            public AddressProperty()
            {
            }

            public AddressProperty(ContactRecord.AddressPropertyRecord record)
                : base(record)
            {
            }

            /// <summary>
            /// Sets only the name. All address parts keep the defaults of the new record.
            /// </summary>
            public AddressProperty(String name)
                : base()
            {
                this.Record.name = name;
            }

            public String Country
            {
                get
                {
                    return this.Record.country;
                }
                set
                {
                    this.Record.country = value;
                }
            }

            public String Province
            {
                get
                {
                    return this.Record.state;
                }
                set
                {
                    this.Record.state = value;
                }
            }

            public String City
            {
                get
                {
                    return this.Record.city;
                }
                set
                {
                    this.Record.city = value;
                }
            }

            public String Street
            {
                get
                {
                    return this.Record.street;
                }
                set
                {
                    this.Record.street = value;
                }
            }

            public String Address
            {
                get
                {
                    return this.Record.address;
                }
                set
                {
                    this.Record.address = value;
                }
            }

            public String PostalCode
            {
                get
                {
                    return this.Record.postcode;
                }
                set
                {
                    this.Record.postcode = value;
                }
            }

            public String POBox
            {
                get
                {
                    return this.Record.pobox;
                }
                set
                {
                    this.Record.pobox = value;
                }
            }

            public String ExtendedData
            {
                get
                {
                    return this.Record.extendedData;
                }
                set
                {
                    this.Record.extendedData = value;
                }
            }
        }

        /// <summary>
        /// An organization entry. Job and Title are separate record fields (job and title). Both
        /// constructors below fill title and never job.
        /// </summary>
        internal class OrganizationProperty : NamedProperty<ContactRecord.OrganizationPropertyRecord>, IOrganizationProperty
        {
            public OrganizationProperty()
            {
            }

            public OrganizationProperty(ContactRecord.OrganizationPropertyRecord record)
                : base(record)
            {
            }

            /// <summary>
            /// Three-argument form: the department is left unset.
            /// </summary>
            public OrganizationProperty(String name, String company, String title)
                : base()
            {
                this.Record.name = name;
                this.Record.company = company;
                this.Record.title = title;
            }

            /// <summary>
            /// Argument order is name, department, company, jobtitle. jobtitle is stored in title.
            /// </summary>
            public OrganizationProperty(String name, String department, String company, String jobtitle)
                : base()
            {
                this.Record.name = name;
                this.Record.department = department;
                this.Record.company = company;
                this.Record.title = jobtitle;
            }

            public String Company
            {
                get
                {
                    return this.Record.company;
                }
                set
                {
                    this.Record.company = value;
                }
            }

            public String Department
            {
                get
                {
                    return this.Record.department;
                }
                set
                {
                    this.Record.department = value;
                }
            }

            public String Job
            {
                get
                {
                    return this.Record.job;
                }
                set
                {
                    this.Record.job = value;
                }
            }

            public String Title
            {
                get
                {
                    return this.Record.title;
                }
                set
                {
                    this.Record.title = value;
                }
            }

            public string Symbol
            {
                get
                {
                    return this.Record.symbol;
                }
                set
                {
                    this.Record.symbol = value;
                }
            }

            /// <summary>
            /// CompanyPronunciation maps to the record's pronunciation field.
            /// </summary>
            public string CompanyPronunciation
            {
                get
                {
                    return this.Record.pronunciation;
                }
                set
                {
                    this.Record.pronunciation = value;
                }
            }

            public string OfficeLocation
            {
                get
                {
                    return this.Record.officelocation;
                }
                set
                {
                    this.Record.officelocation = value;
                }
            }
        }

        /// <summary>
        /// A dated entry such as a birthday, with a DateTime value stored in the record.
        /// </summary>
        internal class DateProperty : NamedProperty<ContactRecord.DatePropertyRecord>, IContactDateProperty
        {
            /// <summary>
            /// Held on the wrapper, not in the record, so Assign and Clone do not copy it and it
            /// stays false unless it is set directly.
            /// </summary>
            bool isBirthDay = false;

            public DateProperty()
            {
            }

            /// <summary>
            /// Sets Record directly instead of chaining to the base record constructor. The outcome
            /// is the same backing record.
            /// </summary>
            public DateProperty(ContactRecord.DatePropertyRecord record)
            {
                this.Record = record;
            }

            public DateProperty(String name, DateTime value)
                : base()
            {
                this.Record.name = name;
                this.Record.value = value;
            }

            public DateTime Value
            {
                get
                {
                    return this.Record.value;
                }
                set
                {
                    this.Record.value = value;
                }
            }

            public bool IsBirthDay
            {
                get
                {
                    return this.isBirthDay;
                }
                set
                {
                    this.isBirthDay = value;
                }
            }
        }
    }
}
