// Stands in for the Windows Portable Devices wrapper System.Windows.WPD: opening a portable device by
// its device interface id to read its manufacturer, model, friendly name and firmware version. The
// Windows Portable Devices service is part of Windows only and is not on the systems this build runs
// on (Mono on Linux or macOS), so no portable device can be opened through it: CreateDevice answers
// null, as the wrapper does for a device it cannot open. Part 011 calls it only when running on
// Windows; elsewhere it reads the same names over MTP (part 019's MtpDeviceHelper).
namespace System.Windows.WPD
{
    public static class PortableDeviceHelper
    {
        /// <summary>
        /// Opens the portable device with the given id, or returns null when it cannot be opened.
        /// </summary>
        public static WpdObject CreateDevice(string deviceId, string serialNumber)
        {
            return null;
        }
    }

    /// <summary>
    /// An opened portable device.
    /// </summary>
    public class WpdObject
    {
        /// <summary>
        /// The device's own properties.
        /// </summary>
        public WpdDevice Device { get; }
    }

    /// <summary>
    /// The names a portable device reports about itself.
    /// </summary>
    public class WpdDevice
    {
        public string Manufacturer { get; }

        public string Model { get; }

        public string FriendlyName { get; }

        public string FirmwareVersion { get; }
    }
}
