namespace ZALRELIN.Device
{
    /// <summary>
    /// The mode a USB device is working in; a connection reads it off the device's USB product id
    /// or interfaces (an Apple device in recovery or DFU, an Android device with MTP beside
    /// debugging).
    /// </summary>
    public enum DeviceWorkingMode
    {
        Normal,
        Recovery,
        DFU,
        Bootloader,
        USBDebugModeWithMTP,
    }
}
