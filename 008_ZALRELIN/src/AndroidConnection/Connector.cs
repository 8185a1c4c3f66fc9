/*
 * Keeps one TCP connection that carries a long-lived XML stream, and runs three background threads
 * over it. ReadLoop parses the stream into packet elements and queues them. ProcessIncoming hands
 * each element to the handler registered for its id attribute and to PacketReceived subscribers.
 * WriteLoop writes queued OutgoingPacket objects, or a keep-alive when idle. Connect must succeed
 * first, since every Send returns false while disconnected. Login is confirmed later by the reader
 * when the server's opening element arrives, and that element may redirect to another port.
 * Requests register in the shared pending table when written, and Close answers every one of them.
 */
namespace AndroidConnection
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Globalization;
    using System.IO;
    using System.Net.Sockets;
    using System.Text;
    using System.Threading;
    using System.Xml;
    using ZALRELIN.Device;
    using ZALRELIN.Device.Android.Protocols.Packets;
    using StringTable = A.ResourceStrings;

    /// <summary>
    /// Owns the socket, the queues, the wake-up events and the three worker threads. One instance
    /// can be connected, closed and connected again: it reuses its queues and events, and recreates
    /// the threads and the TcpClient as needed.
    /// </summary>
    internal class Connector : ConnectionBase, IDisposable
    {
        private const string PortName = "port";
        /// <summary>
        /// The live socket, or null when closed. IsConnected reads it, and Close nulls it so that
        /// every worker loop sees the disconnect.
        /// </summary>
        private TcpClient _client;
        /// <summary>
        /// Copied onto each new TcpClient in Connect, and onto the current one by the SendTimeout
        /// setter.
        /// </summary>
        private int sendTimeout;
        /// <summary>
        /// The longest idle wait of WriteLoop, in milliseconds, before it writes a keep-alive. It
        /// is read again on every loop pass.
        /// </summary>
        private int keepAliveInterval = 30000;

        #region Thread objects

        /// <summary>
        /// Thread object for the incoming data reader.
        /// </summary>
        private Thread readerThread;

        /// <summary>
        /// Thread object for the outgoing packet writer.
        /// </summary>
        private Thread writerThread;

        /// <summary>
        /// Thread object for the incoming packet processor.
        /// </summary>
        private Thread incomingThread;
        #endregion

        #region Thread event objects

        /// <summary>
        /// Signals the outgoing packet writer that it is expected to work.
        /// </summary>
        private AutoResetEvent sendEvent;

        /// <summary>
        /// Indicates that a packet has been sent.
        /// </summary>
        private AutoResetEvent sentEvent;

        /// <summary>
        /// Indicates that data has been received from the connection.
        /// </summary>
        private AutoResetEvent readyEvent;

        /// <summary>
        /// Indicates that the incoming packet queue has received a packet.
        /// </summary>
        private AutoResetEvent incomingEvent;

        /// <summary>
        /// Indicates that the login has completed.
        /// </summary>
        private AutoResetEvent loginEvent;
        #endregion

        #region Data Members
        /// <summary>
        /// Stores outgoing packets.
        /// </summary>
        private OutgoingPacketQueue outgoingQueue;

        /// <summary>
        /// Stores incoming packets.
        /// </summary>
        private PacketQueue incomingQueue;

        /// <summary>
        /// Stores pending request handlers.
        /// </summary>
        private PendingCollection pending;

        /// <summary>
        /// ProcessIncoming adds every element it takes off the incoming queue here, whether or not
        /// the element matched a pending request.
        /// </summary>
        private PacketHistory incomingPackets;

        /// <summary>
        /// Set from IsConnected at the end of Connect and cleared by Close. It lets Close run its
        /// cleanup and raise OnClosed once, even after the socket already reports itself
        /// disconnected.
        /// </summary>
        private bool connected;

        /// <summary>
        /// Indicates the time in milliseconds at which we last received something.
        /// </summary>
        private int lastReceived;

        internal string sessionId;
        #endregion

        #region Events

        /// <summary>
        /// Raised when a packet is received and handled by this connector.
        /// </summary>
        public event PacketReceivedHandler PacketReceived;

        /// <summary>
        /// Raised when a keep-alive has been written to the connection.
        /// </summary>
        public event EventHandler KeepAliveSent;
        #endregion

        #region Constructor

        /// <summary>
        /// Creates a new instance of <b>Connector</b> object.
        /// </summary>
        public Connector()
        {
            // Queues and events are built once per instance and outlive reconnects. Connect and
            // Close only reset or signal the events, and every event starts unsignaled.
            pending = new PendingCollection();
            incomingPackets = new PacketHistory();
            outgoingQueue = new OutgoingPacketQueue();
            incomingQueue = new PacketQueue();

            sendEvent = new AutoResetEvent(false);
            sentEvent = new AutoResetEvent(false);
            loginEvent = new AutoResetEvent(false);
            readyEvent = new AutoResetEvent(false);
            incomingEvent = new AutoResetEvent(false);
        }
        #endregion

        #region Initialization & Finalization helper methods

        /// <summary>
        /// Clears both queues before waking the threads, so a woken writer or processor finds
        /// nothing left to handle. Close then joins the threads and drops the socket, and
        /// base.Dispose runs whether or not disposing is true.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                outgoingQueue.Clear();
                incomingQueue.Clear();

                // Each signal releases a worker blocked in WaitOne, so it can re-check IsConnected
                // and leave its loop.
                AutoResetEvent signal = sendEvent;
                if (signal != null)
                {
                    signal.Set();
                }
                signal = sentEvent;
                if (signal != null)
                {
                    signal.Set();
                }
                signal = readyEvent;
                if (signal != null)
                {
                    signal.Set();
                }
                signal = sentEvent;
                if (signal != null)
                {
                    signal.Set();
                }
                Close();
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Sends a login packet.
        /// </summary>
        /// <returns>
        /// <b>true</b> if login succeeds, <b>false</b> otherwise.
        /// </returns>
        public bool LogIn(ClientType clientType, int version)
        {
            // Builds the login packet with the invariant culture, so the numeric version is
            // formatted the same way whatever the current culture. The format comes from table
            // entry 7114. The element name comes from entry 7211, the same name ReadStream expects
            // back from the server.
            string productVersion = ProductInfo.Version;
            string packet = string.Format(
                NumberFormatInfo.InvariantInfo,
                StringTable.Get(7114),
                StringTable.Get(7211),
                clientType.ToString(),
                version,
                productVersion);
            // Passing true makes the call block until the writer thread has written the packet or
            // the connection drops.
            return LogIn(packet, true);
        }

        /// <summary>
        /// Login variant used after a port redirect in ReadStream. It uses the format from table
        /// entry 7226 with the same element name, and flushes only when asked.
        /// </summary>
        private bool LogIn(bool flush)
        {
            return LogIn(string.Format(StringTable.Get(7226), StringTable.Get(7211)), flush);
        }

        /// <summary>
        /// Releases threads waiting for the login to complete.
        /// </summary>
        public void ReleaseLoginWait()
        {
            // Wakes a WaitForLogin caller early. That caller then returns the current loggedIn
            // value, which may still be false.
            if (loginEvent != null)
            {
                loginEvent.Set();
            }
        }

        /// <summary>
        /// Connects if needed and queues the login packet, but does not wait for the server's
        /// answer: loggedIn is set later by the reader thread in ReadStream. The result is the flag
        /// as it stands once the send finishes, and callers can block on WaitForLogin for the
        /// actual outcome. An instance that is already connected and logged in returns true without
        /// sending anything.
        /// </summary>
        private bool LogIn(string packet, bool flush)
        {
            if (IsConnected)
            {
                if (loggedIn)
                {
                    return true;
                }
            }
            try
            {
                loggedIn = false;
                // Handlers left from an earlier session are dropped here without being invoked.
                // Close, by contrast, calls each handler with null first.
                pending.Clear();
                if (Connect())
                {
                    // Reset before sending, so that a signal left from an earlier Close or
                    // ReleaseLoginWait does not release WaitForLogin before this login is
                    // answered.
                    loginEvent.Reset();
                    if (!Send(packet, flush))
                    {
                        return false;
                    }
                    // The base class reconnect counter is cleared only once the login packet has
                    // been queued, or also written when flush is true.
                    reconnectCount = 0;
                }
            }
            catch
            {
                // Any exception from Connect or Send is swallowed; the caller sees only the
                // current login state.
                return loggedIn;
            }
            return loggedIn;
        }

        /// <summary>
        /// Logs out from the device.
        /// </summary>
        public void LogOut()
        {
            LogOut(false);
        }

        /// <summary>
        /// Logs out from the device.
        /// </summary>
        /// <param name="force">
        /// Indicates whether the logout packet should be sent even when not logged in.
        /// </param>
        private void LogOut(bool force)
        {
            // Nothing is sent when the socket is already gone. force lets ReadStream send the
            // logout during a port redirect, even though that session was never marked logged in.
            if (IsConnected)
            {
                bool wasLoggedIn = loggedIn;

                if (wasLoggedIn || force)
                {
                    // Clearing loggedIn stops WriteLoop from writing keep-alives. Clearing the
                    // queue makes the logout packet the only one left to write.
                    loggedIn = false;
                    outgoingQueue.Clear();
                    // Blocks until written. The packet uses the format from table entry 7237 with
                    // the stream element name.
                    Send(string.Format(StringTable.Get(7237), StringTable.Get(7211)), true);

                    if (wasLoggedIn && !force)
                    {
                        // The 100 ms pause happens only on an ordinary logout from a logged-in
                        // session. The forced path goes straight on to Close.
                        Thread.Sleep(100);
                    }
                }
            }
        }

        /// <summary>
        /// Blocks the current thread until the login completes.
        /// </summary>
        /// <param name="timeout">
        /// Timeout value in milliseconds.
        /// </param>
        /// <returns>
        /// <b>true</b> if logged in, <b>false</b> otherwise.
        /// </returns>
        public bool WaitForLogin(int timeout)
        {
            // Waits only when a connection is still awaiting login. OnLoggedIn, ReleaseLoginWait
            // and a notifying Close all set loginEvent, so the wait can end early with loggedIn
            // still false.
            if (IsConnected && !loggedIn && loginEvent != null)
            {
                loginEvent.WaitOne(timeout, false);
            }
            return loggedIn;
        }

        /// <summary>
        /// Terminates the connection.
        /// </summary>
        public void Close()
        {
            // Closes with notification: waiters are released, all three threads are stopped, and
            // OnClosed is raised if a connection had been made.
            Close(true, EventArgs.Empty);
        }

        /// <summary>
        /// Connects to the host and starts the worker threads.
        /// </summary>
        /// <returns>
        /// <b>true</b> if the connection is established, <b>false</b> otherwise.
        /// </returns>
        public bool Connect()
        {
            // An already connected client is left untouched, and the method just reports the
            // state.
            if (_client == null || !_client.Connected)
            {
                // Each attempt uses a fresh TcpClient carrying the stored send timeout. The old
                // client is replaced only if the new one connects.
                TcpClient client = new TcpClient();
                client.SendTimeout = sendTimeout;

                try
                {
                    // EndPoint takes priority. Host and Port are used only when EndPoint is null.
                    // When neither is set, the client never connects and is closed below.
                    if (EndPoint != null)
                    {
                        client.Connect(EndPoint);
                    }
                    else if (!string.IsNullOrEmpty(Host) && Port != 0)
                    {
                        client.Connect(Host, Port);
                    }
                }
                catch (Exception ex)
                {
                    // A failed connect raises OnError and runs Close, which tears down any
                    // previous session still recorded in _client or in the connected flag.
                    OnError(new ErrorEventArgs(ex));
                    Close();
                }

                if (client.Connected)
                {
                    _client = client;

                    // The processor and reader threads start only when their fields are null.
                    // Close(false) during a port redirect clears readerThread but keeps
                    // incomingThread, so a reconnect starts a new reader but not a second
                    // processor.
                    if (incomingThread == null)
                    {
                        incomingThread = new Thread(new ThreadStart(ProcessIncoming));
                        incomingThread.IsBackground = true;
                        incomingThread.Start();
                        // Drops any signal left from a previous session; the processor then waits
                        // for OnElementReceived to signal.
                        incomingEvent.Reset();
                    }
                    if (readerThread == null)
                    {
                        readerThread = new Thread(new ThreadStart(ReadLoop));
                        readerThread.IsBackground = true;
                        readerThread.Start();
                    }
                    // WriteLoop waits on readyEvent before each packet. Opening it here lets the
                    // first packet, such as the login, go out before the server has sent anything.
                    readyEvent.Set();
                    // Stale signals from the previous session are dropped, so the new writer does
                    // not wake early and WaitForSent does not re-check because of an old send.
                    sendEvent.Reset();
                    sentEvent.Reset();

                    // A new writer thread starts on every successful connect. Close always clears
                    // writerThread and joins the old writer when it is still running on another
                    // thread.
                    writerThread = new Thread(new ThreadStart(WriteLoop));
                    writerThread.IsBackground = true;
                    writerThread.Start();
                }
                else
                {
                    // Releases the socket of an attempt that did not connect.
                    client.Close();
                }
            }
            connected = IsConnected;
            return connected;
        }
        #endregion

        #region Raising Events

        /// <summary>
        /// Raises the logged-in event and releases threads waiting for the login.
        /// </summary>
        protected override void OnLoggedIn(EventArgs e)
        {
            // Waiters in WaitForLogin are released before subscribers run. loggedIn is already
            // true at this point, because ReadStream sets it first.
            loginEvent.Set();
            base.OnLoggedIn(e);
        }

        /// <summary>
        /// Raises the closed event.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            // Pending handlers are answered with null before subscribers hear of the close, so
            // each outstanding request learns of the failure first.
            FlushPendingQueries();
            base.OnClosed(e);
        }

        /// <summary>
        /// Notifies all pending response handlers that their queries are cancelled.
        /// </summary>
        private void FlushPendingQueries()
        {
            // Each handler is invoked directly on the closing thread, with a null element, while
            // the pending lock is held. IQRequest and MsgRequest turn null into an error response.
            // The table is then emptied without Release, so no handler is disposed here.
            object sync = pending.SyncRoot;
            Monitor.Enter(sync);

            try
            {
                foreach (KeyValuePair<string, QueryHandlerEntry> pair in pending)
                {
                    pair.Value.Invoke(this, null);
                }
                pending.Clear();
            }
            finally
            {
                Monitor.Exit(sync);
            }
        }

        /// <summary>
        /// Raises <see cref="KeepAliveSent"/> event.
        /// </summary>
        protected void OnKeepAliveSent(EventArgs e)
        {
            // Copied to a local so that a subscriber removed on another thread between the check
            // and the call cannot cause a null call. The event is raised on the writer thread.
            EventHandler handler = KeepAliveSent;

            if (handler != null)
            {
                handler(this, e);
            }
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Shared teardown for Close, for read and write failures, and for the port redirect. With
        /// notify false, which only ReadStream uses during a redirect: login waiters stay blocked,
        /// the reader is not joined, the processor thread and incoming queue are kept, and OnClosed
        /// is not raised.
        /// </summary>
        private void Close(bool notify, EventArgs e)
        {
            // Runs only if a socket is still connected or a connect had succeeded. A second call
            // after teardown finds both false and does nothing.
            if (IsConnected || connected)
            {
                loggedIn = false;
                outgoingQueue.Clear();

                if (notify && loginEvent != null)
                {
                    loginEvent.Set();
                }
                // Opens readyEvent so a writer blocked before a packet moves on and notices the
                // disconnect.
                readyEvent.Set();

                TcpClient client = _client;
                if (client != null)
                {
                    try
                    {
                        if (client.Connected)
                        {
                            // Closes the underlying socket with a linger timeout, so buffered data
                            // may still be sent. This also makes the blocking read in ReadLoop
                            // fail and end.
                            client.Client.Close(1000);
                        }
                    }
                    catch (Exception ex)
                    {
                        Trace.WriteLine(ex.Message);
                    }
                }
                // Wakes a WaitForSent caller, so it re-checks IsConnected and returns the packet's
                // IsSent value.
                sentEvent.Set();

                Thread thread = writerThread;
                if (thread != null)
                {
                    // The field is cleared before signaling, so a later Connect starts a fresh
                    // writer. The sendEvent signal ends the writer's wait so it sees the
                    // disconnect.
                    writerThread = null;
                    sendEvent.Set();
                    if (thread.IsAlive)
                    {
                        // No join happens when Close runs on the thread being stopped, as when a
                        // write fails and WriteLoop calls Close itself. A thread joining itself
                        // would only return after the 200000 ms timeout.
                        if (Thread.CurrentThread.ManagedThreadId != thread.ManagedThreadId)
                        {
                            thread.Join(200000);
                        }
                    }
                }

                thread = readerThread;
                if (thread != null)
                {
                    readerThread = null;
                    // The reader is joined only on a notifying close. A redirect runs Close(false)
                    // on the reader thread itself.
                    if (notify && thread.IsAlive)
                    {
                        if (Thread.CurrentThread.ManagedThreadId != thread.ManagedThreadId)
                        {
                            thread.Join(200000);
                        }
                    }
                }

                thread = incomingThread;
                if (thread != null)
                {
                    // Only a notifying close stops the processor. The field is cleared, pending
                    // incoming elements are discarded, and incomingEvent wakes the processor so
                    // its loop sees IsConnected false.
                    if (notify)
                    {
                        incomingThread = null;
                        incomingQueue.Clear();
                        incomingEvent.Set();
                        if (thread.IsAlive)
                        {
                            if (Thread.CurrentThread.ManagedThreadId != thread.ManagedThreadId)
                            {
                                thread.Join(200000);
                            }
                        }
                    }
                }

                if (client != null)
                {
                    // _client is nulled before the client is closed, so IsConnected is false for
                    // every thread from this point on.
                    _client = null;
                    client.Close();
                    client = null;
                }

                // OnClosed is raised at most once per successful Connect, and only when notifying.
                if (connected)
                {
                    connected = false;
                    if (notify)
                    {
                        OnClosed(e);
                    }
                }
            }
        }

        /// <summary>
        /// Registers a response handler for the packet whose ID is <paramref name="id"/>.
        /// </summary>
        internal void AddQueryHandler(string id, IResponseHandler handler)
        {
            // Called from IQRequest.Write and MsgRequest.Write on the writer thread, so the
            // handler is in place before the request bytes leave. Dictionary.Add throws on a
            // duplicate id. That exception reaches WriteLoop, which reports it and closes the
            // connection.
            object sync = pending.SyncRoot;
            Monitor.Enter(sync);

            try
            {
                pending.Add(id, new QueryHandlerEntry(this, id, handler));
            }
            finally
            {
                Monitor.Exit(sync);
            }
        }

        /// <summary>
        /// Removes a request handler of a packet whose ID is
        /// <paramref name="id"/> from the request handler list.
        /// </summary>
        internal void RemoveQueryHandler(string id)
        {
            object sync = pending.SyncRoot;
            Monitor.Enter(sync);

            try
            {
                // Removing an unknown id does nothing. A found entry is released, which wakes its
                // worker and disposes the handler.
                if (pending.ContainsKey(id))
                {
                    QueryHandlerEntry entry = pending[id];
                    pending.Remove(id);
                    entry.Release();
                }
            }
            finally
            {
                Monitor.Exit(sync);
            }
        }

        /// <summary>
        /// Removes a request handler if the handler list is not locked by another thread.
        /// </summary>
        internal bool TryRemoveQueryHandler(string id)
        {
            bool removed = false;

            // Gives up at once if another thread holds the pending lock, for example ProcessQueue
            // removing a finished entry. In that case the entry stays until DispatchResponse finds
            // it cancelled and drops it.
            if (Monitor.TryEnter(pending.SyncRoot))
            {
                try
                {
                    if (pending.ContainsKey(id))
                    {
                        QueryHandlerEntry entry = pending[id];
                        pending.Remove(id);
                        entry.Release();
                        removed = true;
                    }
                }
                finally
                {
                    Monitor.Exit(pending.SyncRoot);
                }
            }
            return removed;
        }

        /// <summary>
        /// Passes a response packet to the handler registered for its ID and
        /// drops cancelled handlers.
        /// </summary>
        private void DispatchResponse(string id, XmlElement element)
        {
            QueryHandlerEntry entry = null;
            object sync = pending.SyncRoot;
            Monitor.Enter(sync);

            try
            {
                // The handler for this id is looked up under the lock. The same pass drops every
                // entry whose request has been cancelled, and those entries are removed without
                // Release.
                pending.TryGetValue(id, out entry);

                // Values are copied to an array first, because removing from a Dictionary while
                // enumerating it would invalidate the enumeration.
                QueryHandlerEntry[] entries = new QueryHandlerEntry[pending.Count];
                pending.Values.CopyTo(entries, 0);

                for (int i = 0; i < entries.Length; i++)
                {
                    QueryHandlerEntry item = entries[i];
                    if (item.IsCancelled)
                    {
                        pending.Remove(item.Id);
                    }
                }
            }
            finally
            {
                Monitor.Exit(sync);
            }

            // The element is queued outside the lock, so the handler's worker never holds up other
            // lookups. An element with no matching entry is dropped here, though ProcessIncoming
            // still records it in history and raises PacketReceived.
            if (entry != null)
            {
                entry.Enqueue(element);
            }
        }

        /// <summary>
        /// Copies the attributes of the current reader element to <paramref name="node"/>.
        /// </summary>
        private void ReadAttributes(XmlNode node, XmlTextReader reader)
        {
            // Each attribute is recreated on the node's owner document, so the node must belong to
            // a document. The reader is left on the last attribute, and its next Read moves past
            // the element.
            while (reader.MoveToNextAttribute())
            {
                XmlAttribute attribute = node.OwnerDocument.CreateAttribute(reader.Name);
                attribute.Value = reader.Value;
                node.Attributes.Append(attribute);
            }
        }

        /// <summary>
        /// Parses a packet element from the reader.
        /// </summary>
        private void ReadElement(XmlTextReader reader)
        {
            // Copies one complete packet, meaning the reader's current element and everything
            // inside it, into a fresh XmlDocument and hands it to OnElementReceived. depth counts
            // the packet's open elements, so the packet ends at a self-closing top element or at
            // the end tag that brings depth back to 0. For <a><b/>x</a>: a opens (depth 1), b is
            // self-closing and just appended, x becomes text of a, and </a> drops depth to 0 and
            // emits a.
            XmlDocument document = new XmlDocument();
            // With no resolver, nothing outside the stream is fetched while the tree is built.
            document.XmlResolver = null;
            XmlNode current = document;

            try
            {
                int depth = 0;

                // Stops without emitting anything if the connection closes part way through a
                // packet.
                while (IsConnected)
                {
                    switch (reader.NodeType)
                    {
                        case XmlNodeType.Element:
                            // Read before the attributes are visited, because once the reader
                            // moves onto an attribute, IsEmptyElement no longer describes the
                            // element.
                            bool isEmpty = reader.IsEmptyElement;
                            XmlElement element = document.CreateElement(reader.Prefix,
                                reader.LocalName, reader.NamespaceURI);
                            current.AppendChild(element);

                            if (reader.AttributeCount > 0)
                            {
                                ReadAttributes(element, reader);
                            }
                            if (!isEmpty)
                            {
                                current = element;
                                depth++;
                            }
                            else if (depth == 0)
                            {
                                OnElementReceived(element);
                                return;
                            }
                            break;

                        case XmlNodeType.EndElement:
                            depth--;
                            if (depth == 0)
                            {
                                OnElementReceived(current as XmlElement);
                                return;
                            }
                            current = current.ParentNode;
                            break;

                        case XmlNodeType.Text:
                            // NUL characters in text are replaced by spaces before the text node
                            // is created.
                            string text = reader.Value.Replace('\0', ' ');
                            current.AppendChild(document.CreateTextNode(text));
                            break;

                        case XmlNodeType.CDATA:
                            current.AppendChild(document.CreateCDataSection(reader.Value));
                            break;

                        case XmlNodeType.Comment:
                            current.AppendChild(document.CreateComment(reader.Value));
                            break;

                        case XmlNodeType.Whitespace:
                            current.AppendChild(document.CreateWhitespace(reader.Value));
                            break;

                        case XmlNodeType.SignificantWhitespace:
                            current.AppendChild(document.CreateSignificantWhitespace(reader.Value));
                            break;
                    }

                    if (!IsConnected || !reader.Read())
                    {
                        break;
                    }
                }
            }
            catch (Exception)
            {
                // The partly built tree goes to the trace, and the exception is rethrown to
                // ReadStream, which reports it and closes the connection.
                Trace.Write(document.OuterXml);
                throw;
            }
        }

        /// <summary>
        /// Parses the stream coming from the connection.
        /// </summary>
        private void ReadStream(XmlTextReader reader)
        {
            // Parses the outer stream. The first element opens the session, each nested element is
            // handed to ReadElement as one packet, and the closing tag of the outer element ends
            // the session. depth only tracks the outer element, because ReadElement consumes every
            // nested end tag.
            int depth = 0;
            int port = 0;

            try
            {
                while (IsConnected && reader.Read())
                {
                    // Every node read counts as activity for IsActive.
                    lastReceived = Environment.TickCount;

                    switch (reader.NodeType)
                    {
                        case XmlNodeType.Element:
                            if (depth > 0)
                            {
                                ReadElement(reader);
                            }
                            else
                            {
                                // The server's first element opens readyEvent, letting the writer
                                // continue past its wait.
                                if (readyEvent != null)
                                {
                                    readyEvent.Set();
                                }
                                depth++;

                                // Only an outer element whose name matches table entry 7211 is
                                // accepted; any other name closes the connection and ends the
                                // reader.
                                if (string.Compare(reader.Name, StringTable.Get(7211)) == 0)
                                {
                                    if (reader.AttributeCount > 0)
                                    {
                                        while (reader.MoveToNextAttribute())
                                        {
                                            // An attribute named by table entry 7250 with an
                                            // integer value redirects the session. The client
                                            // sends a forced logout, closes without notifying, and
                                            // resets loginEvent so WaitForLogin keeps waiting. It
                                            // then switches to the new port and logs in again; a
                                            // value of "6000" would give port 6000. The method
                                            // returns, ending this reader thread, and the new
                                            // Connect has already started a replacement reader.
                                            if (string.Compare(reader.Name, StringTable.Get(7250)) == 0)
                                            {
                                                if (int.TryParse(reader.Value, out port))
                                                {
                                                    Log(string.Format(NumberFormatInfo.InvariantInfo,
                                                        StringTable.Get(7259), StringTable.Get(7211), port),
                                                        LogSource.Server);
                                                    LogOut(true);
                                                    Close(false, EventArgs.Empty);
                                                    loginEvent.Reset();
                                                    bool switched = SwitchPort(port);
                                                    if (switched)
                                                    {
                                                        LogIn(true);
                                                    }
                                                    return;
                                                }
                                            }
                                        }
                                        if (port != 0)
                                        {
                                            break;
                                        }
                                    }
                                    // With no redirect, the outer element confirms the login.
                                    // loggedIn is set before OnLoggedIn, so waiters released by it
                                    // see true.
                                    Log(string.Format(StringTable.Get(7226), reader.Name), LogSource.Server);
                                    loggedIn = true;
                                    OnLoggedIn(EventArgs.Empty);
                                }
                                else
                                {
                                    Close();
                                    return;
                                }
                            }
                            break;

                        case XmlNodeType.EndElement:
                            // A closing tag here can only belong to the outer element, so the
                            // server has ended the session. The connection is closed with
                            // notification, and OnLoggedOut is raised afterwards.
                            if (readyEvent != null)
                            {
                                readyEvent.Set();
                            }
                            depth--;
                            Log(string.Format(StringTable.Get(7237), reader.Name), LogSource.Server);
                            loggedIn = false;
                            Close();
                            OnLoggedOut(EventArgs.Empty);
                            return;

                        default:
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                // A parse or read failure is reported, and the connection is closed with
                // notification, carrying the error as the close event data.
                ErrorEventArgs args = new ErrorEventArgs(ex);
                OnError(args);
                Close(true, args);
            }
        }

        /// <summary>
        /// Reads packets from the connection and process them.
        /// This method is invoked by <see cref="readerThread"/> thread.
        /// </summary>
        private void ReadLoop()
        {
            try
            {
                // Runs on readerThread for one connection. DTDs are ignored and no resolver is
                // set, so the stream cannot pull in outside content. The reader is closed only
                // when ReadStream returns normally.
                NetworkStream stream = _client.GetStream();
                XmlTextReader reader = new XmlTextReader(stream);
                reader.DtdProcessing = DtdProcessing.Ignore;
                reader.XmlResolver = null;
                ReadStream(reader);
                reader.Close();
            }
            catch (Exception ex)
            {
                ErrorEventArgs args = new ErrorEventArgs(ex);
                OnError(args);
                Close(true, args);
            }
        }

        /// <summary>
        /// Sends packets to the connection. This method is invoked by
        /// <see cref="writerThread"/> thread.
        /// </summary>
        private void WriteLoop()
        {
            // Runs on writerThread for one connection. Each pass waits for sendEvent or for the
            // rest of the keep-alive interval. It then writes every queued packet in order, or a
            // keep-alive when the queue is empty and the session is logged in.
            if (_client != null)
            {
                try
                {
                    NetworkStream stream = _client.GetStream();
                    StreamWriter writer = new StreamWriter(stream, Encoding.UTF8);

                    Stopwatch watch = Stopwatch.StartNew();
                    // last marks the start of the previous pass, so the wait can subtract the time
                    // already spent.
                    TimeSpan last = watch.Elapsed;

                    while (IsConnected)
                    {
                        TimeSpan now = watch.Elapsed;
                        int elapsed = (int)(now - last).TotalMilliseconds;
                        last = now;

                        // The wait is the interval minus the time since the previous pass, never
                        // below 0. With the default 30000 and 4000 ms elapsed, it waits at most
                        // 26000 ms. An interval of zero or less makes each wait return at once.
                        sendEvent.WaitOne(Math.Max(0, keepAliveInterval - elapsed), false);

                        if (!IsConnected)
                        {
                            break;
                        }

                        if (outgoingQueue.Count > 0)
                        {
                            while (outgoingQueue.Count > 0)
                            {
                                OutgoingPacket packet = outgoingQueue.Dequeue();

                                try
                                {
                                    // readyEvent is an auto-reset gate opened by Connect, by the
                                    // reader and processor threads as data arrives, and by Close.
                                    // Waiting consumes the signal, so it is set again at once to
                                    // stay open for the next packet. After 20000 ms without a
                                    // signal, the packet is written anyway.
                                    readyEvent.WaitOne(20000, false);
                                    readyEvent.Set();
                                    packet.Write(this, writer);
                                    writer.Flush();
                                    // Signaled after every packet, so WaitForSent callers wake and
                                    // check their own packet's IsSent.
                                    sentEvent.Set();

                                    if (!IsConnected)
                                    {
                                        break;
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // A write failure reports the error, closes the connection
                                    // from this thread and ends the loop. Close does not join the
                                    // thread it runs on.
                                    OnError(new ErrorEventArgs(ex));
                                    Close();
                                    writer.Close();
                                    return;
                                }
                            }
                        }
                        else if (loggedIn)
                        {
                            // Reached when the wait timed out, or was signaled with nothing
                            // queued. The loop ends if the keep-alive could not be written.
                            if (!SendKeepAlive(writer))
                            {
                                break;
                            }
                        }
                    }
                    writer.Close();
                }
                catch (Exception ex)
                {
                    ErrorEventArgs args = new ErrorEventArgs(ex);
                    OnError(args);
                    Close(true, args);
                }
            }
        }

        /// <summary>
        /// Writes a keep-alive to the connection.
        /// </summary>
        private bool SendKeepAlive(StreamWriter writer)
        {
            // Writes the string from table entry 7292 without a line break and flushes. On failure
            // it reports the error, closes the connection and returns false, so WriteLoop stops.
            // KeepAliveSent is raised only after a successful flush.
            bool sent = false;

            try
            {
                string keepAlive = StringTable.Get(7292);
                writer.Write(keepAlive);
                writer.Flush();
                OnKeepAliveSent(EventArgs.Empty);
                sent = true;
            }
            catch (Exception ex)
            {
                ErrorEventArgs args = new ErrorEventArgs(ex);
                OnError(args);
                Close(true, args);
            }
            return sent;
        }

        /// <summary>
        /// Processes incoming packets coming from the <see cref="incomingQueue"/> queue.
        /// </summary>
        /// <remarks>
        /// This method is executed by <see cref="incomingThread"/> thread.
        /// </remarks>
        private void ProcessIncoming()
        {
            // Waits without a timeout for OnElementReceived or a notifying Close to signal
            // incomingEvent. It then drains the queue while the socket stays connected.
            while (IsConnected && incomingEvent.WaitOne())
            {
                while (IsConnected && incomingQueue.Count > 0)
                {
                    try
                    {
                        XmlElement element = incomingQueue.Dequeue();
                        // Only elements carrying the id attribute named by table entry 6768 are
                        // offered to a pending request. readyEvent is opened afterwards so the
                        // writer can go on.
                        string id = element.GetAttribute(StringTable.Get(6768));

                        if (!string.IsNullOrEmpty(id))
                        {
                            DispatchResponse(id, element);
                            if (readyEvent != null)
                            {
                                readyEvent.Set();
                            }
                        }
                        // Every element, whether an answer or unsolicited, is kept in history and
                        // raised through PacketReceived.
                        incomingPackets.Add(element);

                        PacketReceivedHandler handler = PacketReceived;
                        if (handler != null)
                        {
                            // With a SynchronizingObject, the handler is queued to it with
                            // BeginInvoke and this thread moves on. Otherwise subscribers run here
                            // and delay the next element.
                            if (SynchronizingObject != null)
                            {
                                SynchronizingObject.BeginInvoke(handler, new object[] { this, element });
                            }
                            else
                            {
                                handler(this, element);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // An exception from one element is traced, and the loop carries on with
                        // the next.
                        Trace.WriteLine(string.Concat(StringTable.Get(7414), ex.Message));
                    }
                }
            }
        }
        #endregion

        #region Sending

        /// <summary>
        /// Blocks until the packet has been written to the connection.
        /// </summary>
        /// <returns>
        /// <b>true</b> if packet is sent,
        /// <b>false</b> if failed to send the packet, or if it is cancelled.
        /// </returns>
        public bool WaitForSent(OutgoingPacket packet)
        {
            // Loops because sentEvent fires after every packet and on Close, not just for this
            // packet. It exits once this packet is marked sent or the connection is gone, and
            // returns IsSent either way.
            if (IsConnected)
            {
                while (IsConnected && !packet.IsSent && sentEvent.WaitOne())
                {
                    if (packet.IsSent)
                    {
                        return true;
                    }
                }
            }
            return packet.IsSent;
        }

        /// <summary>
        /// Sends a String object that represents a raw packet to the
        /// connection.
        /// </summary>
        /// <param name="rawPacket">
        /// A <see cref="String"/> object that represents a packet.
        /// </param>
        /// <returns>
        /// <b>true</b> if packet is sent, <b>false</b> otherwise.
        /// </returns>
        protected bool Send(string rawPacket, bool flush)
        {
            // Wraps the text in a RawPacket. With flush, the call blocks in WaitForSent; otherwise
            // true only means the packet was queued.
            if (IsConnected)
            {
                RawPacket handler = new RawPacket(rawPacket);

                bool success = Send(handler);

                if (flush)
                {
                    if (success)
                    {
                        success = WaitForSent(handler);
                    }
                }
                return success;
            }
            return false;
        }

        /// <summary>
        /// Queues a packet for the writer thread.
        /// </summary>
        public bool Send(OutgoingPacket packet)
        {
            // Only queues the packet and wakes the writer, so true means queued, not written. A
            // packet offered while disconnected is dropped, and false is returned.
            if (IsConnected)
            {
                outgoingQueue.Enqueue(packet);
                sendEvent.Set();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Removes a packet from the outgoing queue.
        /// </summary>
        public bool RemoveFromQueue(OutgoingPacket packet)
        {
            // Takes every queued reference to this packet out of the queue. A packet the writer
            // has already dequeued is not affected, and false is returned for it.
            return outgoingQueue.Remove(packet);
        }

        /// <summary>
        /// Sends a <b>Packet</b> to the connection.
        /// </summary>
        /// <returns>
        /// <b>true</b> if packet is sent,
        /// <b>false</b> if attempt fails or connection is closed.
        /// </returns>
        public bool Send(Packet packet)
        {
            if (IsConnected)
            {
                // Wraps a plain Packet in an XmlPacket. The packet gets an id at write time if it
                // has none, but no response handler is registered for it.
                XmlPacket handler = new XmlPacket(packet);
                return Send(handler);
            }
            return false;
        }

        /// <summary>
        /// Wraps the query text in an IQQuery and goes through the typed overload.
        /// </summary>
        public IIQRequest SendIQ(IQPacketType type, string query, IQResponseEventHandler handler, object localState)
        {
            return SendIQ(type, new IQQuery(query), handler, localState);
        }

        public IIQRequest SendIQ(IQPacketType type, IQQuery query, IQResponseEventHandler handler, object localState)
        {
            IQPacket packet = new IQPacket(type, query);
            return SendIQ(packet, handler, localState);
        }

        /// <summary>
        /// Same as the handler overload, except that completion is reported only through the async
        /// callback.
        /// </summary>
        public IIQRequest SendIQ(IQPacketType type, IQQuery query, AsyncTaskCallback asyncCallback, object localState)
        {
            IQPacket packet = new IQPacket(type, query);
            return SendIQ(packet, asyncCallback, localState);
        }

        /// <summary>
        /// Sends a packet to the connection and call a packet response
        /// handler upon a response packet with matching packet identifier
        /// is received.
        /// </summary>
        public IIQRequest SendIQ(IQPacket packet, IQResponseEventHandler handler, object localState)
        {
            // The request registers itself for its response id only when the writer writes it. If
            // it cannot even be queued because the connection is closed, HandleResponse(null) is
            // called at once. That turns the request into an error result, so the caller's handler
            // still runs when nothing can be sent.
            IQRequest query = new IQRequest(packet, handler, localState);

            bool sent = Send(query);

            if (!sent)
            {
                query.HandleResponse(this, null);
            }
            return query;
        }

        public IIQRequest SendIQ(IQPacketType type, IQQuery query, IQResponseEventHandler handler, AsyncTaskCallback asyncCallback, object localState)
        {
            return SendIQ(new IQPacket(type, query), handler, asyncCallback, localState);
        }

        public IIQRequest SendIQ(IQPacket packet, IQResponseEventHandler handler, AsyncTaskCallback asyncCallback, object localState)
        {
            // Same flow with both a response handler and a completion callback. A request that
            // cannot be queued completes at once with an error.
            IQRequest query = new IQRequest(packet, handler, asyncCallback, localState);

            bool sent = Send(query);

            if (!sent)
            {
                query.HandleResponse(this, null);
            }
            return query;
        }

        public IIQRequest SendIQ(IQPacket packet, IQResponseEventHandler handler, PageProgressEventHandler progressCallback, AsyncTaskCallback asyncCallback, object localState)
        {
            // Adds a page progress callback, which IQRequest calls for each page of a paged
            // answer.
            IQRequest query = new IQRequest(packet, handler, progressCallback, asyncCallback, localState);

            bool sent = Send(query);

            if (!sent)
            {
                query.HandleResponse(this, null);
            }
            return query;
        }

        public IIQRequest SendIQ(IQPacket packet, AsyncTaskCallback asyncCallback, object localState)
        {
            // Callback-only variant. A failure to queue also completes the request at once with an
            // error.
            IQRequest query = new IQRequest(packet, asyncCallback, localState);

            bool sent = Send(query);

            if (!sent)
            {
                query.HandleResponse(this, null);
            }
            return query;
        }

        /// <summary>
        /// Sends a packet to the connection and call a packet response handler
        /// when response packet with matching packet id is received.
        /// </summary>
        public IMsgRequest SendMsg(MsgPacket packet, MsgResponseEventHandler handler, object localState)
        {
            // Message requests follow the IQ pattern: queued for the writer, registered for their
            // id when written, and completed at once with an error response if the connection is
            // closed.
            MsgRequest query = new MsgRequest(packet, handler, localState);

            bool sent = Send(query);

            if (!sent)
            {
                query.HandleResponse(this, null);
            }
            return query;
        }

        public IMsgRequest SendMsg(MsgPacket packet, AsyncTaskCallback asyncCallback, object localState)
        {
            MsgRequest query = new MsgRequest(packet, asyncCallback, localState);

            bool sent = Send(query);

            if (!sent)
            {
                query.HandleResponse(this, null);
            }
            return query;
        }

        /// <summary>
        /// Logs a received element and puts it into the incoming queue.
        /// </summary>
        protected virtual void OnElementReceived(XmlElement element)
        {
            // Runs on the reader thread for each complete packet. The full XML is logged when the
            // archive setting is on, or when the attribute named by table entry 6584 equals entry
            // 6615. Otherwise a short summary is built from the element name, two of its
            // attributes, and the name and one attribute of its first child element.
            if (AppSettings.Instance.Logging.ArchiveXmlMessage)
            {
                Log(element.OuterXml, LogSource.Server);
            }
            else if (element.GetAttribute(StringTable.Get(6584)) == StringTable.Get(6615))
            {
                Log(element.OuterXml, LogSource.Server);
            }
            else
            {
                StringBuilder builder = new StringBuilder();
                string name = element.Name;
                builder.AppendFormat(StringTable.Get(7325), name,
                    element.GetAttribute(StringTable.Get(6584)),
                    element.GetAttribute(StringTable.Get(6768)));

                XmlElement child = element.FirstChild as XmlElement;

                if (child != null)
                {
                    builder.AppendFormat(StringTable.Get(7378), child.Name,
                        child.GetAttribute(StringTable.Get(7409)));
                }
                builder.AppendFormat(StringTable.Get(7237), name);

                Log(builder.ToString(), LogSource.Server);
            }

            // Queued after logging and then signaled, so ProcessIncoming handles elements in the
            // order they arrived.
            incomingQueue.Enqueue(element);
            incomingEvent.Set();
        }
        #endregion

        #region Properties

        /// <summary>
        /// Gets whether something has been received within the last five seconds.
        /// </summary>
        public bool IsActive
        {
            get
            {
                // Subtraction on int wraps in the default unchecked context, so the result stays
                // right when TickCount rolls over. With lastReceived at 1000 and now at 4500, the
                // gap is 3500 and the connection counts as active.
                int now = Environment.TickCount;
                return now - lastReceived < 5000;
            }
        }

        public bool IsConnected
        {
            get
            {
                // TcpClient.Connected reflects the last socket operation, so a peer that dropped
                // silently can still read as connected until a read or write fails.
                return _client != null && _client.Connected;
            }
        }

        public int SendTimeout
        {
            get
            {
                return sendTimeout;
            }
            set
            {
                // Stored for clients that Connect creates later, and applied to the current client
                // if there is one.
                sendTimeout = value;
                if (_client != null)
                {
                    _client.SendTimeout = value;
                }
            }
        }

        public int KeepAliveInterval
        {
            get
            {
                return keepAliveInterval;
            }
            set
            {
                // WriteLoop picks up the new value when it computes its next wait.
                keepAliveInterval = value;
            }
        }

        /// <summary>
        /// The live history that the processor thread keeps adding to, not a copy.
        /// </summary>
        public PacketHistory IncomingPackets
        {
            get { return incomingPackets; }
        }
        #endregion

        /// <summary>
        /// Holds one pending request's handler together with a synchronized queue of responses for
        /// its id. Enqueue starts a thread-pool worker when none is running, and signal is non-null
        /// while that worker may still run. Responses are passed to the handler one at a time, in
        /// arrival order, until it reports it is finished.
        /// </summary>
        private class QueryHandlerEntry
        {
            private Connector connector;
            private string id;
            private IResponseHandler handler;
            private Queue queue;
            private AutoResetEvent signal;

            /// <summary>
            /// Creates a new instance of <b>QueryHandlerEntry</b> class.
            /// </summary>
            /// <param name="connector">
            /// <see cref="Connector"/> object which this handler relates to.
            /// </param>
            /// <param name="id">
            /// An identifier of packet which this handler receives.
            /// </param>
            /// <param name="handler">
            /// The handler that processes the responses.
            /// </param>
            public QueryHandlerEntry(Connector connector, string id, IResponseHandler handler)
            {
                this.connector = connector;
                this.id = id;
                this.handler = handler;
                // Synchronized because DispatchResponse enqueues from the processor thread while
                // ProcessQueue dequeues on a thread-pool thread.
                queue = Queue.Synchronized(new Queue());
            }

            /// <summary>
            /// Wakes and detaches any worker, then disposes the handler. Each caller removes the
            /// entry from pending before calling this.
            /// </summary>
            public void Release()
            {
                CloseSignal();
                handler.Dispose();
            }

            private void CloseSignal()
            {
                // Locks on the entry itself, the same lock Enqueue uses, so a new worker is never
                // started while the old signal is being closed.
                Monitor.Enter(this);

                try
                {
                    EventWaitHandle current = signal;

                    if (current != null)
                    {
                        // Set before Close, so a worker blocked on the signal wakes. Clearing the
                        // field means the next Enqueue starts a new worker.
                        current.Set();
                        current.Close();
                        signal = null;
                    }
                }
                finally
                {
                    Monitor.Exit(this);
                }
            }

            /// <summary>
            /// Queues a response packet and starts processing if necessary.
            /// </summary>
            public void Enqueue(XmlElement packet)
            {
                // The element is queued before the lock is taken, so a running worker, whether
                // woken or still looping, will find it.
                queue.Enqueue(packet);

                Monitor.Enter(this);

                try
                {
                    EventWaitHandle current = signal;

                    if (current != null)
                    {
                        current.Set();
                    }
                    else
                    {
                        // No worker is running, so a signal is created for one and processing
                        // starts on the thread pool.
                        signal = new AutoResetEvent(false);
                        ThreadPool.QueueUserWorkItem(new WaitCallback(ProcessQueue), null);
                    }
                }
                finally
                {
                    Monitor.Exit(this);
                }
            }

            /// <summary>
            /// Processes the received packets sequentially.
            /// </summary>
            private void ProcessQueue(object state)
            {
                // The signal is captured once at the start. After each response, the worker waits
                // up to 180000 ms for more if the queue is empty. When the handler reports it is
                // done, for example on the last page of a paged IQ answer, the entry is removed
                // from pending and released. If the wait times out with nothing queued, the loop
                // ends.
                WaitHandle wait = signal;
                try
                {
                    while (queue.Count > 0)
                    {
                        XmlElement packet = queue.Dequeue() as XmlElement;

                        if (handler.HandleResponse(this, packet))
                        {
                            object sync = connector.pending.SyncRoot;
                            Monitor.Enter(sync);

                            try
                            {
                                connector.pending.Remove(id);
                            }
                            finally
                            {
                                Monitor.Exit(sync);
                            }
                            Release();
                            break;
                        }

                        if (queue.Count == 0)
                        {
                            wait.WaitOne(180000, false);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Trace.WriteLine(ex.Message);
                }
                finally
                {
                    // Always clears the signal so later responses start a new worker. This does
                    // nothing if Release has already cleared it.
                    CloseSignal();
                }
            }

            /// <summary>
            /// Calls the handler directly on the caller's thread, bypassing the queue.
            /// FlushPendingQueries uses it with a null element.
            /// </summary>
            public bool Invoke(object sender, XmlElement packet)
            {
                return handler.HandleResponse(this, packet);
            }

            /// <summary>
            /// DispatchResponse reads this to drop entries whose request was cancelled.
            /// </summary>
            public bool IsCancelled
            {
                get { return handler.IsCancelled; }
            }

            public string Id
            {
                get { return id; }
            }
        }

        /// <summary>
        /// Maps request ids to their entries. Connector locks the SyncRoot exposed here around its
        /// lookups, insertions and removals.
        /// </summary>
        private class PendingCollection : Dictionary<string, QueryHandlerEntry>
        {
            public PendingCollection()
            {
            }

            public object SyncRoot
            {
                get
                {
                    // Uses the Dictionary's own ICollection.SyncRoot, so every holder of this
                    // collection agrees on one lock object.
                    return ((ICollection)this).SyncRoot;
                }
            }
        }

        /// <summary>
        /// Element queue shared by the reader thread, which enqueues, and the processor thread,
        /// which dequeues. Each member locks the same object, taken from the wrapped Queue when the
        /// wrapper is built.
        /// </summary>
        public class PacketQueue : ICollection, IEnumerable
        {
            private Queue queue;
            private object syncRoot;

            public PacketQueue()
            {
                queue = new Queue();
                // Kept in its own field because Remove swaps in a rebuilt Queue, whose own
                // SyncRoot would be a different object.
                syncRoot = queue.SyncRoot;
            }

            public void Clear()
            {
                Monitor.Enter(syncRoot);
                try
                {
                    queue.Clear();
                }
                finally
                {
                    Monitor.Exit(syncRoot);
                }
            }

            public object Clone()
            {
                Monitor.Enter(syncRoot);
                try
                {
                    return queue.Clone();
                }
                finally
                {
                    Monitor.Exit(syncRoot);
                }
            }

            public bool Remove(XmlElement element)
            {
                bool found = false;

                Monitor.Enter(syncRoot);

                try
                {
                    // Rebuilds the queue without any item reference-equal to the element, keeping
                    // the rest in order. syncRoot stays the original lock object.
                    Queue remaining = new Queue();

                    while (queue.Count > 0)
                    {
                        object item = queue.Dequeue();

                        if (item != element)
                        {
                            remaining.Enqueue(item);
                        }
                        else
                        {
                            found = true;
                        }
                    }
                    queue = remaining;
                }
                finally
                {
                    Monitor.Exit(syncRoot);
                }
                return found;
            }

            public bool Contains(XmlElement element)
            {
                Monitor.Enter(syncRoot);
                try
                {
                    return queue.Contains(element);
                }
                finally
                {
                    Monitor.Exit(syncRoot);
                }
            }

            public XmlElement Dequeue()
            {
                Monitor.Enter(syncRoot);

                try
                {
                    // Queue.Dequeue throws InvalidOperationException when the queue is empty, so
                    // ProcessIncoming checks Count first.
                    return queue.Dequeue() as XmlElement;
                }
                finally
                {
                    Monitor.Exit(syncRoot);
                }
            }

            public void Enqueue(XmlElement element)
            {
                Monitor.Enter(syncRoot);

                try
                {
                    queue.Enqueue(element);
                }
                finally
                {
                    Monitor.Exit(syncRoot);
                }
            }

            public XmlElement Peek()
            {
                Monitor.Enter(syncRoot);

                try
                {
                    return queue.Peek() as XmlElement;
                }
                finally
                {
                    Monitor.Exit(syncRoot);
                }
            }

            /// <inheritdoc/>
            public void CopyTo(Array array, int index)
            {
                Monitor.Enter(syncRoot);

                try
                {
                    queue.CopyTo(array, index);
                }
                finally
                {
                    Monitor.Exit(syncRoot);
                }
            }

            /// <inheritdoc/>
            public IEnumerator GetEnumerator()
            {
                Monitor.Enter(syncRoot);
                try
                {
                    return queue.GetEnumerator();
                }
                finally
                {
                    Monitor.Exit(syncRoot);
                }
            }

            /// <inheritdoc/>
            public int Count
            {
                get
                {
                    Monitor.Enter(syncRoot);

                    try
                    {
                        return queue.Count;
                    }
                    finally
                    {
                        Monitor.Exit(syncRoot);
                    }
                }
            }

            /// <inheritdoc/>
            public bool IsSynchronized
            {
                get { return true; }
            }

            /// <inheritdoc/>
            public object SyncRoot
            {
                get { return syncRoot; }
            }
        }

        /// <summary>
        /// Same locked wrapper as PacketQueue, typed for OutgoingPacket. Send enqueues, WriteLoop
        /// dequeues, Cancel removes through RemoveFromQueue, and LogOut and Close clear the queue.
        /// </summary>
        public class OutgoingPacketQueue : ICollection, IEnumerable
        {
            private Queue queue;
            private object syncRoot;

            /// <summary>
            /// Creates a new instance of <b>OutgoingPacketQueue</b>.
            /// </summary>
            public OutgoingPacketQueue()
            {
                queue = new Queue();
                syncRoot = queue.SyncRoot;
            }

            /// <summary>
            /// Clears the collection.
            /// </summary>
            public void Clear()
            {
                Monitor.Enter(syncRoot);

                try
                {
                    queue.Clear();
                }
                finally
                {
                    Monitor.Exit(syncRoot);
                }
            }

            public object Clone()
            {
                Monitor.Enter(syncRoot);
                try
                {
                    return queue.Clone();
                }
                finally
                {
                    Monitor.Exit(syncRoot);
                }
            }

            public bool Remove(OutgoingPacket element)
            {
                bool found = false;

                Monitor.Enter(syncRoot);

                try
                {
                    // Removes every reference-equal occurrence and keeps the remaining packets in
                    // their order.
                    Queue remaining = new Queue();

                    while (queue.Count > 0)
                    {
                        object item = queue.Dequeue();

                        if (item != element)
                        {
                            remaining.Enqueue(item);
                        }
                        else
                        {
                            found = true;
                        }
                    }
                    queue = remaining;
                }
                finally
                {
                    Monitor.Exit(syncRoot);
                }
                return found;
            }

            public bool Contains(OutgoingPacket element)
            {
                Monitor.Enter(syncRoot);
                try
                {
                    return queue.Contains(element);
                }
                finally
                {
                    Monitor.Exit(syncRoot);
                }
            }

            /// <summary>
            /// Gets an object that is at the front of queue and remove
            /// it from the collection.
            /// </summary>
            public OutgoingPacket Dequeue()
            {
                Monitor.Enter(syncRoot);

                try
                {
                    // Throws InvalidOperationException when the queue is empty; WriteLoop checks
                    // Count before each call.
                    return (OutgoingPacket)queue.Dequeue();
                }
                finally
                {
                    Monitor.Exit(syncRoot);
                }
            }

            /// <summary>
            /// Inserts an object at the rear of queue.
            /// </summary>
            /// <param name="packet">
            /// An object that will be inserted.
            /// </param>
            public void Enqueue(OutgoingPacket packet)
            {
                Monitor.Enter(syncRoot);

                try
                {
                    queue.Enqueue(packet);
                }
                finally
                {
                    Monitor.Exit(syncRoot);
                }
            }

            /// <summary>
            /// Gets the object at the front of the queue without removing it.
            /// </summary>
            public OutgoingPacket Peek()
            {
                Monitor.Enter(syncRoot);

                try
                {
                    return (OutgoingPacket)queue.Peek();
                }
                finally
                {
                    Monitor.Exit(syncRoot);
                }
            }

            /// <inheritdoc/>
            public void CopyTo(Array array, int index)
            {
                Monitor.Enter(syncRoot);

                try
                {
                    queue.CopyTo(array, index);
                }
                finally
                {
                    Monitor.Exit(syncRoot);
                }
            }

            /// <inheritdoc/>
            public IEnumerator GetEnumerator()
            {
                Monitor.Enter(syncRoot);
                try
                {
                    return queue.GetEnumerator();
                }
                finally
                {
                    Monitor.Exit(syncRoot);
                }
            }

            /// <inheritdoc/>
            public int Count
            {
                get
                {
                    Monitor.Enter(syncRoot);

                    try
                    {
                        return queue.Count;
                    }
                    finally
                    {
                        Monitor.Exit(syncRoot);
                    }
                }
            }

            /// <inheritdoc/>
            public bool IsSynchronized
            {
                get { return true; }
            }

            /// <inheritdoc/>
            public object SyncRoot
            {
                get { return syncRoot; }
            }
        }

        /// <summary>
        /// Base of everything the writer thread can send. Write is called on that thread with the
        /// shared StreamWriter. An implementation calls MarkSent once its bytes are out, because
        /// WaitForSent only returns on IsSent or a disconnect.
        /// </summary>
        public abstract class OutgoingPacket : AsyncTaskBase
        {
            private bool sent;

            protected internal abstract void Write(Connector connector, StreamWriter writer);

            protected OutgoingPacket()
            {
            }

            protected void MarkSent()
            {
                this.sent = true;
            }

            public bool IsSent
            {
                get { return this.sent; }
            }
        }

        public class RawPacket : OutgoingPacket
        {
            private string text;

            public RawPacket(string rawPacket)
            {
                text = rawPacket;
            }

            protected internal override void Write(Connector connector, StreamWriter writer)
            {
                // WriteLine ends the text with the writer's line break, unlike XmlPacket and the
                // keep-alive, which are written without one. The packet is marked sent before it
                // is logged.
                writer.WriteLine(text);
                writer.Flush();
                this.MarkSent();

                connector.Log(text, LogSource.Client);
            }
        }

        public class XmlPacket : OutgoingPacket
        {
            protected Packet packet;

            public XmlPacket(Packet packet)
            {
                this.packet = packet;
            }

            /// <summary>
            /// A packet without an id gets one from NextPacketId at write time, so ids follow the
            /// order in which packets are written rather than queued.
            /// </summary>
            protected internal override void Write(Connector connector, StreamWriter writer)
            {
                if (string.IsNullOrEmpty(packet.Id))
                {
                    packet.Id = connector.NextPacketId();
                }
                // The packet fills a new root element named by NodeName, and the document's
                // OuterXml is written without a line break.
                XmlDocument document = new XmlDocument();
                document.XmlResolver = null;
                document.AppendChild(document.CreateElement(packet.NodeName));

                packet.Save(document.DocumentElement);

                string raw = document.OuterXml;

                writer.Write(raw);
                writer.Flush();

                // Logging mirrors OnElementReceived: full XML when archiving, otherwise a summary
                // of the root name, two root attributes, and the first child's name and one
                // attribute.
                if (AppSettings.Instance.Logging.ArchiveXmlMessage)
                {
                    connector.Log(raw, LogSource.Client);
                }
                else
                {
                    XmlElement root = document.DocumentElement;

                    StringBuilder builder = new StringBuilder();
                    string name = root.Name;

                    builder.AppendFormat(StringTable.Get(7325), name,
                        root.GetAttribute(StringTable.Get(6584)),
                        root.GetAttribute(StringTable.Get(6768)));

                    XmlElement child = root.FirstChild as XmlElement;

                    if (child != null)
                    {
                        builder.AppendFormat(StringTable.Get(7378), child.Name,
                            child.GetAttribute(StringTable.Get(7409)));
                    }
                    builder.AppendFormat(StringTable.Get(7237), name);

                    connector.Log(builder.ToString(), LogSource.Client);
                }

                // Marked sent only after the bytes are flushed and logged, so WaitForSent does not
                // return before that.
                this.MarkSent();
            }
        }

        /// <summary>
        /// An IQ request that is both the outgoing packet and its own response handler. Progress
        /// reports 5 before writing and 10 after, then either scales page progress into the range
        /// 10 to 100 or jumps to 100 on a plain successful answer. Completion is raised through
        /// RaiseCompleted, not OnCompleted.
        /// </summary>
        public class IQRequest : XmlPacket, IDisposable, IResponseHandler, IIQRequest, IAsyncTask, IAsyncResult, IAsyncTaskEvents, IAsyncTaskControl
        {
            /// <summary>
            /// Connector which sends this request.
            /// </summary>
            internal Connector connector;

            private string id;
            private IQResponseEventHandler handler;
            private PageProgressEventHandler pageProgressHandler;
            private IQResponseEventArgs response;

            public IQRequest(IQPacket packet, IQResponseEventHandler handler, PageProgressEventHandler progressHandler, AsyncTaskCallback asyncTaskCallback, object localState)
                : base(packet)
            {
                this.handler = handler;
                pageProgressHandler = progressHandler;
                base.Completed += asyncTaskCallback;
                this.UserState = localState;
            }

            public IQRequest(IQPacket packet, IQResponseEventHandler handler, AsyncTaskCallback asyncTaskCallback, object localState)
                : this(packet, handler, null, asyncTaskCallback, localState)
            {
            }

            public IQRequest(IQPacket packet, AsyncTaskCallback asyncTaskCallback, object localState)
                : base(packet)
            {
                base.Completed += asyncTaskCallback;
                this.UserState = localState;
            }

            public IQRequest(Packet packet, IQResponseEventHandler handler, object localState)
                : base(packet)
            {
                this.handler = handler;
                this.UserState = localState;
            }

            protected internal override void Write(Connector connector, StreamWriter writer)
            {
                // Remembers the connector so that Cancel can later take the request out of the
                // queue and the pending table.
                this.connector = connector;

                base.ReportProgress(5);

                // An id is assigned only on the first write and copied to the packet, so
                // XmlPacket.Write keeps it instead of drawing a new one.
                if (string.IsNullOrEmpty(id))
                {
                    id = connector.NextPacketId();
                    packet.Id = id;
                }
                // Registered before the packet is written, because the reader thread may receive
                // the answer before this method returns.
                connector.AddQueryHandler(id, this);

                base.Write(connector, writer);
                base.ReportProgress(10);
            }

            public override void Cancel()
            {
                // Acts only once, and only on an unfinished request: it cancels the base task and,
                // if the request was already written, takes it out of the outgoing queue and,
                // without blocking, out of the pending table. The handler and completion callback
                // then see a cancelled response, and the request is marked done.
                if (!base.IsCancelled)
                {
                    if (!base.IsCompleted)
                    {
                        base.Cancel();

                        Connector current = this.connector;

                        if (current != null && id != null)
                        {
                            this.connector.RemoveFromQueue(this);
                            current.TryRemoveQueryHandler(id);
                        }
                        this.RaiseResponse(new IQResponseEventArgs(IQResponseType.cancelled, UserState));

                        base.MarkDone();

                        this.connector = null;
                    }
                }
            }

            private void RaiseResponse(IQResponseEventArgs e)
            {
                // Progress jumps to 100 only for a successful response; error and cancelled
                // results leave it where it was.
                if (base.ProgressPercentage < 100)
                {
                    if (e.State == IQResponseType.response)
                    {
                        base.ReportProgress(100);
                    }
                }
                IQResponseEventHandler current = handler;

                if (current != null)
                {
                    current(this, e);
                }

                this.RaiseCompleted(e.ToSyncCompletedEventArgs(base.AsyncState));
            }

            /// <summary>
            /// Calls that reach this override do nothing. Completion is raised only through
            /// RaiseCompleted, which calls the base implementation directly.
            /// </summary>
            protected override void OnCompleted(AsyncTaskCompletedEventArgs e)
            {
            }

            protected void RaiseCompleted(AsyncTaskCompletedEventArgs e)
            {
                base.OnCompleted(e);
            }

            private void OnPageReceived(IQResponseEventArgs e, IQResponse page)
            {
                // Page progress is mapped into the range 10 to 100. A page reporting 50 gives 10 +
                // 50 * 90 / 100 = 55, and one reporting 100 gives 100.
                base.ReportProgress(10 + page.ProgressPercentage * 90 / 100);

                IQResponseEventHandler current = handler;
                if (handler != null)
                {
                    current(this, e);
                }

                PageProgressEventHandler progress = pageProgressHandler;
                if (progress != null)
                {
                    // The progress callback receives the page's position and sizes, plus the items
                    // carried by the current response.
                    progress(this, new PageProgressEventArgs(page.PageIndex, page.PageCount,
                        page.PageSize, page.Total, response.PageItems));
                }

                // Only the last page completes the request; RaiseResponse is not used for paged
                // answers.
                if (page.IsLastPage)
                {
                    this.RaiseCompleted(e.ToSyncCompletedEventArgs(base.AsyncState));
                }
            }

            /// <summary>
            /// Returns false only for a paged answer that is not on its last page. That keeps the
            /// entry in the pending table and its worker waiting for the next page. Every other
            /// case marks the request done and returns true, including a null element, an error, or
            /// an exception while handling.
            /// </summary>
            public bool HandleResponse(object sender, XmlElement packet)
            {
                try
                {
                    if (packet != null)
                    {
                        response = new IQResponseEventArgs(packet, this.UserState);

                        // Success means the response state is the plain response type. Any other
                        // state copies the error code and text from the answer.
                        base.Succeeded = response.State == IQResponseType.response;

                        if (!base.Succeeded)
                        {
                            base.ErrorCode = response.ErrorCode;
                            ErrorText = response.ErrorText;
                        }

                        IQResponse result = response.ResponsePacket.Response;

                        if (result != null && result.IsPaging)
                        {
                            this.OnPageReceived(response, result);

                            if (!result.IsLastPage)
                            {
                                return false;
                            }
                        }
                        else
                        {
                            this.RaiseResponse(response);
                        }
                    }
                    else
                    {
                        // A null element, from FlushPendingQueries or from a failed send, becomes
                        // an error response that is raised like a real one.
                        response = new IQResponseEventArgs(IQResponseType.error, this.UserState);

                        base.Succeeded = response.State == IQResponseType.response;

                        this.RaiseResponse(response);
                    }
                }
                catch (Exception ex)
                {
                    Trace.WriteLine(ex.Message);
                }
                base.MarkDone();
                return true;
            }

            /// <summary>
            /// Null until the request is first written.
            /// </summary>
            public string Id
            {
                get { return id; }
            }

            public IQResponseEventArgs Response
            {
                get
                {
                    // Built lazily, so callers read an error response instead of null while no
                    // answer has arrived.
                    if (response == null)
                    {
                        response = new IQResponseEventArgs(IQResponseType.error, UserState);
                    }
                    return response;
                }
            }

            public IQResponseType State
            {
                // Reports error until HandleResponse has stored an answer. A cancellation does not
                // store one.
                get
                {
                    if (response == null)
                    {
                        return IQResponseType.error;
                    }
                    return response.State;
                }
            }

            public int Progress
            {
                get { return base.ProgressPercentage; }
            }

            public IQPacket RequestPacket
            {
                // Null when the wrapped packet is not an IQPacket, which can happen through the
                // constructor that takes a plain Packet.
                get { return packet as IQPacket; }
            }

            /// <summary>
            /// Explicit, so the pending table sees the task's cancelled state when it sweeps
            /// entries.
            /// </summary>
            bool IResponseHandler.IsCancelled
            {
                get { return base.IsCancelled; }
            }
        }

        /// <summary>
        /// A message request with the same queue-and-register flow as IQRequest, but with a single
        /// answer. HandleResponse always returns true, progress steps through 25, 50, 75 and 100,
        /// and success means the answer's state is notify.
        /// </summary>
        public class MsgRequest : XmlPacket, IDisposable, IResponseHandler, IMsgRequest, IAsyncTask, IAsyncResult, IAsyncTaskEvents, IAsyncTaskControl
        {
            internal Connector connector;
            private string id;
            private MsgResponseEventHandler handler;
            private MsgResponseEventArgs response;

            public MsgRequest(MsgPacket packet, AsyncTaskCallback asyncTaskCallback, object localState)
                : base(packet)
            {
                base.Completed += asyncTaskCallback;
                this.UserState = localState;
            }

            public MsgRequest(MsgPacket packet, MsgResponseEventHandler responseHandler, object localState)
                : base(packet)
            {
                handler = responseHandler;
                this.UserState = localState;
            }

            protected internal override void Write(Connector connector, StreamWriter writer)
            {
                this.connector = connector;

                // Progress is 25 before writing and 50 after. As in IQRequest, the id is assigned
                // once and the handler is registered before the bytes are written.
                base.ReportProgress(25);

                if (string.IsNullOrEmpty(id))
                {
                    id = connector.NextPacketId();
                    packet.Id = id;
                }

                connector.AddQueryHandler(id, this);

                base.Write(connector, writer);

                base.ReportProgress(50);
            }

            public override void Cancel()
            {
                // Runs only while the request is unfinished. Queue and pending removal happen only
                // if the request has been written; then a cancelled response is raised and the
                // request is marked done.
                if (!base.IsCompleted)
                {
                    base.Cancel();

                    Connector current = this.connector;

                    if (current != null && id != null)
                    {
                        this.connector.RemoveFromQueue(this);
                        current.TryRemoveQueryHandler(id);
                    }
                    this.RaiseResponse(new MsgResponseEventArgs(MsgResponseType.cancelled, UserState));

                    base.MarkDone();

                    this.connector = null;
                }
            }

            private void RaiseResponse(MsgResponseEventArgs e)
            {
                MsgResponseEventHandler current = handler;

                if (current != null)
                {
                    // The sender passed to the handler is the connector the request was written
                    // on, or null if it was never written.
                    current(this.connector, e);
                }
            }

            public bool HandleResponse(object sender, XmlElement packet)
            {
                try
                {
                    // Every call ends the request, including one with a null element from
                    // FlushPendingQueries or a failed send. The answer or an error response is
                    // raised, and true is returned so the entry is released.
                    base.ReportProgress(75);

                    if (packet != null)
                    {
                        response = new MsgResponseEventArgs(packet, this.UserState);
                    }
                    else
                    {
                        response = new MsgResponseEventArgs(MsgResponseType.error, this.UserState);
                    }
                    base.Succeeded = response.State == MsgResponseType.notify;

                    base.ReportProgress(100);
                    this.RaiseResponse(response);
                }
                catch (Exception ex)
                {
                    Trace.WriteLine(ex.Message);
                }
                base.MarkDone();
                return true;
            }

            public string Id
            {
                get { return id; }
            }

            public MsgResponseEventArgs Response
            {
                get
                {
                    if (response == null)
                    {
                        // Built lazily, with an error state, while no answer has arrived.
                        response = new MsgResponseEventArgs(MsgResponseType.error, base.AsyncState);
                    }
                    return response;
                }
            }

            public MsgResponseType State
            {
                get
                {
                    if (response == null)
                    {
                        return MsgResponseType.error;
                    }
                    return response.State;
                }
            }

            public MsgPacket RequestPacket
            {
                get { return packet as MsgPacket; }
            }

            bool IResponseHandler.IsCancelled
            {
                get { return base.IsCancelled; }
            }
        }
    }
}
