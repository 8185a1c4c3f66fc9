using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace DORLAVIO.BackupDevice
{
	using ZALRELIN.Device;

	/// <summary>
	/// serialization class for contact
	/// </summary>
	internal class NEB : HTB
	{
		#region Types

		/// <summary>
		/// basic Type
		/// </summary>
		internal class EEB : HTB
		{
			public int Id;
		}

		/// <summary>
		/// Contact's group
		/// </summary>
		internal class FEB : EEB
		{
			/// <summary>
			/// Links the contact to a group record's Id.
			/// </summary>
			public int GroupId;
		}

		/// <summary>
		/// Field
		/// </summary>
		internal class GEB : EEB
		{
			public string Value;
		}

		/// <summary>
		/// named field
		/// </summary>
		internal class HEB : EEB
		{
			public string Name;
		}

		/// <summary>
		/// Field with labeled
		/// </summary>
		internal class IEB : HEB
		{
			public string LabelName;
			public string Value;
			/// <summary>
			/// An int rather than a bool, so the value is stored as it is.
			/// </summary>
			public int Primary;
		}

		/// <summary>
		/// Email, phone number, im-address, social profile
		/// </summary>
		internal class JEB : IEB
		{
			public string ServiceProvider;
		}

		/// <summary>
		/// address
		/// </summary>
		internal class KEB : IEB
		{
			public string Country;
			public string Province;
			public string City;
			public string SubLocality;
			public string Street;
			public string Address;
			public string PostalCode;
			public string POBox;
			public string ExtendedData;
			public string CountryCode;
		}

		/// <summary>
		/// organization
		/// </summary>
		internal class LEB : IEB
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
		/// Dates or name
		/// </summary>
		internal class MEB : HEB
		{
			/// <summary>
			/// date
			/// </summary>
			public DateTime Value;
		} 
		#endregion

		public int Id;
		public string AccountName;
		public string AccountType;
		public string GivenName;
		public string MiddleName;
		public string FamilyName;
		public string MaidenName;
		public string FullName;
		public string FormalName;
		/// <summary>
		/// The picture can be stored inline as bytes or referenced by path.
		/// </summary>
		public byte[] PictureData;
		public string Picture;
		public string RingTone;
		/// <summary>
		/// creation time
		/// </summary>
		[DefaultValue(typeof(DateTime), "")]
		public DateTime CreateTime;
		/// <summary>
		/// update time
		/// </summary>
		[DefaultValue(typeof(DateTime),"")]
		public DateTime ModifiedTime;
		public string Prefix;
		public string Suffix;
		public string GivenPronunciation;
		public string FamilyPronunciation;
		public string MiddlePronunciation;
		public bool Favorited;

		/// <summary>
		/// Each list may be empty when the contact has no values of that kind.
		/// </summary>
		public FEB[] Groups;
		public IEB[] Emails;
		public IEB[] PhoneNumbers;
		public JEB[] IMAddresses;
		public KEB[] Addresses;
		public LEB[] Organizations;
		public IEB[] Websites;
		public GEB[] NickNames;
		public GEB[] Notes;
		public IEB[] Sips;
		public MEB[] Dates;
		public JEB[] SocialProfiles;
		public IEB[] RelatedNames;
	}
}
