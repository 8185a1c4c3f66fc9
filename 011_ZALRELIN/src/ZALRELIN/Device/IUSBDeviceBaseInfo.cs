using System;

namespace ZALRELIN.Device
{
    /// <summary>
    /// Base information of a device attached over USB: its device node, and the node of the
    /// interface its platform's driver binds to.
    /// </summary>
    public interface IUSBDeviceBaseInfo : IDeviceBaseInfo
    {
        Version OSVersion { get; }

        DeviceNodeStatus ExpectInterfaceStatus { get; }

        DeviceDriverInstallState DriverInstallState { get; set; }

        IDeviceNodeInfo FindExpectInterface();

        bool ContainsExpertInterface();

        bool HasWpdName { get; }

        void Refresh();

        void ChangeId(string newId);
    }
}
