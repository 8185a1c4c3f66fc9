using ZALRELIN.Device.IOS.Protocols;

namespace ZALRELIN.Device.IOS
{
    /// <summary>
    /// A connection to an iOS device, giving the device behind it.
    /// </summary>
    public interface IIOSDeviceConnection
    {
        AMDevice BaseDevice { get; }
    }

    /// <summary>
    /// Marks a connection whose reboots and shutdowns are held back while the connection prevents
    /// them (see CheckAndRecordRebootNotPreventing).
    /// </summary>
    public interface IDeviceConnectionRebootPreventing
    {
    }
}
