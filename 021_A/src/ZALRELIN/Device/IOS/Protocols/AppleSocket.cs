/*
 * Carries length-prefixed packets over a stream socket to a device service, with optional TLS on
 * top. Connect, or the handle constructor, creates the socket and a NetworkStream over it.
 * StartSSL wraps that stream in an SslStream, and from then on the Stream property returns the SSL
 * stream, so every read and write goes through it. Each packet is a 4-byte length, in the byte
 * order set by IsLittleEndian, followed by exactly that many payload bytes, and property lists are
 * serialized into and parsed from that payload. Socket errors that mean the connection is gone
 * close everything and surface as -1 or false, while other errors are logged and rethrown as
 * MobileIOException.
 */
using System;
using System.Linq;
using System.Text;
using System.Net.Sockets;
using System.Net.Security;
using System.IO;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using ZALRELIN.Common;
using ZALRELIN.Serialization;
using System.Runtime.InteropServices;
using Org.BouncyCastle.Security;

namespace ZALRELIN.Device.IOS.Protocols
{
    public partial class AppleSocket : IDisposable
    {
        /// <summary>
        /// Largest amount asked of a single Read in FixSizeReceive, so a 100000-byte request is
        /// read in pieces of at most 65536 bytes.
        /// </summary>
        public const int SOCKET_SEND_RECV_SIZE = 65536;
        /// <summary>
        /// Largest count FixSizeReceive accepts and the bound on a packet length in ReceivePacket;
        /// 268435456 is 256 × 1024 × 1024.
        /// </summary>
        public const int SOCKET_SEND_RECV_MAX_SIZE = 268435456;//256MB

        /// <summary>
        /// When set, SendPacket and ReceivePacket for property lists log the list text, cut to 1024
        /// characters, at DEBUG level.
        /// </summary>
        bool writelog;
        /// <summary>
        /// Used only to label log lines and exception messages.
        /// </summary>
        string name;

        //Socket
        System.Net.EndPoint address;
        Socket socket;
        /// <summary>
        /// The plain NetworkStream. The SSL stream is built with leaveInnerStreamOpen, so this
        /// stream has to be closed separately.
        /// </summary>
        System.IO.Stream stream;
        /// <summary>
        /// Non-null only from a successful StartSSL until StopSSL or Close. While it is set, Stream
        /// returns it instead of the plain stream.
        /// </summary>
        System.IO.Stream sslStream;
        /// <summary>
        /// Selects the byte order of the 4-byte length prefix. The default false means big-endian.
        /// </summary>
        bool isLittleEndian;

        /// <summary>
        /// Stores the peer only. No socket exists until Connect is called.
        /// </summary>
        public AppleSocket(EndPoint address)
        {
            this.address = address;
        }

        /// <summary>
        /// Wraps an existing native socket handle. Because address stays null, Connect only reports
        /// whether the stream exists, and StartSSL authenticates with an empty target host.
        /// </summary>
        public AppleSocket(IntPtr socketHandle, bool owned)
        {

            //Socket handle is owned by the underlying socket instance
            socket = SocketHelper.SocketFromHandle(socketHandle, AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.IP, true);
            stream = new NetworkStream(socket);
        }

        /// <summary>
        /// Dispose(false) does nothing, so the streams and the socket are closed only by an
        /// explicit Dispose or Close.
        /// </summary>
        ~AppleSocket()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Close does not clear the socket field, so it is nulled here to make Connected report
            // false and Handle report zero after disposal.
            if (disposing)
            {
                Close();
                socket = null;
            }
        }

        /// <summary>
        /// Tears down from the outside in: SSL stream first, then the NetworkStream, then the
        /// socket. Each field is cleared before its object is closed, so a repeated call finds null
        /// and skips it.
        /// </summary>
        public void Close()
        {
            var sslStream = this.sslStream;
            if (sslStream != null)
            {
                this.sslStream = null;

                sslStream.Close();
            }

            var stream = this.stream;
            if (stream != null)
            {
                this.stream = null;
                stream.Close();
            }

            var socket = this.socket;
            if (socket != null)
            {
                // Exceptions from closing the socket are swallowed, because Close is also reached
                // from the error paths of FixSizeSend and FixSizeReceive on an already broken
                // connection.
                try
                {
                    socket.Close();
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Returns whether a stream exists afterwards. A refused connection returns false instead
        /// of throwing, and other socket errors propagate. For example, when the service is not
        /// listening, the earlier Close has cleared stream, so the result is false.
        /// </summary>
        public bool Connect()
        {
            bool b = false;
            if (address != null)
            {
                // Dropping any previous SSL layer and stream first means a reconnect always starts
                // as plain TCP.
                Close();

                try
                {
                    //The socket needed to connect
                    socket = new Socket(address.AddressFamily, SocketType.Stream, ProtocolType.IP);

                    //Connect to the peer address 
                    socket.Connect(address);

                    stream = new NetworkStream(socket);
                }
                catch (SocketException ex)
                {
                    // Only refusal is treated as an ordinary failure; every other socket error is
                    // rethrown to the caller.
                    if (ex.SocketErrorCode != SocketError.ConnectionRefused)
                    {
                        throw;
                    }
                }
            }

            // With a null address no connection is attempted, so the result reflects whatever
            // stream the handle constructor created.
            b = (stream != null);
            return b;
        }

        /// <summary>
        /// Returns true after a successful client handshake using the pair record's certificates.
        /// Returns false when SSL is already active or pairRecord is null. A failed handshake
        /// rethrows its exception and leaves the connection on the plain stream.
        /// </summary>
        public bool StartSSL(PairRecordData pairRecord)
        {
            if (sslStream == null)
            {
                //SSL connection need auth
                try
                {
                    bool b = false;
                    if (pairRecord != null)
                    {
                        if (!b)
                        {
                            // The first certificate serves as the root for validating the peer,
                            // and the whole collection is offered as client certificates, from
                            // which OnCertificateSelection picks the first.
                            var cc  = pairRecord.Certificates;

                            // Leaving the inner stream open lets StopSSL remove the TLS layer and
                            // keep using the plain NetworkStream.
                            SslStream sslStream = new SslStream(stream,
                                //Leave the inner stream open
                                true, (sender, certificate, chain, errors) => OnCertificateValidation(certificate, cc[0]), OnCertificateSelection);

                            // The target host is the endpoint text, or empty for handle-based
                            // sockets. The final false turns off certificate revocation checking.
                            sslStream.AuthenticateAsClient(address != null ? address.ToString() : String.Empty, cc, System.Security.Authentication.SslProtocols.Tls | System.Security.Authentication.SslProtocols.Ssl3, false);
                            //Important: client and server use the same ssl protocol

                            //Change the current stream
                            this.sslStream = sslStream;

                            b = true;
                        }

                        Loger.WriteLine("Start SSL OK", LogLevel.DEBUG);

                        return b;
                    }

                }
                catch (Exception)
                {
                    StopSSL();
                    throw;

                }
            }

            return false;
        }

        /// <summary>
        /// Closes only the TLS layer. Later I/O through Stream continues on the plain
        /// NetworkStream, which stays open.
        /// </summary>
        public void StopSSL()
        {
            var sslStream = this.sslStream;
            if (sslStream != null)
            {
                this.sslStream = null;

                sslStream.Close();
            }
        }

        //The phone's certificate must be signed with the pairing record's root key
        private bool OnCertificateValidation(X509Certificate certificate, X509Certificate root)
        {
            // The policy errors and chain are ignored. The peer certificate is accepted only when
            // its signature verifies against the root certificate's public key, and any exception
            // from conversion or verification counts as rejection.
            try
            {
                DotNetUtilities.FromX509Certificate(certificate).Verify(DotNetUtilities.FromX509Certificate(root).GetPublicKey());
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        //WARN: Not comfirm validate
        private X509Certificate OnCertificateSelection(object sender, string targetHost, X509CertificateCollection localCertificates, X509Certificate remoteCertificate, string[] acceptableIssuers)
        {
            // Offers the first of the pair record's certificates. A null return means no client
            // certificate is presented.
            if (localCertificates.Count > 0)
            {
                return localCertificates[0];
            }

            return null;
        }

        /// <summary>
        /// Flushes whichever stream is active, or does nothing when there is no stream.
        /// </summary>
        public void Flush()
        {
            var s = Stream;

            if (s != null)
            {
                s.Flush();
            }
        }

        /// <summary>
        /// Reads into a managed array of count bytes and then copies the r bytes actually read to
        /// native memory. On -1 or 0 nothing is copied.
        /// </summary>
        public int FixSizeReceive(IntPtr buffer, int count, int timeout)
        {
            byte[] data = new byte[count];

            int r = FixSizeReceive(data, 0, count, timeout);
            if (r > 0)
            {
                Marshal.Copy(data, 0, buffer, r);
            }

            return r;
        }

        /// <summary>
        /// Copies count bytes from native memory into a managed array, then sends them as one
        /// write.
        /// </summary>
        public int FixSizeSend(IntPtr buffer, int count)
        {
            byte[] data = new byte[count];
            Marshal.Copy(buffer, data, 0, count);

            return FixSizeSend(data, 0, count, 0);
        }

        /// <summary>
        /// Write either sends every byte or throws, so success returns count. Returns -1 when there
        /// is no stream, the stream is disposed, or a connection-loss socket error has closed the
        /// connection.
        /// </summary>
        public int FixSizeSend(byte[] buffer, int offset, int count, int timeout = 0)
        {
            int bytes = 0;

            try
            {
                var s = Stream;
                if (s != null)
                {
                    s.Write(buffer, offset, count);
                    bytes = count;
                }
                else
                {
                    bytes = -1;
                }
            }
            catch (ObjectDisposedException)
            {
                bytes = -1;
            }
            catch (Exception ex)
            {
                // Stays true for errors that do not mean the connection is gone; those are logged
                // and rethrown as MobileIOException. Only a SocketException wrapped as
                // InnerException, as NetworkStream reports it inside an IOException, is examined.
                bool innerEx = true;

                SocketException sex = ex.InnerException as SocketException;
                if (sex != null)
                {
                    // Codes that mean the peer or the connection went away close everything, so
                    // the caller gets -1 instead of an exception.
                    switch (sex.SocketErrorCode)
                    {
                        case SocketError.ConnectionReset:
                        case SocketError.ConnectionAborted:
                        case SocketError.NotConnected:
                        case SocketError.Shutdown:
                        case SocketError.ConnectionRefused:
                            Close();
                            innerEx = false;
                            break;
                    }

                    // An aborted operation and an invalid socket handle are handled the same way
                    // as connection loss.
                    switch (sex.SocketErrorCode)
                    {

                        case SocketError.OperationAborted://ERROR_OPERATION_ABORTED
                            Close();
                            innerEx = false;
                            break;

                        case SocketError.NotSocket://WSAENOTSOCK
                            Close();
                            innerEx = false;
                            break;

                    }
                }

                if (innerEx)
                {
                    var str = String.Format("Service {0} Send Error {1}", name, ex);
                    Loger.WriteLine(str, LogLevel.ERROR);
                    throw new MobileIOException(str);
                }
                else
                {
                    bytes = -1;
                }
            }

            return bytes;
        }

        /// <summary>
        /// Same as the four-argument overload with a timeout of 0.
        /// </summary>
        public int FixSizeReceive(byte[] buffer, int offset, int count)
        {
            return FixSizeReceive(buffer, offset, count, 0);
        }

        /// <summary>
        /// Loops until count bytes have arrived or Read returns 0 because the peer closed, so a
        /// short count can come back without an error. For example, with count 100000 the first
        /// Read asks for 65536 bytes; if all arrive, the next asks for min(65536, 34464) = 34464.
        /// </summary>
        public int FixSizeReceive(byte[] buffer, int offset, int count, int timeout)
        {
            if (buffer == null)
                throw new ArgumentNullException("buffer");
            if (offset < 0 || offset > buffer.Length)
                throw new ArgumentOutOfRangeException("offset");
            if (count < 0 || count > (buffer.Length - offset))
                throw new ArgumentOutOfRangeException("count");

            // Requests above 256MB are refused with -1 before the stream is touched.
            if (count > SOCKET_SEND_RECV_MAX_SIZE)
            {
                return -1;
            }

            int bytes = 0;

            try
            {
                // A count of 0 returns 0 without reading.
                if (count > 0)
                {
                    int nMax = count;
                    if (count > SOCKET_SEND_RECV_SIZE)
                        nMax = SOCKET_SEND_RECV_SIZE;

                    int len;
                    var s = Stream;
                    if (s != null)
                    {
                        // offset + bytes moves the write position forward, and count - bytes keeps
                        // the last Read from going past the requested amount.
                        while ((len = s.Read(buffer, offset + bytes, Math.Min(nMax, count - bytes))) > 0)
                        {
                            bytes += len;
                            if (bytes >= count)
                                break;
                        }
                    }
                    else
                    {
                        bytes = -1;
                    }
                }
            }
            catch (ObjectDisposedException)
            {
                bytes = -1;
            }
            catch (Exception ex)
            {
                bool innerEx = true;

                SocketException sex = ex.InnerException as SocketException;
                if (sex != null)
                {
                    switch (sex.SocketErrorCode)
                    {
                        case SocketError.ConnectionReset:
                        case SocketError.ConnectionAborted:
                        case SocketError.ConnectionRefused:
                        case SocketError.NotConnected:
                        case SocketError.Shutdown:
                            Close();
                            innerEx = false;
                            break;
                    }

                    switch (sex.SocketErrorCode)
                    {
                        case SocketError.OperationAborted://ERROR_OPERATION_ABORTED
                            Close();
                            innerEx = false;
                            break;


                        // Unlike the send path, an interrupted call is also treated as connection
                        // loss here.
                        case SocketError.Interrupted://WSAEINTR
                            Close();
                            innerEx = false;
                            break;

                        case SocketError.NotSocket://WSAENOTSOCK
                            Close();
                            innerEx = false;
                            break;

                    }

                }

                // Every exception path ends with -1; the errors still marked as unexpected then
                // throw instead of returning it.
                bytes = -1;

                if (innerEx)
                {
                    var str = String.Format("Service {0} Receive Error {1}", name, ex);
                    Loger.WriteLine(str, LogLevel.ERROR);
                    throw new MobileIOException(str);
                }
            }

            return bytes;
        }

        /// <summary>
        /// Sends a 4-byte value in the configured byte order. For example, 258 is written as 00 00
        /// 01 02 in big-endian and 02 01 00 00 in little-endian.
        /// </summary>
        public bool Send(UInt32 value)
        {
            bool b = false;
            int count = Marshal.SizeOf(value);

            byte[] buffer;

            if (isLittleEndian)
            {
                buffer = LEBitConverter.GetBytes(value);
            }
            else
            {
                buffer = BEBitConverter.GetBytes(value);

            }

            b = (FixSizeSend(buffer, 0, count, 0) == count);

            return b;
        }

        /// <summary>
        /// Returns false and sets value to 0 when fewer than 4 bytes arrive, for example because
        /// the peer closed.
        /// </summary>
        public bool Receive(out UInt32 value, int timeout = 0)
        {
            bool b = false;
            value = 0;

            int count = Marshal.SizeOf(value);

            byte[] buffer = new byte[count];

            b = (FixSizeReceive(buffer, 0, count, timeout) == count);
            if (b)
            {
                if (isLittleEndian)
                {
                    value = LEBitConverter.ToUInt32(buffer, 0);
                }
                else
                {
                    value = BEBitConverter.ToUInt32(buffer, 0);
                }
            }
            else
            {
                value = 0;
            }

            return b;
        }

        /// <summary>
        /// Wraps the arguments in an NSArray and sends it as one length-prefixed property list.
        /// </summary>
        public bool SendArrayPacket(NSPropertyListFormat format, params Object[] values)
        {
            NSArray array = new NSArray(values);

            return SendPacket(array, format);
        }

        public bool SendPacket(NSArray array, NSPropertyListFormat format)
        {

            return SendPacket(new NSPropertyList(array), format);
        }


        public bool SendPacket(NSDictionary dict, NSPropertyListFormat format)
        {
            return SendPacket(new NSPropertyList(dict), format);
        }

        /// <summary>
        /// Sends head and then data back to back with no length prefix of their own. Returns true
        /// only when neither send reports -1.
        /// </summary>
        public bool SendPacket(Object head, byte[] data, int timeout = 0)
        {
            if ((FixSizeSend(head, timeout) >= 0) && (FixSizeSend(data, 0, data.Length, timeout) >= 0))
                return true;
            else
                return false;
        }

        /// <summary>
        /// Serializes the list in the requested format into memory, then sends it as one
        /// length-prefixed packet.
        /// </summary>
        public bool SendPacket(NSPropertyList plist, NSPropertyListFormat format)
        {
            //Output log
            if (writelog)
            {
                if (Loger.Contain(LogLevel.DEBUG))
                {
                    Loger.WriteLine(String.Format("{0} Send Packet:", name), LogLevel.DEBUG);

                    var s = plist.ToString();
                    s = s.Substring(0, Math.Min(1024, s.Length));

                    Loger.WriteLine(s, LogLevel.DEBUG);
                }
            }

            using (MemoryStream mss = new MemoryStream())
            {
                plist.Save(mss, format);

                // GetBuffer returns the internal array, which can be longer than what was written,
                // so the length is taken from mss.Length and not from data.Length.
                byte[] data = mss.GetBuffer();
                return SendPacket(data, 0, (int)(mss.Length));
            }
        }


        public bool SendPacket(byte[] buffer)
        {
            return SendPacket(buffer, 0, buffer.Length);
        }

        /// <summary>
        /// Frames the payload as a 4-byte length followed by the bytes, then flushes only if both
        /// writes succeeded. A 10-byte payload puts 14 bytes on the wire.
        /// </summary>
        public bool SendPacket(byte[] buffer, int offset, int count)
        {
            UInt32 l = (UInt32)count;
            bool b = (Send(l) && (FixSizeSend(buffer, offset, count, 0) == count));
            if (b)
            {
                var s = Stream;

                if (s != null)
                {
                    s.Flush();
                }
            }

            return b;
        }

        /// <summary>
        /// Sends the whole array with no length prefix. Returns true only if every byte was
        /// written.
        /// </summary>
        bool Send(byte[] buffer)
        {
            return (FixSizeSend(buffer, 0, buffer.Length, 0) == buffer.Length);
        }

        /// <summary>
        /// Reads one packet and discards it.
        /// </summary>
        public bool ReceivePacket()
        {
            byte[] buffer;
            return ReceivePacket(out buffer, 0);
        }

        /// <summary>
        /// Returns false when the length or the full payload cannot be read. A zero length yields
        /// an empty array and true. A length of 256MB or more throws MobileIOException instead of
        /// returning false.
        /// </summary>
        public bool ReceivePacket(out byte[] buffer, int timeout = 0)
        {

            buffer = null;
            UInt32 l;
            bool b = Receive(out l, timeout);
            if (b)
            {
                // This bound also keeps the (int) cast of l at the payload read within int range.
                if (l < SOCKET_SEND_RECV_MAX_SIZE)
                {
                    buffer = new byte[l];

                    if (l > 0)
                    {
                        b = (FixSizeReceive(buffer, 0, (int)l, timeout) == l);
                    }
                    else
                    {
                        b = true;
                    }
                }
                else
                {
                    var str = String.Format("Service {0} ReceivePacket Error, Packet too large {1}", name, l);
                    Loger.WriteLine(str, LogLevel.ERROR);
                    throw new MobileIOException(str);
                }
            }

            return b;
        }

        /// <summary>
        /// Reads at most count bytes of the next packet into the caller's buffer and reports the
        /// unread part in remainder, which the caller must consume with further reads. For l=5000
        /// and count=4096 it returns 4096 with remainder 904. Returns 0 for an empty packet and -1
        /// when the length or payload read fails.
        /// </summary>
        public int ReceivePacket(byte[] buffer, int offset, int count, out int remainder)
        {
            remainder = 0;

            UInt32 l;
            if (Receive(out l, 0))
            {
                int size = 0;
                if (l > 0)
                {
                    size = FixSizeReceive(buffer, offset, (int)Math.Min(l, count));
                    if (size > 0)
                    {
                        remainder = (int)(l - size);
                    }
                    else
                    {
                        return -1;
                    }
                }

                return size;
            }

            return -1;

        }

        /// <summary>
        /// Format Any leaves it to the parser to detect the format from the data.
        /// </summary>
        public bool ReceivePacket(out NSPropertyList plist, int timeout = 0)
        {
            return ReceivePacket(out plist, NSPropertyListFormat.Any, timeout);
        }

        public bool ReceivePacket(out NSDictionary dict, int timeout = 0)
        {
            return ReceivePacket(out dict, NSPropertyListFormat.Any, timeout);
        }

        public bool ReceivePacket(out NSArray array, int timeout = 0)
        {
            return ReceivePacket(out array, NSPropertyListFormat.Any, timeout);
        }

        /// <summary>
        /// Parses the received payload as a property list and optionally logs it. When the receive
        /// fails, props is set to null and the method returns false.
        /// </summary>
        public bool ReceivePacket(out NSPropertyList props, NSPropertyListFormat format, int timeout = 0)
        {

            byte[] data;
            if (ReceivePacket(out data, timeout))
            {
                props = NSPropertyList.FromData(data, 0, data.Length, format);

                if (writelog)
                {
                    if (Loger.Contain(LogLevel.DEBUG))
                    {

                        Loger.WriteLine(String.Format("{0} ReceivePacket {1}:", name, data.Length), LogLevel.DEBUG);

                        var s = props.ToString();
                        s = s.Substring(0, Math.Min(1024, s.Length));

                        Loger.WriteLine(s, LogLevel.DEBUG);
                    }
                }

                return true;
            }

            props = null;
            return false;
        }

        public bool ReceivePacket(out NSDictionary dict, NSPropertyListFormat format,  int timeout = 0)
        {
            NSPropertyList plist;
            bool b = ReceivePacket(out plist, format, timeout);
            // dict stays null when nothing was received.
            dict = (plist == null ? null : plist.ContentDict);

            return b;
        }

        public bool ReceivePacket(out NSArray array, NSPropertyListFormat format, int timeout = 0)
        {
            NSPropertyList plist;
            bool b = ReceivePacket(out plist, format, timeout);
            array = (plist == null ? null : plist.ContentArray);

            return b;
        }

        #region properties
        /// <summary>
        /// Reflects the Socket's state after its last operation, and false once Dispose has cleared
        /// socket.
        /// </summary>
        public bool Connected
        {
            get
            {
                return (socket != null && socket.Connected); // return false if Socket is null
            }
        }

        /// <summary>
        /// All I/O goes through this property, so switching TLS on or off changes no caller.
        /// </summary>
        public Stream Stream
        {
            get
            {
                if (sslStream != null)
                {
                    return sslStream;
                }

                return stream;
            }
        }

        public bool WriteLog
        {
            get { return writelog; }
            set { writelog = value; }
        }

        public string Name
        {
            get { return name; }
            set { name = value; }
        }


        /// <summary>
        /// socket must already exist; before Connect, or after Dispose, this dereferences null.
        /// </summary>
        public int SendBufferSize
        {
            get { return socket.SendBufferSize; }
            set { socket.SendBufferSize = value; }
        }


        public int ReceiveBufferSize
        {
            get { return socket.ReceiveBufferSize; }
            set { socket.ReceiveBufferSize = value; }
        }

        public bool IsUseSSL
        {
            get { return (sslStream != null); }
        }

        /// <summary>
        /// Zero when there is no socket.
        /// </summary>
        public IntPtr Handle
        {
            get
            {
                if (socket != null)
                {
                    return socket.Handle;
                }

                return IntPtr.Zero;
            }
        }

        /// <summary>
        /// Both peers must use the same byte order for the length prefix, so set this before
        /// exchanging any packets.
        /// </summary>
        public bool IsLittleEndian
        {
            get { return isLittleEndian; }
            set { isLittleEndian = value; }
        }
        #endregion
    }
}
