using System.Net;
using System.Net.Sockets;
using System.Text;

namespace ZALRELIN.Device.IOS.Protocols
{
    /// <summary>
    /// Endpoint for a Unix domain socket path, used to reach the daemon outside Windows.
    /// </summary>
    public class UnixEndPoint : EndPoint
    {
        string path;

        public UnixEndPoint(string path)
        {
            this.path = path;
        }

        public override SocketAddress Serialize()
        {
            var str = Encoding.Default.GetBytes(path);
            // Two bytes of address family, then the path, then a zero byte. "/var/run/usbmuxd" (16
            // bytes) gives 19 bytes.
            var addr = new SocketAddress(AddressFamily.Unix, 2 + str.Length + 1);
            for (int i = 0; i < str.Length; i++)
            {
                addr[2 + i] = str[i];
            }
            addr[2 + str.Length] = 0;/// null terminator

            return addr;
        }

        public override string ToString()
        {
            return path;
        }

        public override AddressFamily AddressFamily { get { return AddressFamily.Unix; } }

        public override EndPoint Create(SocketAddress socketAddress)
        {
            return base.Create(socketAddress);
        }
    }
}
