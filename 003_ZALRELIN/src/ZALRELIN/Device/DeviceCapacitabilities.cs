namespace ZALRELIN.Device
{
    /// <summary>
    /// What a device supports.
    /// </summary>
    [System.Flags]
    public enum DeviceCapacitabilities : long
    {
        None = 0,
        Restore = 1L << 0,
        PhotoImport = 1L << 1,
        CallLog = 1L << 2,
        Contact = 1L << 3,
        // Other versions' names of the contents the program checks (contacts, photos, text
        // messages, call log): one bit each.
        ContactView = Contact,
        PhotoView = Photo,
        SmsView = Sms,
        RwCallLog = CallLog,
        // The backup device's other version names: a backup file holds the contacts, messages
        // and call log; its photos, media library (music and video), apps and music as below.
        BackupFile = Contact | Sms | CallLog,
        CanSyncPhoto = Photo,
        CanSyncMediaLibrary = Music | Video,
        CanScreenCapture = 1L << 11,
        CanSyncBookmark = 1L << 12,
        CanSyncApps = Application,
        CanSyncMusic = Music,
        // The Symbian device's other version names: its images are the photos, its PIM content
        // (the PC Suite's content access) the contacts and text messages.
        Image = Photo,
        SIM = 1L << 16,
        CallGeneration = 1L << 17,
        Converting = 1L << 18,
        PIM = Contact | Sms,
        Jpg = 1L << 20,
        H263 = 1L << 21,
        JavaApp = 1L << 22,
        Png = 1L << 23,
        GIF = 1L << 24,
        Unsigned3GppCert = 1L << 25,
        Signed3GppCert = 1L << 26,
        Backup = 1L << 27,
        MusicLib = 1L << 28,
        IPod = 1L << 29,
        SMS = Sms,
        Storage = 1L << 31,
        Photo = 1L << 32,
        Note = 1L << 33,
        Music = 1L << 34,
        Media = 1L << 35,
        Sms = 1L << 36,
        Application = 1L << 37,
        Video = 1L << 38,
    }
}
