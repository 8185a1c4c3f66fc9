namespace ZALRELIN.Configuration
{
    using global::System;
    using global::System.Globalization;
    using global::System.IO;
    using ZALRELIN.Tasks.Download;

    /// <summary>
    /// The phone transfer program's settings: the common ones of <see cref="BaseConfig"/>, read
    /// from the same Config.ini, and the program's own (adb, logs, the app-data list, restore and
    /// transfer times, the converter). A setting the file does not hold takes its default: files
    /// under the user's application data, adb beside the program, server addresses on this
    /// machine.
    /// </summary>
    public class ZalrelinConfig : BaseConfig
    {
        private static ZalrelinConfig appConfig;
        private static readonly object appConfigLock = new object();

        public static ZalrelinConfig AppConfig
        {
            get
            {
                lock (appConfigLock)
                {
                    if (appConfig == null)
                    {
                        appConfig = new ZalrelinConfig(Path.Combine(AppPath, "Config.ini"));
                        // One object serves both names, so a value written through either is read
                        // back through the other.
                        Instance = appConfig;
                    }
                    return appConfig;
                }
            }
        }

        public ZalrelinConfig(string fileName)
            : base(fileName)
        {
            base.Drivers = new AdbDriversSettings(this);
            base.WorkingDirectory = new CacheDirectorySettings(this);
            base.Backup = new AppBackupSettings(this);
            base.System = new LimitSystemSettings(this);
            Logger = new LoggerSettings(this);
            RestoreTime = new RestoreTimeSettings(this);
            PhoneTransfer = new PhoneTransferSettings(this);
            Converter = new ConverterSettings(this);
        }

        public new AdbDriversSettings Drivers
        {
            get { return (AdbDriversSettings)base.Drivers; }
        }

        public new CacheDirectorySettings WorkingDirectory
        {
            get { return (CacheDirectorySettings)base.WorkingDirectory; }
        }

        public new AppBackupSettings Backup
        {
            get { return (AppBackupSettings)base.Backup; }
        }

        public new LimitSystemSettings System
        {
            get { return (LimitSystemSettings)base.System; }
        }

        public LoggerSettings Logger { get; private set; }

        public RestoreTimeSettings RestoreTime { get; private set; }

        public PhoneTransferSettings PhoneTransfer { get; private set; }

        public ConverterSettings Converter { get; private set; }

        /// <summary>
        /// A time kept in the file as round-trip text; 1971-01-01 when the file holds none.
        /// </summary>
        private static DateTime ReadTime(IniConfig config, string section, string key)
        {
            DateTime value;
            if (DateTime.TryParse(config.ReadValue(section, key, string.Empty), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out value))
            {
                return value;
            }
            return new DateTime(1971, 1, 1);
        }

        private static void WriteTime(IniConfig config, string section, string key, DateTime value)
        {
            config.WriteValue(section, key, value.ToString("o", CultureInfo.InvariantCulture));
        }

        public class AdbDriversSettings : DriversSettings
        {
            public AdbDriversSettings(IniConfig config) : base(config) { }

            public string ADBPath { get { return Read("ADBPath", Path.Combine(AppPath, "adb")); } }
        }

        public class CacheDirectorySettings : WorkingDirectorySettings
        {
            public CacheDirectorySettings(IniConfig config) : base(config) { }

            /// <summary>
            /// The file in directory that caches what url points at, the folder made first when
            /// createDirectory is set.
            /// </summary>
            public string GetCachedFileName(string directory, string url, bool createDirectory)
            {
                if (createDirectory)
                {
                    Directory.CreateDirectory(directory);
                }
                return DownloadImageFileTask.GetImageCacheFilePath(url, directory);
            }
        }

        public class AppBackupSettings : BackupSettings
        {
            public AppBackupSettings(IniConfig config) : base(config) { }

            /// <summary>
            /// The folder of the list of app data folders (AppInfoConfig).
            /// </summary>
            public string ApksInfoConfig { get { return Read("ApksInfoConfig", Path.Combine(MyAppDataPath, "AppInfoConfig")); } }
            public string ApksInfoConfigPath { get { return Read("ApksInfoConfigPath", Path.Combine(ApksInfoConfig, "AppInfoConfig.xml")); } }
            public string ApksInfoURL { get { return Read("ApksInfoURL", "http://localhost/AppInfoConfig.xml"); } }
            public string ApksInfoVersionURL { get { return Read("ApksInfoVersionURL", "http://localhost/AppInfoConfigVersion"); } }
        }

        public class LimitSystemSettings : SystemSettings
        {
            public LimitSystemSettings(IniConfig config) : base(config) { }

            /// <summary>
            /// The devices counted against the device limit, as the program encodes them.
            /// </summary>
            public string limitDeviceInfo
            {
                get { return Read("limitDeviceInfo", string.Empty); }
                set { config.WriteValue(section, "limitDeviceInfo", value); }
            }
        }

        public class LoggerSettings : Settings
        {
            public LoggerSettings(IniConfig config) : base(config, "Logger") { }

            public bool AdbLog { get { return config.ReadBool(section, "AdbLog", false); } }
            public bool PhoneTransferLog { get { return config.ReadBool(section, "PhoneTransferLog", false); } }
        }

        public class RestoreTimeSettings : Settings
        {
            public RestoreTimeSettings(IniConfig config) : base(config, "RestoreTime") { }

            public DateTime RestoreiTunesTime
            {
                get { return ReadTime(config, section, "RestoreiTunesTime"); }
                set { WriteTime(config, section, "RestoreiTunesTime", value); }
            }

            public DateTime RestoreiTunesMusicTime
            {
                get { return ReadTime(config, section, "RestoreiTunesMusicTime"); }
                set { WriteTime(config, section, "RestoreiTunesMusicTime", value); }
            }
        }

        public class PhoneTransferSettings : Settings
        {
            public PhoneTransferSettings(IniConfig config) : base(config, "PhoneTransfer") { }

            public DateTime LastPhoneTransferTime
            {
                get { return ReadTime(config, section, "LastPhoneTransferTime"); }
                set { WriteTime(config, section, "LastPhoneTransferTime", value); }
            }
        }

        public class ConverterSettings : Settings
        {
            public ConverterSettings(IniConfig config) : base(config, "Converter") { }

            public string OutputDir { get { return Read("OutputDir", Path.Combine(MyAppDataPath, "Converted")); } }

            /// <summary>
            /// How many conversions run at once; 1 when the file holds no number.
            /// </summary>
            public int MaxSimultaneousTasks
            {
                get
                {
                    int value;
                    return int.TryParse(Read("MaxSimultaneousTasks", "1"), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : 1;
                }
            }
        }
    }
}
