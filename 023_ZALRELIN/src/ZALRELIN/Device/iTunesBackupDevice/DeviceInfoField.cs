/*
 * Holds device details, mostly strings, as public auto-properties with no validation; DeviceInfo
 * inherits and fills them, and unset strings stay null.
 */
namespace ZALRELIN.Device.iTunesBackupDevice
{
    public class DeviceInfoField
    {
        public DeviceInfoField()
        {
        }

        public string Id { get; set; }
        public string PSN { get; set; }
        public string DisplayName { get; set; }
        public string CustomName { get; set; }
        public string Alias { get; set; }
        public string Manufacturer { get; set; }
        public string Brand { get; set; }
        public string Model { get; set; }
        public string FriendlyName { get; set; }
        public string Carrier { get; set; }
        public string PhoneNumber { get; set; }
        public string SerialNumber { get; set; }
        public string WiFiAddress { get; set; }
        public string IMEI { get; set; }
        public string IMSI { get; set; }

        public MobilePlatformID OSPlatform { get; set; }
        public string OSVersion { get; set; }
        /// <summary>
        /// Stored as text; DeviceInfo hides it with a Version-typed property that writes
        /// major.minor here and parses it back on read.
        /// </summary>
        public string OSVersionCode { get; set; }
        public string FirmwareVersion { get; set; }

        public string SmallIcon { get; set; }
        public string LargeIcon { get; set; }

        /// <summary>
        /// Defaults to a 0 by 0 size until it is set.
        /// </summary>
        public System.Drawing.Size ScreenSize { get; set; }

        public string Language { get; set; }
        public string Country { get; set; }

        public string Baseband { get; set; }
        public string Bootloader { get; set; }

        public string BatteryLevel { get; set; }
        public string TimeZone { get; set; }

        public bool HasRoot { get; set; } // Root权限

    }
}
