/*
 * Models one contact as a data item wrapped around a ContactRecord, and keeps its multi-valued
 * fields (emails, numbers, addresses, organizations, dates and so on) in typed nested lists. Each
 * nested property class is a thin accessor over its own record, and each list adds typed Add
 * helpers that create an item, name it with free text or a label id, and append it. Building a
 * contact from a record copies the record's single-valued nickname, note, organization and
 * birthday fields into the matching lists. Most lists report their edits through HookSubChanged to
 * SubItemChanged, which moves an unchanged contact to the modified state. Clone copies the record,
 * rebuilds every list from the source lists, copies the account fields and then subscribes to the
 * new lists again.
 */
using System;
using System.Collections.Generic;
using ZALRELIN.Device.iTunesBackupDevice.Common;
using ContactLabelType = ZALRELIN.Device.iTunesBackup.Common.PropertyLabelId;

namespace ZALRELIN.Device.iTunesBackupDevice
{
	partial class Contact : DataItem<ContactRecord>, IContact, IAccount, IMobileItemSync
	{
		#region Contact Property List

		internal partial class PropertyList<T, TI> : DataItemList<T, TI>, IContactPropertyList<TI>
			where T : class, IDataItem, TI, new()
			where TI : class, IContactProperty
		{
			/// <summary>
			/// Only the group list uses this owner, to stamp it onto its items. The parameterless
			/// constructors leave it null.
			/// </summary>
			protected Contact owner;

			public PropertyList() { }
			public PropertyList(Contact owner)
			{
				this.owner = owner;
			}
			public PropertyList(Contact owner, IEnumerable<TI> collection)
				: this(collection)
			{
				this.owner = owner;
			}

			/// <summary>
			/// Creates a default T and appends it through Add(T). That method can be overridden, so
			/// the group list's owner stamping still runs. The same instance is returned so callers
			/// can fill it in after it is already in the list.
			/// </summary>
			public virtual T Add()
			{
				T value = new T();
				Add(value);
				return value;
			}

			#region IContactPropertyList<TI> 成员

			/// <summary>
			/// These explicit members give interface callers the typed Add and Find. The cast
			/// through object turns T into TI, and a null from Find stays null.
			/// </summary>
			TI IContactPropertyList<TI>.Add()
			{
				return (TI) (object) this.Add();
			}

			TI IContactPropertyList<TI>.Find(int id)
			{
				return (TI) (object) this.Find(id);
			}


			void IContactPropertyList<TI>.RejectChanges()
			{
				base.RejectChanges();
			}

			#endregion
		}

		/// <summary>
		/// Items in this list are keyed by a Name, which is either free text or a numeric label id
		/// written as a decimal string.
		/// </summary>
		internal class NamedPropertyList<T, TI> : PropertyList<T, TI>, INamedPropertyList<TI>
			where T : class, IDataItem, TI, new()
			where TI : class, INamedProperty
		{
			public NamedPropertyList() { }
			public NamedPropertyList(IEnumerable<TI> collection)
				: base(collection)
			{
			}

			#region INamedPropertyList<TI> 成员

			/// <summary>
			/// Example: labelId 2 is stored as the name "2", so FindByName("2") finds that item
			/// later.
			/// </summary>
			public TI Add(int labelId)
			{
				return this.Add(labelId.ToString());
			}

			/// <summary>
			/// The item is created and appended by PropertyList.Add() before its name is set, so
			/// the list already holds it when Name changes.
			/// </summary>
			public TI Add(string name)
			{
				T n = base.Add();
				TI property = (TI) (object) n;
				property.Name = name;

				return property;
			}
			
			/// <summary>
			/// Scans the list in order and returns the first item whose Name is equal by ordinal
			/// string comparison. It returns null when nothing matches or the list is empty. A null
			/// name matches an item whose Name is also null.
			/// </summary>
			public TI FindByName(string name)
			{
				foreach (T property in this)
				{
					if (property.Name == name)
						return property;
				}
				return null;
			}

			#endregion
		}

		/// <summary>
		/// Adds the name-plus-value shape that the contact uses for emails, phone numbers, SIP
		/// entries, websites and related contacts.
		/// </summary>
		internal class NormalPropertyList<T, TI> : NamedPropertyList<T, TI>
			where T : class, IDataItem, TI, new()
			where TI : class, IContactNormalProperty
		{
			public NormalPropertyList() { }
			public NormalPropertyList(IEnumerable<TI> collection)
				: base(collection)
			{
			}

			/// <summary>
			/// Creates and appends the item named name, then sets Value on the instance that is
			/// already in the list.
			/// </summary>
			public TI Add(string name, string value)
			{
				TI normal = this.Add(name);
				normal.Value = value;

				return normal;
			}
			/// <summary>
			/// Example: Add(1, "x") appends an item with Name "1" and Value "x".
			/// </summary>
			public TI Add(int labelId, string value)
			{
				return this.Add(labelId.ToString(), value);
			}
		}

		/// <summary>
		/// Holds the contact's group memberships. Each item stores a group id and needs the owning
		/// contact so it can resolve its Name through the contact's manager.
		/// </summary>
		internal class ContactGroupPropertyList : PropertyList<ContactGroupProperty, IContactGroupProperty>, IContactGroupPropertyList
		{
			public ContactGroupPropertyList(Contact owner)
				: base(owner)
			{
			}
			public ContactGroupPropertyList(Contact owner, IEnumerable<IContactGroupProperty> collection)
				: base(collection)
			{
				this.owner = owner;
			}

			/// <summary>
			/// Stamps the owner before appending, so the item has one whichever path added it,
			/// including PropertyList.Add().
			/// </summary>
			public override void Add(ContactGroupProperty item)
			{
				item.owner = this.owner;
				base.Add(item);
			}

			/// <summary>
			/// base.Add() already goes through the override above, and the owner is assigned once
			/// more here. GroupId and Id share one record field, so the returned item's Id equals
			/// groupid.
			/// </summary>
			public IContactGroupProperty Add(int groupid)
			{
				ContactGroupProperty group = base.Add();
				group.GroupId = groupid;
				group.owner = this.owner;

				return group;
			}
			/// <summary>
			/// Scans the list by GroupId and returns false for an empty list.
			/// </summary>
			public bool Contains(int groupid)
			{
				foreach (ContactGroupProperty prop in this)
				{
					if (prop.GroupId == groupid)
						return true;
				}

				return false;
			}

			/// <summary>
			/// Finds the item by its current id and writes the new id. Nothing changes when oldid
			/// is not present. Id and GroupId share one field, so this also changes which group the
			/// item points to.
			/// </summary>
			public void UpdateId(int oldid, int newid)
			{
				ContactGroupProperty group = this.Find(oldid);
				if (group != null)
					group.Id = newid;
			}
		}

		internal class ContactNormalPropertyList : NormalPropertyList<ContactNormalProperty, IContactNormalProperty>, IContactNormalPropertyList
		{
			public ContactNormalPropertyList() { }
			public ContactNormalPropertyList(IEnumerable<IContactNormalProperty> collection)
				: base(collection)
			{
			}

			/// <summary>
			/// Uses the same find-then-rewrite step as the other lists, and leaves the list
			/// unchanged when oldid is absent.
			/// </summary>
			public void UpdateId(int oldid, int newid)
			{
				ContactNormalProperty normal = this.Find(oldid);
				if (normal != null)
					normal.Id = newid;
			}

			#region IContactNormalPropertyList<IContactNormalProperty> 成员

			/// <summary>
			/// Forwards to the inherited NormalPropertyList overloads, so interface callers get the
			/// same create, name and set-value sequence.
			/// </summary>
			IContactNormalProperty IContactNormalPropertyList<IContactNormalProperty>.Add(string name, string value)
			{
				return this.Add(name, value);
			}

			IContactNormalProperty IContactNormalPropertyList<IContactNormalProperty>.Add(int labelId, string value)
			{
				return this.Add(labelId, value);
			}

			#endregion
		}

		internal class ContactIMPropertyList : NormalPropertyList<ContactIMProperty, IContactIMProperty>, IContactIMPropertyList
		{
			public ContactIMPropertyList() { }
			public ContactIMPropertyList(IEnumerable<IContactIMProperty> collection)
				: base(collection)
			{
			}

			/// <summary>
			/// Rewrites an IM entry's id in place. An unknown oldid is ignored.
			/// </summary>
			public void UpdateId(int oldid, int newid)
			{
				ContactIMProperty normal = this.Find(oldid);
				if (normal != null)
					normal.Id = newid;
			}

			#region IContactNormalPropertyList<IContactIMProperty> 成员

			IContactIMProperty IContactNormalPropertyList<IContactIMProperty>.Add(string name, string value)
			{
				return this.Add(name, value);
			}

			IContactIMProperty IContactNormalPropertyList<IContactIMProperty>.Add(int labelId, string value)
			{
				return this.Add(labelId, value);
			}

			#endregion
		}

		/// <summary>
		/// This list has no Add that takes a value. Callers add by name or label id and then set
		/// the address fields on the returned item.
		/// </summary>
		internal class ContactAddressPropertyList : NamedPropertyList<AddressProperty, IAddressProperty>, IContactAddressPropertyList
		{
			public ContactAddressPropertyList() { }
			public ContactAddressPropertyList(IEnumerable<IAddressProperty> collection)
				: base(collection)
			{
			}

			public void UpdateId(int oldid, int newid)
			{
				AddressProperty normal = this.Find(oldid);
				if (normal != null)
					normal.Id = newid;
			}
		}

		internal class ContactStringPropertyList : PropertyList<StringProperty, IContactStringProperty>, IContactStringPropertyList
		{
			public ContactStringPropertyList() { }
			public ContactStringPropertyList(IEnumerable<IContactStringProperty> collection)
				: base(collection)
			{
			}

			/// <summary>
			/// Builds the item with its value first and then appends it. The new item keeps the
			/// random id that StringRecord gives it until UpdateId or the Id setter changes it.
			/// </summary>
			public IContactStringProperty Add(string value)
			{
				StringProperty str = new StringProperty(value);
				this.Add(str);
				return str;
			}

			public void UpdateId(int oldid, int newid)
			{
				StringProperty normal = this.Find(oldid);
				if (normal != null)
					normal.Id = newid;
			}
		}

		internal class ContactOrganizationPropertyList : NamedPropertyList<OrganizationProperty, IOrganizationProperty>, IContactOrganizationPropertyList
		{
			public ContactOrganizationPropertyList() { }
			public ContactOrganizationPropertyList(IEnumerable<IOrganizationProperty> collection)
				: base(collection)
			{
			}

			#region IContactOrganizationPropertyList 成员

			/// <summary>
			/// Uses the three-argument constructor, so Department, Job, Symbol and the other
			/// organization fields stay unset.
			/// </summary>
			public IOrganizationProperty Add(string name, string company, string title)
			{
				OrganizationProperty prop = new OrganizationProperty(name, company, title);
				this.Add(prop);
				return prop;
			}

			/// <summary>
			/// The label id becomes the entry's name as a decimal string. For example, 1 becomes
			/// "1".
			/// </summary>
			public IOrganizationProperty Add(int labelId, string company, string title)
			{
				return this.Add(labelId.ToString(), company, title);
			}

			#endregion
			public void UpdateId(int oldid, int newid)
			{
				OrganizationProperty normal = this.Find(oldid);
				if (normal != null)
					normal.Id = newid;
			}
		}

		internal class ContactDatePropertyList : NamedPropertyList<ContactDateProperty, IContactDateProperty>, IContactDatePropertyList
		{
			public ContactDatePropertyList() { }
			public ContactDatePropertyList(IEnumerable<IContactDateProperty> collection)
				: base(collection)
			{
			}

			/// <summary>
			/// The item is built with its name and date and then appended, so no default item is
			/// created first as in NamedPropertyList.Add(string).
			/// </summary>
			public IContactDateProperty Add(string name, DateTime value)
			{
				IContactDateProperty property = new ContactDateProperty(name, value);
				this.Add(property);
				return property;
			}

			public IContactDateProperty Add(int labelId, DateTime value)
			{
				return this.Add(labelId.ToString(), value);
			}

			public void UpdateId(int oldid, int newid)
			{
				ContactDateProperty normal = this.Find(oldid);
				if (normal != null)
					normal.Id = newid;
			}
		}

		#endregion

		#region Contact Property

		/// <summary>
		/// Links a contact to a group through a single stored id. The group's display name is
		/// looked up from the contact's manager each time it is read.
		/// </summary>
		internal class ContactGroupProperty : DataItem<ContactGroupProperty.GroupRecord>, IContactGroupProperty
		{
			public class GroupRecord : DataRecord
			{
				public int id;
				public GroupRecord()
				{ }
			}
			/// <summary>
			/// ContactGroupPropertyList sets this field. Reading Name while it is null throws
			/// NullReferenceException.
			/// </summary>
			internal Contact owner;
			public ContactGroupProperty() { }
			public ContactGroupProperty(Contact owner)
			{
				this.owner = owner;
			}

			#region IContactGroupProperty 成员

			/// <summary>
			/// Id and GroupId read and write the same record field, so setting either one changes
			/// both.
			/// </summary>
			public int Id
			{
				get
				{
					return this.Record.id;
				}
				set
				{
					this.Record.id = value;
				}
			}

			public int GroupId
			{
				get
				{
					return this.Record.id;
				}
				set
				{
					this.Record.id = value;
				}
			}

			/// <summary>
			/// Looks the group up through owner.Owner.Groups on every read. An unknown group id
			/// gives an empty string, not null.
			/// </summary>
			public string Name
			{
				get
				{
					IContactGroup group = owner.Owner.Groups.Find(this.GroupId);
					if (group != null)
						return group.Name;
					return string.Empty;
				}
			}

			#endregion

			#region ICloneable 成员

			/// <summary>
			/// MemberwiseClone is shallow and copies the owner and record references. Without the
			/// second step the copy and this item would hold the same record object.
			/// </summary>
			public virtual object Clone()
			{
				ContactGroupProperty pt = (ContactGroupProperty) this.MemberwiseClone();
				pt.Record = (GroupRecord)Record.Clone();

				return pt;
			}

			#endregion
		}

		/// <summary>
		/// A name-plus-value entry with an integer Primary field. All of its values live in a
		/// NormalRecord.
		/// </summary>
		internal class ContactNormalProperty : DataItem<NormalRecord>, IContactNormalProperty
		{

			public ContactNormalProperty() { }

			public ContactNormalProperty(string name, string value)
			{
				Record.name = name;
				Record.value = value;
			}

			/// <summary>
			/// Adopts a record that was already built elsewhere instead of starting from a default
			/// one.
			/// </summary>
			public ContactNormalProperty(NormalRecord record)
			{
				Record = record;
			}

			#region IContactNormalProperty 成员

			public int Id
			{
				get
				{
					return this.Record.id;
				}
				set
				{
					this.Record.id = value;
				}
			}

			public string Name
			{
				get
				{
					return Record.name;
				}
				set
				{
					Record.name = value;
				}
			}

			public string Value
			{
				get
				{
					return Record.value;
				}
				set
				{
					Record.value = value;
				}
			}

			public int Primary
			{
				get
				{
					return Record.primary;
				}
				set
				{
					Record.primary = value;
				}
			}

			#endregion

			#region ICloneable 成员

			public virtual object Clone()
			{
				ContactNormalProperty pt = (ContactNormalProperty) this.MemberwiseClone();
				pt.Record = (NormalRecord) Record.Clone();

				return pt;
			}

			#endregion
		}

		/// <summary>
		/// Works like ContactNormalProperty but adds a ServiceProvider string, and is backed by
		/// IMNormalRecord.
		/// </summary>
		internal class ContactIMProperty : DataItem<IMNormalRecord>, IContactIMProperty
		{

			public ContactIMProperty() { }

			public ContactIMProperty(string name, string value)
			{
				Record.name = name;
				Record.value = value;
			}

			public ContactIMProperty(IMNormalRecord record)
			{
				Record = record;
			}

			#region IContactNormalProperty 成员

			public int Id
			{
				get
				{
					return this.Record.id;
				}
				set
				{
					this.Record.id = value;
				}
			}

			public string Name
			{
				get
				{
					return Record.name;
				}
				set
				{
					Record.name = value;
				}
			}

			public string ServiceProvider
			{
				get
				{
					return Record.serviceprovider;
				}
				set
				{
					Record.serviceprovider = value;
				}
			}
			
			public string Value
			{
				get
				{
					return Record.value;
				}
				set
				{
					Record.value = value;
				}
			}

			public int Primary
			{
				get
				{
					return Record.primary;
				}
				set
				{
					Record.primary = value;
				}
			}

			#endregion

			#region ICloneable 成员

			/// <summary>
			/// Replaces the shallow copy's record with Record.Clone(), so the copy does not keep
			/// this item's record reference.
			/// </summary>
			public virtual object Clone()
			{
				ContactIMProperty pt = (ContactIMProperty) this.MemberwiseClone();
				pt.Record = (IMNormalRecord) this.Record.Clone();

				return pt;
			}

			#endregion
		}

		/// <summary>
		/// A single string value with an id, used for nicknames and notes.
		/// </summary>
		internal class StringProperty : DataItem<StringProperty.StringRecord>, IContactStringProperty
		{
			public class StringRecord : DataRecord
			{
				public int id;
				public string value;
				public StringRecord()
				{
					// Each new record draws a non-negative id from a new Random, in the range 0 to
					// int.MaxValue - 1. UpdateId or the Id setter can replace it later.
					id = (new Random()).Next();
				}
			}

			public StringProperty() { }

			public StringProperty(string value)
			{
				Record.value = value;
			}

			#region IContactStringProperty 成员

			public int Id
			{
				get
				{
					return Record.id;
				}
				set
				{
					Record.id = value;
				}
			}

			public string Value
			{
				get
				{
					return Record.value;
				}
				set
				{
					Record.value = value;
				}
			}

			#endregion

			#region ICloneable 成员

			public virtual object Clone()
			{
				StringProperty pt = (StringProperty) this.MemberwiseClone();
				pt.Record = (StringRecord) Record.Clone();

				return pt;
			}

			#endregion
		}

		/// <summary>
		/// A structured postal address named by free text or a label id. Every field maps
		/// one-to-one onto AddressRecord.
		/// </summary>
		internal class AddressProperty : DataItem<AddressRecord>, IAddressProperty
		{

			public AddressProperty() { }

			public AddressProperty(string name)
			{
				Record.name = name;
			}
			public AddressProperty(AddressRecord record)
			{
				Record = record;
			}

			#region IAddressProperty 成员

			public int Id
			{
				get
				{
					return this.Record.id;
				}
				set
				{
					this.Record.id = value;
				}
			}

			public string Name
			{
				get
				{
					return Record.name;
				}
				set
				{
					Record.name = value;
				}
			}

			public string Address
			{
				get
				{
					return Record.address;
				}
				set
				{
					Record.address = value;
				}
			}

			public string Country
			{
				get
				{
					return Record.country;
				}
				set
				{
					Record.country = value;
				}
			}

			public string Province
			{
				get
				{
					return Record.province;
				}
				set
				{
					Record.province = value;
				}
			}

			public string City
			{
				get
				{
					return Record.city;
				}
				set
				{
					Record.city = value;
				}
			}

			public string Street
			{
				get
				{
					return Record.street;
				}
				set
				{
					Record.street = value;
				}
			}

			public string PostalCode
			{
				get
				{
					return Record.postcode;
				}
				set
				{
					Record.postcode = value;
				}
			}

			public string POBox
			{
				get
				{
					return Record.pobox;
				}
				set
				{
					Record.pobox = value;
				}
			}

			public string ExtendedData
			{
				get
				{
					return Record.extendedData;
				}
				set
				{
					Record.extendedData = value;
				}
			}
			#endregion

			#region ICloneable 成员

			/// <summary>
			/// Uses the same two-step copy as the other properties: a shallow copy, then the record
			/// swapped for its clone.
			/// </summary>
			public virtual object Clone()
			{
				AddressProperty pt = (AddressProperty) this.MemberwiseClone();
				pt.Record = (AddressRecord) Record.Clone();

				return pt;
			}

			#endregion
		}

		/// <summary>
		/// An organization entry whose company, department, title and related fields live in a
		/// nested OrganizationRecord.
		/// </summary>
		internal class OrganizationProperty : DataItem<OrganizationProperty.OrganizationRecord>, IOrganizationProperty
		{
			public class OrganizationRecord : DataRecord
			{
				public int id;
				public string name;
				public string company;
				public string department;
				public string job;
				public string title;
				public string symbol;
				public string pronunciation;
				public string officelocation;
				public OrganizationRecord()
				{
					// Like StringRecord, each new record starts with a random non-negative id.
					id = (new Random()).Next();
				}
			}
			public OrganizationProperty() { }
			public OrganizationProperty(string name, string company, string title)
			{
				Record.name = name;
				Record.company = company;
				Record.title = title;
			}
			/// <summary>
			/// Takes its parameters in the order name, department, company, title. The Contact
			/// record constructor passes its arguments in this order.
			/// </summary>
			public OrganizationProperty(string name, string department, string company, string title)
			{
				Record.name = name;
				Record.department = department;
				Record.company = company;
				Record.title = title;
			}
			#region IOrganizationProperty 成员

			public int Id
			{
				get
				{
					return Record.id;
				}
				set
				{
					Record.id = value;
				}
			}

			public string Name
			{
				get
				{
					return Record.name;
				}
				set
				{
					Record.name = value;
				}
			}

			public string Department
			{
				get
				{
					return Record.department;
				}
				set
				{
					Record.department = value;
				}
			}


			public string Company
			{
				get
				{
					return Record.company;
				}
				set
				{
					Record.company = value;
				}
			}

			public string Job
			{
				get
				{
					return Record.job;
				}
				set
				{
					Record.job = value;
				}
			}

			public string Title
			{
				get
				{
					return Record.title;
				}
				set
				{
					Record.title = value;
				}
			}

			public string Symbol
			{
				get
				{
					return Record.symbol;
				}
				set
				{
					Record.symbol = value;
				}
			}

			public string CompanyPronunciation
			{
				get
				{
					return Record.pronunciation;
				}
				set
				{
					Record.pronunciation = value;
				}
			}

			public string OfficeLocation
			{
				get
				{
					return Record.officelocation;
				}
				set
				{
					Record.officelocation = value;
				}
			}
			#endregion

			#region ICloneable 成员

			public virtual object Clone()
			{
				OrganizationProperty pt = (OrganizationProperty) this.MemberwiseClone();
				pt.Record = (OrganizationRecord) Record.Clone();

				return pt;
			}

			#endregion
		}

		/// <summary>
		/// A named date entry. The contact's birthday is stored here under the Birthday label's
		/// number.
		/// </summary>
		internal class ContactDateProperty : DataItem<DateRecord>, IContactDateProperty
		{
			public ContactDateProperty() { }

			public ContactDateProperty(string name, DateTime value)
			{
				Record.name = name;
				Record.value = value;
			}

			public ContactDateProperty(DateRecord record)
			{
				Record = record;
			}

			#region IContactDateProperty 成员

			public DateTime Value
			{
				get
				{
					return Record.value;
				}
				set
				{
					Record.value = value;
				}
			}

			public int Id
			{
				get
				{
					return this.Record.id;
				}
				set
				{
					this.Record.id = value;
				}
			}

			public string Name
			{
				get
				{
					return Record.name;
				}
				set
				{
					Record.name = value;
				}
			}

			#endregion

			#region ICloneable 成员

			public virtual object Clone()
			{
				ContactDateProperty pt = (ContactDateProperty) this.MemberwiseClone();
				pt.Record = (DateRecord) Record.Clone();

				return pt;
			}

			#endregion
		}
		#endregion

		/// <summary>
		/// The manager this contact belongs to. ContactGroupProperty.Name reaches the manager's
		/// groups through the Owner property.
		/// </summary>
		private ContactManager owner;
		private ContactGroupPropertyList groups;
		private ContactNormalPropertyList emails;
		private ContactNormalPropertyList numbers;
		private ContactIMPropertyList ims;
		private ContactNormalPropertyList sip;
		private ContactAddressPropertyList addresses;
		private ContactOrganizationPropertyList organizations;
		private ContactDatePropertyList dates;
		private ContactNormalPropertyList websites;
		private ContactStringPropertyList nicknames;
		private ContactStringPropertyList notes;
		/// <summary>
		/// accountId and accountType are kept outside the record, so Record.Clone does not carry
		/// them and Clone copies them by hand.
		/// </summary>
		private int accountId;
		private string accountType;
		/// <summary>
		/// HookSubChanged does not subscribe to relatedContacts or socialMedias, so edits to these
		/// two lists leave ItemState as it is.
		/// </summary>
		private ContactNormalPropertyList relatedContacts;
		private ContactIMPropertyList socialMedias;

		/// <summary>
		/// Every list starts empty, and only the group list gets this contact as its owner.
		/// HookSubChanged runs last, after every hooked list has been created.
		/// </summary>
		internal Contact(ContactManager owner)
		{
			this.owner = owner;
			this.groups = new ContactGroupPropertyList(this);
			this.emails = new ContactNormalPropertyList();
			this.numbers = new ContactNormalPropertyList();
			this.ims = new ContactIMPropertyList();
			this.sip = new ContactNormalPropertyList();
			this.addresses = new ContactAddressPropertyList();
			this.organizations = new ContactOrganizationPropertyList();
			this.websites = new ContactNormalPropertyList();
			this.nicknames = new ContactStringPropertyList();
			this.notes = new ContactStringPropertyList();
			this.dates = new ContactDatePropertyList();
			this.relatedContacts = new ContactNormalPropertyList();
			this.socialMedias = new ContactIMPropertyList();

			HookSubChanged();
		}

		/// <summary>
		/// Runs the plain constructor first, so the lists exist and are hooked before values are
		/// copied in. Null or empty strings add nothing, and a birthday date is added only when
		/// hasBirthday is true.
		/// </summary>
		internal Contact(ContactManager owner, ContactRecord record)
			: this(owner)
		{
			Record = record;
			if (!string.IsNullOrEmpty(record.nickname))
				nicknames.Add(new StringProperty(record.nickname));
			if (!string.IsNullOrEmpty(record.note))
				notes.Add(new StringProperty(record.note));
			// Example: jobTitle "Engineer" with empty department and company still adds one
			// organization, named by the Work label's number, carrying all three values as stored.
			if (!string.IsNullOrEmpty(record.jobTitle) || !string.IsNullOrEmpty(record.department) || !string.IsNullOrEmpty(record.company))
				organizations.Add(new OrganizationProperty(((int)ContactLabelType.Work).ToString(), record.department, record.company, record.jobTitle));
			if (record.hasBirthday)
				dates.Add(new ContactDateProperty(((int) ContactLabelType.Birthday).ToString(), record.birthday));
		}

		#region IContact 成员

		/// <summary>
		/// These explicit IContact accessors return the same list instances as the public
		/// properties below, typed as interfaces.
		/// </summary>
		IContactGroupPropertyList IContact.Groups
		{
			get { return groups; }
		}

		IContactNormalPropertyList IContact.Emails
		{
			get { return emails; }
		}

		IContactNormalPropertyList IContact.PhoneNumbers
		{
			get { return numbers; }
		}

		IContactIMPropertyList IContact.IMAddresses
		{
			get { return ims; }
		}

		IContactAddressPropertyList IContact.Addresses
		{
			get { return addresses; }
		}

		IContactOrganizationPropertyList IContact.Organizations
		{
			get { return organizations; }
		}

		IContactNormalPropertyList IContact.Websites
		{
			get { return websites; }
		}

		IContactStringPropertyList IContact.NickNames
		{
			get { return nicknames; }
		}

		IContactStringPropertyList IContact.Notes
		{
			get { return notes; }
		}

		IContactDatePropertyList IContact.Dates
		{
			get { return dates; }
		}

		IContactNormalPropertyList IContact.Sips
		{
			get { return sip; }
		}

		#endregion

		#region member

		internal ContactManager Owner
		{
			get
			{
				return owner;
			}
		}

		/// <summary>
		/// The contact's id is read from and written to the record's id field.
		/// </summary>
		public int Id
		{
			get
			{
				return Record.id;
			}
			set
			{
				Record.id = value;
			}
		}
		public string AccountName
		{
			get
			{
				return Record.accountname;
			}
			set
			{
				Record.accountname = value;
			}
		}

		public int NameId
		{
			get
			{
				return Record.nameid;
			}
			set
			{
				Record.nameid = value;
			}
		}
		/// <summary>
		/// The name parts read and write through Record.name, which must be non-null for these
		/// accessors.
		/// </summary>
		public string GivenName
		{
			get
			{
				return Record.name.First;
			}
			set
			{
				Record.name.First = value;
			}
		}
		public string MiddleName
		{
			get
			{
				return Record.name.Middle;
			}
			set
			{
				Record.name.Middle = value;
			}
		}
		public string FamilyName
		{
			get
			{
				return Record.name.Last;
			}
			set
			{
				Record.name.Last = value;
			}
		}

		/// <summary>
		/// FullName is stored on its own and is not rebuilt from GivenName, MiddleName or
		/// FamilyName here.
		/// </summary>
		public string FullName
		{
			get
			{
				return Record.name.Full;
			}

			set
			{
				Record.name.Full = value;
			}
		}
		public string FormalName
		{
			get
			{
				return Record.formalName;
			}
			set
			{
				Record.formalName = value;
			}
		}
		public string Picture
		{
			get
			{
				return Record.picture;
			}
			set
			{
				Record.picture = value;
			}
		}

		/// <summary>
		/// Returns the array reference held by the record, so changing its bytes changes the
		/// record's picture data directly.
		/// </summary>
		public byte[] PictureData
		{
			get
			{
				return Record.pictureData;
			}
			set
			{
				Record.pictureData = value;
			}
		}


		public string RingTone
		{
			get
			{
				return Record.ringTone;
			}
			set
			{
				Record.ringTone = value;
			}
		}
		public DateTime CreateTime
		{
			get
			{
				return Record.createTime;
			}
			set
			{
				Record.createTime = value;
			}
		}
		public DateTime ModifiedTime
		{
			get
			{
				return Record.modifyTime;
			}
			set
			{
				Record.modifyTime = value;
			}
		}
		public string Prefix
		{
			get
			{
				return Record.prefix;
			}
			set
			{
				Record.prefix = value;
			}
		}
		public string Suffix
		{
			get
			{
				return Record.suffix;
			}
			set
			{
				Record.suffix = value;
			}
		}
		public string GivenPronunciation
		{
			get
			{
				return Record.givenPronunciation;
			}
			set
			{
				Record.givenPronunciation = value;
			}
		}
		public string FamilyPronunciation
		{
			get
			{
				return Record.familyPronunciation;
			}
			set
			{
				Record.familyPronunciation = value;
			}
		}
		public string MiddlePronunciation
		{
			get
			{
				return Record.middlePronunciation;
			}
			set
			{
				Record.middlePronunciation = value;
			}
		}
		public bool Favorited
		{
			get
			{
				return Record.favorited;
			}
			set
			{
				Record.favorited = value;
			}
		}
		/// <summary>
		/// These public properties expose the concrete list types, with their extra Add overloads
		/// and UpdateId.
		/// </summary>
		public ContactGroupPropertyList Groups
		{
			get
			{
				return groups;
			}
		}
		public ContactNormalPropertyList Emails
		{
			get
			{
				return emails;
			}
		}
		public ContactNormalPropertyList PhoneNumbers
		{
			get
			{
				return numbers;
			}
		}
		public ContactIMPropertyList IMAddresses
		{
			get
			{
				return ims;
			}
		}
		public ContactAddressPropertyList Addresses
		{
			get
			{
				return addresses;
			}
		}
		public ContactOrganizationPropertyList Organizations
		{
			get
			{
				return organizations;
			}
		}
		public ContactNormalPropertyList Websites
		{
			get
			{
				return websites;
			}
		}
		public ContactStringPropertyList NickNames
		{
			get
			{
				return nicknames;
			}
		}
		public ContactStringPropertyList Notes
		{
			get
			{
				return notes;
			}
		}
		public ContactDatePropertyList Dates
		{
			get
			{
				return dates;
			}
		}
		public ContactNormalPropertyList Sips
		{
			get
			{
				return sip;
			}
		}

		internal string KeyAdd
		{
			get
			{
				return Record.KeyAdd;
			}
		}

		/// <summary>
		/// Returns the record's KeyModify; there is no separate key field in this class.
		/// </summary>
		internal string Key
		{
			get
			{
				return Record.KeyModify;
			}
		}

		/// <summary>
		/// Stored in this class only and not in the record, so ToPair does not include it.
		/// </summary>
		public string AccountType
		{
			get
			{
				return accountType;
			}
			set
			{
				accountType = value;
			}
		}

		public int AccountId
		{
			get
			{
				return accountId;
			}
			set
			{
				accountId = value;
			}
		}
		public ContactNormalPropertyList RelatedContacts
		{
			get { return relatedContacts; }
		}
		public ContactIMPropertyList SocialMedias
		{
			get { return socialMedias; }
		}
		#endregion

		/// <summary>
		/// Subscribes the same handler to eleven lists. It has to be called again whenever a list
		/// field is replaced, as Clone does.
		/// </summary>
		private void HookSubChanged()
		{
			this.groups.ItemChanged += new DataItemChangeEventHandler(SubItemChanged);
			this.emails.ItemChanged += new DataItemChangeEventHandler(SubItemChanged);
			this.numbers.ItemChanged += new DataItemChangeEventHandler(SubItemChanged);
			this.ims.ItemChanged += new DataItemChangeEventHandler(SubItemChanged);
			this.sip.ItemChanged += new DataItemChangeEventHandler(SubItemChanged);
			this.addresses.ItemChanged += new DataItemChangeEventHandler(SubItemChanged);
			this.organizations.ItemChanged += new DataItemChangeEventHandler(SubItemChanged);
			this.websites.ItemChanged += new DataItemChangeEventHandler(SubItemChanged);
			this.nicknames.ItemChanged += new DataItemChangeEventHandler(SubItemChanged);
			this.notes.ItemChanged += new DataItemChangeEventHandler(SubItemChanged);
			this.dates.ItemChanged += new DataItemChangeEventHandler(SubItemChanged);
		}
		/// <summary>
		/// Receives change events from the hooked lists and folds them into the contact's own item
		/// state.
		/// </summary>
		private void SubItemChanged(object sender, DataItemChangeEventArgs e)
		{
			switch (e.Action)
			{
				case DataItemAction.Added: case DataItemAction.Delete: case DataItemAction.Change:
					// A list change marks the contact modified only from the Unchanged state; an
					// added or already modified contact keeps its state. Commits and rollbacks
					// are ignored.
					if (ItemState == DataItemState.Unchanged)
						this.SetModified();
					break;
			}
		}

		/// <summary>
		/// Builds a new contact on the same manager, then replaces its record and lists with ones
		/// built from this contact's, and copies its account id and type.
		/// </summary>
		public virtual object Clone()
		{
			// The constructor call already builds and hooks a full set of empty lists, which the
			// assignments below replace.
			Contact cloneItem = new Contact(this.owner);
			cloneItem.Record = (ContactRecord) this.Record.Clone();

			cloneItem.groups = new ContactGroupPropertyList(this, this.groups);
			cloneItem.emails = new ContactNormalPropertyList(this.emails);
			cloneItem.addresses = new ContactAddressPropertyList(this.addresses);
			cloneItem.numbers = new ContactNormalPropertyList(this.numbers);
			cloneItem.ims = new ContactIMPropertyList(this.ims);
			cloneItem.organizations = new ContactOrganizationPropertyList(this.organizations);
			cloneItem.websites = new ContactNormalPropertyList(this.websites);
			cloneItem.nicknames = new ContactStringPropertyList(this.nicknames);
			cloneItem.notes = new ContactStringPropertyList(this.notes);
			cloneItem.dates = new ContactDatePropertyList(this.dates);
			cloneItem.sip = new ContactNormalPropertyList(this.sip);
			cloneItem.relatedContacts = new ContactNormalPropertyList(this.relatedContacts);
			cloneItem.socialMedias = new ContactIMPropertyList(this.socialMedias);
			cloneItem.accountId = this.accountId;
			cloneItem.accountType = this.accountType;
			
			// Hooks the replacement lists. Without this, edits to the clone's lists would leave
			// its ItemState unchanged.
			cloneItem.HookSubChanged();

			return cloneItem;
		}

		public IAsyncTask Save(SyncItemCompletedHandler completed, object userState)
		{
			return null;
		}

		/// <summary>
		/// Delegates to the record with the given state. AccountId and AccountType live only in
		/// this class and are not passed along.
		/// </summary>
		public KeyValuePair<string, object> ToPair(DataItemState state)
		{
			return Record.ToPair(state);
		}
	}
}
