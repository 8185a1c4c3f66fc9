/*
 * Estimates when the system started by subtracting the Stopwatch timestamp, converted to
 * milliseconds, from the current local time.
 */
using System;

namespace BaseConnection
{
    // 获取系统启动的时间
    internal static class Common_SystemStartTime
    {
        public static DateTime GetSystemStartTime()
        {
            //获取系统启动之后经过的毫秒数
            long nTicks = System.Diagnostics.Stopwatch.GetTimestamp() / (System.Diagnostics.Stopwatch.Frequency / 1000);

            //获得TimeSpan对象
            TimeSpan CpuTicks = new TimeSpan(Convert.ToInt64(Convert.ToInt64(nTicks) * TimeSpan.TicksPerMillisecond)); //毫秒级的CPU Ticks

            //获得系统启动的时间
            DateTime Date = DateTime.Now.AddDays(-CpuTicks.Days).AddHours(-CpuTicks.Hours).AddMinutes(-CpuTicks.Minutes).AddSeconds(-CpuTicks.Seconds);
            // Only whole days, hours, minutes and seconds are subtracted; for example, 90,061,500
            // ms is 1 day 1 h 1 min 1 s, and the 500 ms are dropped.
            return Date;
        }
    }
}
