using System.Runtime.InteropServices;

namespace ZALRELIN.Device.Protocols
{
    /// <summary>
    /// Message types of the USB multiplexing daemon's packets.
    /// </summary>
    public enum usbmuxd_msgtype : int
    {
        RESULT = 1,
        CONNECT = 2,
        LISTEN = 3,
        DEVICE_ADD = 4,
        DEVICE_REMOVE = 5,
        DEVICE_PAIRED = 6,
        PLIST = 8,
    }

    /// <summary>
    /// Result codes the daemon answers with; the negative ones are this client's own outcomes.
    /// </summary>
    public enum usbmuxd_result : int
    {
        BadPacket = -3,
        NotConnect = -2,
        Unknown = -1,
        OK = 0,
        BADCOMMAND = 1,
        BADDEV = 2,
        CONNREFUSED = 3,
        BADVERSION = 6,
    }

    /// <summary>
    /// The 16-byte header in front of every packet, in the machine's (little-endian) order.
    /// length counts the header and the payload.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct usbmuxd_header
    {
        public int length;
        public int version;
        public usbmuxd_msgtype message;
        public int tag;
    }

    /// <summary>
    /// One attached device as the binary protocol reports it (268 bytes).
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    public struct usbmuxd_device_record
    {
        public int deviceId;
        public ushort productId;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string serialNumber;
        public ushort padding;
        public int locationId;
    }
}
