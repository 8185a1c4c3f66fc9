using System;
using System.Diagnostics;

namespace ZALRELIN.Common
{
    /// <summary>
    /// The time of the server: once Start is given the server's time, UtcNow runs on from it with
    /// the machine's monotonic clock, so a wrong local clock does not change it; before that it is
    /// the local clock.
    /// </summary>
    public static class OnlineDateTime
    {
        private static DateTime startUtc;
        private static Stopwatch watch;

        public static bool IsRunning
        {
            get { return watch != null; }
        }

        public static void Start(DateTime now)
        {
            startUtc = now.ToUniversalTime();
            watch = Stopwatch.StartNew();
        }

        public static DateTime UtcNow
        {
            get
            {
                Stopwatch running = watch;
                return running == null ? DateTime.UtcNow : startUtc + running.Elapsed;
            }
        }
    }
}
