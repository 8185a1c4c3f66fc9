namespace ZALRELIN.Device
{
    /// <summary>
    /// How an app package is installed.
    /// </summary>
    [System.Flags]
    public enum AppInstallOptions
    {
        None = 0,
        OverWrite = 1,
    }
}
