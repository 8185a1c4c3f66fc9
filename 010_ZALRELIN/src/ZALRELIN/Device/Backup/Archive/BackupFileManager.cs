/*
 * Static entry points for finding backup files and starting new backups. Lookup goes from the
 * configured backup directories, or ones passed in, through BackupDiretoryInfo.GetFiles and joins
 * the results in directory order. New backups get a path in the configured latest directory, named
 * from a display name and the current local time; the CreateDevice overloads build a backup-mode
 * BackupDevice on it, and two of them also start connecting. The key used is the configured
 * default key only when backup encryption is on, otherwise empty.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using ZALRELIN.Configuration;
using ZALRELIN.Device;
using ZALRELIN.Device.Backup;
using ZALRELIN.Device.Backup.Archive;

namespace ZALRELIN.Device.Backup.Archive
{
    public static class BackupFileManager
    {
        /// <summary>
        /// Builds a wrapper per configured directory without checking that the directory exists;
        /// missing ones yield no files later.
        /// </summary>
        public static BackupDiretoryInfo[] GetDirectories()
        {
            List<BackupDiretoryInfo> backupDirectories = new List<BackupDiretoryInfo>();
            string[] directories = BaseConfig.Instance.Backup.BackupDirectories;
            foreach (string path in directories)
            {
                backupDirectories.Add(new BackupDiretoryInfo(path));
            }
            return backupDirectories.ToArray();
        }

        public static IBackupFileInfo[] GetFiles()
        {
            List<IBackupFileInfo> backupFiles = new List<IBackupFileInfo>();
            var backupDirectories = GetDirectories();
            foreach (BackupDiretoryInfo directory in backupDirectories)
            {
                // An empty key here leaves each file's key to be resolved from the configuration
                // when its device is first created.
                backupFiles.AddRange(directory.GetFiles(string.Empty));
            }
            return backupFiles.ToArray();
        }

        public static IBackupFileInfo[] GetDefaultFiles(string encryptKey)
        {
            List<IBackupFileInfo> backupFiles = new List<IBackupFileInfo>();
            var backupDirectories = GetDirectories();
            foreach (BackupDiretoryInfo directory in backupDirectories)
            {
                backupFiles.AddRange(directory.GetFiles(encryptKey));
            }
            return backupFiles.ToArray();
        }

        /// <summary>
        /// A directory that does not exist gives an empty array rather than an error.
        /// </summary>
        public static IBackupFileInfo[] GetFiles(string diretory, string encryptKey = "")
        {
            BackupDiretoryInfo backupDiretoryInfo = new BackupDiretoryInfo(diretory);
            return backupDiretoryInfo.GetFiles(encryptKey);
        }

        public static IBackupFileInfo[] GetFiles(string[] diretories, string encryptKey = "")
        {
            List<IBackupFileInfo> backupFiles = new List<IBackupFileInfo>();
            foreach (string directory in diretories)
            {
                IBackupFileInfo[] iFiles = GetFiles(directory, encryptKey);
                if (iFiles != null)
                {
                    backupFiles.AddRange(iFiles);
                }
            }
            return backupFiles.ToArray();
        }

        #region CreateBackupFileInfo

        /// <summary>
        /// Only names a new path and wraps it; no file is created and no device is opened until the
        /// returned object's Device is read.
        /// </summary>
        public static IBackupFileInfo CreateBackupFileInfo(IMobileDevice sourceDevice)
        {
            BackupFileInfo backupFile;
            string path = GetBackupFilePath(sourceDevice);
            backupFile = new BackupFileInfo(path, BackupRestoreMode.Backup, string.Empty);
            return backupFile;
        }
        #endregion

        #region CreateDevice

        public static IMobileDevice CreateDevice(IMobileDevice sourceDevice)
        {
            // Same key choice as BackupFileInfo.Device uses for an empty key.
            string encryptKey = BaseConfig.Instance.Backup.IsEncryptBackupFile ? BaseConfig.Instance.System.DefaultEncryptKey : string.Empty;
            return CreateDevice(sourceDevice, encryptKey);
        }

        public static IMobileDevice CreateDevice(IMobileDevice sourceDevice, string encryptKey)
        {
            BackupDevice mobileDevice = new BackupDevice(GetBackupFilePath(sourceDevice), encryptKey, BackupRestoreMode.Backup);
            // Connecting is only started here with no callback, so the caller may receive a device
            // that is still connecting.
            DeviceConnectionHelper.BeginConnect(mobileDevice.Connection, null, null);

            return mobileDevice;
        }

        public static IMobileDevice CreateDevice(string path, string password, BackupRestoreMode mode)
        {
            // Unlike the other overloads, this one starts no connection and takes any mode.
            return new BackupDevice(path, password, mode);
        }

        public static IMobileDevice CreateDevice(string displayName)
        {
            // The name is the display name, an underscore, an eight-digit date, an underscore, a
            // six-digit 24-hour time and ".bak"; two calls with the same name in the same second
            // produce the same path.
            string fileName = displayName + "_" + DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".bak";
            string path = System.IO.Path.Combine(BaseConfig.Instance.Backup.LastestDiretory, CheckCorrectFileName(fileName));
            string encryptKey = BaseConfig.Instance.Backup.IsEncryptBackupFile ? BaseConfig.Instance.System.DefaultEncryptKey : string.Empty;
            BackupDevice mobileDevice = new BackupDevice(path,encryptKey, BackupRestoreMode.Backup);
            DeviceConnectionHelper.BeginConnect(mobileDevice.Connection, null, null);

            return mobileDevice;
        }

        #endregion

        public static string GetBackupFilePath(IMobileDevice sourceDevice)
        {
            // Same naming as CreateDevice(string), with the name taken from the source device's
            // info.
            string fileName = sourceDevice.DeviceInfo.DisplayName + "_" + DateTime.Now.ToString("yyyyMMdd_HHmmss") +".bak";
            return System.IO.Path.Combine(BaseConfig.Instance.Backup.LastestDiretory, CheckCorrectFileName(fileName));
        }

        private static string CheckCorrectFileName(string fileName)
        {
            // Only the file name is passed through, with a space as the replacement character; the
            // directory part is joined afterwards unchanged.
            return System.IO.PathUtils.ReplaceFileNameInvalidChars(fileName, ' ');
        }
    }
}
