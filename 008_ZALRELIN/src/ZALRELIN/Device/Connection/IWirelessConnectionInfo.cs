using System.Collections.Generic;

namespace ZALRELIN.Device.Connection
{
    /// <summary>
    /// A device a wireless scan found: its platform, whether a connection is the one to it, and
    /// the connection to make for it.
    /// </summary>
    public interface IWirelessConnectionInfo
    {
        MobilePlatformID OSPlatform { get; }

        bool IsEqual(IDeviceConnection connection);

        IDeviceConnection CreateConnection();
    }

    /// <summary>
    /// A platform's wireless scan: adds each device it finds to the list.
    /// </summary>
    public delegate void WirelessConnectionScanHandler(IAsyncTaskExecution task, List<IWirelessConnectionInfo> list);

    /// <summary>
    /// A platform's connect to a device at an address; the task's result is the device's
    /// IWirelessConnectionInfo.
    /// </summary>
    public delegate IAsyncTaskControl AddWirelessConnectionHandler(MobilePlatformID osplatform, string address, string argument2, SyncCompletedHandler completed, object userState);
}
