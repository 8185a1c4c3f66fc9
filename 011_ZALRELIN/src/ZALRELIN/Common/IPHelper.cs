using System.Net.NetworkInformation;

namespace ZALRELIN.Common
{
    /// <summary>
    /// Addresses of this computer's network adapters.
    /// </summary>
    public static class IPHelper
    {
        /// <summary>
        /// The hardware address of the first working adapter that has one (twelve hex digits), or an
        /// empty string.
        /// </summary>
        public static string GetMACAddress()
        {
            try
            {
                foreach (NetworkInterface adapter in NetworkInterface.GetAllNetworkInterfaces())
                {
                    if (adapter.NetworkInterfaceType == NetworkInterfaceType.Loopback || adapter.OperationalStatus != OperationalStatus.Up)
                    {
                        continue;
                    }
                    string address = adapter.GetPhysicalAddress().ToString();
                    if (address.Length > 0)
                    {
                        return address;
                    }
                }
            }
            catch (NetworkInformationException)
            {
            }
            return string.Empty;
        }
    }
}
