using System.IO;

namespace ZALRELIN.Device.IOS.iPod
{
    /// <summary>
    /// Local settings of the player support: the folder under which each player gets its working
    /// copies (LocalTempPath\udid\Media).
    /// </summary>
    internal static class iPodConfig
    {
        public static readonly string LocalTempPath = Path.Combine(Path.GetTempPath(), "iPod");
    }
}
