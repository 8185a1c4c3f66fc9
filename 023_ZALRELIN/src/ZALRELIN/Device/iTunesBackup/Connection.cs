/*
 * Treats an on-disk backup directory as a device connection. ConnectPrepareCheck passes only when
 * the backup path exists. DoConnect runs the device-info load task through the caller's executor,
 * and only on success marks the connection Normal and raises the connected event. Version takes
 * the iOS version from the backup manifest, with a fallback.
 */
using System;

using ZALRELIN.Utils;

using ZALRELIN.Device.Connection;
using System.IO;

namespace ZALRELIN.Device.iTunesBackup
{
    internal class Connection : VirtualDeviceConnection
    {
        private iTunesBackupDevice device;

        private BackupDiretoryInfo backupInfo;

        public Connection(iTunesBackupDevice device, BackupDiretoryInfo info)
            : base(null, DeviceConnectionMode.Music)
        {
            this.device = device;
            backupInfo = info;

        }

        public override DeviceConnectPrepareStatus ConnectPrepareCheck()
        {
            // Passed requires a non-empty path that exists as a directory. A missing folder or an
            // empty string gives None.
            if (!string.IsNullOrEmpty(backupInfo.FilePath) 
                && Directory.Exists(backupInfo.FilePath))
            {
                return DeviceConnectPrepareStatus.Passed;
            }
            return DeviceConnectPrepareStatus.None;
        }

        protected override bool DoConnect(IAsyncTaskExecution task, DeviceConnectionToStatus toStatus,
            IntPtr wndOwner, ConnectionOptions options)
        {
            // The load task runs synchronously through the given executor, and its result decides
            // the outcome.
            bool succeed = task.ExecuteTask(device.DeviceInfo.GetLoadTask(null, null));

            if (succeed)
            {
                // On failure the status is left as it was, no event is raised, and false is
                // returned.
                Status = DeviceConnectionStatus.Normal;
                OnConnected(EventArgs.Empty);
            }

            return succeed;
        }

        public BackupDiretoryInfo BackupInfo
        {
            get
            {
                return backupInfo;
            }
        }

        Version version;
        public Version Version
        {
            get
            {
                // Parsed again on each call from the manifest's ProductVersion when one is
                // present; for example "8.1.2" gives 8.1.2. A malformed string makes the Version
                // constructor throw.
                if ((BackupInfo.MainFest != null) 
                    && (BackupInfo.MainFest.Lockdown != null)
                    && (!string.IsNullOrEmpty(BackupInfo.MainFest.Lockdown.ProductVersion)))
                {
                    version = new Version(BackupInfo.MainFest.Lockdown.ProductVersion);
                }
                else if (version == null)
                {
                    // When the manifest has no version, a previously parsed value is kept;
                    // otherwise 7.0 is used.
                    version = new Version(7, 0);
                }
                return version;
            }
        }
    }
}
