using System;

namespace ZALRELIN.Common.DataCollect.DriverConnect
{
    static class ConnectDuplicateUtils
    {
        public static DateTime SystemRunTime()
        {
            // Milliseconds since start from the stopwatch's timestamp, which does not wrap as the
            // 32-bit tick count does after about 24.9 days.
            long iTick = System.Diagnostics.Stopwatch.GetTimestamp() / (System.Diagnostics.Stopwatch.Frequency / 1000);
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
