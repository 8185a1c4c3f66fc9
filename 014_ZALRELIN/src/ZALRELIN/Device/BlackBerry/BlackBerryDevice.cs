/*
 * Presents a backup file as a mobile device. A BackupConnection over the file path does the
 * connecting, and its four connection events are passed on with the device as sender. The managers
 * a backup can serve (device info, call log, contacts, SMS, photos, storage info) are created on
 * first access, cached and given the device, and they reach the file's content through the shared
 * FileManager built over the connection's path. Connect drives the connection to Ready and blocks;
 * BeginConnect runs the same call on an AsyncTask. Features a backup cannot have answer with null,
 * fixed values or NotSupportedException.
 */
using System;
using ZALRELIN.Device.Connection;
using System.IO;
using ZALRELIN.Device.BlackBerry.Serialization;

namespace ZALRELIN.Device.BlackBerry
{
    class BlackBerryDevice : IMobileDevice
    {
        BackupConnection connection;
        
        FileManager fileManager;
        CalllogManager callLogManager;
        ContactManager contactManager;
        SMSManager smsManager;
        PhotoManager photoManager;
        DeviceInfo deviceInfo;
        StorageSpaceInfos storageSpaceInfos;
        

        public BlackBerryDevice(string filepath)
        {
            // The connection gets this device so that, while connecting, it can run the DeviceInfo
            // load task.
            connection = new BackupConnection(this, filepath);
            // Each lambda reads the event field when the connection fires, so handlers added to
            // the device after construction still receive the events.
            connection.Connected += (sender, e) => Raise(Connected, e);
            connection.DisConnected += (sender, e) => Raise(DisConnected, e);
            connection.BeginConnected += (sender, e) => Raise(BeginConnected, e);
            connection.EndConnected += (sender, e) => Raise(EndConnected, e);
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

        /// <summary>
        /// A backup file never shuts down, so this is never raised.
        /// </summary>
        public event DeviceShutdowningEventHandler Shutdowning;

        public IAsyncTask BeginConnect(AsyncCallback callback, object state)
        {
            // The work callback calls Connect, which blocks on the connection's own task, so this
            // task's result is Connect's result.
            AsyncTask task = new AsyncTask((t, userState) => Connect(), null, callback, state);
            task.Start();
            return task;
        }

        public IAsyncTask WaitReady(WaitReadyState expectState, SyncCompletedHandler callback, object state)
        {
            // BackupConnection answers the wait from whether the file exists, without waiting.
            return this.connection.WaitReady(expectState, ConnectionOptions.None, callback, state);
        }

        /// <summary>
        /// A backup's connection ends in Ready once the file's device info is read; that is as far
        /// as it goes, so the device is online from then on.
        /// </summary>
        public bool IsOnline
        {
            get { return this.connection.IsReady; }
        }

        public DeviceConnectionStatus Status
        {
            get { return this.connection.Status; }
        }

        public DeviceConnectionMode ConnectionMode
        {
            get { return this.connection.Mode; }
        }

        /// <summary>
        /// The path of the backup file.
        /// </summary>
        public string Address
        {
            get { return this.connection.Path; }
        }

        /// <summary>
        /// While set, the connection holds back its events.
        /// </summary>
        public bool IsBlockingEvents
        {
            get { return this.connection.IsPreventingEvents; }
            // Each set calls the connection's Begin or End method once, so setting true twice
            // calls BeginPreventEvents twice.
            set
            {
                if (value)
                    this.connection.BeginPreventEvents();
                else
                    this.connection.EndPreventEvents();
            }
        }

        /// <summary>
        /// A backup file is read as it is, so there is no restore mode to enter or leave, nothing
        /// to reboot and nothing to erase.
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

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The disposing branch does nothing, so Dispose frees neither the connection nor the file
        /// manager; closing the file is left to DisConnect, which BackupFileInfo.Delete calls
        /// before Dispose.
        /// </summary>
        void Dispose(bool disposing)
        {
            if (disposing)
            {
                
            }
        }

        public bool Connect()
        {
            // Asks for the Ready state with no owner window, options or callbacks, then blocks on
            // WaitDone and returns its result.
            IAsyncTask asyncTask = this.Connection.BeginConnect(DeviceConnectionToStatus.Ready, IntPtr.Zero, ConnectionOptions.None, null, null);
            return asyncTask.WaitDone();
        }

        public bool DisConnect()
        {
            // Goes through the FileManager property, so a file manager is created just to be
            // closed if none existed yet; the connection's status is not changed here and the
            // result is always true.
            this.FileManager.Close();
            return true;
        }

        public System.Drawing.Bitmap GetScreenshot()
        {
            return null;
        }

        #region IMobileDevice 成员

        public BackupConnection Connection
        {
            get { return this.connection; }
        }

        IDeviceConnection IMobileDevice.Connection
        {
            get { return this.connection; }
        }

        /// <summary>
        /// Created on first use over the connection's path and shared by the managers that load
        /// content from the backup.
        /// </summary>
        internal FileManager FileManager
        {
            get
            {
                if (this.fileManager == null)
                {
                    this.fileManager = new FileManager(this, connection.Path);
                }
                return fileManager;
            }
        }

        public IAppManager AppManager
        {
            get { return null; }
        }

        public ICalendarManager CalendarManager
        {
            get { return null; }
        }

        /// <summary>
        /// Like the contact, device info, photo, SMS and storage managers below, the call log
        /// manager is created on first access and kept for the device's life, so every caller
        /// shares the same lists.
        /// </summary>
        public ICallManager CallManager
        {
            get 
            {
                if (this.callLogManager == null)
                {
                    this.callLogManager = new CalllogManager(this);
                }
                return this.callLogManager;
            }
        }

        public DeviceCapacitabilities Capacitabilities
        {
            // The four flags match the managers this class builds: contact, photo and SMS views
            // and the call log.
            get { return DeviceCapacitabilities.ContactView | DeviceCapacitabilities.PhotoView | DeviceCapacitabilities.SmsView | DeviceCapacitabilities.RwCallLog; }
        }

        public IContactManager ContactManager
        {
            get 
            {
                if (this.contactManager == null)
                {
                    this.contactManager = new ContactManager(this);
                }
                return this.contactManager;
            }
        }

        public IDaemonManager DaemonManager
        {
            get { return null; }
        }

        IDeviceInfo IMobileDevice.DeviceInfo
        {
            get { return this.DeviceInfo; }
        }

        public DeviceInfo DeviceInfo
        {
            get 
            {
                if (this.deviceInfo == null)
                {
                    this.deviceInfo = new DeviceInfo(this);
                }
                return this.deviceInfo;
            }
        }

        IFileManager IMobileDevice.FileManager
        {
            get { return this.fileManager; }
        }

        public bool IsStorageExists
        {
            get { return true; }
        }

        /// <summary>
        /// Features a backup lacks are answered two ways: some getters return null and others, such
        /// as this one, throw NotSupportedException, so a caller has to know which before reading
        /// one.
        /// </summary>
        public IMediaLibManager MediaManager
        {
            get { throw new NotSupportedException(); }
        }

        public IMusicManager MusicManager
        {
            get { return null; }
        }

        public IPhotoManager PhotoManager
        {
            get 
            {
                if (this.photoManager == null)
                {
                    this.photoManager = new PhotoManager(this);
                }
                return this.photoManager;
            }
        }

        public ISmsManager SmsManager
        {
            get 
            {
                if (this.smsManager == null)
                {
                    this.smsManager = new SMSManager(this);
                }
                return this.smsManager;
            }
        }

        public IDataStatistics Statistics
        {
            get { return null; }
        }

        public IStorageSpaceInfos StorageInfos
        {
            get 
            {
                if (this.storageSpaceInfos == null)
                {
                    this.storageSpaceInfos = new StorageSpaceInfos(this);
                }
                return this.storageSpaceInfos;
            }
        }

        public IVideoManager VideoManager
        {
            get { return null; }
        }
        public IDeviceSettings Settings
        {
            get { 
                throw new NotSupportedException();
            }
        }

        public IRingtoneManager RingtoneManager
        {
            get {
                throw new NotSupportedException();
            }
        }

        public IBrowserMarkManager BrowserMarkManager
        {
            get {
                throw new NotSupportedException();
            }
        }

        public INotesManager NotesManager
        {
            get {
                throw new NotSupportedException();
            }
        }

        public IRecordingManager RecordingManager
        {
            get {
                throw new NotSupportedException();
            }
        }

        public IVoicemailManager VoicemailManager
        {
            get {
                throw new NotSupportedException();
            }
        }

        public IReminderManager ReminderManager
        {
            get {
                throw new NotSupportedException();
            }
        }

        public IAppDocumentManager AppDocumentManager
        {
            get {
                throw new NotSupportedException();
            }
        }

        #endregion

    }
}
