using System;
using ZALRELIN.Device.Connection;
using ZALRELIN.Device.IOS.Protocols;

namespace ZALRELIN.Device.IOS
{
    /// <summary>
    /// An iPhone on its USB connection (part 021's IOSUSBConnection): the connection pairs with the
    /// phone, the device then reads its lockdown values (the device information, through the
    /// player's PodDeviceInfo of part 022), its storage and its files (the file service). No file
    /// holds the phone's contact, message, call log, photo or app managers (its contacts and
    /// messages come from a backup of the phone, whose protocol is in no file either), nor the
    /// track database engine its media library needs, so those managers are null and
    /// Capacitabilities offers none of them.
    /// </summary>
    public partial class IOSDevice : IMobileDevice
    {
        #region Variables

        private DeviceConnection connection;
        private IOSBaseDevice baseDevice;
        private IOSDeviceInfo deviceInfo;
        private FileManager fileManager;
        private StorageSpaceInfos storageInfos;

        #endregion

        #region Constructors

        /// <summary>
        /// The device of an iPhone connection that the connection hub created.
        /// </summary>
        public IOSDevice(IDeviceConnection connection)
        {
            this.connection = (DeviceConnection)connection;
            AMDevice device = ((IIOSDeviceConnection)connection).BaseDevice;
            this.connection.FinalConnection += OnFinalConnect;
            this.connection.Connected += (sender, e) => Raise(Connected, e);
            this.connection.DisConnected += (sender, e) => Raise(DisConnected, e);
            this.connection.BeginConnected += (sender, e) => Raise(BeginConnected, e);
            this.connection.EndConnected += (sender, e) => Raise(EndConnected, e);
            this.connection.Shutdowning += (sender, e) => { if (Shutdowning != null) Shutdowning(this, e); };
            fileManager = new FileManager(device);
            baseDevice = new IOSBaseDevice(device, fileManager);
            deviceInfo = new IOSDeviceInfo(new PodDevice(connection, baseDevice), connection.DeviceInfo);
            storageInfos = new StorageSpaceInfos(baseDevice);
        }

        #endregion

        #region Device Connection

        /// <summary>
        /// Once the connection has paired with the phone, its base device is attached to the
        /// device information, which then reads the phone's values; the connect ends Connected
        /// only when that read succeeds.
        /// </summary>
        private void OnFinalConnect(object sender, DeviceConnectionEventArgs e)
        {
            deviceInfo.BaseDevice = baseDevice;
            IAsyncTask loadInfo = deviceInfo.Load(null, null);
            if (loadInfo != null)
            {
                loadInfo.WaitDone();
            }
            if (deviceInfo.SyncState == SyncState.Loaded)
            {
                e.Status = DeviceConnectionStatus.Connected;
            }
        }

        #endregion

        /// <summary>
        /// The connection's events reach the device's handlers with the device as sender.
        /// </summary>
        private void Raise(EventHandler handler, EventArgs e)
        {
            if (handler != null)
            {
                handler(this, e);
            }
        }

        #region IMobileDevice Members

        public event EventHandler Connected;
        public event EventHandler DisConnected;
        public event EventHandler BeginConnected;
        public event EventHandler EndConnected;
        public event DeviceShutdowningEventHandler Shutdowning;

        public bool IsOnline
        {
            get { return connection.IsOnline; }
        }

        public DeviceConnectionStatus Status
        {
            get { return connection.Status; }
        }

        public DeviceConnectionMode ConnectionMode
        {
            get { return connection.Mode; }
        }

        public string Address
        {
            get { return connection.DeviceInfo.Id; }
        }

        /// <summary>
        /// While set, the connection holds back its events (as around a reboot).
        /// </summary>
        public bool IsBlockingEvents
        {
            get { return connection.IsPreventingEvents; }
            set
            {
                if (value)
                    connection.BeginPreventEvents();
                else
                    connection.EndPreventEvents();
            }
        }

        public IAsyncTask BeginConnect(AsyncCallback callback, object state)
        {
            AsyncTask task = new AsyncTask((t, userState) => Connect(), null, callback, state);
            task.Start();
            return task;
        }

        public IAsyncTask WaitReady(WaitReadyState expectState, SyncCompletedHandler callback, object state)
        {
            return connection.WaitReady(expectState, ConnectionOptions.None, callback, state);
        }

        /// <summary>
        /// Blocks the caller until the phone is paired, unlocked (its escrow checked) and read.
        /// </summary>
        public bool Connect()
        {
            IAsyncTask task = connection.BeginConnect(DeviceConnectionToStatus.FullyConnected, IntPtr.Zero, ConnectionOptions.None, null, null);
            task.WaitDone();
            return IsOnline;
        }

        public bool DisConnect()
        {
            return connection.DisConnect(null, null).WaitDone();
        }

        /// <summary>
        /// The phone has no restore mode to enter or leave.
        /// </summary>
        public bool EnterRestoreMode()
        {
            return false;
        }

        public bool LeaveRestoreMode()
        {
            return false;
        }

        /// <summary>
        /// Restarts the phone (through its diagnostics service) and waits until it has left.
        /// </summary>
        public bool Reboot()
        {
            return connection.Shutdown(DeviceShutdownKind.Reboot, null, null).WaitDone();
        }

        public IDeviceConnection Connection
        {
            get { return connection; }
        }

        public DeviceCapacitabilities Capacitabilities
        {
            get { return DeviceCapacitabilities.Storage; }
        }

        public IDeviceInfo DeviceInfo
        {
            get { return deviceInfo; }
        }

        public IFileManager FileManager
        {
            get { return fileManager; }
        }

        public IStorageSpaceInfos StorageInfos
        {
            get { return storageInfos; }
        }

        /// <summary>
        /// The phone's storage exists once its data partition has reported a size.
        /// </summary>
        public bool IsStorageExists
        {
            get { return storageInfos.Card.Total > 0; }
        }

        public IContactManager ContactManager
        {
            get { return null; }
        }

        public ISmsManager SmsManager
        {
            get { return null; }
        }

        public ICallManager CallManager
        {
            get { return null; }
        }

        public IAppManager AppManager
        {
            get { return null; }
        }

        public IDaemonManager DaemonManager
        {
            get { return null; }
        }

        public IPhotoManager PhotoManager
        {
            get { return null; }
        }

        public IMusicManager MusicManager
        {
            get { return null; }
        }

        public IVideoManager VideoManager
        {
            get { return null; }
        }

        /// <summary>
        /// The phone's erase sequence (IOSWipeManager) works through workers that are in no file,
        /// so the device has no wipe manager (the erase is for registered users only).
        /// </summary>
        public IWipeManager WipeManager
        {
            get { return null; }
        }

        #endregion
    }
}
