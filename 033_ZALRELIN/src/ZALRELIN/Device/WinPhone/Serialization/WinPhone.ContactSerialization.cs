/*
 * Plain data classes for contact backup. Separate wrapper classes hold arrays of labels, groups,
 * accounts and contacts, and ContactRecord nests typed property records for multi-valued fields.
 * The nested property types form a chain in which each level adds fields, so an
 * AddressPropertyRecord also carries Id, Name, LabelName, Value and Primary.
 */
using System;
using System.Reflection;

using Newtonsoft.Json;

namespace ZALRELIN.Device.WinPhone.Serialization {
    #region LabelRecords
    [Obfuscation]
    internal class LabelContent {
        public ContactPropertyLabelRecord[] Labels;
    }
    #endregion

    #region GroupRecords
    [Obfuscation]
    internal class GroupContent {
        public ContactGroupRecord[] Groups;
    }
    #endregion

    #region AccountRecords
    [Obfuscation]
    internal class AccountContent {
        public ContactAccountRecord[] Accounts;
    }
    #endregion

    [Obfuscation]
    internal class ContactContent {
        public ContactRecord[] Contacts;
    }

    /// <summary>
    /// Represents one contact, with scalar name and metadata fields plus one array for each kind of
    /// multi-valued property.
    /// </summary>
    [Obfuscation]
    internal class ContactRecord : DataRecord {
        /// <summary>
        /// Base of the property hierarchy: every property record carries an Id.
        /// </summary>
        [Obfuscation]
        internal class PropertyRecord : DataRecord {
            public int Id;
        }

        [Obfuscation]
        internal class GroupPropertyRecord : PropertyRecord {
            public int GroupId;
        }

        [Obfuscation]
        internal class StringPropertyRecord : PropertyRecord {
            public String Value;
        }

        [Obfuscation]
        internal class NamedPropertyRecord : PropertyRecord {
            public String Name;
        }

        /// <summary>
        /// Adds label, value and primary fields to a named property. Emails, phone numbers,
        /// websites and SIP entries use it directly, while IM, address and organization records
        /// extend it.
        /// </summary>
        [Obfuscation]
        internal class NormalPropertyRecord : NamedPropertyRecord {
            public String LabelName;
            public String Value;
            public int Primary;
        }

        [Obfuscation]
        internal class IMAddressPropertyRecord : NormalPropertyRecord {
            public String ServiceProvider;
        }

        [Obfuscation]
        internal class AddressPropertyRecord : NormalPropertyRecord {
            public String Country;
            public String Province;
            public String City;
            public String Street;
            public String Address;
            public String PostalCode;
            public String POBox;
            public String ExtendedData;
        }

        [Obfuscation]
        internal class OrganizationPropertyRecord : NormalPropertyRecord {
            public String Company;
            public String Department;
            public String Job;
            public String Title;
            public String Symbol;
            public String CompanyPronunciation;
            public String OfficeLocation;
        }

        /// <summary>
        /// Derives from NamedPropertyRecord, not NormalPropertyRecord, so dates have a name but no
        /// label, string value or primary field.
        /// </summary>
        [Obfuscation]
        internal class DatePropertyRecord : NamedPropertyRecord {
            public DateTime Value;
        }

        public int Id;
        public String AccountName;
        public String AccountType;
        public String GivenName;
        public String MiddleName;
        public String FamilyName;
        public String FullName;
        public String FormalName;
        /// <summary>
        /// The picture is held both as raw bytes and as a string field.
        /// </summary>
        public byte[] PictureData;
        public String Picture;
        public String RingTone;
        public DateTime CreateTime;
        public DateTime ModifiedTime;
        public String Prefix;
        public String Suffix;
        public String GivenPronunciation;
        public String FamilyPronunciation;
        public String MiddlePronunciation;
        public bool Favorited;

        /// <summary>
        /// The property arrays stay null unless assigned, so readers must allow a contact to have
        /// no entries of a kind.
        /// </summary>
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
    }

    #region AccountRecord
    [Obfuscation]
    internal class ContactAccountRecord : DataRecord {
        public String Name;
        public String Type;
        public AccountKind Kind;
        public bool CanAdd;
    }
    #endregion

    #region GroupRecord
    [Obfuscation]
    internal class ContactGroupRecord : DataRecord {
        public int Id;
        public String Name;
        public String Note;
        public String AccountName;
        public String AccountType;
    }
    #endregion

    #region LabelRecord
    [Obfuscation]
    internal class ContactPropertyLabelRecord : DataRecord {
        public int Id;
        public String Name;
        public String LabelName;
        public PropertyLabelType LabelType;
        public PropertyLabelKind Kind;
    }
    #endregion
}
