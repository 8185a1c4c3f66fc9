/*
 * Wraps a stream socket, optionally upgraded to TLS with client certificates, and exchanges
 * length-prefixed frames over it. Connect or the handle constructor creates the socket and a
 * NetworkStream. StartTls layers an SslStream on top, and ActiveStream returns that TLS stream
 * whenever one exists, so every Send, Receive and Flush goes through it. A frame is a four-byte
 * unsigned length, whose byte order follows AlternateByteOrder, followed by the payload;
 * SendMessage serialises a VQK into such a frame and ReceiveMessage parses one back. Socket errors
 * with the listed codes close the connection and surface as -1 or false, while other errors are
 * rethrown as KUD.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using Org.BouncyCastle.Security;

namespace A
{
    public partial class AppleSocket : IDisposable
    {
        /// <summary>
        /// Largest slice passed to a single Stream.Read; Receive uses a literal of the same value.
        /// </summary>
        public const int ReadChunkSize = 65536;
        /// <summary>
        /// Upper bound on receive and frame sizes, 2^28 bytes (256 MiB); Receive and ReceiveFrame
        /// check a literal of the same value.
        /// </summary>
        public const int MaxMessageSize = 268435456;
        private bool logMessages;
        private string name;
        private EndPoint endPoint;
        private Socket socket;
        private Stream networkStream;
        private Stream sslStream;
        /// <summary>
        /// Chooses between the JPK and ONK helpers when encoding and decoding the four-byte length
        /// prefix.
        /// </summary>
        private bool alternateByteOrder;

        /// <summary>
        /// Only stores the endpoint; no socket exists until Connect is called.
        /// </summary>
        public AppleSocket(EndPoint endPoint)
        {
            this.endPoint = endPoint;
        }

        /// <summary>
        /// Builds the Socket from an existing handle through QPK.I and opens the plain stream at
        /// once. endPoint stays null, so Connect will not reconnect, and StartTls uses the socket's
        /// remote endpoint as the target host.
        /// </summary>
        public AppleSocket(IntPtr handle, bool reserved)
        {
            socket = QPK.I(handle, AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.IP, true);
            networkStream = new NetworkStream(socket);
        }

        /// <summary>
        /// The finalizer calls Dispose(false), which releases nothing; streams and socket are
        /// closed only by Dispose() or Close().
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

        /// <summary>
        /// On the disposing path, closes everything and drops the socket reference, so IsConnected
        /// is false and Handle is IntPtr.Zero afterwards.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                Close();
                socket = null;
            }
        }

        /// <summary>
        /// Tears down from the outside in. The SslStream was created with leaveInnerStreamOpen set,
        /// so closing it leaves the NetworkStream open, which is therefore closed separately before
        /// the socket. Each field is cleared before its Close, so ActiveStream stops returning it.
        /// Exceptions from the socket's Close are swallowed.
        /// </summary>
        public void Close()
        {
            Stream secure = sslStream;
            if (secure != null)
            {
                sslStream = null;
                secure.Close();
            }
            Stream plain = networkStream;
            if (plain != null)
            {
                networkStream = null;
                plain.Close();
            }
            Socket currentSocket = socket;
            if (currentSocket != null)
            {
                try
                {
                    currentSocket.Close();
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Reconnects from scratch on each call: Close discards any earlier streams, then a new
        /// socket is connected. A refused connection is swallowed and leaves networkStream null, so
        /// the method returns false; other socket errors propagate. Without an endpoint, as after
        /// the handle constructor, it only reports whether a stream exists.
        /// </summary>
        public bool Connect()
        {
            if (endPoint != null)
            {
                Close();
                try
                {
                    socket = new Socket(endPoint.AddressFamily, SocketType.Stream, ProtocolType.IP);
                    socket.Connect(endPoint);
                    networkStream = new NetworkStream(socket);
                }
                catch (SocketException ex)
                {
                    if (ex.SocketErrorCode != SocketError.ConnectionRefused)
                    {
                        throw;
                    }
                }
            }
            return networkStream != null;
        }

        /// <summary>
        /// Returns true only when TLS was negotiated in this call. It returns false without doing
        /// anything if TLS is already active or credentials is null. The first certificate in
        /// credentials.I serves as the root for checking the server, and the whole collection is
        /// offered as client certificates, with revocation checking off.
        /// </summary>
        public bool StartTls(QCF credentials)
        {
            if (sslStream == null)
            {
                try
                {
                    bool started = false;
                    if (credentials != null)
                    {
                        if (!started)
                        {
                            X509Certificate2Collection clientCertificates = credentials.I;
                            // leaveInnerStreamOpen is true, so closing this TLS stream later
                            // leaves the NetworkStream usable. The validation callback decides
                            // only through ValidateServerCertificate against the first supplied
                            // certificate.
                            SslStream secure = new SslStream(networkStream, true, (sender, certificate, chain, errors) => ValidateServerCertificate(certificate, clientCertificates[0]), SelectLocalCertificate);
                            // The target host is the configured endpoint's text, or the socket's
                            // remote endpoint when the instance was built from a handle.
                            secure.AuthenticateAsClient((endPoint ?? socket.RemoteEndPoint).ToString(), clientCertificates, SslProtocols.Tls11 | SslProtocols.Tls12 | SslProtocols.Default, false);
                            sslStream = secure;
                            started = true;
                        }
                        VPK.I("SSL negotiaton successful", UPK.Debug);
                        return started;
                    }
                }
                catch (Exception)
                {
                    // sslStream is assigned only after a successful handshake, so after a failure
                    // ActiveStream still returns the plain stream.
                    StopTls();
                    throw;
                }
            }
            return false;
        }

        /// <summary>
        /// Removes only the TLS layer. Because the SslStream was created with leaveInnerStreamOpen,
        /// the NetworkStream stays open and traffic continues in plain form.
        /// </summary>
        public void StopTls()
        {
            Stream secure = sslStream;
            if (secure != null)
            {
                sslStream = null;
                secure.Close();
            }
        }

        // The phone's certificate must be signed with the pairing record's root key
        private bool ValidateServerCertificate(X509Certificate certificate, X509Certificate root)
        {
            try
            {
                // Bouncy Castle's Verify throws when the signature does not match the root's
                // public key, so any exception maps to rejection.
                DotNetUtilities.FromX509Certificate(certificate).Verify(DotNetUtilities.FromX509Certificate(root).GetPublicKey());
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Local certificate selection callback: presents the first certificate offered by
        /// AuthenticateAsClient, or none when that collection is empty.
        /// </summary>
        private X509Certificate SelectLocalCertificate(object sender, string targetHost, X509CertificateCollection localCertificates, X509Certificate remoteCertificate, string[] acceptableIssuers)
        {
            if (localCertificates.Count > 0)
            {
                return localCertificates[0];
            }
            return null;
        }

        /// <summary>
        /// Flushes whichever stream is active; does nothing when there is no stream.
        /// </summary>
        public void Flush()
        {
            Stream stream = ActiveStream;
            if (stream != null)
            {
                stream.Flush();
            }
        }

        /// <summary>
        /// Pointer-based variant: reads into a managed array, then copies only the bytes actually
        /// received, so nothing is written to buffer when the result is 0 or -1.
        /// </summary>
        public int Receive(IntPtr buffer, int count, int timeout)
        {
            byte[] data = new byte[count];
            int received = this.Receive(data, 0, count, timeout);
            if (received > 0)
            {
                Marshal.Copy(data, 0, buffer, received);
            }
            return received;
        }

        /// <summary>
        /// Copies count bytes out of unmanaged memory first; the result is that of the byte-array
        /// Send.
        /// </summary>
        public int Send(IntPtr buffer, int count)
        {
            byte[] data = new byte[count];
            Marshal.Copy(buffer, data, 0, count);
            return this.Send(data, 0, count, 0);
        }

        /// <summary>
        /// Returns count on success. Returns -1 when there is no stream, when the stream is
        /// disposed, or when the connection dropped. Stream.Write either writes everything or
        /// throws, so success reports the full count.
        /// </summary>
        public int Send(byte[] buffer, int offset, int count, int timeout = 0)
        {
            int sent = 0;
            try
            {
                Stream stream = this.ActiveStream;
                if (stream != null)
                {
                    stream.Write(buffer, offset, count);
                    sent = count;
                }
                else
                {
                    sent = -1;
                }
            }
            catch (ObjectDisposedException)
            {
                sent = -1;
            }
            catch (Exception ex)
            {
                // NetworkStream reports socket failures as an IOException wrapping the
                // SocketException, hence the inner exception is passed to OIF.I. A null result
                // leads to a rethrow.
                SocketException socketException = OIF.I(ex.InnerException);
                bool rethrow = true;
                if (socketException != null)
                {
                    SocketError errorCode = socketException.SocketErrorCode;
                    switch (errorCode)
                    {
                        // These codes mean the connection has ended. The socket is closed and -1
                        // returned instead of throwing.
                        case SocketError.ConnectionAborted:
                        case SocketError.ConnectionReset:
                        case SocketError.NotConnected:
                        case SocketError.Shutdown:
                        case SocketError.ConnectionRefused:
                        case SocketError.OperationAborted:
                        case SocketError.NotSocket:
                            Close();
                            rethrow = false;
                            break;
                    }
                }
                // The message goes to VPK.I in both cases, before deciding whether to throw.
                string message = string.Format("Error in write, {0}, exc=[{1}]", name, ex);
                VPK.I(message, UPK.Error);
                if (rethrow)
                {
                    throw new KUD(message, ex);
                }
                sent = -1;
            }
            return sent;
        }

        public int Receive(byte[] buffer, int offset, int count)
        {
            return this.Receive(buffer, offset, count, 0);
        }

        /// <summary>
        /// Blocks until count bytes arrive or the stream reports end of data, so it can return
        /// fewer than count; callers compare the result with the size they asked for. Returns 0 for
        /// count 0. Returns -1 for requests above 268435456 bytes, when no stream is open, or after
        /// a dropped connection. For count 200000 the loop asks for 65536, 65536, 65536 and then
        /// 3392 bytes.
        /// </summary>
        public int Receive(byte[] buffer, int offset, int count, int timeout)
        {
            if (buffer == null)
            {
                throw new ArgumentNullException("buf");
            }
            if (offset < 0 || offset > buffer.Length)
            {
                throw new ArgumentOutOfRangeException("offset");
            }
            if (count < 0 || count > buffer.Length - offset)
            {
                throw new ArgumentOutOfRangeException("count");
            }
            if (count > 268435456)
            {
                return -1;
            }
            int received = 0;
            try
            {
                if (count > 0)
                {
                    int chunkSize = count;
                    if (count > 65536)
                    {
                        chunkSize = 65536;
                    }
                    int read;
                    Stream stream = this.ActiveStream;
                    if (stream != null)
                    {
                        // Each read asks for at most the chunk size and never more than is still
                        // missing, so no bytes past count are taken from the stream. A read of 0
                        // means the peer closed, which ends the loop.
                        while ((read = stream.Read(buffer, offset + received, Math.Min(chunkSize, count - received))) > 0)
                        {
                            received += read;
                            if (received >= count)
                            {
                                break;
                            }
                        }
                    }
                    else
                    {
                        received = -1;
                    }
                }
            }
            catch (ObjectDisposedException)
            {
                received = -1;
            }
            catch (Exception ex)
            {
                SocketException socketException = OIF.I(ex.InnerException);
                bool rethrow = true;
                if (socketException != null)
                {
                    SocketError errorCode = socketException.SocketErrorCode;
                    switch (errorCode)
                    {
                        case SocketError.ConnectionAborted:
                        case SocketError.ConnectionReset:
                        case SocketError.NotConnected:
                        case SocketError.Shutdown:
                        case SocketError.ConnectionRefused:
                        case SocketError.OperationAborted:
                        // Unlike Send, an interrupted read is also treated as an ended connection.
                        case SocketError.Interrupted:
                        case SocketError.NotSocket:
                            Close();
                            rethrow = false;
                            break;
                    }
                }
                // Set before the rethrow decision, so a swallowed error yields -1.
                received = -1;
                string message = string.Format("Error in recv, {0}, exc=[{1}]", name, ex);
                VPK.I(message, UPK.Error);
                if (rethrow)
                {
                    throw new KUD(message, ex);
                }
            }
            return received;
        }

        /// <summary>
        /// Writes the four-byte length prefix used by SendFrame; true only if all four bytes were
        /// written.
        /// </summary>
        public bool SendUInt32(uint value)
        {
            bool result;
            int size = Marshal.SizeOf(typeof(uint));
            byte[] bytes;
            if (alternateByteOrder)
            {
                bytes = JPK.Z(value);
            }
            else
            {
                bytes = ONK.Z(value);
            }
            result = Send(bytes, 0, size, 0) == size;
            return result;
        }

        /// <summary>
        /// Reads exactly four bytes and decodes them with the same helper choice as SendUInt32, so
        /// both ends must agree on AlternateByteOrder. On a short read it returns false with value
        /// 0.
        /// </summary>
        public bool ReceiveUInt32(out uint value, int timeout = 0)
        {
            bool result = false;
            value = 0u;
            int size = Marshal.SizeOf(typeof(uint));
            byte[] bytes = new byte[size];
            result = Receive(bytes, 0, size, timeout) == size;
            if (result)
            {
                if (alternateByteOrder)
                {
                    value = JPK.I(bytes, 0);
                }
                else
                {
                    value = ONK.I(bytes, 0);
                }
            }
            else
            {
                value = 0u;
            }
            return result;
        }

        /// <summary>
        /// Wraps the values in an RQK and then a VQK before serialising with format.
        /// </summary>
        public bool SendMessage(XQK format, params object[] values)
        {
            RQK message = new RQK(values);
            return this.SendMessage(message, format);
        }

        public bool SendMessage(RQK message, XQK format)
        {
            return this.SendMessage(new VQK(message), format);
        }

        public bool SendMessage(TQK message, XQK format)
        {
            return this.SendMessage(new VQK(message), format);
        }

        /// <summary>
        /// Writes the header through Z and then the payload with no length prefix. Returns true
        /// only if neither reports a negative result; payload must not be null.
        /// </summary>
        public bool SendWithHeader(object header, byte[] payload, int timeout = 0)
        {
            if (this.Z(header, timeout) >= 0)
            {
                if (this.Send(payload, 0, payload.Length, timeout) >= 0)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// With LogMessages on and VPK.I(UPK.Debug) true, the first 1024 characters of the message
        /// text go to VPK.I before sending.
        /// </summary>
        public bool SendMessage(VQK message, XQK format)
        {
            if (logMessages)
            {
                if (VPK.I(UPK.Debug))
                {
                    VPK.I(string.Format("Message send, {0}", name), UPK.Debug);
                    string text = message.ToString();
                    text = text.Substring(0, Math.Min(1024, text.Length));
                    VPK.I(text, UPK.Debug);
                }
            }
            using (MemoryStream memory = new MemoryStream())
            {
                message.I(memory, format);
                // GetBuffer returns the stream's internal array, which can be longer than the data
                // written, so the frame length comes from memory.Length rather than the array
                // size.
                byte[] data = memory.GetBuffer();
                return SendFrame(data, 0, (int)memory.Length);
            }
        }

        public bool SendFrame(byte[] data)
        {
            return SendFrame(data, 0, data.Length);
        }

        /// <summary>
        /// The payload is sent only after the prefix succeeded, and the active stream is flushed
        /// only when both parts went out. For count 10 the peer sees a prefix encoding 10, then 10
        /// bytes.
        /// </summary>
        public bool SendFrame(byte[] data, int offset, int count)
        {
            uint length = (uint)count;
            bool result = this.SendUInt32(length) && this.Send(data, offset, count, 0) == count;
            if (result)
            {
                Stream stream = this.ActiveStream;
                if (stream != null)
                {
                    stream.Flush();
                }
            }
            return result;
        }

        private bool SendRaw(byte[] data)
        {
            return Send(data, 0, data.Length, 0) == data.Length;
        }

        /// <summary>
        /// Reads and drops one whole frame, so the next read starts at the following length prefix.
        /// </summary>
        public bool DiscardFrame()
        {
            byte[] data;
            return ReceiveFrame(out data, 0);
        }

        /// <summary>
        /// Returns false if the prefix cannot be read or the payload arrives short. A zero length
        /// yields an empty array and true. A length of 268435456 or more throws KUD instead of
        /// allocating.
        /// </summary>
        public bool ReceiveFrame(out byte[] data, int timeout = 0)
        {
            data = null;
            uint length;
            bool result = ReceiveUInt32(out length, timeout);
            if (result)
            {
                if (length < 268435456u)
                {
                    data = new byte[(int)length];
                    if (length > 0u)
                    {
                        result = Receive(data, 0, (int)length, timeout) == (long)length;
                    }
                    else
                    {
                        result = true;
                    }
                }
                else
                {
                    string message = string.Format("Oversize message error, {0}, size={1}", name, length);
                    VPK.I(message, UPK.Error);
                    throw new KUD(message);
                }
            }
            return result;
        }

        /// <summary>
        /// Reads a frame's prefix, then up to count of its bytes into buffer. It reports how many
        /// bytes of the frame are still unread in remaining, so the caller can fetch them with
        /// Receive. For a 100-byte frame and count 40 it returns 40 with remaining 60. An empty
        /// frame returns 0; a failed prefix or payload read returns -1.
        /// </summary>
        public int ReceiveFrame(byte[] buffer, int offset, int count, out int remaining)
        {
            remaining = 0;
            uint length;
            if (this.ReceiveUInt32(out length, 0))
            {
                int received = 0;
                if (length > 0u)
                {
                    received = this.Receive(buffer, offset, (int)Math.Min((long)length, (long)count));
                    if (received > 0)
                    {
                        remaining = (int)((long)length - received);
                    }
                    else
                    {
                        return -1;
                    }
                }
                return received;
            }
            return -1;
        }

        /// <summary>
        /// Uses the default XQK format, as do the next two overloads.
        /// </summary>
        public bool ReceiveMessage(out VQK message, int timeout = 0)
        {
            return this.ReceiveMessage(out message, default(XQK), timeout);
        }

        public bool ReceiveMessage(out TQK message, int timeout = 0)
        {
            return this.ReceiveMessage(out message, default(XQK), timeout);
        }

        public bool ReceiveMessage(out RQK message, int timeout = 0)
        {
            return this.ReceiveMessage(out message, default(XQK), timeout);
        }

        /// <summary>
        /// Parses the frame through VQK.Z with format. On failure message is null and the result is
        /// false.
        /// </summary>
        public bool ReceiveMessage(out VQK message, XQK format, int timeout = 0)
        {
            byte[] data;
            if (this.ReceiveFrame(out data, timeout))
            {
                message = VQK.Z(data, 0, data.Length, format);
                if (logMessages)
                {
                    if (VPK.I(UPK.Debug))
                    {
                        VPK.I(string.Format("Message recv, {0}, size={1}", name, data.Length), UPK.Debug);
                        string text = message.ToString();
                        text = text.Substring(0, Math.Min(1024, text.Length));
                        VPK.I(text, UPK.Debug);
                    }
                }
                return true;
            }
            message = null;
            return false;
        }

        public bool ReceiveMessage(out TQK message, XQK format, int timeout = 0)
        {
            VQK envelope;
            bool result = this.ReceiveMessage(out envelope, format, timeout);
            TQK content;
            if (envelope != null)
            {
                content = envelope.I;
            }
            else
            {
                content = null;
            }
            message = content;
            return result;
        }

        public bool ReceiveMessage(out RQK message, XQK format, int timeout = 0)
        {
            VQK envelope;
            bool result = this.ReceiveMessage(out envelope, format, timeout);
            message = (envelope == null) ? null : envelope.I;
            return result;
        }

        /// <summary>
        /// Socket.Connected reflects the outcome of the most recent operation, so it can stay true
        /// after the peer has gone until a send or receive fails.
        /// </summary>
        public bool IsConnected
        {
            get
            {
                return socket != null && socket.Connected;
            }
        }

        /// <summary>
        /// Prefers the TLS stream, so once StartTls succeeds all reads, writes and flushes are
        /// encrypted; after StopTls traffic falls back to the plain stream.
        /// </summary>
        public Stream ActiveStream
        {
            get
            {
                Stream secure = sslStream;
                if (secure != null)
                {
                    return secure;
                }
                return networkStream;
            }
        }

        public bool LogMessages
        {
            get
            {
                return logMessages;
            }
            set
            {
                logMessages = value;
            }
        }

        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                name = value;
            }
        }

        /// <summary>
        /// Reads and writes the socket directly, so a socket must already exist, from Connect or
        /// the handle constructor.
        /// </summary>
        public int SendBufferSize
        {
            get
            {
                return socket.SendBufferSize;
            }
            set
            {
                socket.SendBufferSize = value;
            }
        }

        public int ReceiveBufferSize
        {
            get
            {
                return socket.ReceiveBufferSize;
            }
            set
            {
                socket.ReceiveBufferSize = value;
            }
        }

        public bool IsSecure
        {
            get
            {
                return sslStream != null;
            }
        }

        /// <summary>
        /// IntPtr.Zero when no socket has been created or after Dispose.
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

        public bool AlternateByteOrder
        {
            get
            {
                return alternateByteOrder;
            }
            set
            {
                alternateByteOrder = value;
            }
        }
    }
}
