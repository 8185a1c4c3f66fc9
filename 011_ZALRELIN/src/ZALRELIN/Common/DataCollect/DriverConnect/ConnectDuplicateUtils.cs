using System;

namespace ZALRELIN.Common.DataCollect.DriverConnect
{
    static class ConnectDuplicateUtils
    {
        public static DateTime SystemRunTime()
        {
            // The mask drops the sign bit, so a negative tick count still gives a non-negative
            // uptime.
            int iTick = System.Environment.TickCount & Int32.MaxValue;
            TimeSpan runDays = new TimeSpan(Convert.ToInt64(Convert.ToInt64(iTick) * 10000));
            // Subtracts the uptime piece by piece; milliseconds are dropped, so the result can be
            // up to a second late.
            DateTime restartTime = DateTime.Now.AddDays(-runDays.Days);
            restartTime = restartTime.AddHours(-runDays.Hours);
            restartTime = restartTime.AddMinutes(-runDays.Minutes);
            restartTime = restartTime.AddSeconds(-runDays.Seconds);
            return restartTime;
        }

    }
}
