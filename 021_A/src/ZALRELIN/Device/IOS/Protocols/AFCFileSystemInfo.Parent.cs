using System.IO;

namespace ZALRELIN.Device.IOS.Protocols
{
    public partial class AFCFileSystemInfo
    {
        /// <summary>
        /// The folder holding this item; null for the root.
        /// </summary>
        public IDirectoryInfo Parent
        {
            get
            {
                string directory = UnixPath.GetDirectoryName(path);
                return string.IsNullOrEmpty(directory) || directory == path ? null : new AFCDirectoryInfo(service, directory);
            }
        }
    }
}
