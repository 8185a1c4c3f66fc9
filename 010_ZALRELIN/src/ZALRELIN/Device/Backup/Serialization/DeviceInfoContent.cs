/*
 * Flat, public description of one device, covering identity, carrier, OS and firmware, screen,
 * locale, battery and root status. Every member is an auto-property with a getter and setter, so
 * the object is filled and read as one unit. Unlike the record classes beside it, it has no base
 * class.
 */
namespace ZALRELIN.Device.Backup.Serialization
{
	using System;
	using System.Drawing;
	using System.Reflection;
	
	public class DeviceInfoContent
	{
		[Obfuscation]
		public string		Id { get; set; }
		[Obfuscation]
		public string		DisplayName { get; set; }
		[Obfuscation]
		public string		CustomName { get; set; }
		[Obfuscation]
		public string		Manufacturer { get; set; }
		[Obfuscation]
		public string		Brand { get; set; }
		[Obfuscation]
		public string		Model { get; set; }
		[Obfuscation]
		public string		Carrier { get; set; }
		[Obfuscation]
		public string		PhoneNumber { get; set; }
		[Obfuscation]
		public string		SerialNumber { get; set; }
		[Obfuscation]
		public string		WiFiAddress { get; set; }
		[Obfuscation]
		public string		IMEI { get; set; }
		[Obfuscation]
		public string		IMSI { get; set; }
		/// <summary>
		/// Typed as MobilePlatformID rather than the strings used for the OS version fields.
		/// </summary>
		[Obfuscation]
		public MobilePlatformID	OSPlatform { get; set; }
		[Obfuscation]
		public string		OSVersion { get; set; }
		[Obfuscation]
		public string		OSVersionCode { get; set; }
		[Obfuscation]
		public string		FirmwareVersion { get; set; }
		/// <summary>
		/// A System.Drawing.Size, so it holds the width and height as two ints.
		/// </summary>
		[Obfuscation]
		public Size			ScreenSize { get; set; }
		[Obfuscation]
		public string		Language { get; set; }
		[Obfuscation]
		public string		Country { get; set; }
		[Obfuscation]
		public string		Baseband { get; set; }
		[Obfuscation]
		public string		Bootloader { get; set; }
		/// <summary>
		/// Kept as a string, not a number.
		/// </summary>
		[Obfuscation]
		public string		BatteryLevel { get; set; }
		[Obfuscation]
		public bool			HasRoot { get; set; }
		[Obfuscation]
		public string		TimeZone { get; set; }
		[Obfuscation]
		public string		Locale { get; set; }
	}
}
