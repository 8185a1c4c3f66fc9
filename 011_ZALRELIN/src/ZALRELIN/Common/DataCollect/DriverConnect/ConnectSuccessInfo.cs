/*
 * Records the connection mode and device platform after a successful connection. Unlike the other
 * reports, it reads OSPlatform straight from DeviceInfo without requiring USB device info. Both
 * properties stay null when the connection or its DeviceInfo is missing.
 */
using System.Reflection;
using ZALRELIN.Common;
using ZALRELIN.Device;
using ZALRELIN.UI.DataCollectUtil;

namespace ZALRELIN.Common.DataCollect.DriverConnect
{
    [Obfuscation]
    internal class ConnectSuccessInfo : CollectDataBase
    {
        IDeviceConnection device;

        public ConnectSuccessInfo(IDeviceConnection device)
        {
            this.device = device;
            this.Init();
        }

        public string Connect_Type { get; private set; }
        public string Device_Platform { get; private set; }

        private void Init()
        {
            if ((device != null) && (device.DeviceInfo != null))
            {
                this.Connect_Type = device.Mode.ToString();
                this.Device_Platform = device.DeviceInfo.OSPlatform.ToString();
            }
        }
    }
}
