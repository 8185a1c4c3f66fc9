/*
 * Device base info for a backup file that owns the ArchiveInfo opened on it. The first constructor
 * stores path, password and mode and opens the archive right away, with read-write access in
 * Backup mode and read-only access otherwise. Setting Path to a different value disposes the
 * current archive and opens one on the new path with the same password and mode. The second
 * constructor wraps an existing archive, leaving path and password unset, so Path reads null until
 * it is set.
 */
using System;
using System.IO;
using ZALRELIN.Device;
using ZALRELIN.Device.Backup.Archive;

namespace ZALRELIN.Device.Backup
{
    internal class BackupBaseInfo : DeviceBaseInfo, IBackupDeviceBaseInfo
    {
        private string path;
        private string password;
        private ArchiveInfo archive;
        private BackupRestoreMode mode;
        public BackupBaseInfo(string path, string password,BackupRestoreMode mode)
            : base(path, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, MobilePlatformID.Backup, string.Empty, string.Empty, false)
        {
            this.path = path;
            this.password = password;
            this.mode = mode;
            InitArchive(path,mode);
        }

        public BackupBaseInfo(ArchiveInfo archiveInfo, BackupRestoreMode mode)
            : base(archiveInfo.FullName, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, MobilePlatformID.Backup, string.Empty, string.Empty, false)
        {
            // The passed archive is disposed with this object, so the caller hands over its
            // ownership.
            archive = archiveInfo;
        }

        private void InitArchive(string path, BackupRestoreMode mode)
        {
            // Any mode other than Backup, including Restore, opens the archive read-only.
            FileAccess fileAccess = (mode == BackupRestoreMode.Backup) ? FileAccess.ReadWrite : FileAccess.Read;
            archive = new ArchiveInfo(path, fileAccess, password, 0);
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (disposing)
            {
                // Runs after the base disposal; the archive is released only on an explicit
                // Dispose.
                this.archive.Dispose();
            }
        }


        public ArchiveInfo Archive
        {
            get { return archive; }
        }

        public string Path
        {
            get { return path; }
            set
            {
                // Setting the same path keeps the open archive as it is.
                if (value != path)
                {
                    if (archive != null)
                    {
                        archive.Dispose();
                    }
                    path = value;
                    InitArchive(value, mode);
                }
            }
        }

        public DateTime AddedTime
        {
            // Both times come from the archive rather than from the file system.
            get { return archive.CreationTime; }
        }

        public DateTime ModifiedTime
        {
            get { return archive.ModifiedTime; }
        }
    }
}
