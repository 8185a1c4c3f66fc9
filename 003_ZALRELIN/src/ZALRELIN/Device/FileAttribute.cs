namespace ZALRELIN.Device
{
    /// <summary>
    /// Attributes of a file on the device.
    /// </summary>
    [System.Flags]
    public enum FileAttribute
    {
        Normal = 1,
        Readonly = 2,
        Hidden = 4,
        System = 8,
    }
}
