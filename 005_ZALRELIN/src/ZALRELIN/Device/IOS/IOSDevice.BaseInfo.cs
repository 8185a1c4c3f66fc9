namespace ZALRELIN.Device.IOS
{
    public partial class IOSDevice
    {
        /// <summary>
        /// The iPhone that baseInfo describes (made from its device node), on a connection of its
        /// own, as the erase control builds one to work on.
        /// </summary>
        public IOSDevice(DeviceBaseInfo baseInfo)
            : this(new IOSUSBConnection(new USBDeviceBaseInfo((DeviceNodeInfo)((IDeviceBaseInfo)baseInfo).DeviceNode, baseInfo.Alias,
                baseInfo.Manufacturer, baseInfo.Brand, baseInfo.Model, baseInfo.OSPlatform, baseInfo.SmallIcon, baseInfo.LargeIcon, baseInfo.IsUnknown)))
        {
        }
    }
}
