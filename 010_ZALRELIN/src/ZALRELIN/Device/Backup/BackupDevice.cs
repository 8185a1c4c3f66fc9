/*
 * Implements IMobileDevice over a backup archive file. A Connection object holds the archive and
 * drives connecting and disconnecting, and its four connection events are raised again with this
 * device as sender. Managers for each kind of data are built on first access and given this
 * device, through which they can reach its archive and connection. Phone-only operations return
 * fixed values or null, or throw NotSupportedException. Dispose releases the file manager, if
 * built, and the connection; the other managers are not disposed here.
 */
using System;
using System.Drawing;
using ZALRELIN.Configuration;
using ZALRELIN.Common;
using ZALRELIN.Device.Backup;
using ZALRELIN.Device.Backup.Archive;
using ZALRELIN.Device;

namespace ZALRELIN.Device.Backup
{
    internal class BackupDevice : IMobileDevice
    {
        /// <summary>
        /// Holds the archive; DisConnect, Address and Archive all read through it.
        /// </summary>
        private Connection connection;
        /// <summary>
        /// Built on first read of DeviceInfo from the connection's info.
        /// </summary>
        private DeviceInfo deviceInfo;
        private Statistics statistics;
        private StorageSpaceInfos storageSpaceInfos;

        private FileManager fileManager; 
        private PhotoManager photoManager;
        private VideoManager videoManager;
        private AppManager appManager;
        private CalllogManager callLogManager;
        private ContactManager contactManager;
        private SMSManager smsManager;
        private MusicManager musicManager;
        private CalendarManager calendarManager;
        private RingtoneManager ringtoneManager;
        private NotesManager notesManager;
        private BookmarkManager bookmarkManager;
        private RecordingManager voiceMemoManager;
        private VoicemailManager voicemailManager;
        private ReminderManager remindersMangaer;
        private AppDocumentManager appDocumentManager;
        /// <summary>
        /// Building the device does not connect it; Connect, BeginConnect or
        /// DeviceConnectionHelper.BeginConnect starts that.
        /// </summary>
        public BackupDevice(string path, string password, BackupRestoreMode mode)
        {
            connection = new Connection(this, path, password, mode);
            HookConnection();
        }

        public BackupDevice(ArchiveInfo archiveInfo, BackupRestoreMode mode)
        {
            connection = new Connection(archiveInfo, mode);
            HookConnection();
        }

        /// <summary>
        /// The connection's events reach the device's handlers with the device as sender.
        /// </summary>
        private void HookConnection()
        {
            // The handlers read the device's events when the connection fires, so subscribers
            // added later still receive them.
            connection.Connected += (sender, e) => Raise(Connected, e);
            connection.DisConnected += (sender, e) => Raise(DisConnected, e);
            connection.BeginConnected += (sender, e) => Raise(BeginConnected, e);
            connection.EndConnected += (sender, e) => Raise(EndConnected, e);
        }

        /// <summary>
        /// The delegate arrives as a parameter, so the null check and the call use the same value
        /// even if a handler unsubscribes in between.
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

        ~BackupDevice()
        {
            // With disposing false nothing is released, since only managed objects are cleaned up
            // below.
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                
                if (fileManager != null)
                    fileManager.Dispose();
                // The connection is disposed after the file manager.
                this.connection.Dispose();
            }
        }

        #region IMobileDevice

        public bool Connect()
        {
            // Blocks the calling thread until the connection reports done, and returns that
            // result.
            var async = this.connection.BeginConnect(DeviceConnectionToStatus.Connected, IntPtr.Zero, ConnectionOptions.None, null, null);
            return async.WaitDone();
        }

        /// <summary>
        /// Flushes the archive on the calling thread, so the file is complete when this returns;
        /// the disconnect runs on without a wait, as its handlers may wait for the caller's thread.
        /// </summary>
        public bool DisConnect()
        {
            ArchiveInfo archive = this.connection.Archive;
            if (archive != null)
            {
                archive.Flush();
            }
            this.connection.DisConnect(null, null);
            return true;
        }

        public IAsyncTask BeginConnect(AsyncCallback callback, object state)
        {
            // Runs the blocking Connect on an AsyncTask, passing the caller's callback and state
            // through.
            AsyncTask task = new AsyncTask((t, userState) => Connect(), null, callback, state);
            task.Start();
            return task;
        }

        public IAsyncTask WaitReady(WaitReadyState expectState, SyncCompletedHandler callback, object state)
        {
            // Forwards with no connection options; the returned task completes when the connection
            // reaches the expected state.
            return this.connection.WaitReady(expectState, ConnectionOptions.None, callback, state);
        }

        public bool IsOnline
        {
            get { return this.connection.IsOnline; }
        }

        public DeviceConnectionStatus Status
        {
            get { return this.connection.Status; }
        }

        public DeviceConnectionMode ConnectionMode
        {
            get { return this.connection.ConnectionMode; }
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
            set
            {
                if (value)
                    this.connection.BeginPreventEvents();
                else
                    this.connection.EndPreventEvents();
            }
        }

        /// <summary>
        /// A backup file takes data as it is, so there is no restore mode to enter or leave.
        /// </summary>
        public bool EnterRestoreMode()
        {
            // Both calls always report success.
            return true;
        }

        public bool LeaveRestoreMode()
        {
            return true;
        }

        /// <summary>
        /// A file cannot be rebooted.
        /// </summary>
        public bool Reboot()
        {
            return false;
        }

        /// <summary>
        /// A backup file is not erased through the device.
        /// </summary>
        public IWipeManager WipeManager
        {
            get { return null; }
        }

        public System.Drawing.Bitmap GetScreenshot()
        {
            return null;
        }

        /// <summary>
        /// Always true, since the archive itself is the storage.
        /// </summary>
        public bool IsStorageExists
        {
            get { return true; }
        }
        #endregion

        /// <summary>
        /// The interface and the typed property return the same Connection object.
        /// </summary>
        IDeviceConnection IMobileDevice.Connection
        {
            get { return connection; }
        }

        public Connection Connection
        {
            get { return connection; }
        }

        public DeviceInfo DeviceInfo
        {
            get
            {
                if(deviceInfo == null)
                {
                    // Wraps whatever connection.DeviceInfo holds at first access; the wrapper is
                    // kept afterwards.
                    deviceInfo = new DeviceInfo(this, connection.DeviceInfo);
                }
                return deviceInfo;
            }
        }

        IDeviceInfo IMobileDevice.DeviceInfo
        {
            get { return this.DeviceInfo; }
        }

        public IDaemonManager DaemonManager
        {
            get { return null; }
        }

        public DeviceCapacitabilities Capacitabilities
        {
            // A fixed set of flags, not derived from the archive's contents.
            get { return DeviceCapacitabilities.BackupFile | DeviceCapacitabilities.CanSyncPhoto
                | DeviceCapacitabilities.CanSyncMediaLibrary
                | DeviceCapacitabilities.CanScreenCapture
                | DeviceCapacitabilities.CanSyncBookmark
                | DeviceCapacitabilities.CanSyncApps
                | DeviceCapacitabilities.CanSyncMusic; }
        }

        public IDeviceSettings Settings
        {
            // Both Settings and MediaManager throw NotSupportedException, so callers must not read
            // them on a backup device.
            get { throw new NotSupportedException(); }
        }

        public IDataStatistics Statistics
        {
            get
            {
                if (statistics == null)
                {
                    statistics = new Statistics(this);
                }
                return statistics;
            }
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
        /// The typed getter for code in this assembly; this is the only manager that Dispose
        /// releases.
        /// </summary>
        internal FileManager FileManager
        {
            get 
            {
                if(fileManager == null)
                {
                    fileManager = new FileManager(this);
                }
                return fileManager;
            }
        }

        IFileManager IMobileDevice.FileManager
        {
            get { return this.FileManager; }
        }


        /// <summary>
        /// Each manager getter builds its manager once with this device and returns the same
        /// instance after that.
        /// </summary>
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

        public IAppManager AppManager
        {
            get
            {
                if (appManager == null)
                {
                    appManager = new AppManager(this);
                }
                return appManager;
            }
        }

        public IMediaLibManager MediaManager
        {
            get { throw new NotSupportedException(); }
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

        public ICalendarManager CalendarManager
        {
            get
            {
                if (calendarManager == null)
                {
                    calendarManager = new CalendarManager(this);
                }
                return calendarManager;
            }
        }

        public IRingtoneManager RingtoneManager
        {
            get
            {
                if (ringtoneManager == null)
                {
                    ringtoneManager = new RingtoneManager(this);
                }
                return ringtoneManager;
            }
        }

        public INotesManager NotesManager
        {
            get
            {
                if (notesManager == null)
                {
                    notesManager = new NotesManager(this);
                }
                return notesManager;
            }
        }

        public IBrowserMarkManager BrowserMarkManager
        {
            get
            {
                if (bookmarkManager == null)
                {
                    bookmarkManager = new BookmarkManager(this);
                }
                return bookmarkManager;
            }
        }

        public IRecordingManager RecordingManager
        {
            get
            {
                if (voiceMemoManager == null)
                {
                    voiceMemoManager = new RecordingManager(this);
                }
                return voiceMemoManager;
            }
        }

        public IVoicemailManager VoicemailManager
        {
            get
            {
                if (voicemailManager == null)
                {
                    voicemailManager = new VoicemailManager(this);
                }
                return voicemailManager;
            }
        }

        public IReminderManager ReminderManager
        {
            get
            {
                if (remindersMangaer == null)
                {
                    remindersMangaer = new ReminderManager(this);
                }
                return remindersMangaer;
            }
        }



        public IAppDocumentManager AppDocumentManager
        {
            get 
            {
                if (appDocumentManager == null)
                {
                    appDocumentManager = new AppDocumentManager(this);
                }
                return appDocumentManager;
            }
        }

        internal ArchiveInfo Archive
        {
            // Read through the connection each time, so it follows the archive the connection
            // currently holds; BackupFileInfo.Delete deletes through it.
            get { return connection.Archive; }
        }
    }
}
