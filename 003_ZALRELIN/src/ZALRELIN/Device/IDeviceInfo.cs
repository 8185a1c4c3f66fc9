using System;
using System.Drawing;

namespace ZALRELIN.Device
{
    public interface IDeviceInfo : IDeviceBaseInfo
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
        MobilePlatformID OSPlatform { get; }
        string OSVersion { get; }
        Version OSVersionCode { get; }
        string FirmwareVersion { get; }
        Size ScreenSize { get; }
        string Language { get; }
        string Country { get; }
        string Baseband { get; }
        string Bootloader { get; }
        string BatteryLevel { get; }
        bool HasRoot { get; }
        string TimeZone { get; }
        IDeviceInfoDictionary DeviceInfoDict { get; }
        IDeviceNodeInfo DeviceNode { get; }
        DeviceNodeStatus ExpectInterfaceStatus { get; }
        string LargeIcon { get; }
        string Alias { get; }
        string SmallIcon { get; }
        bool IsUnknown { get; }
        event EventHandler Changed;
        IAsyncTask Load(SyncCompletedHandler callback, object userState);
        DeviceDriverInstallState DriverInstallState { get; set; }
    }
}
