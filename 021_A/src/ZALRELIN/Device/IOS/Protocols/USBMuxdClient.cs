using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.IO;
using System.Runtime.InteropServices;

using ZALRELIN.Device.Protocols;
using ZALRELIN.Serialization;
using ZALRELIN.Common;

namespace ZALRELIN.Device.IOS.Protocols
{
    /// <summary>
    /// Client for the local USB multiplexing daemon. Each request method opens a connection, sends
    /// one message, reads one reply and closes. The same socket object is reused across calls.
    /// </summary>
    internal partial class USBMuxdClient : IDisposable
    {
        #region Constants

        /// <summary>
        /// The parameterless constructor passes this zero as the receive timeout, replacing the
        /// 5000 ms field default.
        /// </summary>
        public static readonly int DefaultTimeout = 0;

        #endregion Constants

        #region Fields

        private static readonly IPAddress USBMUXD_SOCKET_ADDRESS = IPAddress.Loopback;
        private static readonly int USBMUXD_SOCKET_PORT = 27015;
        private static readonly string USBMUXD_SOCKET_FILE = "/var/run/usbmuxd";

        private AppleSocket socket;
        private int tag;
        private bool connected;
        /// <summary>
        /// Shared by all instances: 1 sends property list messages, 0 uses binary framing. A
        /// downgrade in Connect affects every later client.
        /// </summary>
        private static volatile int protocolVersion = 1;
        /// <summary>
        /// Static counter. Each Connect takes the next value as its tag, which replies are compared
        /// against.
        /// </summary>
        private static volatile int use_tag = 0;

        private int receiveTimeout = 5000;

        #endregion fields

        #region Constructors

        public USBMuxdClient(EndPoint address, int timeout)
        {
            socket = new AppleSocket(address);
            receiveTimeout = timeout;
        }

        public USBMuxdClient(int timeout)
            : this(GetDefaultEndPort(), timeout)
        { }

        public USBMuxdClient()
            : this(DefaultTimeout)
        { }

        #endregion Constructors

        #region Properties

        public bool Connected
        {
            get
            { return socket != null && socket.Connected && connected; }
        }

        /// <summary>
        /// Hands the socket to the caller. After this, Close and Dispose no longer touch it, and
        /// this client has no socket left to connect.
        /// </summary>
        public AppleSocket ReleaseSocket
        {
            get
            {
                AppleSocket s = socket;
                socket = null;
                return s;
            }
        }

        public int ReceiveTimeout
        {
            get { return receiveTimeout; }
            set { receiveTimeout = value; }
        }

        public AppleSocket Socket
        {
            get { return socket; }
        }

        internal static int ProtocolVersion
        {
            get { return protocolVersion; }
            set { protocolVersion = value; }
        }

        #endregion Properties

        #region Methods

        #region Methods - event methods
        /// <summary>
        /// On Windows the daemon listens on loopback TCP port 27015. Elsewhere it uses the Unix
        /// domain socket file.
        /// </summary>
        private static EndPoint GetDefaultEndPort()
        {
            // USBMUXD_SOCKET_ADDRESS ("UNIX:path" or "host:port", as libusbmuxd reads it) points
            // the client at another daemon on this machine.
            string setting = Environment.GetEnvironmentVariable("USBMUXD_SOCKET_ADDRESS");
            if (!string.IsNullOrEmpty(setting))
            {
                int colon = setting.LastIndexOf(':');
                if (setting.StartsWith("UNIX:", StringComparison.Ordinal))
                    return new UnixEndPoint(setting.Substring(5));
                return new IPEndPoint(IPAddress.Parse(setting.Substring(0, colon)), int.Parse(setting.Substring(colon + 1)));
            }
            if (OSUtils.IsWindows)
                return new IPEndPoint(USBMUXD_SOCKET_ADDRESS, USBMUXD_SOCKET_PORT);
            else
                return new UnixEndPoint(USBMUXD_SOCKET_FILE);
        }

        #endregion

        #region Methods - public methods
        #region Methods - override methods

        /// <summary>
        /// Dispose(false) releases nothing, so the socket is closed only by an explicit Dispose or
        /// Close.
        /// </summary>
        ~USBMuxdClient()
        {
            this.Dispose(false);
        }

        #endregion

        #region Methods - Implementation of interface IDisposable

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources
        /// </summary>
        /// <param name="disposing">Determines whether managed resources should be disposed.</param>
        public void Dispose(bool disposing)
        {
            if (disposing)
            {
                // free managed resources
                Close();
            }
        }

        #endregion

        public void Close()
        {
            connected = false;
            AppleSocket sock = this.socket;
            if (sock != null)
                socket.Close();
        }

        /// <summary>
        /// The previous connection is closed first so each request starts fresh. A new tag is taken
        /// even if connecting fails.
        /// </summary>
        public bool Connect()
        {
            Close();
            bool result = socket.Connect();
            this.tag = ++use_tag;
            return result;
        }

        /// <summary>
        /// Asks the daemon to open a connection to the given device port. Returns NotConnect when
        /// the daemon is unreachable. Connected becomes true only for an OK result.
        /// </summary>
        public usbmuxd_result Connect(int deviceId, int port)
        {
            usbmuxd_result res = usbmuxd_result.Unknown;

            if (Connect())
            {
                while (true)
                {
                    if (!send_connect_packet(deviceId, port))
                        break;

                    bool received = usbmuxd_get_result(out res, out _);
                    this.connected = received && res == usbmuxd_result.OK;
                    if (received && res == usbmuxd_result.OK)
                        break;

                    // The fallback to binary framing happens at most once, because after it
                    // ProtocolVersion is no longer 1.
                    if (res == usbmuxd_result.BADVERSION && ProtocolVersion == 1)
                    {
                        // switch to binary protocol and try again
                        ProtocolVersion = 0;
                        continue;
                    }

                    Loger.WriteLine($"ERROR: did not get OK but {res}", LogLevel.ERROR);
                    break;
                }
            }
            else
            {
                res = usbmuxd_result.NotConnect;
            }

            return res;
        }

        /// <summary>
        /// Returns true for a RESULT or PLIST reply. For RESULT, the code is the first four payload
        /// bytes, and a tag mismatch is only logged. For PLIST, result is OK and result_plist holds
        /// the parsed payload. Any other type, or a receive error, returns false.
        /// </summary>
        public bool usbmuxd_get_result(out usbmuxd_result result, out NSPropertyList result_plist)
        {
            result_plist = null;

            result = receive_packet(out usbmuxd_header header, out var payload_data, out result_plist, out _);
            if (result == usbmuxd_result.OK)
            {
                if (header.message == usbmuxd_msgtype.RESULT)
                {
                    if (header.tag != this.tag)
                        Loger.WriteLine($"WARNING: tag mismatch ({header.tag} != {this.tag}). Proceeding anyway.", LogLevel.WARN);

                    result = (usbmuxd_result)BitConverter.ToInt32(payload_data, 0);
                    return true;
                }

                if (header.message == usbmuxd_msgtype.PLIST)
                {
                    result = usbmuxd_result.OK;
                    if (result_plist == null)
                        result_plist = NSPropertyList.FromData(payload_data);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Sends only the header. Its length counts the header plus the payload the caller sends
        /// next, e.g. a 100-byte payload gives the header size plus 100.
        /// </summary>
        public bool send_packet(usbmuxd_msgtype message, int tag, int payload_size)
        {
            usbmuxd_header hdr = new usbmuxd_header();

            int sz = Marshal.SizeOf(hdr);
            hdr.length = sz + payload_size;
            hdr.version = USBMuxdClient.ProtocolVersion;
            hdr.message = message;
            hdr.tag = tag;

            return send_packet(hdr);
        }

        /// <summary>
        /// The payload is sent only after the header succeeds. Success needs every payload byte
        /// written.
        /// </summary>
        public bool send_packet(usbmuxd_msgtype message, int tag, IntPtr payload, int payload_size)
        {
            bool ret = send_packet(message, tag, payload_size);
            if (ret && payload != IntPtr.Zero && payload_size > 0)
            {
                int res = socket.FixSizeSend(payload, payload_size);
                ret = res == payload_size;
            }

            return ret;
        }

        public bool send_packet(usbmuxd_msgtype message, int tag, byte[] payload, int index, int payload_size)
        {
            bool ret = send_packet(message, tag, payload_size);
            if (ret && payload != null && payload_size > 0)
            {
                int res = socket.FixSizeSend(payload, index, payload_size, 0);
                ret = res == payload_size;
            }

            return ret;
        }

        /// <summary>
        /// Sends only the written length, because GetBuffer can return a larger array than the
        /// stream holds.
        /// </summary>
        public bool send_plist_packet(int tag, NSPropertyList message)
        {
            using (MemoryStream mem = new MemoryStream())
            {
                message.Save(mem, NSPropertyListFormat.Binary);

                return send_packet(usbmuxd_msgtype.PLIST, tag, mem.GetBuffer(), 0, (int)mem.Length);
            }
        }

        public usbmuxd_header GetHeader(usbmuxd_msgtype message, int tag, int payload_size)
        {
            usbmuxd_header hdr = new usbmuxd_header();

            hdr.message = message;
            hdr.tag = tag;
            hdr.length = Marshal.SizeOf(hdr) + payload_size;
            hdr.version = USBMuxdClient.ProtocolVersion;

            return hdr;
        }

        /// <summary>
        /// Rewrites plist messages into their binary equivalents so callers handle one shape.
        /// Result becomes RESULT with a 4-byte code, Attached becomes DEVICE_ADD with a device
        /// record, and Detached becomes DEVICE_REMOVE with a 4-byte device ID. header.length is
        /// recomputed to match the new payload. Other types are left unchanged.
        /// </summary>
        private static void PreProcessPacket(ref usbmuxd_header header, ref byte[] payload_data, out NSPropertyList plist)
        {
            plist = null;

            var message = header.message;
            if (message != usbmuxd_msgtype.PLIST)
            {
                return;
            }

            // read XML packet
            plist = NSPropertyList.FromData(payload_data);

            NSDictionary dict = plist.ContentObject as NSDictionary;
            string messageType = string.Empty;
            if (dict != null)
            {
                messageType = dict.TryGetValue("MessageType", string.Empty);
            }

            switch (messageType)
            {
                case "Result":
                    header.message = usbmuxd_msgtype.RESULT;

                    int res = dict.TryGetValue("Number", 0);
                    payload_data = BitConverter.GetBytes(res);
                    header.length = Marshal.SizeOf(header) + Marshal.SizeOf(typeof(int));
                    break;
                case "Attached":
                    // When Properties is null the message stays PLIST.
                    var record = (NSDictionary)dict["Properties"];
                    if (record != null)
                    {
                        usbmuxd_device_record rec = device_record_from_plist(record);
                        payload_data = ByteArrayHelper.FromStructure(rec);
                        header.length = Marshal.SizeOf(header) + Marshal.SizeOf(typeof(usbmuxd_device_record));
                        header.message = usbmuxd_msgtype.DEVICE_ADD;
                    }
                    break;
                case "Detached":
                    int device_id = dict.TryGetValue("DeviceID", 0);
                    payload_data = BitConverter.GetBytes(device_id);
                    header.length = Marshal.SizeOf(header) + payload_data.Length;
                    header.message = usbmuxd_msgtype.DEVICE_REMOVE;
                    break;
            }
        }

        public static usbmuxd_device_record device_record_from_plist(NSDictionary props)
        {
            usbmuxd_device_record dev = new usbmuxd_device_record();

            dev.deviceId = props.TryGetValue("DeviceID", 0);
            // ProductID is truncated to 16 bits.
            dev.productId = (ushort)props.TryGetValue("ProductID", 0);
            // Read as 64-bit, then cast through uint, so values above int.MaxValue keep their low
            // 32 bits, e.g. 0x80000000 becomes -2147483648.
            dev.locationId = (int)(uint)props.TryGetValue("LocationID", 0L);

            var snr = props.TryGetValue("SerialNumber", string.Empty);
            dev.serialNumber = snr;

            return dev;
        }

        public bool send_list_devices_packet()
        {
            NSPropertyList msg = create_plist_message("ListDevices");
            return send_plist_packet(this.tag, msg);
        }

        public bool send_exit_listen_packet()
        {
            NSPropertyList msg = create_plist_message("ExitListen");
            return send_plist_packet(this.tag, msg);
        }

        public bool send_read_buid_packet()
        {
            NSPropertyList msg = create_plist_message("ReadBUID");
            return send_plist_packet(this.tag, msg);
        }

        /// <summary>
        /// A null data sends no PairRecordData key, as read and delete requests need.
        /// </summary>
        public bool send_pair_record_packet(int tag, string msgtype, string pair_record_id, byte[] data)
        {
            var full_query = create_plist_message(msgtype);
            var payload = full_query.ContentDict;

            payload["PairRecordID"] = pair_record_id;
            if (data != null)
                payload["PairRecordData"] = data;

            return send_plist_packet(tag, full_query);
        }

        /// <summary>
        /// These read, save and delete helpers each connect and close on their own. They return
        /// false when the daemon is unreachable, the send fails or the reply is not OK.
        /// </summary>
        public bool usbmuxd_read_buid(out string buid)
        {
            bool ret = false;
            buid = string.Empty;
            if (Connect())
            {
                NSPropertyList plist;

                if (!send_read_buid_packet())
                {
                    Loger.WriteLine("Error sending ReadBUID message!", LogLevel.ERROR);
                }
                else
                {
                    usbmuxd_result res;
                    ret = usbmuxd_get_result(out res, out plist) && (res == usbmuxd_result.OK);
                    if (ret)
                        buid = plist.ContentDict.TryGetValue("BUID", string.Empty);
                }

                Close();
            }

            return ret;
        }

        public bool usbmuxd_read_pair_record(string record_id, out byte[] record_data)
        {
            bool ret = false;
            record_data = null;

            if (Connect())
            {
                NSPropertyList plist;

                if (!send_pair_record_packet(tag, "ReadPairRecord", record_id, null))
                {
                    Loger.WriteLine("Error sending ReadPairRecord message!", LogLevel.ERROR);
                }
                else
                {
                    usbmuxd_result res;
                    ret = usbmuxd_get_result(out res, out plist) && (res == usbmuxd_result.OK);
                    if (ret)
                        record_data = plist.ContentDict.TryGetValue<byte[]>("PairRecordData", null);

                }

                Close();
            }

            return ret;
        }

        public bool usbmuxd_save_pair_record(string record_id, byte[] record_data)
        {
            bool ret = false;

            if (Connect())
            {
                NSPropertyList data;

                if (!send_pair_record_packet(tag, "SavePairRecord", record_id, record_data))
                {
                    Loger.WriteLine("Error sending SavePairRecord message!", LogLevel.ERROR);
                }
                else
                {
                    usbmuxd_result res;
                    ret = usbmuxd_get_result(out res, out data) && (res == usbmuxd_result.OK);
                }

                Close();
            }

            return ret;
        }

        public bool usbmuxd_delete_pair_record(string record_id)
        {
            bool ret = false;

            if (Connect())
            {
                if (!send_pair_record_packet(tag, "DeletePairRecord", record_id, null))
                {
                    Loger.WriteLine("Error sending DeletePairRecord message!", LogLevel.ERROR);
                }
                else
                {
                    usbmuxd_result res; NSPropertyList data;
                    ret = usbmuxd_get_result(out res, out data) && (res == usbmuxd_result.OK);
                    if (!ret)
                        Loger.WriteLine("Error: deleting pair record failed", LogLevel.ERROR);
                }

                Close();
            }

            return ret;
        }

        /// <summary>
        /// Every plist request carries the same client identification; only MessageType varies.
        /// macOS before Lion gets the older version string.
        /// </summary>
        private static NSPropertyList create_plist_message(string message_type)
        {
            NSDictionary dict = new NSDictionary();
            NSPropertyList ret = new NSPropertyList(dict);

            string clientVersion;
            if (OSUtils.IsMacOSX && !(OSUtils.IsLionOrUp))
                clientVersion = "usbmuxd-344.1";
            else
                clientVersion = "usbmuxd-364";

            dict["ClientVersionString"] = clientVersion;
            dict["MessageType"] = message_type;
            dict["BundleID"] = "com.apple.itunes";
            dict["ProgName"] = "iTunes";
            dict["kLibUSBMuxVersion"] = 3;

            return ret;
        }

        /// <summary>
        /// Protocol 1 sends a plist Listen. Protocol 0 sends a bare binary LISTEN header.
        /// </summary>
        public bool send_listen_packet()
        {
            bool res = false;

            if (ProtocolVersion == 1)
            {
                // send Listen command
                var command = create_plist_message("Listen");
                command.ContentDict["ConnType"] = 1;
                res = send_plist_packet(this.tag, command);
            }
            else
            {
                res = send_packet(usbmuxd_msgtype.LISTEN, this.tag, IntPtr.Zero, 0);
            }

            return res;
        }

        #endregion Methods - public methods

        #endregion Methods

        #region Nested Classes
        #endregion Nested Classes
    }
}
