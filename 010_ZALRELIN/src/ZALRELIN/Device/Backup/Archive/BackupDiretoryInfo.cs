/*
 * Wraps one backup folder and turns each "*.bak" file found directly in it into a restore-mode
 * BackupFileInfo that carries the key passed to GetFiles. Name, FilePath and CreationTime are read
 * from the stored path on every call. GetFiles returns an empty array when the folder does not
 * exist; if listing or wrapping throws, the error is logged and whatever was gathered before it is
 * returned.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using ZALRELIN.Common;
using System.IO;

namespace ZALRELIN.Device.Backup.Archive
{
    public class BackupDiretoryInfo
    {
        private string filePatternName = "*.bak";
        private string filePath = string.Empty;

        public BackupDiretoryInfo(string backupPath)
        {
            filePath = backupPath;
        }
        public BackupFileInfo[] GetFiles(string encryptKey)
        {
            List<BackupFileInfo> backupFiles = new List<BackupFileInfo>();

            if (Directory.Exists(filePath))
            {
                try
                {
                    // Only the top level is searched; files in subfolders are not listed.
                    string[] allBackupPath = Directory.GetFiles(filePath, filePatternName);
                    if (allBackupPath.Length > 0)
                    {
                        foreach (var backupPath in allBackupPath)
                        {
                            // Restore mode makes BackupBaseInfo open the archive with read-only
                            // access once the device is created.
                            BackupFileInfo backupFile = new BackupFileInfo(backupPath, BackupRestoreMode.Restore, encryptKey);
                            backupFiles.Add(backupFile);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Loger.Write(ex);
                }

            }

            return backupFiles.ToArray();
        }

        public string Name
        {
            get { return Path.GetFileName(filePath); }
        }

        public string FilePath
        {
            get { return filePath; }
        }

        public DateTime CreationTime
        {
            get { return Directory.GetCreationTime(filePath); }
        }
    }
}
