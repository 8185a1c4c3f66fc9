/*
 * Holds descriptive device fields as plain get/set properties with no validation or change
 * notification, so any value, including null, is stored exactly as given. Nothing here is
 * initialised: string fields start as null, ScreenSize starts as 0 by 0 and HasRoot starts as
 * false. DeviceInfo derives from this class, fills the identity fields during its load, and hides
 * OSVersionCode and OSPlatform with its own versions, so reads through a DeviceInfo reference can
 * differ from the values stored here.
 */
using System.Drawing;

namespace ZALRELIN.Device.BlackBerryBackupDevice
{
	/// <summary>
	/// 设备信息字段。
	/// </summary>
	public class DeviceInfoField
	{
		/// <summary>
		/// Leaves every field at its default; derived code sets values afterwards, as DeviceInfo's
		/// constructor does when it blanks Model and Manufacturer.
		/// </summary>
		public DeviceInfoField()
		{
		}

		#region 设备相关

		/// <summary>
		/// DeviceInfo reads this when filling its dictionary under the key "ID", alongside PSN,
		/// DisplayName, CustomName, Alias, Manufacturer and SerialNumber.
		/// </summary>
		private string id;
		/// <summary>
		/// 设备的ID
		/// </summary>
		public string Id
		{
			get { return id; }
			set { id = value; }
		}

		private string psn;
		/// <summary>
		/// 设备的PSN
		/// </summary>
		public string PSN
		{
			get { return psn; }
			set { psn = value; }
		}

		private string displayName;
		/// <summary>
		/// 设备的显示名称
		/// </summary>
		public string DisplayName
		{
			get { return displayName; }
			set { displayName = value; }
		}

		private string customName;
		/// <summary>
		/// 用户自定义的设备名称
		/// </summary>
		public string CustomName
		{
			get { return customName; }
			set { customName = value; }
		}

		private string alias;
		/// <summary>
		/// 别名
		/// </summary>
		public string Alias
		{
			get { return alias; }
			set { alias = value; }
		}

		private string manufacturer;
		/// <summary>
		/// 设备制造商
		/// </summary>
		public string Manufacturer
		{
			get { return manufacturer; }
			set { manufacturer = value; }
		}

		/// <summary>
		/// Brand, Model, Carrier and PhoneNumber are not copied into DeviceInfo's dictionary, so
		/// they can only be reached through these properties.
		/// </summary>
		private string brand;
		/// <summary>
		/// 品牌
		/// </summary>
		public string Brand
		{
			get { return brand; }
			set { brand = value; }
		}

		private string model;
		/// <summary>
		/// 设备型号
		/// </summary>
		public string Model
		{
			get { return model; }
			set { model = value; }
		}

		private string carrier;
		/// <summary>
		/// 运营商
		/// </summary>
		public string Carrier
		{
			get { return carrier; }
			set { carrier = value; }
		}

		private string phoneNumber;
		/// <summary>
		/// 电话号码
		/// </summary>
		public string PhoneNumber
		{
			get { return phoneNumber; }
			set { phoneNumber = value; }
		}
		
		private string serialNumber;
		/// <summary>
		/// 设备序列号
		/// </summary>
		public string SerialNumber
		{
			get { return serialNumber; }
			set { serialNumber = value; }
		}

		private string wiFiAddress;
		/// <summary>
		/// WiFi地址
		/// </summary>
		public string WiFiAddress
		{
			get { return wiFiAddress; }
			set { wiFiAddress = value; }
		}

		private string imei;
		/// <summary>
		/// IMEI(International Mobile Equipment Identity)，这是分配给每个
		/// 移动设备的永久性ID码。
		/// </summary>
		public string IMEI
		{
			get { return imei; }
			set { imei = value; }
		}

		private string imsi;
		/// <summary>
		/// IMSI(International Mobile Subscriber Identity)，这是标识SIM卡
		/// 的号码，可通过安装在手机中的SIM读出。
		/// </summary>
		public string IMSI
		{
			get { return imsi; }
			set { imsi = value; }
		}
		#endregion

		#region 操作系统

		/// <summary>
		/// Hidden in DeviceInfo by a property that always returns Device, so this stored value is
		/// only seen through a DeviceInfoField reference.
		/// </summary>
		private MobilePlatformID osPlatform;
		public MobilePlatformID OSPlatform
		{
			get { return osPlatform; }
			set { osPlatform = value; }
		}

		private string osVersion;
		/// <summary>
		/// 操作系统版本
		/// </summary>
		public string OSVersion
		{
			get { return osVersion; }
			set { osVersion = value; }
		}

		/// <summary>
		/// Kept as text; DeviceInfo parses it into a Version on each read and writes back only
		/// major and minor, so a Version of 5.0.2 set there is stored as "5.0".
		/// </summary>
		private string osVersionCode;
		/// <summary>
		/// 操作系统签名代码
		/// </summary>
		public string OSVersionCode
		{
			get { return osVersionCode; }
			set { osVersionCode = value; }
		}

		private string firmwareVersion;
		/// <summary>
		/// 固件版本
		/// </summary>
		public string FirmwareVersion
		{
			get { return firmwareVersion; }
			set { firmwareVersion = value; }
		}

		private string smallIcon;
		public string SmallIcon
		{
			get { return smallIcon; }
			set { smallIcon = value; }
		}

		private string largeIcon;
		public string LargeIcon
		{
			get { return largeIcon; }
			set { largeIcon = value; }
		}

		#endregion

		#region 硬件组件信息

		/// <summary>
		/// Size comes from System.Drawing, which is why that namespace is imported; an unset size
		/// is 0 by 0.
		/// </summary>
		private Size screenSize;
		/// <summary>
		/// 屏幕像素
		/// </summary>
		public Size ScreenSize
		{
			get { return screenSize; }
			set { screenSize = value; }
		}
		#endregion

		#region 语言，区域，固件

		private string language;
		public string Language
		{
			get { return language; }
			set { language = value; }
		}

		private string country;
		public string Country
		{
			get { return country; }
			set { country = value; }
		}

		private string baseband;
		public string Baseband
		{
			get { return baseband; }
			set { baseband = value; }
		}

		private string bootloader;
		public string Bootloader
		{
			get { return bootloader; }
			set { bootloader = value; }
		}
		#endregion

		#region 设备状态

		/// <summary>
		/// Stored as text, so no numeric range is enforced and callers must parse it themselves.
		/// </summary>
		private string batteryLevel;
		/// <summary>
		/// 电池电力
		/// </summary>
		public string BatteryLevel
		{
			get { return batteryLevel; }
			set { batteryLevel = value; }
		}

		private bool hasRoot;
		/// <summary>
		/// ROOT已获取
		/// </summary>
		public bool HasRoot
		{
			get { return hasRoot; }
			set { hasRoot = value; }
		}
		#endregion

	}
}
