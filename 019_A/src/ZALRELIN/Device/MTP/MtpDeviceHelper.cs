namespace ZALRELIN.Device.MTP
{
    public static class MtpDeviceHelper
    {
        public static MtpDevice CreateDevice(string deviceId)
        {
            return CreateDevice(deviceId, null);
        }

        /// <summary>
        /// Opens the device deviceId ("VID:PID:address:locationId") and reads its names. With a
        /// serial number the device is only opened to read them; without one it stays open for
        /// its storages and files. Null when the device is not found or does not open.
        /// </summary>
        public static MtpDevice CreateDevice(string deviceId, string serialNumber)
        {
            string manufacturer = string.Empty;
            string serial = string.Empty;
            string model = string.Empty;
            string friendlyName = string.Empty;
            string firmwareVer = string.Empty;
            object device = PlatformAdapter.GetDevice(deviceId, serialNumber, ref manufacturer, ref serial, ref model, ref friendlyName, ref firmwareVer);
            if (device == null)
            {
                return null;
            }
            return new MtpDevice(deviceId, device, manufacturer, serial, model, friendlyName, firmwareVer);
        }

        public static void CloseMtpDevice(MtpDevice device)
        {
            PlatformAdapter.CloseDevice(device);
            PlatformAdapter.FreeMtpDevice(device);
        }
    }
}
