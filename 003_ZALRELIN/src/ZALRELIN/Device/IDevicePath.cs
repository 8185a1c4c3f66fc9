namespace ZALRELIN.Device
{
    /// <summary>
    /// Path rules of a device's file system.
    /// </summary>
    public interface IDevicePath
    {
        string Combine(string path1, string path2);
    }
}
