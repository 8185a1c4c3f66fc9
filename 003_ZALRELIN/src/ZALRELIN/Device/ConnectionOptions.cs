namespace ZALRELIN.Device
{
    /// <summary>
    /// Options of a device connection.
    /// </summary>
    public enum ConnectionOptions
    {
        None = 0,
    }
}
