namespace ZALRELIN.Device
{
    public interface IDaemonManager
    {
        /// <summary>Package of the helper app the program installs on the phone.</summary>
        string PackageName { get; }
    }
}
