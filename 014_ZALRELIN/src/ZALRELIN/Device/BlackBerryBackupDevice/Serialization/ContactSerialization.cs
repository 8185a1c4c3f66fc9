/*
 * Declares the stored shapes for contact data: property labels, groups, accounts and contacts,
 * each wrapped in a content class that holds one array of records. A contact record is flat for
 * its single-valued fields and keeps every multi-valued detail, such as emails, phones and
 * addresses, as an array of nested property records. Those nested records form a small hierarchy.
 * Every one carries an Id, named ones add a Name, and normal ones add a label, a value and a
 * primary marker. The address, organization and IM kinds extend the normal ones.
 */
using System;
using System.Xml.Serialization;

using ZALRELIN.Common;

namespace ZALRELIN.Device.BlackBerryBackupDevice.Serialization {
	#region LabelContent

	internal class LabelContent {
        
        public ContactPropertyLabelRecord[] Labels;
    }

    internal class ContactPropertyLabelRecord : DataRecord {
		
        public int Id;

        public string Name;

        public string LabelName;
        
        public PropertyLabelType LabelType;
        
		public PropertyLabelKind Kind;
    }

	#endregion
	
	#region GroupContent

	internal class GroupContent {
        
        public ContactGroupRecord[] Groups;
    }

    internal class ContactGroupRecord : DataRecord {
		
        public int Id;

        public string Name;
        
        public string Note;

        /// <summary>
        /// A group refers to its account by two strings, the same pair that an account record
        /// carries as Name and Type.
        /// </summary>
        public string AccountName;

        public string AccountType;

	}

	#endregion

	#region AccountContent

	internal class AccountContent {
        
        public ContactAccountRecord[] Accounts;
    }
	
    internal class ContactAccountRecord : DataRecord {

		public string Name;
        
        public string Type;
        
        public AccountKind Kind;

        public bool CanAdd;
    }
	

	#endregion

    #region ContactContent

	internal class ContactContent {
        
        public ContactRecord[] Contacts;
	}
	
    internal class ContactRecord : DataRecord {
        #region Property Records

        /// <summary>
        /// The root of the nested property types; each subclass only adds fields on top of this Id.
        /// </summary>
        internal class PropertyRecord : DataRecord {
            public int Id;
        }
        
        /// <summary>
        /// Links a contact to a group by the group's Id rather than by embedding the group record.
        /// </summary>
        internal class GroupPropertyRecord : PropertyRecord {
            public int GroupId;
        }
        
		internal class StringPropertyRecord : PropertyRecord {
			public string Value;
		}
        
        internal class NamedPropertyRecord : PropertyRecord {
            public string Name;
        }

        /// <summary>
        /// Primary is an int, not a bool; nothing in these types limits its values.
        /// </summary>
        internal class NormalPropertyRecord : NamedPropertyRecord {
            public string LabelName;
            public string Value;
			public int Primary;
        }
		
        /// <summary>
        /// IM addresses reuse the label, value and primary fields and add only the service
        /// provider.
        /// </summary>
        internal class IMAddressPropertyRecord : NormalPropertyRecord {
			public string ServiceProvider;
        }
	
        /// <summary>
        /// Keeps both the split address parts and a single Address string; these types do not keep
        /// the two in step.
        /// </summary>
        internal class AddressPropertyRecord : NormalPropertyRecord {
            public string Country;
            public string Province;
            public string City;
            public string Street;
            public string Address;
            public string PostalCode;
            public string POBox;
            public string ExtendedData;
        }
        
        internal class OrganizationPropertyRecord : NormalPropertyRecord {
            public string Company;
            public string Department;
            public string Job;
            public string Title;
            public string Symbol;
            public string CompanyPronunciation;
            public string OfficeLocation;
		}
        
        /// <summary>
        /// Dates share the Name field but hold a DateTime value instead of a string, which is why
        /// they derive from NamedPropertyRecord and not NormalPropertyRecord.
        /// </summary>
        internal class DatePropertyRecord : NamedPropertyRecord {
            public DateTime Value;
        }

	    #endregion

        public int Id;
		/// <summary>
		/// Like groups, a contact names its account by the account's name and type strings rather
		/// than by an id.
		/// </summary>
		public string AccountName;
		public string AccountType;
	    public string GivenName;
	    public string MiddleName;
	    public string FamilyName;
		public string FullName;
		public string FormalName;
		/// <summary>
		/// The picture is held in two fields, raw bytes and a string; nothing here ties them
		/// together.
		/// </summary>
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

    }

	#endregion
}
