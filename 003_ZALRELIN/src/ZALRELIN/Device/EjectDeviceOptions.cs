namespace ZALRELIN.Device
{
    /// <summary>
    /// How a device is ejected.
    /// </summary>
    [System.Flags]
    public enum EjectDeviceOptions
    {
        None = 0,
        Wait = 1,
        CloseConnection = 2,
    }
}
