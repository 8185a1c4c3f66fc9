using System;

namespace ZALRELIN.Device
{
    public interface IDeviceBaseInfo
    {
        string Id { get; }
        event EventHandler Changed;
        string Model { get; set; }
        string FriendlyName { get; set; }
        string Alias { get; }
        string Manufacturer { get; set; }
        string Brand { get; set; }
        MobilePlatformID OSPlatform { get; }
        string PSN { get; }
        string DisplayName { get; }
        string LargeIcon { get; set; }
        string SmallIcon { get; }
        bool IsUnknown { get; }
        IDeviceNodeInfo DeviceNode { get; }
    }
}
