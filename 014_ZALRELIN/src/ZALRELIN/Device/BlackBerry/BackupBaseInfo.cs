/*
 * Base information for a device that is really a backup file: the constructor passes the file path
 * first and leaves the other text fields empty, with the BlackBerry platform. Path is read back
 * from the base Id and cannot be set, and both times are asked of the file system on every read,
 * so they follow changes to the file.
 */
using System;
using System.IO;

namespace ZALRELIN.Device.BlackBerry
{
    class BackupBaseInfo : DeviceBaseInfo, IBackupDeviceBaseInfo
    {
        public BackupBaseInfo(string path)
            : base(path, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, MobilePlatformID.BlackBerry, string.Empty, string.Empty, false)
        {
        }
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            
        }

        public string Path
        {
            get
            {
                return this.Id;
            }
            set
            {
                throw new NotSupportedException();
            }
        }

        public DateTime AddedTime
        {
            get
            {
                return File.GetCreationTime(this.Path);
            }
        }

        public DateTime ModifiedTime
        {
            get
            {
                return File.GetLastWriteTime(this.Path);
            }
        }

    }
}
