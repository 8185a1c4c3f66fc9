using System;
using ZALRELIN.Device.Connection;
using ZALRELIN.Device.MTP;

namespace ZALRELIN.Device.WinPhone
{
    /// <summary>
    /// A Windows phone as a source of data: its photos, music and videos are read through its MTP
    /// device, its contacts from the online account that the token signs in to. Managers are
    /// created on first access and then kept.
    /// </summary>
    class WinPhoneBackupDevice : IMobileDevice, IOneDriveToken
    {
        DeviceConnection connection;
        MtpDevice mtpDevice;
        string token;

        FileManager fileManager;
        CalllogManager callLogManager;
        ContactManager contactManager;
        SMSManager smsManager;
        PhotoManager photoManager;
        MusicManager musicManager;
        VideoManager videoManager;
        DeviceInfo deviceInfo;
        StorageSpaceInfos storageSpaceInfos;
        CloudServeManager cloudServeManager;

        public WinPhoneBackupDevice()
        {
            Attach(new BackupConnection(this, string.Empty));
        }

        /// <summary>
        /// The phone on the USB connection the connection hub made for it (part 001's Windows
        /// phone connection), whose phone node's portable-device id opens its MTP device.
        /// </summary>
        public WinPhoneBackupDevice(DeviceConnection connection)
        {
            Attach(connection);
        }

        private void Attach(DeviceConnection connection)
        {
            this.connection = connection;
            connection.Connected += (sender, e) => Raise(Connected, e);
            connection.DisConnected += (sender, e) => Raise(DisConnected, e);
            connection.BeginConnected += (sender, e) => Raise(BeginConnected, e);
            connection.EndConnected += (sender, e) => Raise(EndConnected, e);
            connection.Losted += (sender, e) => DisConnect();
        }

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

        public event EventHandler Connected;
        public event EventHandler DisConnected;
        public event EventHandler BeginConnected;
        public event EventHandler EndConnected;
        public event DeviceShutdowningEventHandler Shutdowning;

        /// <summary>
        /// The access token of the online account; a new token also reaches the cloud manager
        /// already made.
        /// </summary>
        public string Token
        {
            get { return token; }
            set
            {
                token = value;
                if (cloudServeManager != null)
                {
                    cloudServeManager.UpdateAccessToken(value);
                }
            }
        }

        public CloudServeManager CloudServeManager
        {
            get
            {
                if (cloudServeManager == null)
                {
                    cloudServeManager = new CloudServeManager(this, token);
                }
                return cloudServeManager;
            }
        }

        /// <summary>
        /// The phone's MTP device, opened once its USB connection is made (the connection has
        /// then waited for the phone's node and its unlocking); null while none is open.
        /// </summary>
        public MtpDevice MTPDevice
        {
            get
            {
                IUSBDeviceBaseInfo usbInfo = connection.DeviceInfo as IUSBDeviceBaseInfo;
                if (mtpDevice == null && usbInfo != null && connection.Status == DeviceConnectionStatus.Connected)
                {
                    mtpDevice = MtpDeviceHelper.CreateDevice(usbInfo.DeviceNode.WpdId);
                }
                return mtpDevice;
            }
        }

        public IAsyncTask BeginConnect(AsyncCallback callback, object state)
        {
            AsyncTask task = new AsyncTask((t, userState) => Connect(), null, callback, state);
            task.Start();
            return task;
        }

        /// <summary>
        /// Blocks the caller until the connect task finishes.
        /// </summary>
        public bool Connect()
        {
            IAsyncTask task = connection.BeginConnect(DeviceConnectionToStatus.Ready, IntPtr.Zero, ConnectionOptions.None, null, null);
            return task.WaitDone();
        }

        /// <summary>
        /// Releases the phone's MTP device (the phone unplugged does this too), so that the phone
        /// plugged in again opens its own.
        /// </summary>
        public bool DisConnect()
        {
            if (mtpDevice != null)
            {
                MtpDeviceHelper.CloseMtpDevice(mtpDevice);
                mtpDevice = null;
            }
            return true;
        }

        public IAsyncTask WaitReady(WaitReadyState expectState, SyncCompletedHandler callback, object state)
        {
            return connection.WaitReady(expectState, ConnectionOptions.None, callback, state);
        }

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
        /// While set, the connection holds back its events.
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

        /// <summary>
        /// The phone is only read, so there is no restore mode to enter or leave and nothing to
        /// reboot or erase.
        /// </summary>
        public bool EnterRestoreMode()
        {
            return true;
        }

        public bool LeaveRestoreMode()
        {
            return true;
        }

        public bool Reboot()
        {
            return false;
        }

        public IWipeManager WipeManager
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

        public bool IsStorageExists
        {
            get { return true; }
        }

        /// <summary>
        /// Must match the managers that return data: contacts, and photos, music and videos only
        /// from a phone's MTP device (a device made from an account token has none).
        /// </summary>
        public DeviceCapacitabilities Capacitabilities
        {
            get
            {
                DeviceCapacitabilities media = DeviceCapacitabilities.Photo | DeviceCapacitabilities.Music | DeviceCapacitabilities.Video;
                return DeviceCapacitabilities.Contact | (MTPDevice != null ? media : 0);
            }
        }

        public DeviceConnection Connection
        {
            get { return connection; }
        }

        IDeviceConnection IMobileDevice.Connection
        {
            get { return connection; }
        }

        public DeviceInfo DeviceInfo
        {
            get
            {
                if (deviceInfo == null)
                {
                    deviceInfo = new DeviceInfo(this);
                }
                return deviceInfo;
            }
        }

        IDeviceInfo IMobileDevice.DeviceInfo
        {
            get { return DeviceInfo; }
        }

        public IFileManager FileManager
        {
            get
            {
                if (fileManager == null)
                {
                    fileManager = new FileManager(this);
                }
                return fileManager;
            }
        }

        public ICallManager CallManager
        {
            get
            {
                if (callLogManager == null)
                {
                    callLogManager = new CalllogManager(this);
                }
                return callLogManager;
            }
        }

        public IContactManager ContactManager
        {
            get
            {
                if (contactManager == null)
                {
                    contactManager = new ContactManager(this);
                }
                return contactManager;
            }
        }

        public ISmsManager SmsManager
        {
            get
            {
                if (smsManager == null)
                {
                    smsManager = new SMSManager(this);
                }
                return smsManager;
            }
        }

        public IPhotoManager PhotoManager
        {
            get
            {
                if (photoManager == null)
                {
                    photoManager = new PhotoManager(this);
                }
                return photoManager;
            }
        }

        public IMusicManager MusicManager
        {
            get
            {
                if (musicManager == null)
                {
                    musicManager = new MusicManager(this);
                }
                return musicManager;
            }
        }

        public IVideoManager VideoManager
        {
            get
            {
                if (videoManager == null)
                {
                    videoManager = new VideoManager(this);
                }
                return videoManager;
            }
        }

        IStorageSpaceInfos IMobileDevice.StorageInfos
        {
            get { return StorageInfos; }
        }

        public StorageSpaceInfos StorageInfos
        {
            get
            {
                if (storageSpaceInfos == null)
                {
                    storageSpaceInfos = new StorageSpaceInfos(this);
                }
                return storageSpaceInfos;
            }
        }
    }
}
