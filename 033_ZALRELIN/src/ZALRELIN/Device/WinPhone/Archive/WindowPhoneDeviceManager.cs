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
    }
}
