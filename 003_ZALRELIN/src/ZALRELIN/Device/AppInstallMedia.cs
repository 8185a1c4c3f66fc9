namespace ZALRELIN.Device
{
    /// <summary>
    /// Where an app is installed.
    /// </summary>
    public enum AppInstallMedia
    {
        None = 0,
        PhoneStorage = 1,
        SDCard = 2,
        Internal = 3,
        Memory = 4,
        SD = 5,
        Other = 6,
    }
}
