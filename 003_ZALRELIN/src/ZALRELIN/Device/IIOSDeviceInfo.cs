namespace ZALRELIN.Device
{
    /// <summary>
    /// Information of an iOS phone beside IDeviceInfo.
    /// </summary>
    public interface IIOSDeviceInfo
    {
        /// <summary>
        /// What IiTunes.IsEncryBeforeBackup last returned (0: backups are not encrypted).
        /// </summary>
        int EncryiTunesBackupFlag { get; set; }
        string DeviceClassName { get; }
    }
}
