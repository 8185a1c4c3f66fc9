namespace ZALRELIN.Device.Backup.Serialization
{
	using System;
	using System.ComponentModel;
	using System.Reflection;
	
/**
 LabelContent:
 {"Label1", "Label2", ...}
 
 GroupContent:
 {"Group1", "Group2", ...}
 
 AccountContent:
 {"Account1", "Account2", ...}

ContactContent:
{
    Contacts:
    [
        {
			"Id", "AccountName", "AccountType", "GivenName", "MiddleName", "FamerlyName", "FullName", "FormalName", "PictureData", "Picture",
			"RingTone", "CreateTime", "ModifiedTime", "Prefix", "Suffix", "GivenPronunciation", "FamilyPronunciation", "MiddlePronunciation", "Favorited",
			
			"Groups":
			[
				{"Id", "GroupId"}
			],
			
			"Phonetics":
			[
				{"Id", "GivenName", "MiddleName", "FamilyName"}
			],
			
			"Emails":
			[
				{"Id", "Name", "LabelName", "Value", "Primary", "Favorited"}
			],
			
			"PhoneNumbers":
			[
				{"Id", "Name", "LabelName", "Value", "Primary", "Favorited"}
			],
			
			"IMAddresses":
			[
				{"Id", "Name", "LabelName", "Value", "Primary", "Favorited", "ServiceProvider"}
			],
			
			"Addresses":
			[
				{"Id", "Name", "LabelName", "Value", "Primary", "Favorited", "Country", "Province", "City", "Street", "Address", "PostalCode", "POBox", "ExtendedData"}
			],

			"Organizations":
			[
				{"Id", "Name", "LabelName", "Value", "Primary", "Company", "Department", "Job", "Title", "Symbol", "CompanyPronunciation", "OfficeLocation"}
			],
			
			"Websites":
			[
				{"Id", "Name", "LabelName", "Value", "Primary", "Favorited"}
			],
			
			"Dates":
			[
				{"Id", "Name", "LabelName", "Value"}
			],
			
			"NickNames":
			[
				{"Id", "Value"}
			],
			
			"Notes":
			[
				{"Id", "Value"}
			],

			"Sips":
			[
				{"Id", "Value", "LabelName", "Primary"}
			],
        },
    ]
}

*/

	class LabelContent
	{
		[Obfuscation]
		public ContactPropertyLabelRecord[] Labels;
	}
	
	class GroupContent
	{
		[Obfuscation]
		public ContactGroupRecord[] Groups;
	}
	
	class AccountContent
	{
		[Obfuscation]
		public ContactAccountRecord[] Accounts;
	}

	/// <summary>
	/// Root of the contacts file; labels, groups and accounts are kept in their own content files.
	/// </summary>
	class ContactContent
	{
		[Obfuscation]
		public ContactRecord[] Contacts;
	}
	
	/// <summary>
	/// A contact with its name parts and a separate array for each kind of property.
	/// </summary>
	class ContactRecord : DataRecord
	{
		/// <summary>
		/// Every contact property carries its own Id within the contact.
		/// </summary>
		internal class PropertyRecord : DataRecord
		{
			[Obfuscation]
			public int	Id;
		}
		
		/// <summary>
		/// Links the contact to a group by the group's Id.
		/// </summary>
		internal class GroupPropertyRecord : PropertyRecord
		{
			[Obfuscation]
			public int		GroupId;
		}
		
		internal class StringPropertyRecord : PropertyRecord
		{
			[Obfuscation]
			public string	Value;
		}
		
		internal class NamedPropertyRecord : PropertyRecord
		{
			[Obfuscation]
			public string 	Name;
		}
		
		/// <summary>
		/// Labelled value used for emails, phone numbers, websites and SIP addresses; Primary is an
		/// int, not a bool.
		/// </summary>
		internal class NormalPropertyRecord : NamedPropertyRecord
		{
			[Obfuscation]
			public string 	LabelName;
			[Obfuscation]
			public string 	Value;
			[Obfuscation]
			public int		Primary;
		}
		
		/// <summary>
		/// Instant messaging address with its service provider.
		/// </summary>
		internal class IMAddressPropertyRecord : NormalPropertyRecord
		{
			[Obfuscation]
			public string	ServiceProvider;
		}
		
		/// <summary>
		/// Postal address; Value holds the whole address while the other fields hold its parts.
		/// </summary>
		internal class AddressPropertyRecord : NormalPropertyRecord
		{
			[Obfuscation]
			public string	Country;
			[Obfuscation]
			public string	Province;
			[Obfuscation]
			public string	City;
			[Obfuscation]
			public string	Street;
			[Obfuscation]
			public string	Address;
			[Obfuscation]
			public string	PostalCode;
			[Obfuscation]
			public string	POBox;
			[Obfuscation]
			public string	ExtendedData;
		}
		
		/// <summary>
		/// Organization entry; it reuses the labelled value fields and adds company details.
		/// </summary>
		internal class OrganizationPropertyRecord : NormalPropertyRecord
		{
			[Obfuscation]
			public string	Company;
			[Obfuscation]
			public string	Department;
			[Obfuscation]
			public string	Job;
			[Obfuscation]
			public string	Title;
			[Obfuscation]
			public string	Symbol;
			[Obfuscation]
			public string	CompanyPronunciation;
			[Obfuscation]
			public string	OfficeLocation;
		}
		
		/// <summary>
		/// Date property such as a birthday, held as a DateTime value.
		/// </summary>
		internal class DatePropertyRecord : NamedPropertyRecord
		{
			[Obfuscation]
			public DateTime	Value;
		}
		
		[Obfuscation]
		public int		Id;
		[Obfuscation]
		public string	AccountName;
		[Obfuscation]
		public string	AccountType;
		[Obfuscation]
		public string	GivenName;
		[Obfuscation]
		public string	MiddleName;
		[Obfuscation]
		public string	FamilyName;
		[Obfuscation]
		public string	FullName;
		[Obfuscation]
		public string	FormalName;
		[Obfuscation]
		public byte[]	PictureData;
		[Obfuscation]
		public string	Picture;
		[Obfuscation]
		public string	RingTone;
		/// <summary>
		/// The DateTime default lets serializers that honour DefaultValue leave an unset time out
		/// of the file.
		/// </summary>
		[Obfuscation]
		[DefaultValue(typeof(DateTime), "")]
		public DateTime	CreateTime;
		[Obfuscation]
		[DefaultValue(typeof(DateTime), "")]
		public DateTime	ModifiedTime;
		[Obfuscation]
		public string	Prefix;
		[Obfuscation]
		public string	Suffix;
		[Obfuscation]
		public string	GivenPronunciation;
		[Obfuscation]
		public string	FamilyPronunciation;
		[Obfuscation]
		public string	MiddlePronunciation;
		[Obfuscation]
		public bool		Favorited;
		
		[Obfuscation]
		public GroupPropertyRecord[]	Groups;
		[Obfuscation]
		public NormalPropertyRecord[]	Emails;
		[Obfuscation]
		public NormalPropertyRecord[]	PhoneNumbers;
		[Obfuscation]
		public IMAddressPropertyRecord[]	IMAddresses;
		[Obfuscation]
		public AddressPropertyRecord[]	Addresses;
		[Obfuscation]
		public OrganizationPropertyRecord[]	Organizations;
		[Obfuscation]
		public NormalPropertyRecord[]	Websites;
		[Obfuscation]
		public StringPropertyRecord[]	NickNames;
		[Obfuscation]
		public StringPropertyRecord[]	Notes;
		[Obfuscation]
		public NormalPropertyRecord[]	Sips;
		[Obfuscation]
		public DatePropertyRecord[]		Dates;
	}
	
	/// <summary>
	/// Account that contacts can belong to; CanAdd tells whether new contacts may be added to it.
	/// </summary>
	class ContactAccountRecord : DataRecord
	{
		[Obfuscation]
		public string	Name;
		[Obfuscation]
		public string	Type;
		[Obfuscation]
		public AccountKind	Kind;
		[Obfuscation]
		public bool		CanAdd;
	}
	
	/// <summary>
	/// Contact group, scoped by the account's name and type.
	/// </summary>
	class ContactGroupRecord : DataRecord
	{
		[Obfuscation]
		public int		Id;
		[Obfuscation]
		public string	Name;
		[Obfuscation]
		public string	Note;
		[Obfuscation]
		public string	AccountName;
		[Obfuscation]
		public string	AccountType;
	}
	
	/// <summary>
	/// Label a contact property can use, with its type and kind.
	/// </summary>
	class ContactPropertyLabelRecord : DataRecord
	{
		[Obfuscation]
		public int		Id;
		[Obfuscation]
		public string	Name;
		[Obfuscation]
		public string	LabelName;
		[Obfuscation]
		public PropertyLabelType	LabelType;
		[Obfuscation]
		public PropertyLabelKind	Kind;
	}
}
