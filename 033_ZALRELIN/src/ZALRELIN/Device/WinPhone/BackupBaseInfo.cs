/*
 * Describes a Windows Phone backup as a device whose identity is the backup's file path, with its
 * added and modified times read from that file.
 */
using System;
using System.IO;
using ZALRELIN.Device;

namespace ZALRELIN.Device.WinPhone
{
    class BackupBaseInfo : DeviceBaseInfo, IBackupDeviceBaseInfo
    {
        /// <summary>
        /// The path becomes the Id; every other text field of the base is empty and the platform is
        /// WinPhone.
        /// </summary>
        public BackupBaseInfo(string path)
            : base(
                path, //Id
                string.Empty,
                string.Empty, 
                string.Empty,
                string.Empty,
                string.Empty,
                MobilePlatformID.WinPhone,
                string.Empty,
                string.Empty, false)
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
                return Id;
            }
            // Path is read-only because it only mirrors Id, so assigning it throws
            // NotSupportedException.
            set
            {
                throw new NotSupportedException();
            }
        }

        public DateTime AddedTime
        {
            get 
            {
                return File.GetCreationTime(Path);
            }
        }

        public DateTime ModifiedTime
        {
            get 
            {
                return File.GetLastWriteTime(Path);
            }
        }
    }
}
