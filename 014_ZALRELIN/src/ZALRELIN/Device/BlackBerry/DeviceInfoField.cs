/*
 * Declares a plain mutable record of device details as auto-properties with no validation or
 * behaviour, plus an empty non-generic DeviceObject class; values are only stored and read back.
 */
using System;
using System.Reflection;
using System.ComponentModel;
using System.Drawing;
using ZALRELIN.Device;
using ZALRELIN.Device;

namespace ZALRELIN.Device.BlackBerry
{
    #region DeviceInfoField
    [Obfuscation]
    class DeviceInfoField
    {
        /// <summary>
        /// Leaves every string property null, the enum at its default, ScreenSize at 0x0 and
        /// HasRoot false until callers assign them.
        /// </summary>
        public DeviceInfoField()
        { }

        public string DisplayName { get; set; }
        public string CustomName { get; set; }
        public string Alias { get; set; }
        public string Manufacturer { get; set; }
        public string Brand { get; set; }
        public string Model { get; set; }
        public string Carrier { get; set; }
        public string PhoneNumber { get; set; }
        public string SerialNumber { get; set; }
        public string WiFiAddress { get; set; }
        public string IMEI { get; set; }
        public string IMSI { get; set; }
        /// <summary>
        /// Unlike most fields here, the platform is typed as MobilePlatformID rather than text.
        /// </summary>
        public MobilePlatformID OSPlatform { get; set; }
        public string OSVersion { get; set; }
        public string OSVersionCode { get; set; }
        public string FirmwareVersion { get; set; }
        public Size ScreenSize { get; set; }
        public string Language { get; set; }
        public string Country { get; set; }
        public string Baseband { get; set; }
        public string Bootloader { get; set; }
        /// <summary>
        /// Battery level is kept as a string, so callers must parse it for numeric use.
        /// </summary>
        public string BatteryLevel { get; set; }
        public bool HasRoot { get; set; }
        public string TimeZone { get; set; }
        public string Locale { get; set; }
    }
    #endregion

    #region DeviceObject
    /// <summary>
    /// This empty class coexists with the generic DeviceObject&lt;T&gt; because C# treats types
    /// with different generic arity as distinct.
    /// </summary>
    class DeviceObject
    { }
    #endregion
}
