/*
 * Describes one backup file and opens it as a BackupDevice only when Device is first read, passing
 * on the mode and key given at construction. Delete handles both states: once a device exists it
 * is disconnected, its archive deleted and the device disposed; before that, the segment files are
 * found by name and deleted directly. An empty key is replaced at device creation by the
 * configured default key when backup encryption is switched on.
 */
using System;
using System.Windows;
using ZALRELIN.Device;
using ZALRELIN.Device.Backup;
using ZALRELIN.Device.Backup.Archive;
using System.IO;
using ZALRELIN.Configuration;

namespace ZALRELIN.Device.Backup.Archive
{
    public class BackupFileInfo : IBackupFileInfo
    {
        private FileInfo fileInfo;
        private BackupDevice device;
        private BackupRestoreMode mode;
        private string encryptKey;

        public BackupFileInfo(string filePath, BackupRestoreMode mode,string encryptKey)
        {
            fileInfo = new FileInfo(filePath);
            this.mode = mode;
            this.encryptKey = encryptKey;
        }


        public string Name
        {
            get { return fileInfo.Name; }
        }


        public string FilePath
        {
            get { return fileInfo.FullName; }
        }


        public System.DateTime CreationTime
        {
            get { return fileInfo.CreationTime; }
        }

        /// <summary>
        /// Deletes the backup's files directly if Device has not been opened; otherwise it
        /// disconnects, deletes the archive files and lets a new device be made on the next access.
        /// </summary>
        public void Delete()
        {
            if(device != null)
            {
                device.DisConnect();
                device.Archive.Delete();
                device.Dispose();
                // Clearing the field makes a later Device read build a fresh device.
                device = null;
            }
            else
            {
                // The name pattern keeps the first extension letter and the extension length, so
                // for "a.bak" it becomes "a.b??" and catches "a.bak" together with "a.b01",
                // "a.b02".
                foreach (FileInfo segment in SegmentedFileStream.GetSegmentFiles(fileInfo))
                    segment.Delete();
            }
        }

        public IMobileDevice Device
        {
            get 
            {
                if (device == null)
                {
                    // The resolved key is stored back in the field, so the configuration is read
                    // only for the first device.
                    if(string.IsNullOrEmpty(encryptKey))
                    {
                        encryptKey = BaseConfig.Instance.Backup.IsEncryptBackupFile ? BaseConfig.Instance.System.DefaultEncryptKey : string.Empty;
                    }
                    device = new BackupDevice(fileInfo.FullName,encryptKey ,mode);
                }
                return device;
            }
        }

        public bool IsEncryption
        {
            get 
            {
                return true;
            }
        }
    }
}
