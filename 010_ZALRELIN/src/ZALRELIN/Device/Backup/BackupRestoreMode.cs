/*
 * Lists the Backup and Restore modes, plus None for neither.
 */
namespace ZALRELIN.Device.Backup
{
    public enum BackupRestoreMode
    {
        None,
        Backup,
        Restore
    }
}
