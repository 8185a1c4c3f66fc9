using System;
using System.Net;
using System.Runtime.InteropServices;

using ZALRELIN.Device.Protocols;
using ZALRELIN.Serialization;
using ZALRELIN.Common;

namespace ZALRELIN.Device.IOS.Protocols
{
    internal partial class USBMuxdClient
    {
        /// <summary>
        /// Reads one packet: the header, then length minus the header size bytes of payload. A
        /// property list payload is turned into its binary form by PreProcessPacket. size is the
        /// packet length read. NotConnect when the connection ended before a header, BadPacket for
        /// a short or malformed packet.
        /// </summary>
        public usbmuxd_result receive_packet(out usbmuxd_header header, out byte[] payload, out NSPropertyList plist, out int size)
        {
            header = new usbmuxd_header();
            payload = null;
            plist = null;
            size = 0;

            int headerSize = Marshal.SizeOf(typeof(usbmuxd_header));
            byte[] headerData = new byte[headerSize];
            int received = socket.FixSizeReceive(headerData, 0, headerSize, receiveTimeout);
            if (received <= 0)
            {
                return usbmuxd_result.NotConnect;
            }
            if (received != headerSize)
            {
                return usbmuxd_result.BadPacket;
            }

            header = (usbmuxd_header)headerData.ToStructure(0, typeof(usbmuxd_header));
            int payloadSize = header.length - headerSize;
            if (payloadSize < 0 || payloadSize > AppleSocket.SOCKET_SEND_RECV_MAX_SIZE)
            {
                return usbmuxd_result.BadPacket;
            }

            payload = new byte[payloadSize];
            if (payloadSize > 0 && socket.FixSizeReceive(payload, 0, payloadSize, receiveTimeout) != payloadSize)
            {
                payload = null;
                return usbmuxd_result.BadPacket;
            }
            size = header.length;

            PreProcessPacket(ref header, ref payload, out plist);
            return usbmuxd_result.OK;
        }

        /// <summary>
        /// Sends a packet header; true when all of it was written.
        /// </summary>
        public bool send_packet(usbmuxd_header header)
        {
            return socket.FixSizeSend(header, receiveTimeout) == Marshal.SizeOf(typeof(usbmuxd_header));
        }

        /// <summary>
        /// Asks the daemon to connect this socket to a port of the device. The port goes out in
        /// network byte order, as the daemon expects: in a property list Connect message for
        /// protocol 1, else as the binary CONNECT payload (device id, port, two reserved bytes).
        /// </summary>
        public bool send_connect_packet(int deviceId, int port)
        {
            ushort networkPort = (ushort)IPAddress.HostToNetworkOrder((short)port);
            if (ProtocolVersion == 1)
            {
                NSPropertyList msg = create_plist_message("Connect");
                msg.ContentDict["DeviceID"] = deviceId;
                msg.ContentDict["PortNumber"] = (int)networkPort;
                return send_plist_packet(this.tag, msg);
            }

            byte[] payload = new byte[8];
            Buffer.BlockCopy(BitConverter.GetBytes(deviceId), 0, payload, 0, 4);
            Buffer.BlockCopy(BitConverter.GetBytes(networkPort), 0, payload, 4, 2);
            return send_packet(usbmuxd_msgtype.CONNECT, this.tag, payload, 0, payload.Length);
        }
    }
}
