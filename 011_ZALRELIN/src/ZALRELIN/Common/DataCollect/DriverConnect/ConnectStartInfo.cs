/*
 * Captures the identifying details of a USB device when a connection attempt starts: vendor and
 * product ids, node id, names, manufacturer, device class GUID, connection mode and platform.
 * Everything is read once, in the constructor, through Init. If the connection, its DeviceInfo, or
 * a USB-typed DeviceInfo is missing, every field stays null or zero.
 */
using System.Reflection;
using ZALRELIN.Common;
using ZALRELIN.Device;
using ZALRELIN.Device.Interop;
using ZALRELIN.UI.DataCollectUtil;

namespace ZALRELIN.Common.DataCollect.DriverConnect
{
    [Obfuscation]
    internal class ConnectStartInfo : CollectDataBase
    {
        IDeviceConnection device;

        public ConnectStartInfo(IDeviceConnection device)
        {
            this.device = device;
            this.Init();
        }

        public string Connect_Type;
        public int Device_VID;
        public int Device_PID;
        public string Device_ID;
        public string Dev_Class_GUID;
        public string Device_Description;
        public string Device_WpdName;
        public string Device_BUS_Description;
        public string Dev_Manufacturer;
        public string Dev_Friend_Name;
        public string Device_Platform;

        private void Init()
        {
            if ((device != null) && (device.DeviceInfo != null))
            {
                IUSBDeviceBaseInfo deviceInfo = device.DeviceInfo as IUSBDeviceBaseInfo;
                if (deviceInfo != null)
                {
                    this.Device_VID = deviceInfo.DeviceNode.VID;
                    this.Device_PID = deviceInfo.DeviceNode.PID;
                    this.Device_ID = deviceInfo.DeviceNode.Id;
                    // Device_Description and Dev_Friend_Name both come from the node's
                    // FriendlyName, so they always hold the same value. The bus description comes
                    // from Product instead.
                    this.Device_Description = deviceInfo.DeviceNode.FriendlyName;
                    this.Device_WpdName = deviceInfo.DeviceNode.WpdName;
                    this.Device_BUS_Description = deviceInfo.DeviceNode.Product;
                    this.Dev_Manufacturer = deviceInfo.Manufacturer;
                    this.Dev_Friend_Name = deviceInfo.DeviceNode.FriendlyName;

                    // The class GUID is queried as a device property using the device's Id, not
                    // the node's Id.
                    this.Dev_Class_GUID = DeviceHelper.GetDeviceNodeInfo(deviceInfo.Id, DeviceHelper.DevPropId.ClassGuid);

                    this.Connect_Type = device.Mode.ToString();
                    this.Device_Platform = deviceInfo.OSPlatform.ToString();
                }
            }
        }
    }
}
