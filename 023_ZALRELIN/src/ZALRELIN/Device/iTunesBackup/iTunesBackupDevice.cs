/*
 * Presents a backup directory as a mobile device through IMobileDevice, with every read going
 * through the Connection built from the directory. Most managers are created on the first access
 * to their property, given this device, and cached for later calls. The music manager is built
 * only when the device was constructed in music mode. Features with no backing here return null or
 * throw NotSupportedException. Dispose only suppresses finalization and releases nothing.
 */
using System;
using System.Drawing;

namespace ZALRELIN.Device.iTunesBackup
{
    class iTunesBackupDevice : IMobileDevice, IDisposable
    {
        Connection connection;
        DeviceInfo deviceInfo;
        PhotoManager photoManager;
        CameraVideoManager videoManager;
        CallLogManager callLogManager;
        CalendarManager calendarManager;
        ContactManager contactManager;
        SMSManager smsManager;
        MusicManager musicManager;
        FileManager fileManager;
        StorageSpaceInfos storageSpaceInfos;

        /// <summary>
        /// Fixed at construction. It switches Capacitabilities to Media, allows MusicManager to be
        /// created, and is passed negated to DeviceInfo.
        /// </summary>
        bool needMusic = false;

        NotesManager noteManager;
        BookmarkManager bookmarkManager;
        /// <summary>
        /// The connection receives both this device and the directory, and Version and
        /// BackupDiretoryInfo are read through it.
        /// </summary>
        public iTunesBackupDevice(BackupDiretoryInfo info, bool needMusic = false)
        {
            connection = new Connection(this,info);
            this.needMusic = needMusic;
        }
        public Version Version
        {
            get
            {
                return connection.Version;
            }
        }
        public BackupDiretoryInfo BackupDiretoryInfo
        {
            get { return connection.BackupInfo; }
        }
        public bool IsMusicMode
        {
            get { return needMusic; }
        }
        /// <summary>
        /// Both disposal paths end in an empty method, so neither the connection nor the cached
        /// managers are released here.
        /// </summary>
        ~iTunesBackupDevice()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        private void Dispose(bool disposing)
        {

        }

        /// <summary>
        /// Always null, because a backup has no screen to capture.
        /// </summary>
        public Bitmap GetScreenshot()
        {
            return null;
        }

        #region IMobileDevice 成员

        /// <summary>
        /// Reported as true unconditionally, without looking at the backup directory.
        /// </summary>
        public bool IsStorageExists
        {
            get { return true; }
        }

        public IDeviceConnection Connection
        {
            get { return this.connection; }
        }

        /// <summary>
        /// This property and the interface one share one cached instance, so both routes return the
        /// same object.
        /// </summary>
        public DeviceInfo DeviceInfo
        {
            get
            {
                if (this.deviceInfo == null)
                {
                    this.deviceInfo = new DeviceInfo(this, !needMusic);
                }
                return this.deviceInfo;
            }
        }

        IDeviceInfo IMobileDevice.DeviceInfo
        {
            get
            {
                if(this.deviceInfo == null)
                {
                    this.deviceInfo = new DeviceInfo(this, !needMusic);
                }
                return this.deviceInfo;
            }
        }

        /// <summary>
        /// Null here, as with AppManager below; callers get no daemon service for a backup.
        /// </summary>
        public IDaemonManager DaemonManager
        {
            get { return null; }
        }

        /// <summary>
        /// Music mode reports only Media. Otherwise the flags are Storage, Contact, Photo and Note:
        /// MusicManager is null outside music mode.
        /// </summary>
        public DeviceCapacitabilities Capacitabilities
        {
            get
            {
                if (!IsMusicMode)
                    return DeviceCapacitabilities.None | DeviceCapacitabilities.Storage | DeviceCapacitabilities.Contact | DeviceCapacitabilities.Photo | DeviceCapacitabilities.Note;
                return DeviceCapacitabilities.Media;
            }
        }

        /// <summary>
        /// Settings, Statistics, MediaManager, RingtoneManager and the later unsupported members
        /// throw rather than return null.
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

        public IFileManager FileManager
        {
            get
            {
                if (this.fileManager == null)
                {
                    this.fileManager = new FileManager(this);
                }
                return this.fileManager;
            }
        }

        /// <summary>
        /// The typed property and the IContactManager one share the same cached instance.
        /// </summary>
        public ContactManager ContactManager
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

        IContactManager IMobileDevice.ContactManager
        {
            get { return ContactManager; }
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

        /// <summary>
        /// Outside music mode this returns null on every call, so callers must check before use.
        /// </summary>
        public IMusicManager MusicManager
        {
            get
            {
                if (this.musicManager == null && needMusic)
                {
                    this.musicManager = new MusicManager(this);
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
            get
            {
                if (this.calendarManager == null)
                {
                    this.calendarManager = new CalendarManager(this);
                }
                return this.calendarManager;
            }
        }

        public IRingtoneManager RingtoneManager
        {
            get { throw new NotSupportedException(); }
        }

        public INotesManager NotesManager
        {
            get
            {
                if (noteManager == null)
                {
                    noteManager = new NotesManager(this);
                }
                return noteManager;
            }
        }

        /// <summary>
        /// Built lazily and cached, like the other managers.
        /// </summary>
        public IBrowserMarkManager BrowserMarkManager
        {
            get { 
                if(bookmarkManager == null)
                {
                    bookmarkManager = new BookmarkManager(this);
                }
                return bookmarkManager;
            }
        }

        /// <summary>
        /// As with the remaining members below, recordings cannot be read from this device, so
        /// access throws.
        /// </summary>
        public IRecordingManager RecordingManager
        {
            get { throw new NotSupportedException(); }
        }

        public IVoicemailManager VoicemailManager
        {
            get { throw new NotSupportedException(); }
        }

        public IReminderManager ReminderManager
        {
            get { throw new NotSupportedException(); }
        }

        public IAppDocumentManager AppDocumentManager
        {
            get { throw new NotSupportedException(); }
        }
        #endregion
    }
}
