using System;
using System.IO;

namespace ZALRELIN.Configuration
{
    /// <summary>
    /// The program's settings, read from Config.ini in the program's folder. A setting the file
    /// does not hold takes its default: folders under the user's application data, the program's
    /// own files beside it, server addresses on this machine.
    /// </summary>
    public class BaseConfig : IniConfig
    {
        private static BaseConfig instance;
        private static readonly object syncRoot = new object();

        public static string AppPath
        {
            get { return AppDomain.CurrentDomain.BaseDirectory; }
        }

        public static string MyAppDataPath
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "ZALRELIN"); }
        }

        public static BaseConfig Instance
        {
            get
            {
                lock (syncRoot)
                {
                    if (instance == null)
                        instance = new BaseConfig(Path.Combine(AppPath, "Config.ini"));
                    return instance;
                }
            }
            protected set
            {
                lock (syncRoot)
                    instance = value;
            }
        }

        public BaseConfig(string fileName)
            : base(fileName)
        {
            Drivers = new DriversSettings(this);
            WorkingDirectory = new WorkingDirectorySettings(this);
            Backup = new BackupSettings(this);
            System = new SystemSettings(this);
            DeviceNames = new DeviceNamesSettings(this);
        }

        public DriversSettings Drivers { get; protected set; }
        public WorkingDirectorySettings WorkingDirectory { get; protected set; }
        public BackupSettings Backup { get; protected set; }
        public SystemSettings System { get; protected set; }
        public DeviceNamesSettings DeviceNames { get; protected set; }

        /// <summary>
        /// The settings of one section of the file.
        /// </summary>
        public abstract class Settings
        {
            protected readonly IniConfig config;
            protected readonly string section;

            protected Settings(IniConfig config, string section)
            {
                this.config = config;
                this.section = section;
            }

            protected string Read(string key, string defaultValue)
            {
                return config.ReadValue(section, key, defaultValue);
            }
        }

        public class DriversSettings : Settings
        {
            public DriversSettings(IniConfig config) : base(config, "Drivers") { }

            public string DriversPath { get { return Read("DriversPath", Path.Combine(MyAppDataPath, "Drivers")); } }
            public string LocalDriversPath { get { return Read("LocalDriversPath", Path.Combine(AppPath, "Drivers")); } }
            public string AppleUSBDriverFileName { get { return Read("AppleUSBDriverFileName", "AppleUSBDriver.zip"); } }
            public string GeneralAndroidUSBDriverFileName { get { return Read("GeneralAndroidUSBDriverFileName", "AndroidUSBDriver.zip"); } }
            public string AppleServicePath { get { return Read("AppleServicePath", Path.Combine(AppPath, "AppleService")); } }
            /// <summary>The helper program that installs drivers and changes device and service states.</summary>
            public string DriverHelperPath { get { return Read("DriverHelperPath", Path.Combine(AppPath, "DriverHelper")); } }
            public string DeviceHistoryPath { get { return Read("DeviceHistoryPath", Path.Combine(MyAppDataPath, "DeviceHistory.db")); } }
            public string DriverDbPath { get { return Read("DriverDbPath", Path.Combine(MyAppDataPath, "Drivers.db")); } }
            public string TempDriverDbPath { get { return Read("TempDriverDbPath", Path.Combine(MyAppDataPath, "Drivers.db.tmp")); } }
            /// <summary>The drivers database shipped beside the program, copied to DriverDbPath when that is missing.</summary>
            public string OldDriverDbPath { get { return Read("OldDriverDbPath", Path.Combine(AppPath, "Drivers.db")); } }
            public string PassWord { get { return Read("PassWord", string.Empty); } }
            public string DriversDBUrl { get { return Read("DriversDBUrl", "http://localhost/Drivers.db"); } }
            public string DriverVersionURL { get { return Read("DriverVersionURL", "http://localhost/DriverVersion"); } }
            public string UploadNewDeviceInfoUrl { get { return Read("UploadNewDeviceInfoUrl", "http://localhost/UploadNewDeviceInfo"); } }
            public string SendUnknownDeviceUrl { get { return Read("SendUnknownDeviceUrl", "http://localhost/SendUnknownDevice"); } }
            public bool AutoUpdateDriverDB { get { return config.ReadBool(section, "AutoUpdateDriverDB", false); } }
            public bool GeneralDriver { get { return config.ReadBool(section, "GeneralDriver", false); } }
            public bool CloudDriver { get { return config.ReadBool(section, "CloudDriver", false); } }

            public bool HistoryTableAltered
            {
                get { return config.ReadBool(section, "HistoryTableAltered", false); }
                set { config.WriteValue(section, "HistoryTableAltered", value ? "1" : "0"); }
            }
        }

        public class WorkingDirectorySettings : Settings
        {
            public WorkingDirectorySettings(IniConfig config) : base(config, "WorkingDirectory") { }

            public string TransferCachePath { get { return Read("TransferCachePath", Path.Combine(MyAppDataPath, "TransferCache")); } }
            public string DeviceImageCachePath { get { return Read("DeviceImageCachePath", Path.Combine(MyAppDataPath, "DeviceImages")); } }
            public string iOSCachePath { get { return Read("iOSCachePath", Path.Combine(MyAppDataPath, "iOSCache")); } }
        }

        public class BackupSettings : Settings
        {
            public BackupSettings(IniConfig config) : base(config, "Backup") { }

            public string DefaultDirectory { get { return Read("DefaultDirectory", Path.Combine(MyAppDataPath, "Backup")); } }

            /// <summary>
            /// The folders backups are listed from ('|' between them), the latest first.
            /// </summary>
            public string[] BackupDirectories
            {
                get { return Read("BackupDirectories", DefaultDirectory).Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries); }
            }

            public string LastestDiretory
            {
                get
                {
                    string[] directories = BackupDirectories;
                    return directories.Length > 0 ? directories[0] : DefaultDirectory;
                }
            }

            public bool IsEncryptBackupFile { get { return config.ReadBool(section, "IsEncryptBackupFile", false); } }

            public string BlackBerryBackupPath
            {
                get { return Read("BlackBerryBackupPath", string.Empty); }
                set { config.WriteValue(section, "BlackBerryBackupPath", value); }
            }
        }

        public class SystemSettings : Settings
        {
            public SystemSettings(IniConfig config) : base(config, "System") { }

            public string DefaultEncryptKey { get { return Read("DefaultEncryptKey", string.Empty); } }
            public string GeneralEncryptKey { get { return Read("GeneralEncryptKey", string.Empty); } }
        }

        /// <summary>
        /// The names the user gave devices, kept by device id.
        /// </summary>
        public class DeviceNamesSettings : Settings
        {
            public DeviceNamesSettings(IniConfig config) : base(config, "DeviceNames") { }

            public string GetDeviceName(string id)
            {
                return Read(id, string.Empty);
            }

            public void SetDeviceName(string id, string name)
            {
                config.WriteValue(section, id, name);
            }
        }
    }
}
