/*
 * Runs a sync session with a device over an ATC client, with a background listener that turns
 * incoming device messages into handler calls and completed wait operations. OpenDevice picks a
 * buddy record, either from the device prefs file or from a generated test record that also sets
 * PairingState. Open then registers the fixed handlers and an idle waiter, opens the client and,
 * only if that succeeds, starts the listener. The listener reads messages while the connection is
 * open and matches each one by its Command string, first against subscriptions and then against
 * registered waiters, and it closes the connection when it stops. Methods that expect a reply
 * create their waiters before they send anything, and Close fails every waiter that is still
 * pending.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;
using ZALRELIN.Device;
using ZALRELIN.Device.IOS.Protocols.ATCCommands;

namespace ZALRELIN.Connections.IOSConnection
{
    public partial class IosConnection : BaseConnection
    {
        /// <summary>
        /// Device-level connection that supplies the device file system and the device handle; the
        /// same object is also passed to the base class.
        /// </summary>
        private readonly IosDeviceConnection _connection;
        /// <summary>
        /// Null until the first Open, and replaced with a new client each time Open runs.
        /// </summary>
        private AtcClient _syncClient;
        /// <summary>
        /// Uppercase hex form of the record's GuidLo, which is what AtcClient.Open receives.
        /// </summary>
        private string _deviceUid;
        /// <summary>
        /// Taken from the device info in a ready-for-sync message; SignWithGrappa returns null
        /// while this is null.
        /// </summary>
        private byte[] _grappa;
        /// <summary>
        /// Copied from AtcClient.Flags after a successful Open and exposed through SyncProcessId;
        /// zero before that.
        /// </summary>
        private int _wirelessBuddyFlags;
        /// <summary>
        /// Set by the ready-for-sync handler and cleared by the idle handler.
        /// </summary>
        private bool _isReadyForSync;
        private NotificationProxyManager _notificationProxy;
        /// <summary>
        /// Guards the handler registration in Open, so the six subscriptions are added once per
        /// connection object.
        /// </summary>
        private bool _subscribed;
        /// <summary>
        /// Idle waiter created by Open; it is disposed and replaced on every Open, and
        /// GetIdleOperation recreates it if it is null.
        /// </summary>
        private ISyncOperation _idleOperation;

        /// <summary>
        /// Occurs each time when some ATC command was recieved
        /// </summary>
        public event AtcCommandRecievedHandler AtcCommandRecieved;

        /// <summary>
        /// Number of bytes read from the prefs file; OpenDevice accepts a record only when one Read
        /// returns at least this many.
        /// </summary>
        private const int WirelessBuddyIdLength = 104;
        private const string ITunesPrefsPath = @"/iTunes_Control/iTunes/iTunesPrefs";

        /// <summary>
        /// Each name is compared exactly, with string.Equals, to the Command value of a received
        /// message.
        /// </summary>
        private const string IdleNotification = "com.apple.itunes.idle";
        private const string AtcCommandNotification = "com.apple.syncdefaults.syncing-state";
        private const string SyncRefusedNotification = "com.apple.companion_app.sync_refusal";
        private const string ReadyForSyncNotification = "com.apple.itunes.syncMobileDeviceReady";
        private const string PingNotification = "com.apple.companion_app.refresh_device";
        private const string LockdownResetNotification = "com.apple.mobile.lockdown_cache-cleared";
        private const string SyncStartedNotification = "com.apple.itunes.backupAllowed";
        private const string SyncFailedNotification = "com.apple.itunes.deviceSyncPrefsRefused";
        private const string SyncFinishedNotification = "com.apple.syncdefaults.syncable-classes-changed";
        /// <summary>
        /// Key the listener reads from each message to get its notification name; a missing or
        /// empty value causes the message to be dropped.
        /// </summary>
        private const string CommandKey = "Command";
        /// <summary>
        /// Integer read from a matching message into the waiter's ResultCode, with 0 used when the
        /// key is absent.
        /// </summary>
        private const string ResultKey = "ResultCode";
        private const string ListenerErrorFormat = "Notification listener failed: {0}";

        /// <summary>
        /// Open sets this to false, and it becomes true again only when the idle notification is
        /// handled; it backs IsListening.
        /// </summary>
        private bool _isListenAvailable = true;

        /// <summary>
        /// Serialises Open against Close, so waiters cannot be cancelled while Open is still
        /// registering subscriptions and the idle waiter.
        /// </summary>
        private readonly object _syncRoot = new object();

        /// <exclude />
        public IosConnection(IosDeviceConnection connection)
            : base(connection, "WorkingWiFiConnection")
        {
            _connection = connection;
            // The manager keeps a reference back to this connection so its listener thread can
            // call IsOpen, ReadNotification and Close.
            _notificationProxy = new NotificationProxyManager(this);
            if (Logger.IsEnabled(LogLevel.Debug))
                TraceEnabled = true;
        }

        /// <summary>
        /// On a suspected cleanup, Close runs first so that pending waiters are failed before the
        /// base class releases its resources.
        /// </summary>
        protected override void CleanResources(bool suspected)
        {
            if (suspected)
                Close();
            base.CleanResources(suspected);
        }

        /// <summary>
        /// Because of the short-circuit, OpenDevice runs only after the base connection has
        /// succeeded.
        /// </summary>
        protected override bool Connect(DeviceProperties options, bool checkAccess)
        {
            return base.Connect(options, checkAccess) && OpenDevice();
        }

        /// <exclude />
        private bool OpenDevice()
        {
            var fileSystem = _connection.DeviceFileSystem;
            // If the prefs file is missing, PairingState is set, and WaitForAtcCommand later
            // aborts its waiters for as long as it stays set.
            if (fileSystem.IsExists(ITunesPrefsPath))
            {
                var buf = new byte[WirelessBuddyIdLength];
                var length = 0;
                using (var stream = fileSystem.GetDeviceFile(ITunesPrefsPath, FileSystemAccess.Read))
                {
                    // Only one Read call is made, so a stream that returns fewer bytes on the
                    // first call counts as a short record.
                    length = stream.Read(buf, 0, buf.Length);
                }
                // A short read falls through to the test record below, but unlike a missing file
                // it leaves PairingState unchanged.
                if (length >= WirelessBuddyIdLength)
                    return Open(buf);
            }
            else
                PairingState = true;
            // Reached when the file is missing or too short; see TestId for which fields are fixed
            // and which are random.
            return Open(WirelessBuddyId.TestId);
        }

        /// <exclude />
        public bool PairingState { get; set; }

        /// <exclude />
        private bool Open(WirelessBuddyId wirelessBuddy)
        {
            // Only GuidLo forms the uid, written as uppercase hex with no padding; for example, a
            // GuidLo of 255 gives "FF".
            var deviceUid = wirelessBuddy.GuidLo.ToString("X");
            return Open(deviceUid);
        }

        /// <exclude />
        private bool Open(string deviceUid)
        {
            var result = false;
            lock (_syncRoot)
            {
                _deviceUid = deviceUid;
                // Listening is reported as unavailable from this point until the listener delivers
                // the idle notification.
                _isListenAvailable = false;

                // Subscriptions are added before the listener starts so that no early notification
                // goes without its handler. They are added on the first Open only, so calling Open
                // again does not add handlers alongside the existing ones.
                if (!_subscribed)
                {
                    _notificationProxy.Subscribe(IdleNotification, OnIdle);
                    _notificationProxy.Subscribe(AtcCommandNotification, OnAtcCommand);
                    _notificationProxy.Subscribe(SyncRefusedNotification, OnSyncRefused);
                    _notificationProxy.Subscribe(ReadyForSyncNotification, OnReadyForSync);
                    _notificationProxy.Subscribe(PingNotification, OnPing);
                    _notificationProxy.Subscribe(LockdownResetNotification, OnLockdownReset);
                    _subscribed = true;
                }

                // Disposing the old idle waiter removes it from the manager's waiter list, so a
                // reopen does not leave a stale waiter behind.
                if (_idleOperation != null)
                {
                    ((IDisposable)_idleOperation).Dispose();
                    _idleOperation = null;
                }
                // The idle waiter is registered before the listener starts, so the first idle
                // message can complete it.
                _idleOperation = _notificationProxy.Wait(IdleNotification);

                _syncClient = new AtcClient(ServiceConnection);
                // If the client fails to open, the listener is not started and _isListenAvailable
                // stays false.
                result = _syncClient.Open(_connection.Device, deviceUid);
                if (result)
                {
                    _wirelessBuddyFlags = _syncClient.Flags;
                    // Start does nothing while a listener is already running, so a reopen keeps
                    // using the existing thread.
                    _notificationProxy.Start();
                }
            }
            return result;
        }

        public override void Close()
        {
            lock (_syncRoot)
            {
                // Every pending waiter completes with failure, while subscriptions stay in place;
                // the listener loop ends once IsOpen turns false after base.Close.
                _notificationProxy.CancelAll();
            }
            base.Close();
        }

        /// <exclude />
        private ISyncOperation GetIdleOperation()
        {
            // Recreated when it is null, for example after the idle waiter has been set to null.
            if (_idleOperation == null)
            {
                _idleOperation = _notificationProxy.Wait(IdleNotification);
            }
            return _idleOperation;
        }

        /// <exclude />
        private void OnSyncRefused(string command, PlistDictionary msgPList)
        {
            // Runs on the listener thread; Close fails the pending waiters, and the listener loop
            // then exits because IsOpen is false.
            Close();
        }

        /// <exclude />
        private void OnPing(string command, PlistDictionary msgPList)
        {
            // LastActivity is saved and then restored, so answering the device's ping does not
            // count as activity and KeepAlive still sends its own ping when the interval runs out.
            var lastActivity = _syncClient.LastActivity;
            RespondToPing();
            _syncClient.LastActivity = lastActivity;
        }

        /// <exclude />
        private void OnLockdownReset(string command, PlistDictionary msgPList)
        {
            Close();
        }

        /// <exclude />
        private void OnIdle(string command, PlistDictionary msgPList)
        {
            // An idle notification cancels readiness and lets IsListening report true again.
            _isReadyForSync = false;
            _isListenAvailable = true;
        }

        /// <exclude />
        private void OnAtcCommand(string command, PlistDictionary msgPList)
        {
            // The delegate is copied to a local first, so removing the last handler between the
            // null check and the call cannot cause a null call.
            var handler = AtcCommandRecieved;
            if (handler != null)
                handler(command, msgPList);
        }

        /// <exclude />
        public ISyncOperation WaitForAtcCommand(SyncCompletedHandler callback, object state)
        {
            // When the connection is closed, the caller gets an operation that has already
            // completed with failure instead of one that is registered.
            if (!IsOpen)
                return new CompletedSyncOperation(false, callback, state);

            var operation = _notificationProxy.Wait(AtcCommandNotification, true, callback, state);
            // While pairing, or when the client is not available, the waiter is aborted at once,
            // so the caller gets a finished operation rather than one waiting for a command.
            if (PairingState || !_syncClient.IsAvailable())
                operation.Abort();

            return operation;
        }

        /// <exclude />
        public bool SendFileProgress(string guid, SyncOptions syncOptions, long current, long total)
        {
            // Like the other send methods, this returns false without touching the client while
            // the connection is closed.
            if (!IsOpen)
                return false;
            return _syncClient.SendFileProgress(guid, syncOptions, current, total);
        }

        /// <exclude />
        public bool SendFileStatus(string guid, SyncOptions syncOptions, int status)
        {
            if (!IsOpen)
                return false;
            return _syncClient.SendFileStatus(guid, syncOptions, status);
        }

        /// <exclude />
        public bool SendResult(int code)
        {
            if (!IsOpen)
                return false;
            return _syncClient.SendResult(code);
        }

        /// <exclude />
        public bool SendCommand(string command)
        {
            if (!IsOpen)
                return false;
            return _syncClient.SendCommand(command);
        }

        /// <exclude />
        public ISyncOperation RequestSync()
        {
            return RequestSync((SyncCompletedHandler)null, null);
        }

        /// <exclude />
        public ISyncOperation RequestSync(SyncCompletedHandler callback, object state)
        {
            // Nothing is sent here; the method only waits. The failed and idle waiters start with
            // success false, and because Complete ANDs that flag, they report failure even when
            // their own notification arrives.
            var started = _notificationProxy.Wait(SyncStartedNotification, true);
            var failed = _notificationProxy.Wait(SyncFailedNotification, false);
            var idle = _notificationProxy.Wait(IdleNotification, false);
            var operations = new ISyncOperation[3];
            operations[0] = started;
            operations[1] = failed;
            operations[2] = idle;
            // The started waiter is given as the composite's main operation.
            var result = new CompositeSyncOperation(operations, CompositeSyncOperation.CompletionMode.MainOperation, started, callback, state);
            return result;
        }

        /// <exclude />
        public ISyncOperation WaitForIdle()
        {
            // The waiter starts with success true, so it succeeds if the idle notification
            // completes it and fails if CancelAll does.
            var result = _notificationProxy.Wait(IdleNotification, true);
            return result;
        }

        /// <exclude />
        public bool KeepAlive(int interval)
        {
            if (IsOpen)
            {
                // The difference is taken in int milliseconds; for example, with LastActivity
                // 10000, TickCount 16000 and interval 5000, 6000 > 5000, so a ping is sent, while
                // a smaller gap returns true without sending anything.
                if (Environment.TickCount - _syncClient.LastActivity > interval)
                    return _syncClient.Ping();
                return true;
            }
            return false;
        }

        /// <exclude />
        public bool Ping()
        {
            if (IsOpen)
                return _syncClient.Ping();
            return false;
        }

        /// <exclude />
        public bool RespondToPing()
        {
            if (IsOpen)
                return _syncClient.RespondToPing();
            return false;
        }

        /// <exclude />
        public bool CancelSync(SyncOptions syncOptions)
        {
            // This checks only that a client exists, not IsOpen, so a client from an earlier Open
            // can still be asked to cancel.
            if (_syncClient == null)
                return false;
            return _syncClient.Cancel(true);
        }

        /// <exclude />
        public bool SendBeginSync(string guid, SyncOptions syncOptions, string anchor)
        {
            if (!IsOpen)
                return false;
            return _syncClient.BeginSync(guid, syncOptions, anchor);
        }

        /// <exclude />
        public ISyncOperation BeginSync(string guid, SyncOptions syncOptions, string anchor, SyncCompletedHandler callback, object state)
        {
            // The waiters are registered before the request is sent, so a quick reply from the
            // device still finds them.
            var started = _notificationProxy.Wait(SyncStartedNotification);
            var failed = _notificationProxy.Wait(SyncFailedNotification);
            var operations = new ISyncOperation[2];
            operations[0] = started;
            operations[1] = failed;
            var result = new CompositeSyncOperation(operations, CompositeSyncOperation.CompletionMode.MainOperation, started, callback, state);
            // When the send fails, the composite is aborted but still returned, so the caller gets
            // an operation in every case.
            if (SendBeginSync(guid, syncOptions, anchor))
                return result;
            ((SyncOperation)result).Abort();
            return result;
        }

        /// <exclude />
        public bool SendSyncRequest(string guid, SyncOptions syncOptions, string anchor, PlistDictionary data, string actionInfo)
        {
            if (!IsOpen)
                return false;
            return _syncClient.SendSyncRequest(guid, syncOptions, anchor, data, actionInfo);
        }

        /// <exclude />
        public ISyncOperation BeginSyncRequest(string guid, SyncOptions syncOptions, string anchor, PlistDictionary data, string actionInfo, SyncCompletedHandler callback, object state)
        {
            var started = _notificationProxy.Wait(SyncStartedNotification);
            var failed = _notificationProxy.Wait(SyncFailedNotification);
            var operations = new ISyncOperation[2];
            operations[0] = started;
            operations[1] = failed;
            var result = new CompositeSyncOperation(operations, CompositeSyncOperation.CompletionMode.MainOperation, started, callback, state);
            // Same pattern as BeginSync: the waiters are created first, and if the send fails the
            // composite is aborted and returned.
            if (SendSyncRequest(guid, syncOptions, anchor, data, actionInfo))
                return result;
            ((SyncOperation)result).Abort();
            return result;
        }

        /// <exclude />
        public bool SendSyncProgress(string guid, SyncOptions syncOptions, int preemptive)
        {
            // A percentage is scaled to a fraction with a total of 0; for example, a preemptive
            // value of 45 is sent as 0.45.
            return SendSyncProgress(guid, syncOptions, preemptive / 100.0, 0.0);
        }

        /// <exclude />
        public bool SendSyncProgress(string guid, SyncOptions syncOptions, double displayValue, double total)
        {
            if (!IsOpen)
                return false;
            return _syncClient.SendSyncProgress(guid, syncOptions, displayValue, total);
        }

        /// <exclude />
        private bool RequestReadyForSync(SyncOptions syncOptions)
        {
            if (!IsOpen)
                return false;
            return _syncClient.RequestReadyForSync(syncOptions);
        }

        /// <exclude />
        public ISyncOperation WaitReadyForSync(SyncOptions syncOptions, SyncCompletedHandler callback, object state)
        {
            // The ready waiter is created before the request, so a fast reply is still caught; the
            // failed waiter starts with success false.
            var ready = _notificationProxy.Wait(ReadyForSyncNotification, true);
            var failed = _notificationProxy.Wait(SyncFailedNotification, false);
            var operations = new ISyncOperation[2];
            operations[0] = ready;
            operations[1] = failed;
            var result = new CompositeSyncOperation(operations, CompositeSyncOperation.CompletionMode.MainOperation, ready, callback, state);
            // If the request cannot be sent, for example because the connection is closed, the
            // composite is aborted and returned.
            if (!RequestReadyForSync(syncOptions))
                ((SyncOperation)result).Abort();
            return result;
        }

        /// <exclude />
        private void OnReadyForSync(string command, PlistDictionary msgPList)
        {
            // The flag is set before the message is parsed, so it is true even when
            // deserialisation returns something other than the expected type.
            _isReadyForSync = true;
            var serializer = new AirCommandSerializer();
            var readyMsg = serializer.Deserialize(msgPList, typeof(ReadyForSync)) as AirCommand<ReadyForSync>;
            // If the cast yields null, the _grappa value from any earlier message is kept.
            if (readyMsg != null) _grappa = readyMsg.Params.DeviceInfo.Grappa;
        }

        /// <exclude />
        public bool FinishSync(SyncOptions syncOptions)
        {
            if (!IsOpen)
                return false;
            return _syncClient.FinishSync(syncOptions);
        }

        /// <exclude />
        public ISyncOperation WaitForSyncFinished(SyncCompletedHandler callback, object state)
        {
            // Nothing is sent here; started and finished start with success true and failed with
            // success false.
            var started = _notificationProxy.Wait(SyncStartedNotification, true);
            var finished = _notificationProxy.Wait(SyncFinishedNotification, true);
            var failed = _notificationProxy.Wait(SyncFailedNotification, false);
            var operations = new ISyncOperation[3];
            operations[0] = finished;
            operations[1] = started;
            operations[2] = failed;
            // Unlike the other composites, this one uses AnyOperation mode and names the failed
            // waiter as its main operation.
            var result = new CompositeSyncOperation(operations, CompositeSyncOperation.CompletionMode.AnyOperation, failed, callback, state);
            return result;
        }

        /// <exclude />
        public byte[] SignWithGrappa(byte[] data)
        {
            // Returns null when the connection is closed, when no grappa has been received, or
            // when no data is given; both lengths are passed explicitly.
            if (!IsOpen || _grappa == null || data == null)
                return null;
            return _syncClient.CreateSignature(_grappa, _grappa.Length, data, data.Length);
        }

        /// <exclude />
        private PlistDictionary ReadNotification()
        {
            // Returns null both when the connection is closed and when no message is waiting; the
            // listener tells these apart by checking IsOpen again.
            if (IsOpen)
            {
                PlistDictionary message;
                if (_syncClient.TryReceive(out message))
                    return message;
            }
            return null;
        }

        /// <exclude />
        public bool IsReadyForSync
        {
            get { return _isReadyForSync; }
        }

        /// <exclude />
        public bool IsListening
        {
            get { return _isListenAvailable; }
        }

        /// <summary>
        /// Returns current device UID
        /// </summary>
        public string DeviceUid
        {
            get
            {
                // Stays empty when the prefs file is missing or when the read is shorter than the
                // threshold below.
                var deviceUid = string.Empty;
                if (_connection.DeviceFileSystem.IsExists(ITunesPrefsPath))
                {
                    var buf = new byte[WirelessBuddyIdLength];
                    var length = 0;
                    using (var stream = _connection.DeviceFileSystem.GetDeviceFile(ITunesPrefsPath, FileSystemAccess.Read))
                    {
                        length = stream.Read(buf, 0, buf.Length);
                        // The threshold works out to 104 - 33 = 71 bytes.
                        if (length >= WirelessBuddyIdLength - 33)
                        {
                            var guid = new byte[16];
                            // The bytes are copied in reverse order: guid[0] comes from buf[71]
                            // and guid[15] from buf[56].
                            for (int i = 0; i < guid.Length; i++)
                            {
                                guid[i] = buf[guid.Length - i + 55];
                            }
                            // Guid's string form is the lowercase hyphenated format, and the
                            // byte-array constructor reads the first three groups as
                            // little-endian.
                            deviceUid = new Guid(guid).ToString();

                        }
                    }
                }
                return deviceUid;
            }
        }

        /// <exclude />
        public int SyncProcessId
        {
            get
            {
                return _wirelessBuddyFlags;
            }
        }

        /// <exclude />
        public NotificationProxyManager NotificationProxy
        {
            get { return _notificationProxy; }
        }

        /// <exclude />
        public class NotificationProxyManager
        {
            /// <summary>
            /// The connection that owns this manager; Listen polls it, reads messages through it
            /// and closes it.
            /// </summary>
            private IosConnection _owner;
            /// <summary>
            /// Set by Start and cleared only after Listen has closed the owner, so a later Open can
            /// start a new listener.
            /// </summary>
            private bool _running;
            /// <summary>
            /// Keyed by the subscription object itself, so the same name can have several handlers.
            /// Changes to this dictionary are made under _lock.
            /// </summary>
            private Dictionary<Subscription, string> _subscriptions = new Dictionary<Subscription, string>();
            /// <summary>
            /// Each NotificationWaiter adds itself here in its constructor and removes itself when
            /// it completes or is disposed.
            /// </summary>
            private List<NotificationWaiter> _waiters = new List<NotificationWaiter>();
            /// <summary>
            /// Guards both _subscriptions and _waiters.
            /// </summary>
            private object _lock = new object();
            private AutoResetEvent _signal = new AutoResetEvent(false);

            /// <exclude />
            public NotificationProxyManager(IosConnection owner)
            {
                _owner = owner;
            }

            /// <exclude />
            public void Start()
            {
                // A thread-pool thread is queued only when no listener is marked as running.
                if (!_running)
                {
                    _running = true;
                    ThreadPool.QueueUserWorkItem(new WaitCallback(Listen));
                }
            }

            /// <exclude />
            internal void AddWaiters(ICollection<NotificationWaiter> waiters)
            {
                lock (_lock)
                {
                    foreach (var waiter in waiters)
                    {
                        _waiters.Add(waiter);
                    }
                }
            }

            /// <exclude />
            internal ICollection<NotificationWaiter> TakeWaiters(string notification)
            {
                var result = new List<NotificationWaiter>();
                lock (_lock)
                {
                    // The loop runs backwards so that RemoveAt does not shift entries that have
                    // not been visited yet; as a result, the returned list is in reverse
                    // registration order.
                    for (int i = _waiters.Count - 1; i >= 0; i--)
                    {
                        var waiter = _waiters[i];
                        if (string.Equals(waiter.Notification, notification))
                        {
                            result.Add(waiter);
                            _waiters.RemoveAt(i);
                        }
                    }
                }
                return result;
            }

            /// <exclude />
            public ISyncOperation Wait(string notification, bool success)
            {
                return Wait(notification, success, (SyncCompletedHandler)null, null);
            }

            /// <exclude />
            public ISyncOperation Wait(string notification)
            {
                return Wait(notification, true, (SyncCompletedHandler)null, null);
            }

            /// <exclude />
            public ISyncOperation Wait(string notification, bool success, SyncCompletedHandler callback, object state)
            {
                // Constructing the waiter registers it, so it can be completed from this point on,
                // even before the caller holds it.
                var waiter = new NotificationWaiter(this, notification, success, callback, state);
                return waiter;
            }

            /// <exclude />
            private void Listen(object state)
            {
                try
                {
                    // Any handler that closes the owner ends the loop after the current message.
                    while (_owner.IsOpen)
                    {
                        var message = _owner.ReadNotification();
                        if (message != null)
                        {
                            var notification = message.GetString(CommandKey);
                            if (!string.IsNullOrEmpty(notification))
                            {
                                List<KeyValuePair<Subscription, string>> subscriptions;
                                lock (_lock)
                                {
                                    // The subscriptions are copied under the lock, so they can be
                                    // added or removed while handlers run.
                                    subscriptions = new List<KeyValuePair<Subscription, string>>(_subscriptions);
                                }
                                // Handlers run on a snapshot without _lock held, so a handler may
                                // wait for another thread using this manager.
                                foreach (var subscription in subscriptions)
                                {
                                    // Every subscription with the matching name runs, in the
                                    // dictionary's enumeration order.
                                    if (string.Equals(subscription.Value, notification))
                                    {
                                        if (subscription.Key.Handler != null)
                                            subscription.Key.Handler(notification, message);
                                    }
                                }
                                lock (_lock)
                                {
                                    // A copy is iterated because Complete removes each waiter from
                                    // _waiters; Monitor is reentrant, so Complete can take _lock
                                    // again from inside this block.
                                    var waiters = _waiters.ToArray();
                                    foreach (var waiter in waiters)
                                    {
                                        if (string.Equals(waiter.Notification, notification))
                                            waiter.Complete(true, message);
                                    }
                                }
                            }
                        }
                        else if (_owner.IsOpen)
                        {
                            // A 1 ms sleep between empty reads keeps the loop from spinning while
                            // the connection stays open.
                            Thread.Sleep(1);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // An exception is logged only while the owner is still open; one raised after
                    // close is not logged.
                    if (_owner.IsOpen)
                        Logger.Write(string.Format(ListenerErrorFormat, ex.ToString()), LogLevel.Error);
                }
                // Both a normal loop exit and an exception reach this point, so the owner is
                // always closed before _running is cleared.
                _owner.Close();
                _running = false;
            }

            /// <exclude />
            public void CancelAll()
            {
                lock (_lock)
                {
                    // Each pending waiter completes with received false, which leaves CompletedBy
                    // unset and makes IsSuccess false.
                    var waiters = _waiters.ToArray();
                    foreach (var waiter in waiters)
                    {
                        waiter.Complete(false, null);
                    }
                }
            }

            /// <exclude />
            public object Subscribe(string notification, AtcCommandRecievedHandler handler)
            {
                return AddSubscription(notification, handler);
            }

            /// <exclude />
            public object AddSubscription(string notification, AtcCommandRecievedHandler handler)
            {
                // Each call creates a new Subscription key, so adding the same name and handler
                // twice gives two entries that both run; the returned object is the token for
                // Unsubscribe.
                var subscription = new Subscription(notification, handler);
                lock (_lock)
                {
                    _subscriptions.Add(subscription, notification);
                }
                return subscription;
            }

            /// <exclude />
            public bool Unsubscribe(object subscription)
            {
                var result = false;
                if (subscription != null)
                {
                    lock (_lock)
                    {
                        // Returns false for a token that is not present, for example one that was
                        // already removed; a token of another type makes the cast throw.
                        result = _subscriptions.Remove((Subscription)subscription);
                    }
                }
                return result;
            }

            /// <exclude />
            private void Register(string notification, NotificationWaiter waiter)
            {
                // Register and Unregister are called only by NotificationWaiter, from its
                // constructor and from its Unregister.
                lock (_lock)
                {
                    _waiters.Add(waiter);
                }
            }

            /// <exclude />
            private void Unregister(NotificationWaiter waiter)
            {
                lock (_lock)
                {
                    _waiters.Remove(waiter);
                }
            }

            /// <exclude />
            internal class NotificationWaiter : SyncOperation
            {
                private NotificationProxyManager _owner;
                private string _notification;
                private bool _registered;
                private PlistDictionary _message;

                /// <exclude />
                public NotificationWaiter(NotificationProxyManager owner, string notification, bool success, SyncCompletedHandler callback, object state)
                    : base(callback, state)
                {
                    _owner = owner;
                    _notification = notification;
                    // This is the initial outcome; Complete can only lower it to false.
                    IsSuccess = success;
                    Register();
                }

                protected override void Dispose(bool disposing)
                {
                    // Only an explicit Dispose removes the waiter from the list; the finalizer
                    // path only drops the owner reference.
                    if (disposing)
                        Unregister();
                    _owner = null;
                    base.Dispose(disposing);
                }

                /// <exclude />
                private void Register()
                {
                    _owner.Register(_notification, this);
                    _registered = true;
                }

                /// <exclude />
                private void Unregister()
                {
                    // The _registered flag means that a Complete followed by Dispose removes the
                    // waiter from the list only once.
                    if (_registered)
                    {
                        _owner.Unregister(this);
                        _registered = false;
                    }
                }

                /// <exclude />
                internal void Complete(bool received, PlistDictionary message)
                {
                    // Unregistering first means later notifications and CancelAll can no longer
                    // reach this waiter.
                    Unregister();
                    _message = message;
                    if (received)
                    {
                        CompletedBy = _notification;
                        if (message != null)
                            ResultCode = message.GetInt(ResultKey, 0);
                    }
                    // For example, a waiter created with success true that is completed by
                    // CancelAll ends false, and one created with false ends false even when its
                    // notification arrives.
                    IsSuccess &= received;
                    SetCompleted();
                }

                protected override void OnCompleted(SyncCompletedEventArgs args)
                {
                    base.OnCompleted(args);
                }

                /// <exclude />
                public string Notification
                {
                    get { return _notification; }
                }

                /// <exclude />
                public PlistDictionary Message
                {
                    get { return _message; }
                }

                /// <exclude />
                public override object Result
                {
                    get { return _message; }
                }
            }
        }

        /// <summary>
        /// Reference-type key for _subscriptions; the listener matches on the dictionary value, not
        /// on this Notification field.
        /// </summary>
        private class Subscription
        {
            public AtcCommandRecievedHandler Handler;
            public string Notification;

            public Subscription(string notification, AtcCommandRecievedHandler handler)
            {
                Notification = notification;
                Handler = handler;
            }
        }

        /// <summary>
        /// Fields are laid out in declaration order with no padding; for example, GuidLo starts at
        /// byte offset 12, after 4 + 4 + 1 + 1 + 1 + 1 bytes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        internal struct WirelessBuddyId
        {
            /// <exclude />
            public uint Marker;
            /// <exclude />
            public uint Version;
            /// <exclude />
            public byte Domain;
            /// <exclude />
            public byte Url;
            /// <exclude />
            public byte Reserved1;
            /// <exclude />
            public byte Reserved2;
            /// <exclude />
            public ulong GuidLo;
            /// <exclude />
            public ulong GuidHi;
            /// <exclude />
            public byte OS;
            /// <exclude />
            public byte Reserved3;
            /// <exclude />
            public byte Reserved4;
            /// <exclude />
            public byte Reserved5;
            /// <exclude />
            public ushort Reserved6;
            /// <exclude />
            public byte InputDomain;
            /// <exclude />
            public ushort Reserved7;
            /// <exclude />
            public ulong DeviceID;
            /// <exclude />
            public uint Flags;
            /// <exclude />
            public byte Reserved8;
            /// <exclude />
            public ushort Reserved9;
            /// <exclude />
            public byte Reserved10;
            /// <exclude />
            public ushort Reserved11;
            /// <exclude />
            public byte Reserved12;
            /// <exclude />
            public ulong Random1;
            /// <exclude />
            public ulong Random2;
            /// <exclude />
            public byte Reserved13;
            /// <exclude />
            public byte Reserved14;
            /// <exclude />
            public ulong Reserved15;
            /// <exclude />
            public uint Reserved16;
            /// <exclude />
            public ushort Reserved17;
            /// <exclude />
            public byte Reserved18;
            /// <exclude />
            public byte Reserved19;
            /// <exclude />
            public byte Reserved20;
            /// <exclude />
            public uint Reserved21;
            /// <exclude />
            public byte Reserved22;
            /// <exclude />
            public ulong Reserved23;
            /// <exclude />
            public ushort Reserved24;
            /// <exclude />
            public ushort Reserved25;
            /// <exclude />
            public ulong Reserved26;
            /// <exclude />
            public ulong Reserved27;
            /// <exclude />
            public byte Reserved28;

            /// <exclude />
            public static WirelessBuddyId TestId
            {
                get
                {
                    // All fields set here are fixed, so GuidLo, and therefore the uid that Open
                    // derives from it, is the same on every call.
                    var result = new WirelessBuddyId
                                     {
                                         Marker = 0x74707266,
                                         Version = 0x00160001,
                                         Domain = 1,
                                         Url = 1,
                                         Reserved1 = 0,
                                         Reserved2 = 1,
                                         GuidLo = 7922087075060153240UL,
                                         GuidHi = 15444088864504619533UL,
                                         OS = 0,
                                         Reserved3 = 0,
                                         Reserved4 = 0,
                                         Reserved5 = 0,
                                         Reserved6 = 0,
                                         InputDomain = 0,
                                         Reserved7 = 0,
                                         DeviceID = 0,
                                         Flags = 0,
                                         Reserved8 = 0,
                                         Reserved9 = 0,
                                         Reserved10 = 0,
                                         Reserved11 = 0,
                                         Reserved12 = 0
                                     };
                    // A new Random is created on each call, and only Random1 and Random2 change
                    // between calls.
                    var rgen = new Random();
                    var high = (ulong)rgen.Next(Int32.MaxValue) << 0;
                    var low = (ulong)rgen.Next(Int32.MaxValue);
                    // Each Random field is the bitwise OR of two Next(Int32.MaxValue) results,
                    // each of which lies between 0 and 2147483646.
                    result.Random1 = high | low;
                    high = (ulong)rgen.Next(Int32.MaxValue) << 0;
                    low = (ulong)rgen.Next(Int32.MaxValue);
                    result.Random2 = high | low;
                    return result;
                }
            }
        }

        /// <exclude />
        public delegate void AtcCommandRecievedHandler(string command, PlistDictionary msgPList);
    }
}
