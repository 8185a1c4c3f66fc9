namespace ZALRELIN.Device
{
    /// <summary>
    /// A connection to a device attached over USB.
    /// </summary>
    public interface IUSBDeviceConnection : IDeviceConnection
    {
        new IUSBDeviceBaseInfo DeviceInfo { get; }
    }
}
