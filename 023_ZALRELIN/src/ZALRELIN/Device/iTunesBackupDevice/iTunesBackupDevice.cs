/*
 * Presents an iTunes backup folder on this computer as a mobile device. Each supported data
 * manager is created lazily on first access and is given this device. "Connecting" only loads the
 * device info from the backup, sets the status and raises Connected; disconnecting releases the
 * music manager's stream and raises DisConnected. The needMusic flag chosen at construction
 * decides whether a music manager exists, which capabilities are reported and how DeviceInfo is
 * built. Hardware operations such as reboot, eject or screenshots return fixed results.
 */
using System;
using System.IO;
using ZALRELIN.Serialization;
using System.Drawing;

namespace ZALRELIN.Device.iTunesBackupDevice
{
    class iTunesBackupDevice : IMobileDevice
    {
        private String password;
        private bool isRestoreMode;
        private DeviceInfo deviceInfo;
        private PhotoManager photoManager;
        private CameraVideoManager videoManager;
        private CallLogManager callLogManager;
        private ContactManager contactManager;
        private SMSManager smsManager;
        private MusicManager musicManager;
        private FileManager fileManager;
        /// <summary>
        /// Starts as Disconnected; only Connect and DisConnect change it, and IsOnline and Status
        /// read it.
        /// </summary>
        private DeviceConnectionStatus status = DeviceConnectionStatus.Disconnected;
        private IAsyncTask curTask;
        private StorageSpaceInfos storageSpaceInfos;
        private Version version;
        private BackupDiretoryInfo backupDiretoryInfo;
        private bool needMusic;
        public iTunesBackupDevice(BackupDiretoryInfo info, bool needMusic = false)
        {
            backupDiretoryInfo = info;
            this.needMusic = needMusic;
        }

        public BackupDiretoryInfo BackupDiretoryInfo
        {
            get{return backupDiretoryInfo;}
        }

        /// <summary>
        /// Parsed from the manifest's product version on each call when one is present;
        /// System.Version throws FormatException on a malformed string. Without one, the version
        /// parsed on an earlier call is returned, or else "7.0" is created once and kept.
        /// </summary>
        public Version Version
        {
            get
            {
                if (BackupDiretoryInfo.MainFest != null)
                {
                    if (BackupDiretoryInfo.MainFest.Lockdown != null)
                    {
                        if (!string.IsNullOrEmpty(BackupDiretoryInfo.MainFest.Lockdown.ProductVersion))
                        {
                            version = new Version(BackupDiretoryInfo.MainFest.Lockdown.ProductVersion);
                            return version;
                        }
                    }
                }

                if (version == null)
                {
                    version = new Version("7.0");
                }
                return version;
            }
        }

        public bool IsMusicMode
        {
            get
            {
                return needMusic;
            }
        }

        public bool IsOnline
        {
            get { return status == DeviceConnectionStatus.Connected; }
        }

        /// <summary>
        /// Blocking is not supported: the getter always returns false and the setter ignores its
        /// value.
        /// </summary>
        public bool IsBlockingEvents
        {
            get
            {
                return false;
            }
            set
            {

            }
        }

        public bool IsStorageExists
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Reports true regardless of any restore request.
        /// </summary>
        public bool IsRestoreMode
        {
            get { return true; }
        }

        public DeviceConnectionStatus Status
        {
            get { return status; }
        }

        public DeviceConnectionMode ConnectionMode
        {
            get { return DeviceConnectionMode.WifiFile; }
        }

        /// <summary>
        /// Stands for the backup folder path; any assigned value is discarded.
        /// </summary>
        public string Address
        {
            get { return BackupDiretoryInfo.FilePath; }
            set { }
        }

        public int Port
        {
            get { return 0; }
        }

        public IDeviceInfo DeviceInfo
        {
            get
            {
                // Built once, and given the inverse of needMusic, so a music-mode device passes
                // false.
                if (this.deviceInfo == null)
                {
                    this.deviceInfo = new DeviceInfo(this, !needMusic);
                }
                return this.deviceInfo;
            }
        }

        /// <summary>
        /// A backup folder is read without a device connection.
        /// </summary>
        public IDeviceConnection Connection
        {
            get { return null; }
        }

        public IDaemonManager DaemonManager
        {
            get { return null; }
        }

        public DeviceCapacitabilities Capacitabilities
        {
            get
            {
                if (IsMusicMode)
                    return DeviceCapacitabilities.MusicLib | DeviceCapacitabilities.Music;
                // Music mode reports the music library; normal mode the backup's contents (IPod and
                // SMS: contacts, call log, photos, videos and text messages).
                return DeviceCapacitabilities.MusicLib | DeviceCapacitabilities.IPod | DeviceCapacitabilities.SMS
                    | DeviceCapacitabilities.Contact | DeviceCapacitabilities.CallLog | DeviceCapacitabilities.Photo | DeviceCapacitabilities.Video;
            }
        }

        /// <summary>
        /// Settings, Statistics, MediaManager and FtpManager throw NotSupportedException, while the
        /// Wipe, Scan, App and Calendar managers return null; callers must handle both.
        /// </summary>
        public IDeviceSettings Settings
        {
            get { throw new NotSupportedException(); }
        }

        public IDataStatistics Statistics
        {
            get { throw new NotSupportedException(); }
        }

        public IStorageSpaceInfos StorageInfos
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

        /// <summary>
        /// Each manager here is created at most once, on first read, and then shared by all
        /// callers.
        /// </summary>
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


        public IWipeManager WipeManager
        {
            get { return null; }
        }

        public IScanManager ScanManager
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

        public IMusicManager MusicManager
        {
            get
            {
                if (this.musicManager == null)
                {
                    // Outside music mode no manager is created, so this returns null and checks
                    // again on every read.
                    if (needMusic)
                    {
                        this.musicManager = new MusicManager(this);
                    }
                }
                return this.musicManager;
            }
        }

        public IVideoManager VideoManager
        {
            get
            {
                if (this.videoManager == null)
                {
                    this.videoManager = new CameraVideoManager(this);
                }

                return this.videoManager;
            }
        }

        public IAppManager AppManager
        {
            get { return null; }
        }

        public IMediaLibManager MediaManager
        {
            get { throw new NotSupportedException(); }
        }

        public ICallManager CallManager
        {
            get
            {
                if (this.callLogManager == null)
                {
                    this.callLogManager = new CallLogManager(this);
                }

                return this.callLogManager;
            }
        }

        public ICalendarManager CalendarManager
        {
            get { return null; }
        }

        public IFtpManager FtpManager
        {
            get { throw new NotSupportedException(); }
        }
        /// <summary>
        /// These events have empty accessors: subscribing does nothing, and their handlers are
        /// never called.
        /// </summary>
        public event EventHandler BeginConnected { add { } remove { } }
        public event EventHandler EndConnected { add { } remove { } }
        public event ConnectionStepChangedEventHandler ConnectStepChanged{add{}remove{}}
        
        /// <summary>
        /// Connected and DisConnected are the only events that keep handlers; Connect and
        /// DisConnect raise them.
        /// </summary>
        public event EventHandler Connected;

        public event EventHandler DisConnected;
        public event EventHandler EnteredRestoreMode{add{}remove{}}
        public event EventHandler LeavedRestoreMode{add{}remove{}}
        public event DeviceShutdowningEventHandler Shutdowning { add { } remove { } }
        /// <summary>
        /// The finalizer and Dispose both go to Dispose(bool), which does no work, so disposing
        /// releases nothing.
        /// </summary>
        ~iTunesBackupDevice()
        {
            this.Dispose(false);
        }
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
        void Dispose(bool disposing)
        {
        }

        /// <summary>
        /// Returns the four Apple install flags when the backup path is non-empty and exists on
        /// disk, and None otherwise.
        /// </summary>
        public DeviceConnectPrepareStatus ConnectPrepareCheck()
        {
            if (!string.IsNullOrEmpty(BackupDiretoryInfo.FilePath) )
            {
                if (System.IO.Directory.Exists(BackupDiretoryInfo.FilePath))
                {
                     return DeviceConnectPrepareStatus.InstallAppleMobileDeviceService |
                            DeviceConnectPrepareStatus.InstallAppleApplicationSupport |
                            DeviceConnectPrepareStatus.InstallAppleSupportNetWork |
                            DeviceConnectPrepareStatus.InstallAppleItunes;
                }
            }

            return DeviceConnectPrepareStatus.None;
        }

        public bool Connect()
        {
            // DeviceInfo is loaded from the backup with no callback or state; WaitDone blocks
            // until the load ends and gives its result.
            IAsyncTask tsk = ((IMobileReadSync)this.DeviceInfo).Load(null, null);
            bool ret = tsk.WaitDone();
            if (ret)
                status = DeviceConnectionStatus.Connected;
            tsk = null;
            // Connected is raised even when the load failed, so handlers must check IsOnline or
            // the return value.
            OnConnected(EventArgs.Empty);
            return ret;
        }

        void OnConnected(EventArgs e)
        {
            // Copying the handler to a local keeps it from becoming null between the check and the
            // call if another thread unsubscribes.
            EventHandler onConnected = this.Connected;
            if (onConnected != null)
            {
                onConnected(this, e);
            }
        }

        public IAsyncTask BeginConnect(AsyncCallback callback, object state)
        {
            // The task runs ConnectWork, which calls Connect, and the caller follows its outcome
            // through the returned task and EndConnect.
            AsyncTask task = new AsyncTask(ConnectWork, null, callback, state);
            bool ret = task.Start();
            return task;
        }
        bool ConnectWork(AsyncTask task, object userState)
        {
            return this.Connect();
        }
        /// <summary>
        /// Cancelling asks the task to stop; otherwise the call blocks until the connect work
        /// finishes.
        /// </summary>
        public void EndConnect(IAsyncTask task, bool isCancel)
        {
            if (isCancel)
            {
                task.Cancel();
            }
            else
            {
                task.WaitDone();
            }
        }
        /// <summary>
        /// Cancels whatever task curTask holds, then always clears it.
        /// </summary>
        public void CancelConnect()
        {
            IAsyncTask tsk = this.curTask;
            if (tsk != null)
            {
                tsk.Cancel();
            }
            curTask = null;
        }

        public bool DisConnect()
        {
            // If a music manager was created, it releases its stream before the status changes and
            // listeners are told.
            if( musicManager != null)
            {
                musicManager.DisposeStream();
            }
         
            this.status = DeviceConnectionStatus.Disconnected;
            OnDisConnected(EventArgs.Empty);
            // Always succeeds; a second call raises DisConnected again.
            return true;
        }

        void OnDisConnected(EventArgs e)
        {
            EventHandler onDisConnected = this.DisConnected;
            if (onDisConnected != null)
            {
                onDisConnected(this, e);
            }
        }

        public IAsyncTask WaitReady(WaitReadyState expectState, SyncCompletedHandler callback, Object state)
        {
            // Finishes without doing any work; the requested state, callback and user state are
            // not passed on.
            return new DummyAsyncTask(null, null);
        }

        /// <summary>
        /// Hardware actions do not apply to a backup: eject, shutdown and reboot report false,
        /// while entering or leaving restore mode reports true.
        /// </summary>
        public bool Eject()
        {
            return false;
        }

        public bool EnterRestoreMode()
        {
            return true;
        }

        public bool LeaveRestoreMode()
        {
            return true; ;
        }

        public bool Shutdown()
        {
            return false; ;
        }

        public bool Reboot()
        {
            return false; ;
        }

        /// <summary>
        /// A backup has no screen, so the result is always null.
        /// </summary>
        public System.Drawing.Bitmap GetScreenshot()
        {
            return null;
        }
    }
}
