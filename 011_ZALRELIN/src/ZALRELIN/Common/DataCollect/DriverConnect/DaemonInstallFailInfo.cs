/*
 * Wraps the error code and error text of a failed daemon install as read-only collected data. Both
 * strings are stored exactly as passed, null included, with no parsing.
 */
using System.Reflection;
using ZALRELIN.Common;
using ZALRELIN.Device;
using ZALRELIN.UI.DataCollectUtil;

namespace ZALRELIN.Common.DataCollect.DriverConnect
{
    [Obfuscation]
    internal class DaemonInstallFailInfo : CollectDataBase
    {
        public DaemonInstallFailInfo(IDeviceConnection device, string errorCode, string errorText)
        {
            this.ADB_Error_Code = errorCode;
            this.ADB_Error_Text = errorText;
        }
        
        public string ADB_Error_Code { get; private set; }
        public string ADB_Error_Text  { get; private set; }
    }
}
