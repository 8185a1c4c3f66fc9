// The launcher's side of the PC Suite stand-in (PCSuite.c): it plugs a Nokia phone, kept in a
// folder of its own, in and out of the stand-in, which then tells the program's PC Suite session.
using System.Runtime.InteropServices;

namespace PCSuite.StandIn
{
    public static class Phones
    {
        [DllImport("ConnAPI", EntryPoint = "StandIn_PlugPhone")]
        private static extern int PlugPhone(string serial, string name, string folder);

        [DllImport("ConnAPI", EntryPoint = "StandIn_UnplugPhone")]
        private static extern int UnplugPhone(string serial);

        /// <summary>The phone with this serial number and name, whose content is the folder.</summary>
        public static bool Plug(string serial, string name, string folder)
        {
            return PlugPhone(serial, name, folder) == 0;
        }

        public static bool Unplug(string serial)
        {
            return UnplugPhone(serial) == 0;
        }
    }
}
