namespace AndroidConnection
{
    using System;
    using System.Collections;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Globalization;
    using System.IO;
    using System.Net;
    using System.Reflection;
    using System.Threading;
    using System.Xml;
    using ZALRELIN.Device;
    using ZALRELIN.Device.Android.Protocols.Packets;

    /// <summary>
    /// Which side of the session wrote a logged packet.
    /// </summary>
    internal enum LogSource
    {
        Client,
        Server
    }

    /// <summary>
    /// The kind of client named in the login packet.
    /// </summary>
    internal enum ClientType
    {
    }

    internal delegate void PacketReceivedHandler(object sender, XmlElement packet);

    internal delegate void PageProgressEventHandler(object sender, PageProgressEventArgs e);

    /// <summary>
    /// One page of a paged reply.
    /// </summary>
    internal class PageProgressEventArgs : EventArgs
    {
        public PageProgressEventArgs(int pageIndex, int pageCount, int pageSize, int total, ICollection items)
        {
        }
    }

    /// <summary>
    /// A request waiting for the replies that carry its packet id.
    /// </summary>
    internal interface IResponseHandler : IDisposable
    {
        /// <summary>
        /// Takes one reply (null when the connection ended); true when no more replies are due.
        /// </summary>
        bool HandleResponse(object sender, XmlElement packet);

        bool IsCancelled { get; }
    }

    internal interface IIQRequest : IIQAsyncResult
    {
    }

    internal interface IMsgRequest : IAsyncTask
    {
    }

    /// <summary>
    /// Every packet received in a session, in arrival order.
    /// </summary>
    internal class PacketHistory : CollectionBase
    {
        public void Add(XmlElement packet)
        {
            lock (((ICollection)this).SyncRoot)
            {
                this.List.Add(packet);
            }
        }
    }

    /// <summary>
    /// The product's version, sent in the login packet.
    /// </summary>
    internal static class ProductInfo
    {
        public static string Version
        {
            get
            {
                Assembly assembly = Assembly.GetEntryAssembly() ?? typeof(ProductInfo).Assembly;
                return assembly.GetName().Version.ToString();
            }
        }
    }

    /// <summary>
    /// Settings of the connection layer.
    /// </summary>
    internal class AppSettings
    {
        private static readonly AppSettings instance = new AppSettings();
        private LoggingSettings logging = new LoggingSettings();

        public static AppSettings Instance
        {
            get { return instance; }
        }

        public LoggingSettings Logging
        {
            get { return this.logging; }
        }

        internal class LoggingSettings
        {
            /// <summary>
            /// When set, every packet is logged whole instead of as a one-line summary.
            /// </summary>
            public bool ArchiveXmlMessage { get; set; }
        }
    }

    /// <summary>
    /// The address, the login state and the events of a session with the helper service; the
    /// subclass does the talking.
    /// </summary>
    internal abstract class ConnectionBase : IDisposable
    {
        protected bool loggedIn;
        protected int reconnectCount;
        private int packetId;

        public event ErrorEventHandler Error;

        public event EventHandler LoggedIn;

        public event EventHandler LoggedOut;

        public event EventHandler Closed;

        public string Host { get; set; }

        public int Port { get; set; }

        public IPEndPoint EndPoint { get; set; }

        public ISynchronizeInvoke SynchronizingObject { get; set; }

        ~ConnectionBase()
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
        }

        /// <summary>
        /// A new id for each packet of the session.
        /// </summary>
        internal string NextPacketId()
        {
            return Interlocked.Increment(ref this.packetId).ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Points the connection at another port of the same host.
        /// </summary>
        protected bool SwitchPort(int port)
        {
            if (this.EndPoint != null)
            {
                this.EndPoint = new IPEndPoint(this.EndPoint.Address, port);
            }
            this.Port = port;
            return true;
        }

        internal void Log(string text, LogSource source)
        {
            Trace.WriteLine(string.Concat(source == LogSource.Client ? "SEND: " : "RECV: ", text));
        }

        protected virtual void OnError(ErrorEventArgs e)
        {
            Trace.WriteLine(e.GetException());
            ErrorEventHandler handler = Error;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        protected virtual void OnLoggedIn(EventArgs e)
        {
            EventHandler handler = LoggedIn;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        protected virtual void OnLoggedOut(EventArgs e)
        {
            EventHandler handler = LoggedOut;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        protected virtual void OnClosed(EventArgs e)
        {
            EventHandler handler = Closed;
            if (handler != null)
            {
                handler(this, e);
            }
        }
    }
}
