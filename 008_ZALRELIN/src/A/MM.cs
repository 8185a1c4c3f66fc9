using System;
using System.IO;
using System.Net.Sockets;
using System.Threading;

namespace A
{
    #region Private API for connection through PORT

    /// <summary>
    /// Contains mechanisms for exchange data over TCP/IP.
    /// </summary>
    internal class MM : XL, IDisposable
    {
        #region constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="MM"/> class.
        /// </summary>
        public MM() { }

        #endregion constructors

        #region properties

        /// <summary>
        /// Return true if current connector is connected to host.
        /// </summary>
        public bool HB
        {
            get { return tcpClient != null && tcpClient.Connected; }
        }


        /// <summary>
        /// Get current <see cref="TcpClient"/>.
        /// </summary>
        public TcpClient Client
        {
            get { return tcpClient; }
        }

        /// <summary>
        /// Get current <see cref="Stream"/>.
        /// </summary>
        public Stream DataStream
        {
            get { return stream; }
        }

        #endregion properties

        #region public methods

        /// <summary>
        /// Attemps to connect to host.
        /// </summary>
        /// <returns>Returns true if device connected and false otherwise.</returns>
        public bool FB()
        {
            // An existing live connection is reused and reported as success, so FB only builds a
            // new client when HB is false.
            if (!HB)
            {
                TcpClient client = new TcpClient();
                try
                {
                    if (le != null)
                    {
                        client.Connect(le);
                    }

                    // Either the endpoint in le or the host and port pair may supply the target. A
                    // host with port zero is never tried.
                    if (!string.IsNullOrEmpty(lb) && lc != 0)
                    {
                        client.Connect(lb, lc);
                    }
                }
                catch (Exception ex)
                {
                    // A connect exception is logged and not rethrown. Failure is judged below from
                    // client.Connected alone.
                    OUK.Z(UN.I(7461), ex);
                }

                if (client.Connected)
                {
                    // The send and receive buffers are 64 KiB each. NoDelay turns off Nagle
                    // batching, so small writes go out at once.
                    client.ReceiveBufferSize = 65536;
                    client.SendBufferSize = 65536;
                    client.NoDelay = true;
                    tcpClient = client;
                    stream = client.GetStream();
                    OUK.I(UN.I(7520), NUK.Debug);
                }
                else
                {
                    OUK.I(UN.I(7571), NUK.Warning);
                }
            }

            return tcpClient != null && tcpClient.Connected;
        }

        /// <summary>
        /// Attemps to connect to host.
        /// </summary>
        /// <returns>Returns true if device connected and false otherwise.</returns>
        public bool GB(int attempts, int delay)
        {
            // With attempts of zero or less, nothing is tried and the current HB is returned. The
            // delay also follows the last failed attempt, so the worst case is about attempts ×
            // delay ms plus connect time.
            for (int i = 0; i < attempts; i++)
            {
                if (FB()) { return true; }

                Thread.Sleep(delay);
            }

            return HB;
        }


        /// <summary>
        /// Close current <see cref="TcpClient"/> and refererenced <see cref="Stream"/>.
        /// </summary>
        public void sr()
        {
            // The field is nulled before closing, so HB reads false at once and a repeated call
            // does nothing.
            TcpClient client = tcpClient;
            if (client != null)
            {
                tcpClient = null;
                if (client.Connected)
                {
                    try
                    {
                        // The socket may linger up to 1000 ms to flush queued data. A failure
                        // there is only reported, and the client is still closed.
                        client.Client.Close(1000);
                    }
                    catch (Exception ex)
                    {
                        GB(ex.Message, VL.I);
                    }
                }

                // Closed even after the peer dropped the connection, so the handle is released.
                client.Close();
                stream = null;

                OUK.I(UN.I(7626), NUK.Debug);
            }
        }
     
        #endregion public methods

        #region private fields

        /// <summary>
        /// Contains data for TcpClient object referenced to transport.
        /// </summary>
        private TcpClient tcpClient;

        /// <summary>
        /// Contains data for Stream object referenced to transport.
        /// </summary>
        private Stream stream;

        #endregion private fields

        #region disposable support

        /// <summary>
        /// Protected method for release acquired resourced managed.
        /// </summary>
        /// <param name="disposing">Boolean flag; true-method called on dispose and false-otherwise.</param>
        protected override void I(bool disposing)
        {
            // The connection is released only on explicit disposal, never from the finalizer path.
            if (disposing)
            {
                sr();
            }

            base.I(disposing);
        }

        #endregion disposable support
    }

    #endregion Private API for connection through PORT  
}
