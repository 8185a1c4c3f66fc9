/*
 * Represents one device, identified by its uid, and keeps track of whether it is attached by
 * following DeviceManager's connect and disconnect events for that uid. Lockdown operations create
 * the lockdown client when needed; pairing and recovery first call Connect, while activation,
 * services and values first call StartSession, and each returns a DeviceError. The lockdown
 * client, AFC file system, IosConnection and DeviceServices are all created lazily. Detach and
 * Dispose close the session and release service locks, the sync connection and the file system,
 * whereas Attach only drops the old session and clears the disposed flag so the lazy getters work
 * again. Per-kind service locks and per-key monitor objects are also handed out to callers that
 * share the device.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;
using ZALRELIN.Device.IOS.Protocols;

namespace ZALRELIN.Connections.IOSConnection
{
    /// <exclude />
    public class IosDeviceConnection : IDisposable
    {
        private string _deviceUid;
        private MobileDevice _device;
        /// <summary>
        /// GCHandle created on first use of the obsolete Handle property and freed in
        /// Dispose(true).
        /// </summary>
        private IntPtr _handle;
        private LockdownClient _lockdownClient;
        private bool _disposed;
        private DeviceServices _services;
        /// <summary>
        /// Raised on attach and on a real detach, and also straight away for a new subscriber if
        /// the device is already attached.
        /// </summary>
        private DeviceStateChangedHandler _stateChanged;
        /// <summary>
        /// Separate locks guard the services objects, the resource locks, file system creation and
        /// sync connection creation, so these do not block one another.
        /// </summary>
        private object _servicesLock;
        private object _resourcesLock;
        private object _fileSystemLock;
        private object _syncConnectionLock;
        private AfcFileSystem _fileSystem;
        private IosConnection _syncConnection;
        /// <summary>
        /// Created on the first GetServiceLock call; ReleaseServices resets each lock but keeps the
        /// dictionary.
        /// </summary>
        private Dictionary<ServiceKind, ServiceLock> _serviceLocks;
        private Dictionary<AMDeviceResKey, object> _resourceLocks;

        /// <exclude />
        public IosDeviceConnection(string deviceUid)
        {
            _servicesLock = new object();
            _resourcesLock = new object();
            _fileSystemLock = new object();
            _syncConnectionLock = new object();
            _deviceUid = deviceUid;
            DeviceManager.Initialize(null);
            _device = DeviceManager.Instance.GetDevice(deviceUid);
            // These events are static, so this instance stays reachable through them until
            // Dispose(true) removes the handlers.
            DeviceManager.DeviceConnected += new DeviceEventHandler(OnDeviceConnected);
            DeviceManager.DeviceDisconnected += new DeviceEventHandler(OnDeviceDisconnected);
        }

        /// <exclude />
        ~IosDeviceConnection()
        {
            // Dispose(false) does nothing here, so the finalizer releases no resources.
            Dispose(false);
        }

        /// <inheritdoc />
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <exclude />
        protected void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Removal works with a new delegate because delegate equality compares the target
                // and the method.
                DeviceManager.DeviceConnected -= new DeviceEventHandler(OnDeviceConnected);
                DeviceManager.DeviceDisconnected -= new DeviceEventHandler(OnDeviceDisconnected);
                // Set before anything is released, so DeviceFileSystem and SyncConnection stop
                // creating new objects.
                _disposed = true;
                CloseSession();
                ReleaseServices();
                _device = null;
                if (_handle != IntPtr.Zero)
                {
                    // Freeing the Normal handle lets this object be collected.
                    GCHandle.FromIntPtr(_handle).Free();
                    _handle = IntPtr.Zero;
                }
            }
        }

        /// <exclude />
        private void ReleaseServices()
        {
            if (_serviceLocks != null)
            {
                // The locks are copied to an array before each one is reset.
                var locks = new ServiceLock[_serviceLocks.Values.Count];
                _serviceLocks.Values.CopyTo(locks, 0);
                foreach (var serviceLock in locks)
                {
                    serviceLock.Reset();
                }
            }
            // Read into a local, so the null check and Close act on the same object.
            var syncConnection = _syncConnection;
            if (syncConnection != null)
            {
                syncConnection.Close();
                _syncConnection = null;
            }
            var fileSystem = _fileSystem;
            if (fileSystem != null)
            {
                fileSystem.Close();
                _fileSystem = null;
            }
        }

        /// <exclude />
        private void CloseSession()
        {
            // The field is cleared before Dispose, so the next StartSession or Connect creates a
            // new client.
            var lockdownClient = _lockdownClient;
            if (lockdownClient != null)
            {
                _lockdownClient = null;
                lockdownClient.Dispose();
            }
        }

        /// <exclude />
        private DeviceError StartSession()
        {
            // NotConnected is returned when there is no device to build a client for.
            var result = DeviceError.NotConnected;
            if (_lockdownClient == null)
            {
                if (_device != null)
                    _lockdownClient = new LockdownClient(_device);
            }
            if (_lockdownClient != null)
                result = _lockdownClient.StartSession();
            return result;
        }

        /// <exclude />
        public DeviceError Connect()
        {
            var result = DeviceError.NotConnected;
            if (_lockdownClient == null)
            {
                if (_device != null)
                    _lockdownClient = new LockdownClient(_device);
            }
            if (_device != null)
                result = _lockdownClient.Connect();
            return result;
        }

        /// <exclude />
        public DeviceError StopSession()
        {
            var result = DeviceError.NotConnected;
            if (_lockdownClient != null)
                result = _lockdownClient.StopSession();
            return result;
        }

        /// <exclude />
        public bool IsPaired()
        {
            return _device != null && _device.IsPaired;
        }

        /// <exclude />
        public DeviceError Pair()
        {
            // Pair, Unpair, ValidatePair and EnterRecovery call Connect first and return its error
            // unchanged if it is not Success.
            var result = Connect();
            if (result == DeviceError.Success)
            {
                if (_lockdownClient != null)
                    result = _lockdownClient.Pair();
            }
            return result;
        }

        /// <exclude />
        public DeviceError Unpair()
        {
            var result = Connect();
            if (result == DeviceError.Success)
            {
                if (_lockdownClient != null)
                    result = _lockdownClient.Unpair();
            }
            return result;
        }

        /// <exclude />
        public DeviceError ValidatePair()
        {
            var result = Connect();
            if (result == DeviceError.Success)
            {
                if (_lockdownClient != null)
                    result = _lockdownClient.ValidatePair();
            }
            return result;
        }

        /// <exclude />
        public DeviceError EnterRecovery()
        {
            var result = Connect();
            if (result == DeviceError.Success && _lockdownClient != null)
                result = _lockdownClient.EnterRecovery();
            return result;
        }

        /// <exclude />
        public void RefreshDevice()
        {
            if (_device != null)
                _device.Refresh();
        }

        /// <exclude />
        public DeviceError Activate()
        {
            // Activation needs a session rather than just a connection, and it sends the device's
            // own ActivationRecord.
            var result = StartSession();
            if (result == DeviceError.Success)
            {
                if (_lockdownClient != null)
                    result = _lockdownClient.Activate(_device.ActivationRecord);
            }
            return result;
        }

        /// <exclude />
        public DeviceError Deactivate()
        {
            var result = StartSession();
            if (result == DeviceError.Success)
            {
                if (_lockdownClient != null)
                    result = _lockdownClient.Deactivate();
            }
            return result;
        }

        /// <exclude />
        public DeviceError StartService(string serviceName, out ServiceInfo service)
        {
            // service is set to null whenever the session step fails.
            var result = StartSession();
            if (result == DeviceError.Success && _lockdownClient != null)
                result = _lockdownClient.StartService(serviceName, out service);
            else
                service = null;
            return result;
        }

        /// <exclude />
        public DeviceError GetValue(string domain, string key, out object value)
        {
            // value stays null unless the lockdown client sets it.
            value = null;
            var result = StartSession();
            if (result == DeviceError.Success)
            {
                if (_lockdownClient != null)
                    result = _lockdownClient.GetValue(domain, key, out value);
            }
            return result;
        }

        /// <exclude />
        public DeviceError SetValue(string domain, string key, object value)
        {
            var result = StartSession();
            if (result == DeviceError.Success)
            {
                if (_lockdownClient != null)
                    result = _lockdownClient.SetValue(domain, key, value);
            }
            return result;
        }

        /// <exclude />
        private void OnDeviceConnected(DeviceEventArgs e)
        {
            // The uid is compared ignoring case; events for other devices are ignored.
            if (string.Equals(e.Device.Udid, DeviceUid, StringComparison.OrdinalIgnoreCase))
                Attach(e.Device);
        }

        /// <exclude />
        private void OnDeviceDisconnected(DeviceEventArgs e)
        {
            if (string.Equals(e.Device.Udid, DeviceUid, StringComparison.OrdinalIgnoreCase))
                Detach();
        }

        /// <exclude />
        internal void Attach(MobileDevice device)
        {
            // The old session is closed so a client built for the previous device object is not
            // reused; clearing _disposed lets the lazy getters create objects again.
            CloseSession();
            _device = device;
            _disposed = false;
            OnStateChanged(new DeviceStateChangedEventArgs(this));
        }

        /// <exclude />
        public void Detach()
        {
            // Taken before anything is released, so StateChanged is raised only on a real
            // attached-to-detached change and a second Detach raises nothing.
            var wasAttached = IsAttached;
            CloseSession();
            ReleaseServices();
            var device = _device;
            if (device != null)
            {
                // Cached properties are cleared on the outgoing device object before it is
                // dropped.
                device.Properties = null;
                _device = null;
            }
            if (wasAttached)
                OnStateChanged(new DeviceStateChangedEventArgs(this));
        }

        /// <exclude />
        private void OnStateChanged(DeviceStateChangedEventArgs args)
        {
            var handler = _stateChanged;
            if (handler != null)
                handler(this, args);
        }

        /// <exclude />
        public bool TryAcquireService(ServiceKind kind, LockOwner owner)
        {
            return TryAcquireService(kind, 1, owner);
        }

        /// <exclude />
        public bool TryAcquireService(ServiceKind kind, int maxCount, LockOwner owner)
        {
            // maxCount takes effect when the lock is first created, or later through ICountedLock.
            var serviceLock = GetServiceLock(kind, maxCount);
            return serviceLock.TryEnter(owner);
        }

        /// <exclude />
        public ServiceLock GetServiceLock(ServiceKind kind, int maxCount)
        {
            lock (_servicesLock)
            {
                if (_serviceLocks == null)
                    _serviceLocks = new Dictionary<ServiceKind, ServiceLock>();
                ServiceLock serviceLock;
                if (_serviceLocks.TryGetValue(kind, out serviceLock))
                {
                    // For an existing lock, only MaxCount is updated and only when the lock
                    // implements ICountedLock; the lock type chosen by the first call is kept.
                    var countedLock = serviceLock as ICountedLock;
                    if (countedLock != null)
                        countedLock.MaxCount = maxCount;
                }
                else
                {
                    // A count of 1 gives an exclusive lock; any other count gives a shared lock,
                    // for example maxCount 3 gives SharedServiceLock(3).
                    if (maxCount == 1)
                        serviceLock = new ExclusiveServiceLock();
                    else
                        serviceLock = new SharedServiceLock(maxCount);
                    _serviceLocks.Add(kind, serviceLock);
                }
                return serviceLock;
            }
        }

        /// <exclude />
        public object GetResourceLock(AMDeviceResKey key)
        {
            lock (_resourcesLock)
            {
                if (_resourceLocks == null)
                    _resourceLocks = new Dictionary<AMDeviceResKey, object>();
                object resourceLock;
                // Each key gets one object, created on first request and reused afterwards for
                // Monitor calls.
                if (!_resourceLocks.TryGetValue(key, out resourceLock))
                {
                    resourceLock = new object();
                    _resourceLocks.Add(key, resourceLock);
                }
                return resourceLock;
            }
        }

        /// <exclude />
        public void EnterResources(AMDeviceResKey keys)
        {
            var resourceLocks = new List<object>();
            lock (_resourcesLock)
            {
                // Enum members whose bits are all present in keys are included, in Enum.GetValues
                // order, which sorts by value; a member with value zero matches any keys.
                foreach (AMDeviceResKey key in Enum.GetValues(typeof(AMDeviceResKey)))
                {
                    if ((keys & key) == key)
                        resourceLocks.Add(GetResourceLock(key));
                }
            }
            // Monitors are entered outside _resourcesLock, so a thread blocked on a resource does
            // not hold the dictionary lock, and every caller enters them in the same order.
            foreach (var resourceLock in resourceLocks)
                Monitor.Enter(resourceLock);
        }

        /// <exclude />
        public void ExitResources(AMDeviceResKey keys)
        {
            var resourceLocks = new List<object>();
            lock (_resourcesLock)
            {
                foreach (AMDeviceResKey key in Enum.GetValues(typeof(AMDeviceResKey)))
                {
                    if ((keys & key) == key)
                        resourceLocks.Add(GetResourceLock(key));
                }
            }
            // ExitResources must be given the same keys as EnterResources so that it exits the
            // same locks.
            for (int i = resourceLocks.Count - 1; i >= 0; i--)
                Monitor.Exit(resourceLocks[i]);
        }

        /// <exclude />
        public string DeviceUid
        {
            get { return _deviceUid; }
            internal set { _deviceUid = value; }
        }

        /// <exclude />
        public MobileDevice Device
        {
            get { return _device; }
        }

        /// <exclude />
        [Obsolete]
        public IntPtr Handle
        {
            get
            {
                // The handle is created once and reused, and it keeps this object alive until
                // Dispose frees it.
                if (_handle == IntPtr.Zero)
                    _handle = GCHandle.ToIntPtr(GCHandle.Alloc(this, GCHandleType.Normal));
                return _handle;
            }
        }

        /// <exclude />
        public DeviceProperties Properties
        {
            get
            {
                if (_device != null)
                    return _device.Properties;
                return null;
            }
        }

        /// <exclude />
        internal DeviceProperties CurrentProperties
        {
            get
            {
                if (_device != null)
                {
                    // Unlike Properties, which returns the device's cached object, each call
                    // builds and loads a new DeviceProperties.
                    var properties = new DeviceProperties(_device);
                    properties.Load(true);
                    return properties;
                }
                return null;
            }
        }

        /// <exclude />
        public DeviceServices Services
        {
            get
            {
                lock (_servicesLock)
                {
                    // Created on first access under _servicesLock, the same lock that guards the
                    // service-lock dictionary.
                    if (_services == null)
                        _services = new DeviceServices(this);
                    return _services;
                }
            }
        }

        /// <exclude />
        public bool IsAttached
        {
            get { return _device != null; }
        }

        /// <exclude />
        public bool IsDisposed
        {
            get { return _disposed; }
        }

        /// <exclude />
        public AfcFileSystem DeviceFileSystem
        {
            get
            {
                var fileSystem = _fileSystem;
                // A cached file system that is still open is returned without taking the lock.
                if (fileSystem != null && fileSystem.IsOpen)
                    return fileSystem;
                // When the device is detached or disposed, the cached file system, open or not, or
                // null, is returned unchanged.
                if (IsAttached && !_disposed)
                {
                    lock (_fileSystemLock)
                    {
                        if (fileSystem != null)
                            fileSystem.Dispose();
                        // The new file system is stored only after Connect has been called on it.
                        fileSystem = new AfcFileSystem(this);
                        fileSystem.Connect();
                        _fileSystem = fileSystem;
                    }
                }
                return fileSystem;
            }
        }

        /// <exclude />
        public IosConnection SyncConnection
        {
            get
            {
                var syncConnection = _syncConnection;
                // A cached connection that is still open is returned without taking the lock.
                if (syncConnection != null && syncConnection.IsOpen)
                    return syncConnection;
                if (IsAttached && !_disposed)
                {
                    lock (_syncConnectionLock)
                    {
                        // A new connection is created whenever the cached one is not open, and it
                        // is stored and returned whatever its Connect call yielded.
                        syncConnection = new IosConnection(this);
                        syncConnection.Connect();
                        _syncConnection = syncConnection;
                    }
                }
                return syncConnection;
            }
        }

        /// <exclude />
        public event DeviceStateChangedHandler StateChanged
        {
            add
            {
                // A new subscriber receives the current attached state right away instead of
                // waiting for the next change.
                _stateChanged = (DeviceStateChangedHandler)Delegate.Combine(_stateChanged, value);
                if (IsAttached)
                    value(this, new DeviceStateChangedEventArgs(this));
            }
            remove
            {
                _stateChanged = (DeviceStateChangedHandler)Delegate.Remove(_stateChanged, value);
            }
        }
    }
}
