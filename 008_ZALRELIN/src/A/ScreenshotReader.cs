/*
 * Captures a device screen through the ADB server port and manages the host-side transport to an
 * app on the device. ScreenshotReader opens a socket to port 5037 and selects the device by
 * serial. It sends one command, checks a status word, reads a header version and then the header
 * fields, acknowledges, and streams pixel bytes straight into a locked Bitmap, reordering 32-bit
 * pixels into Bitmap byte order. ServerConnection owns an HM connection, a PE transport and a list
 * of MM connections. Start picks a port and brings the transport up, Z and AB tear it down, and
 * Dispose or the finalizer release forwarded ports through AC.Z when transport.I is set.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Net.Sockets;
using System.Text;
using ZALRELIN.Device.Android.Protocols.Packets;

namespace A
{
    #region private classes

    /// <summary>
    /// Contains method for take screenshot devices.
    /// </summary>
    internal class ScreenshotReader
    {
        #region private constants

        /// <summary>
        /// Port number used for taking screenshots.
        /// </summary>
        private const int AdbPort = 5037;
        
        /// <summary>
        /// Socket send and receive timeout in milliseconds.
        /// </summary>
        private int timeout;

        #endregion private constants

        #region properties

        /// <summary>
        /// Contains device serial number.
        /// </summary>
        public string SerialNumber { get; private set; }

        #endregion properties

        #region constructors

        /// <summary>
        /// Initializes a new instance of <see cref="ScreenshotReader"/> class.
        /// </summary>
        internal ScreenshotReader(string serialNumber)
        {
            // The serial is kept for every capture; the 5000 ms timeout is applied to both sending
            // and receiving on each socket OpenSocket creates.
            SerialNumber = serialNumber;
            timeout = 5000;
        }

        #endregion constructors

        #region public methods

        /// <summary>
        /// Get devive image.
        /// </summary>
        public Bitmap I()
        {
            // A failed connect to the server throws out of this call; protocol failures return
            // null instead.
            var bitmap = CaptureFrame(SerialNumber);
            return bitmap;
        }

        /// <summary>
        /// Get devive image.
        /// </summary>
        private unsafe Bitmap CaptureFrame(string serialNumber)
        {
            Bitmap bitmap = null;
            Socket socket = OpenSocket(serialNumber);
            // Runs at most once: each failed step breaks out to the shared socket shutdown at the
            // end, and the last statement of the body is a break.
            while (socket != null)
            {
                byte[] sendCommand = BuildCommand(UN.I(7681));
                bool ok = Send(socket, sendCommand);
                if (ok == false)
                {
                    break;
                }

                ok = ReadOkay(socket);
                if (ok == false)
                {
                    break;
                }

                byte[] sizeBuffer = KS.I(4);
                ok = Receive(socket, sizeBuffer);
                if (ok == false)
                {
                    break;
                }

                FramebufferHeader header = new FramebufferHeader();

                // The first header word is the protocol version. GetItemCount maps 1 to 12 fields
                // and 16 to 3 fields, so 48 or 12 more bytes are read. Any other version gives
                // zero fields, and Read then fails.
                int availableSize = BitConverter.ToInt32(sizeBuffer, 0);
                int itemCount = header.GetItemCount(availableSize);
                byte[] headerBuffer = KS.I(itemCount * 4);
                ok = Receive(socket, headerBuffer);
                if (ok == false)
                {
                    break;
                }
                ok = header.Read(availableSize, headerBuffer);
                if (ok == false)
                {
                    break;
                }

                byte[] okDataBuffer = KS.I(1);
                // okDataBuffer is sent after the header is parsed and before any pixel bytes are
                // read.
                ok = Send(socket, okDataBuffer);
                if (ok == false)
                {
                    break;
                }

                PixelFormat pixelFormat = PixelFormat.Format32bppArgb;
                // Version 16, or version 1 reporting 16 bits per pixel, is copied raw as RGB565;
                // every other header is treated as 32-bit and reordered.
                if (header.Version == 16 || (header.Version == 1 && header.BitsPerPixel == 16))
                {
                    pixelFormat = PixelFormat.Format16bppRgb565;
                }

                if (pixelFormat == PixelFormat.Format32bppArgb)
                {
                    // Only four-byte pixels pass. A 24 bpp header gives 3 and stops with no
                    // bitmap. Each channel's byte index must fall inside the pixel, so with 4
                    // bytes a red offset of 24 gives index 3 and passes, while 32 gives index 4
                    // and fails.
                    int pixelBytes = header.BitsPerPixel >> 3;
                    if (pixelBytes < 4
                        || !IsChannelIndex(header.RedOffset, pixelBytes)
                        || !IsChannelIndex(header.GreenOffset, pixelBytes)
                        || !IsChannelIndex(header.BlueOffset, pixelBytes)
                        || (header.AlphaLength != 0 && !IsChannelIndex(header.AlphaOffset, pixelBytes)))
                    {
                        break;
                    }
                }

                bitmap = new Bitmap(header.Width, header.Height, pixelFormat);
                BitmapData bitmapData = bitmap.LockBits(new Rectangle(0, 0,
                                                        header.Width, header.Height),
                                                        ImageLockMode.WriteOnly,
                                                        bitmap.PixelFormat);
                byte[] buffer = KS.I(8192);
                int bytesTotal = header.Size;
                // The byte count from the header must fit the locked memory. At 1080x1920 in 32
                // bpp, the stride is 4320 and the limit is 4320*1920 = 8,294,400 bytes. A larger
                // or negative size discards the bitmap.
                if (bitmapData.Stride <= 0 || bytesTotal < 0 || bytesTotal > (long)bitmapData.Stride * header.Height)
                {
                    bitmap.UnlockBits(bitmapData);
                    bitmap.Dispose();
                    bitmap = null;
                    break;
                }

                int bytesReceived = 0;
                // The stream wraps the locked pixel memory with capacity bytesTotal, so received
                // bytes are written to it in order without stride handling.
                UnmanagedMemoryStream pointerStream = new UnmanagedMemoryStream((byte*)bitmapData.Scan0.ToPointer(), bytesTotal, bytesTotal, FileAccess.ReadWrite);
                int bytesPerPixel = header.BitsPerPixel >> 3;
                // Header offsets are in bits, so dividing by 8 gives the byte within a pixel: a
                // blue offset of 16 reads byte 2.
                int indexR = header.RedOffset / 8;
                int indexG = header.GreenOffset / 8;
                int indexB = header.BlueOffset / 8;
                int indexA = header.AlphaOffset / 8;
                int carry = 0;
                while (bytesReceived < bytesTotal)
                {
                    // New data lands after any carried bytes, and bytesReceived counts only new
                    // bytes, so carried bytes are not counted twice toward bytesTotal.
                    int a = socket.Receive(buffer, carry, (int)FU.I(buffer) - carry, SocketFlags.None);
                    bytesReceived += a;

                    if (a > 0)
                    {
                        a += carry;
                        int whole = a;
                        if (pixelFormat == PixelFormat.Format32bppArgb)
                        {
                            byte r, g, b, alpha;
                            // Only whole pixels are converted. With no carry and 8190 bytes read
                            // at 4 bytes per pixel, whole is 8188 and the last 2 bytes are
                            // carried.
                            whole = a - a % bytesPerPixel;
                            for (int i = 0; i < whole && i + bytesPerPixel <= buffer.Length; i += bytesPerPixel)
                            {
                                r = buffer[i + indexR];
                                g = buffer[i + indexG];
                                b = buffer[i + indexB];
                                // When the alpha byte overlaps a colour channel it carries no
                                // separate alpha, so the pixel is opaque. A zero alpha is also
                                // raised to 255, so no pixel comes out fully transparent.
                                if (indexA == indexR || indexA == indexG || indexA == indexB)
                                {
                                    alpha = 255;
                                }
                                else
                                {
                                    alpha = header.AlphaLength != 0 ? buffer[i + indexA] : (byte)255;
                                    if (alpha == 0)
                                    {
                                        alpha = 255;
                                    }
                                }

                                // All channels of this pixel are read before being overwritten in
                                // place. The order blue, green, red, alpha matches the memory
                                // layout of Format32bppArgb on little-endian hardware.
                                buffer[i] = b;
                                buffer[i + 1] = g;
                                buffer[i + 2] = r;
                                buffer[i + 3] = alpha;
                            }
                        }

                        pointerStream.Write(buffer, 0, whole);
                        // Leftover bytes of an incomplete pixel move to the front of the buffer so
                        // the next receive completes them. For RGB565, whole equals a and nothing
                        // is carried.
                        carry = a - whole;
                        Buffer.BlockCopy(buffer, whole, buffer, 0, carry);
                    }
                    else
                    {
                        // A zero-byte receive ends the copy; the bitmap is still unlocked and
                        // returned with whatever was written.
                        break;
                    }
                }

                bitmap.UnlockBits(bitmapData);
                break;
            }

            if (socket != null)
            {
                socket.Shutdown(SocketShutdown.Both);
                socket.Close();
            }

            return bitmap;
        }

        #endregion public methods

        #region private methods

        /// <summary>
        /// Checks that a color offset lies within one pixel.
        /// </summary>
        private static bool IsChannelIndex(int offset, int bytesPerPixel)
        {
            // Offsets are bit positions. Negative offsets or ones whose byte index reaches
            // bytesPerPixel are rejected before any pixel buffer is indexed.
            int index = offset / 8;
            return offset >= 0 && index < bytesPerPixel;
        }

        /// <summary>
        /// Send device command.
        /// </summary>
        private bool SelectDevice(Socket socket, string serialNumber)
        {
            // An empty serial sends nothing and returns false; otherwise the device is selected
            // only if the server answers with the okay status.
            if (!string.IsNullOrEmpty(serialNumber))
            {
                string command = new StringBuilder().Append(UN.I(7706)).Append(serialNumber).ToString();
                byte[] sendCommand = BuildCommand(command);
                bool ok = Send(socket, sendCommand);
                if (ok)
                {
                    return ReadOkay(socket);
                }
            }

            return false;
        }

        /// <summary>
        /// Try open connection.
        /// </summary>
        private Socket OpenSocket(string serialNumber)
        {
            // The large receive buffer, NoDelay and both timeouts are set before connecting. The
            // result of SelectDevice is not checked here, so a failed selection shows up later as
            // a failed status read.
            Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            socket.ReceiveBufferSize = 524288;
            socket.NoDelay = true;
            socket.SendTimeout = timeout;
            socket.ReceiveTimeout = timeout;
            try
            {
                socket.Connect(UN.I(7737), AdbPort);
                bool ok = SelectDevice(socket, serialNumber);
            }
            catch
            {
                throw;
            }

            return socket;
        }

        /// <summary>
        /// Perfom converting command to protocol command.
        /// </summary>
        private byte[] BuildCommand(string command)
        {
            // The command length is measured in UTF-8 bytes, not characters, and formatted
            // together with the command into the UN.I(7756) pattern before encoding.
            int l = (int)FU.I(Encoding.UTF8.GetBytes(command));
            string sendCommand = string.Format(UN.I(7756), l, command);
            return Encoding.UTF8.GetBytes(sendCommand);
        }
        #endregion private methods

        #region basic functions

        /// <summary>
        /// Read ok response for connection.
        /// </summary>
        private bool ReadOkay(Socket socket)
        {
            // Reads the status word and accepts it only when OO.I matches it against UN.I(7775); a
            // failed read returns false without comparing.
            byte[] okStatus = KS.I(4);
            bool ok = Receive(socket, okStatus);
            if (ok)
            {
                string status = Encoding.ASCII.GetString(okStatus);
                ok = OO.I(status, UN.I(7775));
            }

            return ok;
        }

        /// <summary>
        /// Receive data from socket.
        /// </summary>
        private bool Receive(Socket socket, byte[] buffer)
        {
            return Receive(socket, buffer, -1);
        }

        /// <summary>
        /// Receive data from socket.
        /// </summary>
        private bool Receive(Socket socket, byte[] buffer, int count)
        {
            int i = 0;
            // A count of -1 means the size given by FU.I(buffer). The loop keeps reading until
            // that many bytes arrive. A zero-byte read stops early but still returns true; only an
            // exception, such as a receive timeout, returns false.
            int available = count != -1 ? count : (int)FU.I(buffer);
            while (i < available)
            {
                try
                {
                    int a = socket.Receive(buffer, i, available - i, SocketFlags.None);
                    if (a <= 0)
                    {
                        break;
                    }

                    i += a;
                }
                catch
                {
                    return false;
                }
            }

            return true;
        }
        
        /// <summary>
        /// Send data to socket.
        /// </summary>
        private bool Send(Socket socket, byte[] buffer)
        {
            return Send(socket, buffer, -1);
        }

        /// <summary>
        /// Send data to socket.
        /// </summary>
        private bool Send(Socket socket, byte[] buffer, int count)
        {
            int i = 0;
            // Mirrors Receive: partial sends are continued from the last sent index, and only an
            // exception returns false.
            int a = count != -1 ? count : (int)FU.I(buffer);
            while (i < a)
            {
                try
                {
                    int aa = socket.Send(buffer, i, a - i, SocketFlags.None);
                    if (aa <= 0)
                    {
                        break;
                    }

                    i += aa;
                }
                catch
                {
                    return false;
                }
            }

            return true;
        }

        #endregion basic functions


        #region private classes
        /// <summary>
        /// Provides interface for taking screen shots from device.
        /// </summary>
        private class FramebufferHeader
        {
            #region constructors

            /// <summary>
            /// Create new instance of <see cref="FramebufferHeader"/> class.
            /// </summary>
            public FramebufferHeader() { }

            #endregion constructors

            #region methods

            /// <summary>
            /// Get header item count depends on version.
            /// </summary>
            internal int GetItemCount(int version)
            {
                // The argument is the header version word, not a byte size. The count is the
                // number of 4-byte fields that follow it.
                switch (version)
                {
                    case 16: { return 3; }
                    case 1: { return 12; }
                }
                return 0;
            }

            /// <summary>
            /// Get header data.
            /// </summary>
            internal bool Read(int version, byte[] data)
            {
                Version = version;
                int index = 0;

                // Version 16 carries only size, width and height, so the RGB565 layout is fixed
                // here: red at bit 11 with 5 bits, green at 5 with 6 bits, blue at 0 with 5 bits,
                // no alpha.
                if (Version == 16)
                {
                    BitsPerPixel = 16;
                    Size = BitConverter.ToInt32(data, index);
                    Width = BitConverter.ToInt32(data, index += 4);
                    Height = BitConverter.ToInt32(data, index += 4);
                    RedOffset = 11;
                    RedLength = 5;
                    GreenOffset = 5;
                    GreenLength = 6;
                    BlueOffset = 0;
                    BlueLength = 5;
                    AlphaOffset = 0;
                    AlphaLength = 0;
                }
                else if (Version == 1)
                {
                    // Version 1 fields arrive in this order, with blue before green: bpp, size,
                    // width, height, red, blue, green and alpha offset/length pairs.
                    BitsPerPixel = BitConverter.ToInt32(data, index);
                    Size = BitConverter.ToInt32(data, index += 4);
                    Width = BitConverter.ToInt32(data, index += 4);
                    Height = BitConverter.ToInt32(data, index += 4);
                    RedOffset = BitConverter.ToInt32(data, index += 4);
                    RedLength = BitConverter.ToInt32(data, index += 4);
                    BlueOffset = BitConverter.ToInt32(data, index += 4);
                    BlueLength = BitConverter.ToInt32(data, index += 4);
                    GreenOffset = BitConverter.ToInt32(data, index += 4);
                    GreenLength = BitConverter.ToInt32(data, index += 4);
                    AlphaOffset = BitConverter.ToInt32(data, index += 4);
                    AlphaLength = BitConverter.ToInt32(data, index += 4);
                }
                else
                {
                    return false;
                }

                return true;
            }

            #endregion methods

            #region protocol fields

            /// <summary>
            /// Contains version of protocol used to request data from device.
            /// </summary>
            internal int Version;

            /// <summary>
            /// Color depth.
            /// </summary>
            internal int BitsPerPixel;

            /// <summary>
            /// Size of all bytes.
            /// </summary>
            internal int Size;

            /// <summary>
            /// Image width.
            /// </summary>
            internal int Width;

            /// <summary>
            /// Image height.
            /// </summary>
            internal int Height;

            /// <summary>
            /// Color offset of Red.
            /// </summary>
            internal int RedOffset;

            /// <summary>
            /// Data length of Red.
            /// </summary>
            internal int RedLength;

            /// <summary>
            /// Color offset of Blue.
            /// </summary>
            internal int BlueOffset;

            /// <summary>
            /// Data length of Blue.
            /// </summary>
            private int BlueLength;

            /// <summary>
            /// Color offset of Green.
            /// </summary>
            internal int GreenOffset;

            /// <summary>
            /// Data length of Green.
            /// </summary>
            private int GreenLength;

            /// <summary>
            ///  Color offset of Alpha.
            /// </summary>
            internal int AlphaOffset;

            /// <summary>
            /// Data length of Alpha.
            /// </summary>
            internal int AlphaLength;

            #endregion protocol fields
        }

        #endregion private classes
    }
    #endregion private classes

    #region Public API

    /// <summary>
    /// Tracks the forwarded ports and connections of one host-to-device transport, and releases
    /// them when disposed or finalized.
    /// </summary>
    internal class ServerConnection : IDisposable
    {
        #region private fields

        /// <summary>
        /// Contains transport reference.
        /// </summary>
        private PE transport;

        /// <summary>
        /// Contains <see cref="HM"/> object reference.
        /// </summary>
        private HM connection;

        /// <summary>
        /// Contains port number for transport.
        /// </summary>
        private int port;

        /// <summary>
        /// Passed to transport.Z each time Start sets up the transport.
        /// </summary>
        private int forwardDelay;

        /// <summary>
        /// Contains port number for mechanism sync.
        /// </summary>
        private int syncLocalPort;

        /// <summary>
        /// Contains path application on device.
        /// </summary>
        private string appPath;

        /// <summary>
        /// Device-side sync port. BindSyncPort takes the bind response's port, or the requested
        /// port if none came back; zero means unbound.
        /// </summary>
        private int syncRemotePort;

        /// <summary>
        /// Holds the MM connections that AB closes and that I(MM) removes.
        /// </summary>
        private List<MM> connections;

        /// <summary>
        /// Device-side data port; zero means unbound. Dispose uses it to decide whether
        /// dataLocalPort must be released.
        /// </summary>
        private int dataRemotePort;

        private int dataLocalPort;

        /// <summary>
        /// Passed unchanged into every OL bind and release request.
        /// </summary>
        internal bool nl;

        #endregion private fields

        #region trace

        private static WL firstTrace;

        private static WL secondTrace;

        private static WL thirdTrace;

        #endregion trace

        #region methods

        /// <summary>
        /// The finalizer does not touch managed connections; it only releases forwarded ports when
        /// transport.I is set.
        /// </summary>
        ~ServerConnection()
        {
            I(false);
        }

        public void Dispose()
        {
            I(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Disposing closes all MM connections and disposes the HM connection first. Port release
        /// through AC.Z follows in both paths. Disposed-object and IO errors are ignored; other
        /// errors go to Trace.
        /// </summary>
        protected void I(bool disposing)
        {
            if (disposing)
            {
                AB();
                connection.Dispose();
            }

            if (transport.I)
            {
                try
                {
                    if (port != 0)
                    {
                        bool v = AC.Z((WMK)null, port, appPath);
                    }

                    if (syncLocalPort != 0)
                    {
                        AC.Z((WMK)null, syncLocalPort, appPath);
                    }

                    if (dataRemotePort != 0)
                    {
                        bool v = AC.Z((WMK)null, dataLocalPort, appPath);
                    }
                }
                catch (ObjectDisposedException) { }
                catch (IOException) { }
                catch (Exception ex)
                {
                    Trace.WriteLine(SO.I(UN.I(7784), ex.Message));
                }
            }
        }

        /// <summary>
        /// Internal start.
        /// </summary>
        private bool Start(WMK device, string host, YYD transportType, string path)
        {
            // ok starts true, so when both checks already hold, Start returns true without doing
            // anything.
            bool ok = true;

            if (!((XL)Connection).FB || !connection.HB)
            {
                appPath = path;
                // The port is chosen only once, while it is still zero: LN.qh.I when transport.I
                // is false and LRC.Z.Z.HB is true, else ON.rf. transport.Z may then change it
                // through ref.
                if (port == 0)
                {
                    if (!transport.I && LRC.Z.Z.HB)
                    {
                        port = LN.qh.I;
                    }
                    else
                    {
                        port = ON.rf;
                    }
                }

                bool pack = transport.Z(device, ref port, forwardDelay);
                ok = pack;
                if (pack)
                {
                    Connection.me = path;
                    ((XL)Connection).FB(host, port);
                    bool okSend = Connection.FB(transportType, 0);
                    // The result of connection.FB(20000) decides success, and the earlier okSend
                    // is not used. On failure Connection.HB is called below.
                    ok = connection.FB(20000);
                }
            }

            if (!ok)
            {
                Connection.HB();
            }

            return ok;
        }

        public void I()
        {
            connection.FB();
        }

        /// <summary>
        /// Starts device transport.
        /// </summary>
        public bool I(WMK device, string host)
        {
            return Start(device, host, YYD.Wifi, SP.I);
        }

        /// <summary>
        /// Starts device transport.
        /// </summary>
        public bool Z(WMK device, string path)
        {
            // USB starts connect to the same host string ScreenshotReader uses, with the caller's
            // path; the Wi-Fi overload above uses SP.I as the path.
            return Start(device, UN.I(7737), YYD.Usb, path);
        }

        /// <summary>
        /// Stops device transport.
        /// </summary>
        public void Z()
        {
            // MM connections are closed before the HM connection is stopped. GB or HB is chosen by
            // the XL.FB flag.
            AB();

            if (((XL)connection).FB)
            {
                connection.GB();
            }
            else
            {
                connection.HB();
            }
        }

        /// <summary>
        /// Closes all connections.
        /// </summary>
        public void AB()
        {
            MM connect;
            // The loop walks a snapshot array, so changes to the list while sr runs do not disturb
            // it; the list is emptied afterwards.
            MM[] connects = connections.ToArray();
            for (int i = 0; i < (int)HV.I(connects); i++)
            {
                connect = connects[i];
                connect.sr();
            }

            connections.Clear();
        }

        /// <summary>
        /// Removes connection.
        /// </summary>
        public void I(MM item)
        {
            // Only drops the item from the list; it does not close it.
            connections.Remove(item);
        }

        /// <summary>
        /// Get instance of <see cref="HM"/> type.
        /// </summary>
        public HM Connection
        {
            get { return connection; }
        }

        /// <summary>
        /// Gets port number of transport.
        /// </summary>
        public int Port
        {
            get { return port; }
        }

        private bool BindDataPort(HM target, int localPort, int remotePort)
        {
            // Runs only when the requested remote port differs from the current one. Clearing it
            // to zero first lets OnDataPortBound's answer be detected. If the device answers 7005
            // to a request for 7000, 7005 is kept; with no port in the answer, 7000 is kept.
            if (dataRemotePort != remotePort)
            {
                dataRemotePort = 0;
                JM sync = OL.Z(target, remotePort, nl, OnDataPortBound);
                if (((MMK)sync).FE(30000))
                {
                    if (dataRemotePort == 0)
                    {
                        dataRemotePort = remotePort;
                    }

                    if (transport.I)
                    {
                        // With transport.I set, AC.I maps the local port to the remote one and may
                        // change localPort through ref; the possibly updated value is recorded as
                        // dataLocalPort.
                        bool v = AC.I((WMK)null, ref localPort, dataRemotePort, appPath);
                    }

                    dataLocalPort = localPort;
                }
            }

            return dataRemotePort != 0;
        }

        private bool BindSyncPort(HM target, int localPort, int remotePort)
        {
            if (syncRemotePort != remotePort)
            {
                // A different sync port was already bound, so it is released before the new
                // request.
                if (syncRemotePort != 0)
                {
                    ReleaseSyncPort(target);
                }

                syncRemotePort = 0;
                JM sync = OL.I(target, remotePort, nl, OnSyncPortBound);
                if (((MMK)sync).FE(30000))
                {
                    if (syncRemotePort == 0)
                    {
                        syncRemotePort = remotePort;
                    }

                    if (transport.I)
                    {
                        bool v = AC.I((WMK)null, ref localPort, syncRemotePort, appPath);
                        syncLocalPort = localPort;
                    }
                    else
                    {
                        // Without transport.I no mapping is made and the local sync port equals
                        // the remote one.
                        syncLocalPort = syncRemotePort;
                    }
                }
            }

            return syncRemotePort != 0;
        }

        private void OnSyncPortBound(object sender, IQResponseEventArgs e)
        {
            if (e.State == IQResponseType.response)
            {
                BindPortResponse packet = e.GetResponse<BindPortResponse>();
                int boundPort = packet.port;
                // A zero port in the response is ignored, so the bind method keeps the requested
                // port instead.
                if (boundPort != 0)
                {
                    syncRemotePort = boundPort;
                }
            }
        }

        private void OnDataPortBound(object sender, IQResponseEventArgs e)
        {
            if (e.State == IQResponseType.response)
            {
                BindPortResponse packet = e.GetResponse<BindPortResponse>();
                int boundPort = packet.port;
                if (boundPort != 0)
                {
                    dataRemotePort = boundPort;
                }
            }
        }

        private bool ReleaseSyncPort(HM target)
        {
            bool ok = false;
            // Sends the release only when a port is bound and target.HB is true, and then returns
            // true. syncRemotePort is zeroed in every case, so a failed release still leaves the
            // port marked unbound.
            if (syncRemotePort != 0)
            {
                if (target.HB)
                {
                    MMK sunce = OL.AB(target, syncRemotePort, nl, ES.I);
                    // If sunce.FE(20000) is false, sunce.AB is called before the local mapping is
                    // removed.
                    if (!sunce.FE(20000))
                    {
                        sunce.AB();
                    }

                    if (transport.I)
                    {
                        bool v = AC.Z((WMK)null, syncLocalPort, appPath);
                    }

                    syncRemotePort = 0;
                    ok = true;
                }
            }

            syncRemotePort = 0;

            return ok;
        }

        private void OnPortNotified(object sender, int value)
        {
            // The notified port is passed to AC.I only when transport.I is set.
            if (transport.I)
            {
                AC.I((WMK)null, value, appPath);
            }
        }

        private void OnConnected(object sender, EventArgs e)
        {
            RI.I(UN.I(7819));
        }

        private void OnDisconnected(object sender, EventArgs e)
        {
            RI.I(UN.I(7872));
        }

        private void OnSyncClosed(object sender, EventArgs e)
        {
            // A closed sync channel releases the sync port through the owned connection.
            bool v = ReleaseSyncPort(connection);
        }

        #endregion methods

        #region properties

        /// <summary>
        /// Get type of transport.
        /// </summary>
        public YYD TransportType
        {
            // Reads GD after casting the transport to RYD, so the transport object must also be an
            // RYD.
            get { return ((RYD)transport).GD; }
        }

        #endregion properties
    }

    #endregion Public API
}
