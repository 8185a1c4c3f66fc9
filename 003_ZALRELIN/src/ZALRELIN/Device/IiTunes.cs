/*
 * Backup, restore and backup-password operations over BackupFolder.
 */
namespace ZALRELIN.Device
{
    using System;

    public interface IiTunes
    {
        String BackupFolder { get; set; }

        /// <summary>
        /// Asynchronous backups return the concrete AsyncTask; Backup(string) is the blocking
        /// variant and returns bool.
        /// </summary>
        AsyncTask Backup(SyncCompletedHandler completed, object userState);

        AsyncTask BackupAndCopyFiles(SyncCompletedHandler completed, object userState, bool isDeleteFiles);

        /// <summary>
        /// Several results are plain ints whose meaning is left to the implementation.
        /// </summary>
        int IsEncryBeforeBackup();

        bool IsEncryAfterBackup(String backupFolder);

        bool Backup(String backupFolder);

        bool ChangePassword(string oldPassword, string newPassword);

        int ClearPassword(string password);

        bool AddPassword(string password);

        bool IsOpenFindMyiPhone(String backupFolder, String password);

        int Restore(String backupFolder, String Password);

        void DeleteAllBackupFiles();


    }
}
