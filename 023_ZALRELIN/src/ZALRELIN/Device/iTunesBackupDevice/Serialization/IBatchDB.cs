namespace ZALRELIN.Device.iTunesBackupDevice.Serialization
{
    /// <summary>
    /// A database read in batches: the contact and message databases of a backup.
    /// </summary>
    public interface IBatchDB
    {
    }
}
