namespace ZALRELIN.Device
{
    /// <summary>
    /// The speed a USB device node runs at, as the USB hub reports it; None when it cannot be read.
    /// </summary>
    public enum USBDeviceSpeed
    {
        None = -1,
        LowSpeed = 0,
        FullSpeed = 1,
        HighSpeed = 2,
        SuperSpeed = 3,
    }
}
