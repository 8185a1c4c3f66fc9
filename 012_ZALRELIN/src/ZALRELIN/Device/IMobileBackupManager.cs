namespace ZALRELIN.Device
{
    /// <summary>Backs a device up in one go: entries nest, the last leave runs the backup task.</summary>
    public interface IMobileBackupManager
    {
        bool EnterBackupMode();
        bool LeaveBackupMode(bool waitdone);
        IAsyncTask GetBackupTask(bool commit, SyncCompletedHandler completed, object userState);
    }

    /// <summary>A device that backs up through a backup manager.</summary>
    public interface IMobileBackupMode
    {
        IMobileBackupManager BackupManager { get; }
    }

    /// <summary>Restores a device in one go: entries nest, the last leave runs the restore task.</summary>
    public interface IMobileRestoreManager
    {
        bool EnterRestoreMode();
        bool LeaveRestoreMode(bool waitdone);
        IAsyncTask GetRestoreTask(bool commit, SyncCompletedHandler completed, object userState);
    }

    /// <summary>A device that restores through a restore manager.</summary>
    public interface IMobileRestoreMode
    {
        IMobileRestoreManager RestoreManager { get; }
    }
}
