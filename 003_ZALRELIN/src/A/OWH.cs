using System;
using System.Drawing;
using ZALRELIN.Device;

namespace A
{
    public interface OWH
    {
        string DisplayName { get; }
        string CustomName { get; }
        string Manufacturer { get; }
        string Brand { get; }
        string Model { get; }
        string Carrier { get; }
        string PhoneNumber { get; }
        string SerialNumber { get; }
        string WiFiAddress { get; }
        string IMEI { get; }
        string IMSI { get; }
        string OSVersion { get; }
        Version IU { get; }
        string FirmwareVersion { get; }
        Size ScreenSize { get; }
        string Language { get; }
        string Country { get; }
        string Baseband { get; }
        string Bootloader { get; }
        string BatteryLevel { get; }
        bool HasRoot { get; }
        string TimeZone { get; }
        RWH HU { get; }
    }
}
