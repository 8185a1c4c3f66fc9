/*
 * Describes one BlackBerry 10 backup package on disk. It wraps a FileInfo for the name, path, size
 * and creation time, and keeps the account id, PIN and OS version it was given. The constructor
 * maps the OS version to a VersionKind once, and other code reads ReadKind to choose a format. A
 * device object is built lazily from this instance, and Delete keeps retrying in the background
 * when its first attempt fails. Other code in the assembly writes UnzipDirPath and Decompressed
 * through their internal setters.
 */
using System;
using System.IO;
using System.Threading;


namespace ZALRELIN.Device.BlackBerry
{
    public class BB10BackupFileInfo : IBBBackupFileInfo
    {
        private FileInfo fileInfo;
        private BlackBerry10Device device;
        private string osVersion;
        private bool isLoaded;
        private Timer timer;
        private string unzipPath;


        public BB10BackupFileInfo(string filePath, string blackberryId, string pin, string osVersion)
        {
            this.fileInfo = new FileInfo(filePath);
            this.BlackBerryId = blackberryId;
            this.DevicePin = pin;
            this.osVersion = osVersion;
            // Only Minor and Build are compared; Major is ignored. osVersion must be a string that
            // System.Version accepts, or this line throws. Examples: "10.1.0" gives V10_2_0,
            // "10.2.1" gives V10_2_1, "10.3.0" gives V10_3_0, and "10.3.2" falls through to
            // V10_3_1.
            Version version = new Version(osVersion);
            if (version.Minor < 2 || (version.Minor == 2 && version.Build == 0))
            {
                ReadKind = VersionKind.V10_2_0;
            }
            else if (version.Minor == 2 && version.Build == 1)
            {
                ReadKind = VersionKind.V10_2_1;
            }
            else if (version.Minor == 3 && version.Build == 0)
            {
                ReadKind = VersionKind.V10_3_0;
            }
            else
            {
                ReadKind = VersionKind.V10_3_1;
            }
        }

        public VersionKind ReadKind
        {
            get;
            private set;
        }

        public string UnzipDirPath
        {
            get { return unzipPath; }
            internal set { this.unzipPath = value; }
        }

        #region IBackupFileInfo 成员

        public string Name
        {
            get { return fileInfo.Name; }
        }

        public string FilePath
        {
            get { return fileInfo.FullName; }
        }

        public DateTime CreationTime
        {
            get { return this.fileInfo.CreationTime; }
        }

        public void Delete()
        {
            try
            {
                System.IO.File.Delete(this.fileInfo.FullName);
            }
            catch
            {
                // If the first delete throws, a timer retries after 2 seconds and then every
                // second. Once the file no longer exists, the timer disposes itself, and errors
                // during retries are swallowed.
                timer = new Timer((p) =>
                    {
                        lock (timer)
                        {
                            try
                            {
                                if (System.IO.File.Exists(this.fileInfo.FullName))
                                {
                                    System.IO.File.Delete(this.fileInfo.FullName);
                                }
                                else
                                {
                                    timer.Dispose();
                                }
                            }
                            catch { }
                        }
                    }, null, 2000, 1000);
            }
        }

        public ZALRELIN.Device.IMobileDevice Device
        {
            get
            {
                // The device is created on first access and reused afterwards, with this package
                // passed to it.
                if (this.device == null)
                {
                    this.device = new BlackBerry10Device(this);
                }
                return this.device;
            }
        }

        public bool IsEncryption
        {
            get { return false; }
        }

        public bool IsBB10Packet
        {
            get { return true; }
        }

        #endregion

        #region IBBBackupFileInfo 成员

        public string BlackBerryId
        {
            get;
            internal set;
        }

        public string DevicePin
        {
            get;
            private set;
        }

        public string OsVersion
        {
            get { return this.osVersion; }
        }

        /// <summary>
        /// When GetPacketsTask reloads the package list, it keeps entries whose flag is true and
        /// drops the rest.
        /// </summary>
        public bool Decompressed
        {
            get { return this.isLoaded; }
            internal set { this.isLoaded = value; }
        }

        public long PackageSize
        {
            get { return fileInfo.Length; }
        }

        #endregion
    }
}
