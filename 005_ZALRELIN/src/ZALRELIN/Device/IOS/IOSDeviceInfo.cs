namespace ZALRELIN.Device.IOS
{
    /// <summary>
    /// The iPhone's information: the player's device information (part 022), read from the phone's
    /// lockdown values, with the USB connection's device node and interface state, and the iOS
    /// members the program reads.
    /// </summary>
    internal class IOSDeviceInfo : PodDeviceInfo, IIOSDeviceInfo, IDeviceInfo
    {
        public IOSDeviceInfo(PodDevice device, IDeviceBaseInfo baseInfo)
            : base(device, baseInfo)
        {
        }

        public override DeviceNodeStatus ExpectInterfaceStatus
        {
            get { return ((IUSBDeviceBaseInfo)baseInfo).ExpectInterfaceStatus; }
        }

        /// <summary>
        /// What the program last learnt of the phone's backup encryption (0: not encrypted).
        /// </summary>
        public int EncryiTunesBackupFlag { get; set; }

        public string DeviceClassName
        {
            get { return DeviceClass; }
        }
    }
}
