/*
 * Declares serialized contact data: wrappers that each hold one array of labels, groups, accounts
 * or contacts, and the record types those arrays contain. A contact record carries names, picture,
 * times and a favorite flag, plus typed arrays of nested property records. Those property records
 * form a small hierarchy. Every property has an Id and named ones add a Name. Phone, email,
 * website and SIP entries add a label name, value and primary flag, and the address, IM and
 * organization entries extend them.
 */
using System;
using System.Xml.Serialization;
using ZALRELIN.Device.Backup;
using ZALRELIN.Common;
using System.Reflection;

namespace ZALRELIN.Device.BlackBerry.Serialization
{
    #region Contact

    [Obfuscation]
    internal class LabelContent
    {
        public ContactPropertyLabelRecord[] Labels;
    }

    [Obfuscation]
    internal class GroupContent
    {
        public ContactGroupRecord[] Groups;
    }

    [Obfuscation]
    internal class AccountContent
    {
        public ContactAccountRecord[] Accounts;
    }

    [Obfuscation]
    internal class ContactContent
    {
        public ContactRecord[] Contacts;
    }

    [Obfuscation]
    internal class ContactRecord : DataRecord
    {
        public int Id;
        public string AccountName;
        public string AccountType;
        public string GivenName;
        public string MiddleName;
        public string FamilyName;
        public string FullName;
        public string FormalName;
        public byte[] PictureData;
        public string Picture;
        public string RingTone;
        public DateTime CreateTime;
        public DateTime ModifiedTime;
        public string Prefix;
        public string Suffix;
        public string GivenPronunciation;
        public string FamilyPronunciation;
        public string MiddlePronunciation;
        public bool Favorited;
        public GroupPropertyRecord[] Groups;
        public NormalPropertyRecord[] Emails;
        public NormalPropertyRecord[] PhoneNumbers;
        public IMAddressPropertyRecord[] IMAddresses;
        public AddressPropertyRecord[] Addresses;
        public OrganizationPropertyRecord[] Organizations;
        public NormalPropertyRecord[] Websites;
        public StringPropertyRecord[] NickNames;
        public StringPropertyRecord[] Notes;
        public NormalPropertyRecord[] Sips;
        public DatePropertyRecord[] Dates;

        /// <summary>
        /// Base of all contact property records. Each property carries its own Id, separate from
        /// the contact Id.
        /// </summary>
        [Obfuscation]
        internal class PropertyRecord : DataRecord
        {
            public int Id;
        }

        [Obfuscation]
        internal class GroupPropertyRecord : PropertyRecord
        {
            public int GroupId;
        }

        [Obfuscation]
        internal class StringPropertyRecord : PropertyRecord
        {
            public string Value;
        }

        /// <summary>
        /// Adds a Name to the property Id; both the label-bearing properties and dates derive from
        /// it.
        /// </summary>
        [Obfuscation]
        internal class NamedPropertyRecord : PropertyRecord
        {
            public string Name;
        }

        /// <summary>
        /// Shared shape for emails, phone numbers, websites and SIP entries, and the base of the
        /// IM, address and organization records. Primary is an int, not a bool.
        /// </summary>
        [Obfuscation]
        internal class NormalPropertyRecord : NamedPropertyRecord
        {
            public string LabelName;
            public string Value;
            public int Primary;
        }

        /// <summary>
        /// An IM address is a normal property plus its service provider.
        /// </summary>
        [Obfuscation]
        internal class IMAddressPropertyRecord : NormalPropertyRecord
        {
            public string ServiceProvider;
        }

        /// <summary>
        /// Keeps the split address parts next to a whole Address string and the inherited Value.
        /// </summary>
        [Obfuscation]
        internal class AddressPropertyRecord : NormalPropertyRecord
        {
            public string Country;
            public string Province;
            public string City;
            public string Street;
            public string Address;
            public string PostalCode;
            public string POBox;
            public string ExtendedData;
        }

        [Obfuscation]
        internal class OrganizationPropertyRecord : NormalPropertyRecord
        {
            public string Company;
            public string Department;
            public string Job;
            public string Title;
            public string Symbol;
            public string CompanyPronunciation;
            public string OfficeLocation;
        }

        /// <summary>
        /// Derives from NamedPropertyRecord rather than the normal property, so a date has a name
        /// but no label name or primary flag, and its Value is a DateTime.
        /// </summary>
        [Obfuscation]
        internal class DatePropertyRecord : NamedPropertyRecord
        {
            public DateTime Value;
        }
    }

    /// <summary>
    /// Has the same Name and Type pair that contact and group records store as AccountName and
    /// AccountType.
    /// </summary>
    [Obfuscation]
    internal class ContactAccountRecord : DataRecord
    {
        public string Name;
        public string Type;
        public AccountKind Kind;
        public bool CanAdd;
    }

    [Obfuscation]
    internal class ContactGroupRecord : DataRecord
    {
        public int Id;
        public string Name;
        public string Note;
        public string AccountName;
        public string AccountType;
    }

    [Obfuscation]
    internal class ContactPropertyLabelRecord : DataRecord
    {
        public int Id;
        public string Name;
        public string LabelName;
        public PropertyLabelType LabelType;
        public PropertyLabelKind Kind;
    }

    #endregion
}
