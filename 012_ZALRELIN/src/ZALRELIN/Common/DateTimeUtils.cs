using System;

namespace ZALRELIN.Common
{
    /// <summary>
    /// Conversions between DateTime and the seconds that device data counts from its epochs:
    /// 1970 (Unix), 2001 (the phone databases' reference date) and 1904 (the player database).
    /// </summary>
    public static class DateTimeUtils
    {
        private static readonly DateTime Epoch1970 = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        private static readonly DateTime Epoch2001 = new DateTime(2001, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        private static readonly DateTime FileTimeOrigin = new DateTime(1601, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// Whole seconds since 1970 UTC.
        /// </summary>
        public static long ToEpoch(DateTime time)
        {
            return (long)ToEpoch1970(time);
        }

        /// <summary>
        /// The UTC time a count of seconds since 1970 names.
        /// </summary>
        public static DateTime DateTimeFromEpoch(long seconds)
        {
            return Epoch1970.AddSeconds(seconds);
        }

        public static double ToEpoch1970(this DateTime time)
        {
            return (time.ToUniversalTime() - Epoch1970).TotalSeconds;
        }

        /// <summary>
        /// The local time a count of seconds since 1970 UTC names.
        /// </summary>
        public static DateTime DateTimeFrom1970(this double seconds)
        {
            return Epoch1970.AddSeconds(seconds).ToLocalTime();
        }

        public static double ToEpoch2001(this DateTime time)
        {
            return (time.ToUniversalTime() - Epoch2001).TotalSeconds;
        }

        /// <summary>
        /// The local time a count of seconds since 2001 UTC names.
        /// </summary>
        public static DateTime DateTimeFrom2001(this double seconds)
        {
            return Epoch2001.AddSeconds(seconds).ToLocalTime();
        }

        public static DateTime DateTimeFrom2001(this long seconds)
        {
            return DateTimeFrom2001((double)seconds);
        }

        /// <summary>
        /// The player database counts local-time seconds since 1904.
        /// </summary>
        public static DateTime DateTimeFrom1904(long seconds)
        {
            return new DateTime(1904, 1, 1, 0, 0, 0, DateTimeKind.Local).AddSeconds(seconds);
        }

        /// <summary>
        /// True when the time can be set on a file (not before 1601 UTC).
        /// </summary>
        public static bool CheckIsValidFileTime(DateTime time)
        {
            return time != DateTime.MinValue && time != DateTime.MaxValue && time.ToUniversalTime() >= FileTimeOrigin;
        }
    }
}
