namespace ZALRELIN.Device
{
    /// <summary>
    /// Transport values come first; Backup and Restore mark connections to backup data rather than
    /// to a live phone.
    /// </summary>
    public enum DeviceConnectionMode
    {
        /// <summary>
        /// No connection mode chosen.
        /// </summary>
        None,

        USB,
        WiFi,
        BlueTooth,
        Infrared,
        SerialPort,

        Backup,
        Restore,
    }
}
