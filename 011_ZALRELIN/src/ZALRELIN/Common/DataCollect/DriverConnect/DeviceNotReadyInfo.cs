/*
 * Collects the driver service name and the lower filter drivers of a device that is not ready.
 * Both are read as device node properties through DeviceHelper, using the device's Id. With no
 * connection or no DeviceInfo, nothing is queried and both fields stay null.
 */
using System.Reflection;
using ZALRELIN.Common;
using ZALRELIN.Device;
using ZALRELIN.Device.Interop;
using ZALRELIN.UI.DataCollectUtil;

namespace ZALRELIN.Common.DataCollect.DriverConnect
{
    [Obfuscation]
    internal class DeviceNotReadyInfo : CollectDataBase
    {
        IDeviceConnection device;

        public DeviceNotReadyInfo(IDeviceConnection device)
        {
            this.device = device;
            this.Init();
        }

        public string Driver_Services;
        public string Driver_Lower_Filter;

        private void Init()
        {
            if ((this.device == null) || (device.DeviceInfo == null))
            {
                return;
            }

            this.Driver_Services = DeviceHelper.GetDeviceNodeInfo(device.DeviceInfo.Id, DeviceHelper.DevPropId.Service);
            this.Driver_Lower_Filter = DeviceHelper.GetDeviceNodeInfo(device.DeviceInfo.Id, DeviceHelper.DevPropId.LowerFilter);
        }
    }
}
