using ZALRELIN.Device;

namespace ZALRELIN.Device.WinPhone.Archive
{
    public static class WindowPhoneDeviceManager
    {
        public static IMobileDevice CreateDevice()
        {
            // Every call builds a new backup device, and no instance is shared.
            return new WinPhoneBackupDevice();
        }

        /// <summary>
        /// The device of a Windows phone that the connection hub found on USB.
        /// </summary>
        public static IMobileDevice CreateDevice(IDeviceConnection connection)
        {
            return new WinPhoneBackupDevice((ZALRELIN.Device.Connection.DeviceConnection)connection);
        }
    }
}
