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
        // Names other versions' files give the members above.
        Usb = USB, UsbConnect = USB, ADB = USB, Interface = USB, Local = USB,
        WIFI = WiFi, Wifi = WiFi,
        // Members only other versions' files name.
        USBCradle = 8, iTunesBackup = 9, WifiFile = 10, Music = 11, WsEncryptedItdf = 12, RIM_USB = 13,
        FileSystem = 14, Update = 15, All = 16,
    }
}
