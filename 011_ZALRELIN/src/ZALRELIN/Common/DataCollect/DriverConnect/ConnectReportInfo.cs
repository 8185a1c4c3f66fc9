/*
 * Turns a connection report into collected data. The try-fail count and the device platform are
 * copied, and the last connect duration is stored as a DateTime counted from the 1970 epoch. A
 * null report leaves every property at its default.
 */
using System;
using System.Reflection;
using ZALRELIN.Common;
using ZALRELIN.Device;
using ZALRELIN.UI.DataCollectUtil;

namespace ZALRELIN.Common.DataCollect.DriverConnect
{
    [Obfuscation]
    internal class ConnectReportInfo : CollectDataBase
    {
        public ConnectReportInfo(IDeviceReprortInfo info)
        {
            if (info != null)
            {
                // A duration becomes an instant after the epoch. For example, a 90-second duration
                // is stored as 00:01:30 on the epoch day.
                System.DateTime time = new System.DateTime(1970, 1, 1);
                this.Connect_Time_Estimate = time.AddTicks(info.LastConnectDuration.Ticks);
                this.Connect_TryFail_Count = info.TryFailCount;
                this.Device_Platform = info.DeviceOSPlatform;
            }
        }
        
        public DateTime Connect_Time_Estimate {get; private set; }
        public int Connect_TryFail_Count { get; private set; }
        public string Device_Platform { get; private set; }
    }
}
