// The launcher's side of the MTP phone stand-in (MTP.c): it plugs a Windows phone, kept in a
// folder of its own, in and out of the stand-in, where part 019's libmtp bindings detect and read it.
using System.Runtime.InteropServices;

namespace MTP.StandIn
{
    public static class Phones
    {
        [DllImport("libMTP", EntryPoint = "StandIn_PlugPhone")]
        private static extern int PlugPhone(int vendorId, int productId, uint busLocation, int devnum, string serial, string manufacturer, string model, string folder);

        [DllImport("libMTP", EntryPoint = "StandIn_UnplugPhone")]
        private static extern int UnplugPhone(string serial);

        /// <summary>
        /// The phone at these USB numbers (vendor, product, bus location, device number) with this
        /// serial number, maker and model, whose storage and names are in the folder.
        /// </summary>
        public static bool Plug(int vendorId, int productId, uint busLocation, int devnum, string serial, string manufacturer, string model, string folder)
        {
            return PlugPhone(vendorId, productId, busLocation, devnum, serial, manufacturer, model, folder) == 0;
        }

        public static bool Unplug(string serial)
        {
            return UnplugPhone(serial) == 0;
        }
    }
}
