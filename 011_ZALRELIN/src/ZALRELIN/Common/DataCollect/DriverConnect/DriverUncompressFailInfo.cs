/*
 * Records the target path of a driver archive that failed to decompress. The path is stored as
 * passed, without checking that it exists.
 */
using System.Reflection;
using ZALRELIN.Common;
using ZALRELIN.Device;
using ZALRELIN.UI.DataCollectUtil;

namespace ZALRELIN.Common.DataCollect.DriverConnect
{
    [Obfuscation]
    internal class DriverUncompressFailInfo : CollectDataBase
    {
        public DriverUncompressFailInfo(IDeviceConnection device, string filePath)
        {
            this.Uncompress_Target_Path = filePath;
        }

        public string Uncompress_Target_Path { get; private set; }
    }
}
