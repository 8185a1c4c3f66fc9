/*
 * Static helpers for reading an iTunes backup. They convert device timestamps to and from
 * DateTime: seconds counted from 1904, 1970 or 2001, or milliseconds from 1970. They also read
 * typed values out of DataRow columns, build random names and ids, step and compare GUIDs held as
 * byte arrays, and join paths. Missing values travel as sentinels: the row readers return
 * int.MinValue or long.MinValue for DBNull, and the date converters map 0 and long.MinValue to
 * DateTime.MinValue and DateTime.MinValue back to 0. Most date converters catch their own
 * exceptions and return one of these sentinels, mostly logging through Loger at Error level.
 */
using System;
using System.Linq;
using System.Text;
using System.Data;
using System.Security.Cryptography;
using Microsoft.Win32;
using System.Runtime.InteropServices;
using System.IO;
using System.Globalization;
using ZALRELIN.Device.Backup;

namespace ZALRELIN.Device.iTunesBackupDevice.Utility
{
    public static class IOSUtils
    {
        /// <summary>
        /// The results a database load task reports.
        /// </summary>
        public static readonly SyncResult SyncSucceedResult = SyncResult.Success;
        public static readonly SyncResult SyncFailedResult = SyncResult.Failed;

        /// <summary>
        /// Registry paths under HKEY_LOCAL_MACHINE; IsSetupiTunes reports iTunes as installed only
        /// when both keys open.
        /// </summary>
        private const string itunesRegPath = @"SOFTWARE\Apple Computer, Inc.\iPod\RegisteredApps\4";
        private const string itunesCoreDllPath = @"SOFTWARE\Apple Inc.\Apple Mobile Device Support\Shared";

        //if the Windows uses DBCS (doublebyte character set), the value is nonzero; otherwise, it is 0.
        private const int SM_DBCSENABLED = 42;

        /// <summary>
        /// GetSystemMetrics below is bound to this library path, resolved relative to the running
        /// executable; GetFullName calls it for every name without a middle part.
        /// </summary>
        private const string iMobileDeviceLib = "@executable_path/../MonoBundle/iMobileDevice.dylib";

        //system import
        [DllImport(iMobileDeviceLib, EntryPoint = "GetSystemMetrics", ExactSpelling = true, CharSet = CharSet.Auto)]
        private static extern int GetSystemMetrics(int nIndex);

        /// <summary>
        /// Unix epoch as a UTC instant, shared by the millisecond converters AutoUTCToDateTime and
        /// AutoDateTimeToUTC.
        /// </summary>
        private static readonly DateTime originalDateTime = new DateTime(1970, 1, 1, 0, 0, 0, 0, CultureInfo.InvariantCulture.Calendar,
            DateTimeKind.Utc);

        /// <summary>
        /// Picks the epoch by size: values above 1,000,000,000 are read as seconds since 1970 (UTC
        /// result), anything else as seconds since 2001 (local result). For example 600,000,000
        /// goes to DateTimeFrom2001, and 0 or long.MinValue end as DateTime.MinValue either way.
        /// </summary>
        public static DateTime SmartToDateTime(long seconds)
        {
            if (seconds > 1000000000)
            {
                return IOSUtils.DateTimeFrom1970(seconds);
            }
            return IOSUtils.DateTimeFrom2001(seconds);
        }

        /// <summary>
        /// True only when the text contains an '@'; null and empty give false, and no other part of
        /// an address is checked.
        /// </summary>
        public static bool IsEmail(string number)
        {
            if (!String.IsNullOrEmpty(number))
            {
                if (number.Contains("@"))
                {
                    return true;
                }
            }
            return false;
        }
        
        /// <summary>
        /// 自动根据时间转换成local
        /// </summary>
        /// <param name="seconds"></param>
        /// <returns></returns>
        static public DateTime AutoUTCToDateTime(long seconds)
        {
            // The value is taken as milliseconds since the Unix epoch and returned in local time,
            // e.g. 1500 gives 1.5 seconds after the epoch, converted to local. 0 and long.MinValue
            // mean no value.
            if (seconds == 0 || seconds == long.MinValue)
            {
                return DateTime.MinValue;
            }

            DateTime windowsTime;
            if (seconds != 0)
            {
                try
                {
                    System.DateTime time1970 = originalDateTime;

                    time1970 = time1970.AddMilliseconds(seconds);
                    windowsTime = time1970.ToLocalTime();

                }
                catch (ArgumentOutOfRangeException)
                {
                    // AddMilliseconds throws when the result would leave DateTime's range; that
                    // case maps to DateTime.MinValue without logging.
                    windowsTime = DateTime.MinValue;
                }
            }
            else
            {
                return DateTime.MinValue;
            }
            return windowsTime;
        }

        /// <summary>
        /// Inverse of AutoUTCToDateTime: milliseconds from the Unix epoch, after converting the
        /// input to UTC (ToUniversalTime treats an Unspecified Kind as local). DateTime.MinValue
        /// maps to 0, matching the reader-side sentinel, and fractions of a millisecond are dropped
        /// by the cast.
        /// </summary>
        static public long AutoDateTimeToUTC(DateTime time)
        {
            if (time == DateTime.MinValue)
            {
                return 0;
            }

            if (time != DateTime.MinValue)
            {
                DateTime start = originalDateTime;
                return ((long)time.ToUniversalTime().Subtract(start).TotalMilliseconds);
            }
            return 0;
        }

        /// <summary>
        /// Seconds counted from a 1904 base set eight hours after midnight, returned with Local
        /// Kind and no time-zone conversion. It differs from DateTimeFrom1904 only by that offset,
        /// so the same input comes out eight hours later; 0 and long.MinValue mean no value.
        /// </summary>
        static public DateTime DateTimeFrom1904_8(long seconds)
        {
            //iphone4 6 if Set seconds   ==  0 ==   long.minvalues   Time Convert Error
            if (seconds == 0 || seconds == long.MinValue)
            {
                return DateTime.MinValue;
            }
            if (seconds * 10000 > Int64.MaxValue || seconds * 10000 < Int64.MinValue)
            {
                return DateTime.MinValue;
            }
            DateTime windowsTime = new DateTime(1904, 1, 1, 8, 0, 0, 0, CultureInfo.InvariantCulture.Calendar,
                DateTimeKind.Local);
            // AddSeconds throws when the sum leaves DateTime's range; the catch logs the input and
            // returns DateTime.MinValue.
            try
            {
                return windowsTime.AddSeconds(seconds);
            }
            catch (Exception ex)
            {
                Loger.WriteLine(string.Format("DateTime From 1904  Convert Exception :{0} input:{1}", ex.StackTrace, seconds), LogerLevel.Error);
                return DateTime.MinValue;
            }
        }

        /// <summary>
        /// Seconds since midnight at the start of 1904 as a Local-Kind DateTime, with no time-zone
        /// conversion applied. 0, long.MinValue and out-of-range results all give
        /// DateTime.MinValue, the last after being logged.
        /// </summary>
        static public DateTime DateTimeFrom1904(long seconds)
        {
            //iphone4 6 if Set seconds   ==  0 ==   long.minvalues   Time Convert Error
            if (seconds == 0 || seconds == long.MinValue)
            {
                return DateTime.MinValue;
            }
            if (seconds * 10000 > Int64.MaxValue || seconds * 10000 < Int64.MinValue)
            {
                return DateTime.MinValue;
            }
            DateTime windowsTime = new DateTime(1904, 1, 1, 0, 0, 0, 0, CultureInfo.InvariantCulture.Calendar,
                DateTimeKind.Local);
            try
            {
                return windowsTime.AddSeconds(seconds);
            }
            catch (Exception ex)
            {
                Loger.WriteLine(string.Format("DateTime From 1904  Convert Exception :{0} input:{1}", ex.StackTrace, seconds), LogerLevel.Error);
                return DateTime.MinValue;
            }

        }

        /// <summary>
        /// Inverse of DateTimeFrom1904: whole seconds from the 1904 base, with the fraction
        /// truncated by the cast. Subtract works on ticks alone, so the input's Kind is ignored and
        /// a UTC value is counted as if it were local wall-clock time; DateTime.MinValue gives 0.
        /// </summary>
        static public long DateTimeTo1904(DateTime time)
        {
            if (time == DateTime.MinValue)
            {
                return 0;
            }

            DateTime from1904to2001 = new DateTime(1904, 1, 1, 0, 0, 0, 0, CultureInfo.InvariantCulture.Calendar,
                DateTimeKind.Local);
            try
            {
                TimeSpan seconds = time.Subtract(from1904to2001);
                return (long)seconds.TotalSeconds;
            }
            catch (Exception ex)
            {
                Loger.WriteLine(string.Format("DateTime To 1904  Convert Exception :{0} input:{1}", ex.StackTrace, time), LogerLevel.Error);
                return 0;
            }
        }

        //ipadair 
        static public DateTime DateTimeFrom1970(long seconds)
        {
            // Unix seconds to a DateTime that stays in UTC, unlike DateTimeFrom2001, which
            // converts to local time; 0 and Int64.MinValue mean no value.
            if (seconds == 0 || seconds == Int64.MinValue)
            {
                return DateTime.MinValue;
            }
            if (1000 * seconds * 10000 > Int64.MaxValue || 1000 * seconds * 10000 < Int64.MinValue)
            {
                return DateTime.MinValue;
            }
            DateTime windowsTime = new DateTime(1970, 1, 1, 0, 0, 0, 0, CultureInfo.InvariantCulture.Calendar,
                DateTimeKind.Utc);
            try
            {
                return windowsTime.AddSeconds(seconds);
            }
            catch (Exception ex)
            {
                Loger.WriteLine(string.Format("DateTime From 1970 Convert Exception :{0} input:{1}", ex.StackTrace, seconds), LogerLevel.Error);
                return DateTime.MinValue;
            }
        }

        /// <summary>
        /// Whole seconds since the Unix epoch. As in DateTimeTo1904 the Kind is not converted, so a
        /// local time is measured as if it were UTC; DateTime.MinValue gives 0.
        /// </summary>
        static public long DateTimeTo1970(DateTime time)
        {
            if (time == DateTime.MinValue)
            {
                return 0;
            }

            DateTime from1904to2001 = new DateTime(1970, 1, 1, 0, 0, 0, 0, CultureInfo.InvariantCulture.Calendar,
                DateTimeKind.Utc);
            try
            {
                TimeSpan seconds = time.Subtract(from1904to2001);
                return (long)seconds.TotalSeconds;
            }
            catch (Exception ex)
            {
                Loger.WriteLine(string.Format("DateTime To 1970 Convert Exception :{0} input:{1}", ex.StackTrace, time), LogerLevel.Error);
                return 0;
            }
        }

        /// <summary>
        /// Seconds since the start of 2001 in UTC, returned converted to local time; 0 and
        /// Int64.MinValue mean no value.
        /// </summary>
        static public DateTime DateTimeFrom2001(long seconds)
        {
            if (seconds == 0 || seconds == Int64.MinValue)
            {
                return DateTime.MinValue;
            }
            if (1000 * seconds * 10000 > Int64.MaxValue || 1000 * seconds * 10000 < Int64.MinValue)
            {
                return DateTime.MinValue;
            }
            try
            {
                DateTime windowsTime = new DateTime(2001, 1, 1, 0, 0, 0, 0, CultureInfo.InvariantCulture.Calendar,
                    DateTimeKind.Utc);
                // Inputs above 1,000,000,000 have that amount taken off first, so 1,000,000,500 is
                // read as 500 seconds after the base. SmartToDateTime sends such values to
                // DateTimeFrom1970 instead, so only direct callers reach this branch.
                if (seconds > 1000000000)
                {
                    seconds = seconds - 1000000000;
                }
                DateTime time = windowsTime.AddSeconds(seconds);
                return time.ToLocalTime();
            }
            catch (Exception ex)
            {
                Loger.WriteLine(string.Format("DateTime From 2011 Convert Exception :{0} input:{1}", ex.StackTrace, seconds), LogerLevel.Error);
                return DateTime.MinValue;
            }
        }

        /// <summary>
        /// Whole seconds from the 2001 UTC base, using the input's ticks as they are. A local time
        /// returned by DateTimeFrom2001 must therefore go through ToUniversalTime or
        /// Util.LocalToUtc before it maps back to the same number. The MinValue check sits inside
        /// the try and returns 0.
        /// </summary>
        static public long DateTimeTo2001(DateTime time)
        {
            try
            {
                if (time == DateTime.MinValue)
                {
                    return 0;
                }

                DateTime from1904to2001 = new DateTime(2001, 1, 1, 0, 0, 0, 0, CultureInfo.InvariantCulture.Calendar,
                    DateTimeKind.Utc);
                TimeSpan seconds = time.Subtract(from1904to2001);
                return (long)seconds.TotalSeconds;
            }
            catch (Exception ex)
            {
                Loger.WriteLine(string.Format("DateTime To 2001 Convert Exception :{0} input:{1}", ex.StackTrace, time), LogerLevel.Error);
                return 0;
            }
        }

        /// <summary>
        /// A non-empty middle part always gives 'first middle last'. Otherwise the order follows
        /// the system's double-byte flag: when GetSystemMetrics(SM_DBCSENABLED) is nonzero the
        /// result is 'last first', else 'first last'. Trim removes the space left by an empty or
        /// null part, so ('', 'Ann', '') gives 'Ann'.
        /// </summary>
        static public string GetFullName(string middle, string first, string last)
        {
            if (!string.IsNullOrEmpty(middle))
            {
                return string.Format("{0} {1} {2}", first, middle, last).Trim();
            }

            if (GetSystemMetrics(SM_DBCSENABLED) != 0)
            {
                return string.Format("{0} {1}", last, first).Trim();
            }

            return string.Format("{0} {1}", first, last).Trim();
        }

        /// <summary>
        /// Letter pool for GetRandomFileName.
        /// </summary>
        private static char[] NUM = new char[]{
            'A','B','C','D','E','F','G','H','I','J','K','L','M','N','O','P','Q','R','S','T','U','V','W','X','Y','Z'};

        /// <summary>
        /// Picks four letters from NUM with a fresh Random; each Insert at index i lands at the
        /// end, so the letters keep the order they were drawn in.
        /// </summary>
        public static string GetRandomFileName()
        {
            StringBuilder str = new StringBuilder(4);
            Random ran = new Random();
            for (int i = 0; i < 4; i++)
            {
                int num = ran.Next(0, 25);
                str.Insert(i, NUM.GetValue(num));
            }
            return str.ToString();
        }

        /// <summary>
        /// Seeds a Random from a new Guid's hash and folds eight random bytes into a long. Each
        /// shift comes after its add, so the first byte drawn is shifted out and the lowest byte of
        /// the result is always zero. The top bit can be set, so the id may be negative.
        /// </summary>
        public static long GenerateRandomLongId()
        {
            Guid id = Guid.NewGuid();
            Random ran = new Random(id.GetHashCode());

            long longId = 0;
            for (int i = 0; i < 8; i++)
            {
                longId += ran.Next(Int32.MaxValue) % 256;
                longId <<= 8;
            }
            return longId;
        }

        /// <summary>
        /// Same scheme on an int: four bytes, the first shifted out and the lowest always zero, so
        /// the result is a multiple of 256 and may be negative.
        /// </summary>
        public static int GenerateRandomIntId()
        {
            Guid id = Guid.NewGuid();
            Random ran = new Random(id.GetHashCode());

            int intId = 0;
            for (int i = 0; i < 4; i++)
            {
                intId += ran.Next(Int32.MaxValue) % 256;
                intId <<= 8;
            }
            return intId;
        }

        /// <summary>
        /// Next(0, 99) yields 0 to 98, padded to two digits, so names run from F00 to F98.
        /// </summary>
        public static string GetRandomFolderName()
        {
            string str;
            Random ran = new Random();
            int num = ran.Next(0, 99);
            if (num >= 10)
            {
                str = "F" + num.ToString();
            }
            else
            {
                str = "F0" + num.ToString();
            }
            return str;
        }

        /// <summary>
        /// Like GetRandomFolderName, but the draw is reduced modulo rand, so rand must be nonzero;
        /// for rand 3 the result is F00, F01 or F02.
        /// </summary>
        public static string GetRandomMusicName(int rand)
        {
            string str;
            Random ran = new Random();
            int num = ran.Next(0, 99);
            num %= rand;
            if (num < 10)
            {
                str = "F0" + num.ToString();
            }
            else
            {
                str = "F" + num.ToString();
            }
            return str;
        }

        /// <summary>
        /// Copies fileName, putting replaceChar in place of every character that
        /// Path.GetInvalidFileNameChars lists, so the length never changes; null gives an empty
        /// string.
        /// </summary>
        public static string ReplaceFileNameInvliadChars(string fileName, char replaceChar)
        {
            if (fileName == null)
                return string.Empty;
            StringBuilder builder = new StringBuilder(fileName.Length);
            char[] invalids = Path.GetInvalidFileNameChars();
            for (int i = 0; i < fileName.Length; i++)
            {
                char ch = fileName[i];
                if (CharInArray(ch, invalids)) builder.Append(replaceChar);
                else builder.Append(ch);
            }
            return builder.ToString();
        }

        /// <summary>
        /// Linear search used by ReplaceFileNameInvliadChars.
        /// </summary>
        private static bool CharInArray(char ch,char[] array) 
        {
            foreach (char e in array) 
            {
                if (ch == e) 
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// SHA-1 of the UTF-8 bytes of the string itself, not of a file's contents. Returns 40
        /// lower-case hex characters, as backup folders name their files.
        /// </summary>
        public static string GetFileSHA1(string value)
        {
            using (SHA1 sha1 = new SHA1Managed())
            {
                byte[] buf = Encoding.UTF8.GetBytes(value);
                byte[] ret = sha1.ComputeHash(buf);
                StringBuilder sb = new StringBuilder(ret.Length);
                foreach (byte b in ret)
                {
                    sb.AppendFormat("{0:x2}", b);
                }
                return sb.ToString();
            }
        }

        /// <summary>
        /// Both registry keys must open under HKEY_LOCAL_MACHINE; any exception while opening them
        /// is treated as not installed.
        /// </summary>
        public static bool IsSetupiTunes()
        {
            try
            {
                RegistryKey regKey = Registry.LocalMachine.OpenSubKey(itunesRegPath);
                RegistryKey regKeyDll = Registry.LocalMachine.OpenSubKey(itunesCoreDllPath);
                return regKey != null && regKeyDll != null;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Returns the column value only when it is a byte array; DBNull or any other type gives
        /// null. An unknown column name throws from the DataRow indexer.
        /// </summary>
        public static byte[] ReadByteArray(DataRow row, string key)
        {
            byte[] bytes = null;
            object o = row[key];
            if (o is byte[])
            {
                bytes = o as byte[];
            }
            return bytes;
        }

        /// <summary>
        /// Orders two 16-byte GUID buffers as a pair of 64-bit numbers. On a little-endian machine
        /// the Reverse makes each half read with its first byte most significant. Returns true only
        /// when a is strictly greater, so equal buffers give false. The second half decides only
        /// when the first halves match, and both arrays need at least 16 bytes.
        /// </summary>
        public static bool CompareGuid(byte[] a, byte[] b)
        {
            byte[] temp = new byte[8];

            Array.Copy(a, 0, temp, 0, 8);
            Array.Reverse(temp);
            ulong a1 = BitConverter.ToUInt64(temp, 0);

            Array.Copy(b, 0, temp, 0, 8);
            Array.Reverse(temp);
            ulong b1 = BitConverter.ToUInt64(temp, 0);

            if (a1 == b1)
            {
                Array.Copy(a, 8, temp, 0, 8);
                Array.Reverse(temp);
                ulong a2 = BitConverter.ToUInt64(temp, 0);

                Array.Copy(b, 8, temp, 0, 8);
                Array.Reverse(temp);
                ulong b2 = BitConverter.ToUInt64(temp, 0);

                return a2 > b2;
            }
            else
            {
                return a1 > b1;
            }
        }

        /// <summary>
        /// Treats bytes 8 to 15 as a big-endian counter and adds one, writing the result back into
        /// guidBuffer itself, so the caller's array changes. Example: a buffer ending in 00 ... 00
        /// FF ends in 00 ... 01 00.
        /// </summary>
        public static Guid IncreaseGuid(byte[] guidBuffer)
        {
            byte[] guidBufferTemp = new byte[8];
            byte[] buffer = new byte[8];

            Array.Copy(guidBuffer, 8, buffer, 0, 8);
            Array.Reverse(buffer);
            ulong firstPart = BitConverter.ToUInt64(buffer, 0);
            try
            {
                firstPart = checked(firstPart + 1);
                buffer = BitConverter.GetBytes(firstPart);
                Array.Reverse(buffer);
                Array.Copy(buffer, 0, guidBuffer, 8, 8);
                return new Guid(guidBuffer);
            }
            catch
            {
                // Reached when bytes 8 to 15 are all FF. The first eight bytes are read big-endian
                // and stepped instead, and the whole buffer is cleared so the lower half restarts
                // at zero. Each byte pair of the new value is swapped before being written to
                // positions 0 to 7. If that half overflows too, an exception is thrown.
                Array.Copy(guidBuffer, 0, guidBufferTemp, 0, 8);
                Array.Reverse(guidBufferTemp);
                ulong secondPart = BitConverter.ToUInt64(guidBufferTemp, 0);
                try
                {
                    secondPart = checked(secondPart + 1);
                    Array.Clear(guidBuffer, 0, guidBuffer.Length);
                    //ios 4.x
                    guidBufferTemp = BitConverter.GetBytes(secondPart);
                    Array.Reverse(guidBufferTemp);

                    // Swaps bytes 0-1, 2-3, 4-5 and 6-7, so 00 01 02 03 becomes 01 00 03 02.
                    for (int i = 0; i < 4; i++)
                    {
                        byte tempByte = guidBufferTemp[i * 2];
                        guidBufferTemp[i * 2] = guidBufferTemp[i * 2 + 1];
                        guidBufferTemp[i * 2 + 1] = tempByte;
                    }

                    Array.Copy(guidBufferTemp, 0, guidBuffer, 0, 8);
                    return new Guid(guidBuffer);
                }
                catch
                {
                    throw new Exception("Out of Guid Max ,you ars so niu B");
                }
            }
        }

        /// <summary>
        /// Guid.ToByteArray keeps bytes 8 to 15 in the order they appear in the last two groups of
        /// the string form, so the step shows up there; e.g. ...-0000-0000000000ff becomes
        /// ...-0000-000000000100.
        /// </summary>
        public static Guid IncreaseGUID(Guid guid)
        {
            byte[] guidBuffer = guid.ToByteArray();
            return IncreaseGuid(guidBuffer);
        }

        /// <summary>
        /// Rotates the 32 bits left by nBits modulo 32; the unsigned cast makes the right shift
        /// bring in zeros. Example: 0x80000001 rotated by 1 gives 3. A count of 0 works because C#
        /// masks a shift of 32 to 0, giving value | value.
        /// </summary>
        public static int RotateLeft(int value, int nBits)
        {
            nBits %= 32;
            return (value << nBits) | (int)((uint)value >> (32 - nBits));
        }

        /// <summary>
        /// The draw is reduced modulo 3, so only F00, F01 or F02 come out.
        /// </summary>
        public static string GetRandomShufllName()
        {
            string str;
            Random ran = new Random();
            int num = ran.Next(0, 99);
            num %= 3;
            str = "F0" + num.ToString();
            return str;
        }

        

        /// <summary>
        /// Maps bytes read so far to a progress value from 0 to 99 that keeps rising without
        /// knowing the total. The byte count becomes whole megabytes, n is the floor of the square
        /// root of megabytes over raiseSeed, and the formula result is capped at 99. Example: under
        /// 1 MB gives n = 0 and 0.5 - 0.125 = 0.375, so 37. With 30 MB and raiseSeed 30, n = 1 and
        /// 0.75 - 0.0625 gives 68. Zero bytes returns 0 at once.
        /// </summary>
        public static int RoundProgressPercentage(long hasTotalReadLength, int raiseSeed)
        {
            //  y= (1 - 1 / 2 ^ (m + 1) + (x - 30 * (2 ^ (m + 1) - 1)) / (30 * 2 ^ (m + 1)) / 2 ^ (m + 2)
            // x in( 0, + -)    y in [0, 100)
            if (hasTotalReadLength == 0)
            {
                return 0;
            }

            long dataRateInMBytes = hasTotalReadLength / 1024 / 1024;
            int n = (int)Math.Sqrt((double)dataRateInMBytes / raiseSeed);
            return Math.Min(99, (int)((1 - 1 / Math.Pow(2, n + 1) + (dataRateInMBytes - 30 * (Math.Pow(2, n + 1) - 1)) / (30 * Math.Pow(2, n + 1)) / Math.Pow(2, n + 2)) * 100));
		}

        /// <summary>
        /// Joins two path parts with '/' whatever the platform separator. A slash is added only
        /// when path does not end with one and path2 does not start with one, and none is removed:
        /// 'a' + 'b' gives 'a/b', and 'a/' + 'b' gives 'a/b'. An empty or null side returns the
        /// other as is.
        /// </summary>
        public static string PathCombile(string path, string path2)
        {
            //处理这两个字符，使之能够路径合并
            if (!string.IsNullOrEmpty(path))
            {
                if (!string.IsNullOrEmpty(path2))
                {
                    if (path[path.Length - 1] != '/')
                    {
                        if (path2[0] != '/')
                        {
                            return path + "/" + path2;
                        }
                    }
                    return path + path2;
                }
                return path;
            }
            return path2;
        }

        #region Database Low Operator

        /// <summary>
        /// Same rule as ReadByteArray: the byte array, or null.
        /// </summary>
        public static byte[] SafeGetBuffer(DataRow row, string name)
        {
            byte[] buffer = null;
            object o = row[name];
            if (o is byte[])
            {
                buffer = o as byte[];
            }
            return buffer;
        }

        /// <summary>
        /// int.MinValue stands for both DBNull and a value Convert.ToInt32 rejects (the latter is
        /// logged), so callers can tell a missing value from a stored 0.
        /// </summary>
        public static int SafeGetInt(DataRow row, string name)
        {
            int result = 0;
            object valueObj = row[name];
            if (!(valueObj is DBNull))
            {
                try
                {
                    result = Convert.ToInt32(valueObj);
                }
                catch (Exception e)
                {
                    Loger.WriteLine(string.Format("SafeGetInt Param name:{0} valueObj{1}, Exception:{2}", name, valueObj.ToString(), e.Message), LogerLevel.Error);
                    result = int.MinValue;
                }
            }
            else
            {
                result = int.MinValue;
            }

            return result;
        }

        /// <summary>
        /// Returns long.MinValue for DBNull or an unconvertible value, the same sentinel the date
        /// converters map to DateTime.MinValue, so a null timestamp column can be passed straight
        /// to them.
        /// </summary>
        public static long SafeGetLong(DataRow row, string name)
        {
            long result = 0;
            object valueObj = row[name];
            if (!(valueObj is DBNull))
            {
                try
                {
                    result = Convert.ToInt64(valueObj);
                }
                catch (Exception e)
                {
                    Loger.WriteLine(string.Format("SafeGetLong Param name:{0} valueObj{1}, Exception:{2}", name, valueObj.ToString(), e.Message), LogerLevel.Error);
                    result = long.MinValue;
                }
            }
            else
            {
                result = long.MinValue;
            }

            return result;
        }

        /// <summary>
        /// DBNull and unconvertible values both give false, so a missing flag cannot be told apart
        /// from a stored false.
        /// </summary>
        public static bool SafeGetBoolean(DataRow row, string name)
        {
            bool result = false;
            object valueObj = row[name];
            if (!(valueObj is DBNull))
            {
                try
                {
                    result = Convert.ToBoolean(valueObj);
                }
                catch (Exception e)
                {
                    Loger.WriteLine(string.Format("SafeGetBoolean Param name:{0} valueObj{1}, Exception:{2}", name, valueObj.ToString(), e.Message), LogerLevel.Error);
                    result = false;
                }
            }

            return result;
        }

        /// <summary>
        /// DBNull or a failed conversion gives an empty string, never null.
        /// </summary>
        public static string SafeGetStr(DataRow row, string name)
        {
            string result = string.Empty;
            object valueObj = row[name];
            if (!(valueObj is DBNull))
            {
                try
                {
                    result = Convert.ToString(valueObj);
                }
                catch (Exception e)
                {
                    Loger.WriteLine(string.Format("SafeGetStr Param name:{0} valueObj{1}, Exception:{2}", name, valueObj.ToString(), e.Message), LogerLevel.Error);
                    result = string.Empty;
                }
            }

            return result;
        }
        #endregion
    }
}
