/*
 * A backup task that always adds ForceFullBackup to the options and accepts every file it is
 * offered.
 */
namespace ZALRELIN.Device.IOS.Protocols
{
    public class FullBackupTask : BackupTask
    {
        public FullBackupTask(AMDevice device, IMutableDirectoryInfo storage, AppleBackupOptions options, SyncCompletedHandler completed, object userState)
            : base(device, storage, options | AppleBackupOptions.ForceFullBackup, completed, userState)
        {
        }
        
        public FullBackupTask(AMDevice device, string path, AppleBackupOptions options, SyncCompletedHandler completed, object userState)
            : this(device, new MutableDirectoryInfo(path),  options | AppleBackupOptions.ForceFullBackup, completed, userState)
        {
        }

        /// <summary>
        /// Returning true accepts each file and leaves outFileName as passed in.
        /// </summary>
        protected override bool OnCheckBackupFile(string fileName, string hashFileName, ref string outFileName)
        {
            return true;
        }

        /// <summary>
        /// Incremental checks likewise skip no domain, file or type.
        /// </summary>
        protected override bool OnCheckIncBackupFile(string domain, string fileName, string hashFileName, FileSystemType fileType)
        {
            return true;
        }
    }
}
