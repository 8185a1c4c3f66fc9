/*
 * Holds descriptive information about one device: identity, hardware, carrier, OS, locale,
 * battery, root flag and timestamps. Every member is a plain read/write property over a private
 * field with no validation, so any value, null included, is stored as given. Each backing field is
 * marked DebuggerBrowsable(Never), so debugger views show the value once, under its property.
 */
using System;
using System.Xml.Serialization;
using System.Diagnostics;
using System.ComponentModel;
using System.Drawing;
 
namespace A
{
    /// <summary>
    /// Public, unlike the internal backup records; it is built empty through the parameterless
    /// constructor and filled one property at a time.
    /// </summary>
    public class YEB
	{
		public YEB() { }

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string id;
		/// <summary>
		/// Id is a string, and nothing here checks it for uniqueness or emptiness.
		/// </summary>
		public string Id
		{
			get { return id; }
			set { id = value; }
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string displayName;
		public string DisplayName
		{
			get { return displayName; }
			set { displayName = value; }
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string customName;
		/// <summary>
		/// CustomName and DisplayName are separate fields; neither falls back to the other.
		/// </summary>
		public string CustomName
		{
			get { return customName; }
			set { customName = value; }
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string manufacturer;
		public string Manufacturer
		{
			get { return manufacturer; }
			set { manufacturer = value; }
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string brand;
		public string Brand
		{
			get { return brand; }
			set { brand = value; }
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string model;
		public string Model
		{
			get { return model; }
			set { model = value; }
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string carrier;
		public string Carrier
		{
			get { return carrier; }
			set { carrier = value; }
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string phoneNumber;
		public string PhoneNumber
		{
			get { return phoneNumber; }
			set { phoneNumber = value; }
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string serialNumber;
		public string SerialNumber
		{
			get { return serialNumber; }
			set { serialNumber = value; }
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string wifiAddress;
		public string WiFiAddress
		{
			get { return wifiAddress; }
			set { wifiAddress = value; }
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string imei;
		/// <summary>
		/// IMEI and IMSI are stored as given, with no format check.
		/// </summary>
		public string IMEI
		{
			get { return imei; }
			set { imei = value; }
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string imsi;
		public string IMSI
		{
			get { return imsi; }
			set { imsi = value; }
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private TUD osPlatform;
		/// <summary>
		/// OSPlatform uses the TUD type, while OSVersion and OSVersionCode stay strings.
		/// </summary>
		public TUD OSPlatform
		{
			get { return osPlatform; }
			set { osPlatform = value; }
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string osVersion;
		public string OSVersion
		{
			get { return osVersion; }
			set { osVersion = value; }
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string osVersionCode;
		public string OSVersionCode
		{
			get { return osVersionCode; }
			set { osVersionCode = value; }
		}
		
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string firmwareVersion;
		public string FirmwareVersion
		{
			get { return firmwareVersion; }
			set { firmwareVersion = value; }
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Size screenSize;
		/// <summary>
		/// A Size struct, so an unset screen size reads as 0 by 0 rather than null.
		/// </summary>
		public Size ScreenSize
		{
			get { return screenSize; }
			set { screenSize = value; }
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string language;
		/// <summary>
		/// Language and Country are separate strings; nothing here combines or validates them as a
		/// culture.
		/// </summary>
		public string Language
		{
			get { return language; }
			set { language = value; }
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string country;
		public string Country
		{
			get { return country; }
			set { country = value; }
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string baseband;
		public string Baseband
		{
			get { return baseband; }
			set { baseband = value; }
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string bootloader;
		public string Bootloader
		{
			get { return bootloader; }
			set { bootloader = value; }
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string batteryLevel;
		/// <summary>
		/// Battery level is kept as a string; nothing here parses or checks it.
		/// </summary>
		public string BatteryLevel
		{
			get { return batteryLevel; }
			set { batteryLevel = value; }
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool hasRoot;
		/// <summary>
		/// False unless set.
		/// </summary>
		public bool HasRoot
		{
			get { return hasRoot; }
			set { hasRoot = value; }
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string timeZone;
		/// <summary>
		/// TimeZone is a string, not a TimeZoneInfo, so no conversion happens here.
		/// </summary>
		public string TimeZone
		{
			get { return timeZone; }
			set { timeZone = value; }
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private DateTime creationTime;
		/// <summary>
		/// Unset DateTime fields read as DateTime.MinValue; there is no null to mark a missing
		/// time.
		/// </summary>
		public DateTime CreationTime
		{
			get { return creationTime; }
			set { creationTime = value; }
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private DateTime lastWriteTime;
		/// <summary>
		/// Set independently of CreationTime; nothing here orders the two.
		/// </summary>
		public DateTime LastWriteTime
		{
			get { return lastWriteTime; }
			set { lastWriteTime = value; }
		}
    } 
}
