using System;
using System.Drawing;
using ZALRELIN.Configuration;
using ZALRELIN.Common;
using ZALRELIN.Device.Backup;
using ZALRELIN.Device.Backup.Archive;
using ZALRELIN.Device;

namespace ZALRELIN.Device.Backup
{
    /// <summary>
    /// A mobile device backed by an archive file; each data manager is made lazily and kept for the
    /// device's lifetime.
    /// </summary>
    internal class BackupDevice : IMobileDevice
    {
        private Connection connection;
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
        public BackupDevice(string path, string password, BackupRestoreMode mode)
        {
            connection = new Connection(this, path, password, mode);
        }

        public BackupDevice(ArchiveInfo archiveInfo, BackupRestoreMode mode)
        {
            connection = new Connection(archiveInfo, mode);
        }

        /// <summary>
        /// The finalizer releases nothing; managed parts are only disposed through Dispose().
        /// </summary>
        ~BackupDevice()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            // Only the file manager and connection are disposed; other managers hold no disposal
            // of their own here.
            if (disposing)
            {
                
                if (fileManager != null)
                    fileManager.Dispose();
                this.connection.Dispose();
            }
        }

        #region IMobileDevice

        public bool Connect()
        {
            var async = this.connection.BeginConnect(DeviceConnectionToStatus.Connected, IntPtr.Zero, ConnectionOptions.None, null, null);
            // Connects and blocks until done, unlike BeginConnect in BackupFileManager.
            return async.WaitDone();
        }

        public void DisConnect()
        {
            this.connection.DisConnect(null, null);
        }

        public System.Drawing.Bitmap GetScreenshot()
        {
            // Backups have no screen, so no screenshot exists.
            return null;
        }

        public bool IsStorageExists
        {
            get { return true; }
        }
        #endregion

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
            // These flags are what callers read for supported features; Settings and MediaManager
            // throw despite the device being returned.
            get { return DeviceCapacitabilities.BackupFile | DeviceCapacitabilities.CanSyncPhoto
                | DeviceCapacitabilities.CanSyncMediaLibrary
                | DeviceCapacitabilities.CanScreenCapture
                | DeviceCapacitabilities.CanSyncBookmark
                | DeviceCapacitabilities.CanSyncApps
                | DeviceCapacitabilities.CanSyncMusic; }
        }

        public IDeviceSettings Settings
        {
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

        /// <summary>
        /// The archive belongs to the connection; disposing the device disposes it through the
        /// connection.
        /// </summary>
        internal ArchiveInfo Archive
        {
            get { return connection.Archive; }
        }
    }
}
