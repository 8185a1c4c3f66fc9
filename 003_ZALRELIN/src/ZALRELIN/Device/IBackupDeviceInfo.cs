namespace ZALRELIN.Device
{
    /// <summary>
    /// Information of a backup: it takes the backed-up phone's values and saves them with the
    /// backup, and keeps the platform of that phone.
    /// </summary>
    public interface IBackupDeviceInfo : IDeviceInfo, IMobileAssignable, IMobileWriteSync
    {
        MobilePlatformID OriginalOSPlatform { get; }
    }
}
