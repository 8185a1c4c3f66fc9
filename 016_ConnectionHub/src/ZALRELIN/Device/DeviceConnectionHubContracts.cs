using System;
using System.Collections.Generic;

namespace ZALRELIN.Device
{
    /// <summary>
    /// A connection the hub added, removed or disposed.
    /// </summary>
    public delegate void DeviceConnectionChangedEventHandler(IDeviceConnection connection);

    /// <summary>
    /// A USB device the hub found but made no connection for, plugged in or out.
    /// </summary>
    public delegate void UnsupportDeviceEventHandler(IUSBDeviceBaseInfo deviceInfo);

    /// <summary>
    /// Asked when no built-in connection fits a supported device; a handler may set the connection.
    /// </summary>
    public delegate void DeviceConnectionCreation(IUSBDeviceBaseInfo deviceInfo, ref IDeviceConnection connection);

    /// <summary>
    /// The hub's list of connections as a service hands it out.
    /// </summary>
    public interface IDeviceConnectionCollect : ICollection<IDeviceConnection>
    {
    }

    /// <summary>
    /// The connection hub as a service.
    /// </summary>
    public interface IDeviceConnectionHub
    {
    }

    /// <summary>
    /// The connection hub's events as a service.
    /// </summary>
    public interface IDeviceConnectionHubEvents
    {
    }
}
