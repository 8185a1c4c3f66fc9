/*
 * Static helpers for data read from device databases: converting between DateTime and seconds
 * counted from a 1904, 1970 or 2001 epoch, random ids and names, SHA-1 hex digests, slash-joined
 * paths, file deletion, and typed reads of DataRow columns that tolerate DBNull. The From methods
 * turn 0 into DateTime.MinValue and return local time. The To methods map DateTime.MinValue back
 * to 0 and convert to UTC before subtracting. In both directions, MinValue and 0 therefore act as
 * the shared marker for no date. Most conversion and read failures are logged through Loger and
 * replaced by a default value rather than thrown.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Data;
using ZALRELIN.Common;

using System.IO;

using System.Runtime.InteropServices;


namespace ZALRELIN.Device.IOS
{
    public static class IOSUtils
    {
        /// <summary>
        /// Epoch anchors, all UTC: the From methods add seconds to these, and the To methods
        /// subtract them from a UTC time.
        /// </summary>
        private static readonly DateTime date1904 = new DateTime(1904, 1, 1, 0, 0, 0, 0, CultureInfo.InvariantCulture.Calendar, DateTimeKind.Utc);
        private static readonly DateTime date1970 = new DateTime(1970, 1, 1, 0, 0, 0, 0, CultureInfo.InvariantCulture.Calendar, DateTimeKind.Utc);
        private static readonly DateTime date2001 = new DateTime(2001, 1, 1, 0, 0, 0, 0, CultureInfo.InvariantCulture.Calendar, DateTimeKind.Utc);


       
        /// <summary>
        /// Same instant as date1970; only AutoUTCToDateTime reads it.
        /// </summary>
        private static readonly DateTime originalDateTime = new DateTime(1970, 1, 1, 0, 0, 0, 0, CultureInfo.InvariantCulture.Calendar, DateTimeKind.Utc);

        /// <summary>
        /// Adds the value to the 1970 epoch as milliseconds and returns local time, so 1000 gives
        /// one second after the epoch. A result outside the DateTime range throws
        /// ArgumentOutOfRangeException, which is caught and turned into MinValue.
        /// </summary>
        public static DateTime AutoUTCToDateTime(long seconds)
        {
            // 0 and Int64.MinValue are both treated as no date.
            if (seconds == 0 || seconds == Int64.MinValue) return DateTime.MinValue;

            if (1000 * seconds * 10000 > Int64.MaxValue || 1000 * seconds * 10000 < Int64.MinValue)
                return DateTime.MinValue;

            DateTime datetime;
            if (seconds != 0)
            {
                try
                {
                    datetime = originalDateTime.AddMilliseconds(seconds);
                    // The conversion to local time happens after the addition, so the offset used
                    // is the one for the resulting instant.
                    datetime = datetime.ToLocalTime();
                }
                catch (ArgumentOutOfRangeException)
                {
                    datetime = DateTime.MinValue;
                }
            }
            else
            {
                return DateTime.MinValue;
            }
            return datetime;
        }

        /// <summary>
        /// Converts specific UTC timestamp to DateTime type value.
        /// </summary>
        /// <param name="seconds">The UTC timestamp to be converted.</param>
        /// <returns>DateTime type value matching specific UTC timestamp.</returns>
        public static DateTime SmartToDateTime(double seconds)
        {
            // Values above one billion are read as seconds since 1970, and anything else as
            // seconds since 2001; for example, 700000000 goes to DateTimeFrom2001 and 1500000000
            // to DateTimeFrom1970.
            if (seconds > 1000000000) return DateTimeFrom1970(seconds);
            return DateTimeFrom2001(seconds);
        }

        /// <summary>
        /// Converts UTC timestamp expressed as seconds from 1904 to DateTime type value
        /// </summary>
        /// <param name="seconds">The UTC timestamp to be converted.</param>
        /// <returns>DateTime type value matching specific UTC timestamp.</returns>
        public static DateTime DateTimeFrom1904_8(double seconds)
        {
            // 0 and Int64.MinValue give MinValue without touching the epoch.
            if (seconds == 0 || seconds == Int64.MinValue) return DateTime.MinValue;

            if (1000 * seconds * 10000  > Int64.MaxValue || 1000 * seconds * 10000  < Int64.MinValue)
                return DateTime.MinValue;
            try
            {
                // AddSeconds throws when the result leaves the DateTime range; that is caught
                // below, logged with the input, and returned as MinValue.
                DateTime datetime = date1904.AddSeconds(seconds);
                return datetime.ToLocalTime();
            }
            catch (Exception ex)
            {
                Loger.WriteLine(string.Format("DateTime From 1904  Convert Exception :{0} input:{1}", ex.StackTrace, seconds), LogLevel.Error);
                return DateTime.MinValue;
            }
        }

        /// <summary>
        /// Converts UTC timestamp expressed as seconds from 1904 to DateTime type value
        /// </summary>
        /// <param name="seconds">The UTC timestamp to be converted.</param>
        /// <returns>DateTime type value matching specific UTC timestamp.</returns>
        public static DateTime DateTimeFrom1904(double seconds)
        {
            if (seconds == 0 || seconds == Int64.MinValue) return DateTime.MinValue;

            // Multiplying by 1000 and then 10000 gives the value in 100-nanosecond ticks, and any
            // input whose tick count lies outside the long range returns MinValue before
            // AddSeconds is tried.
            if (1000 * seconds * 10000 > (double)Int64.MaxValue || 1000 * seconds * 10000 < (double)Int64.MinValue)
                return DateTime.MinValue;
            try
            {
                DateTime datetime = date1904.AddSeconds(seconds);
                return datetime.ToLocalTime();
            }
            catch (Exception ex)
            {
                Loger.WriteLine(string.Format("DateTime From 1904  Convert Exception :{0} input:{1}", ex.StackTrace, seconds), LogLevel.Error);
                return DateTime.MinValue;
            }
        }

        /// <summary>
        /// Converts DateTime type value to UTC timestamp expressed as seconds from 1904
        /// </summary>
        /// <param name="time">The DateTime type value to be converted.</param>
        /// <returns>Matching UTC timestamp.</returns>
        public static double DateTimeTo1904(DateTime time)
        {
            // MinValue maps to 0, mirroring how the From methods read 0.
            if (time == DateTime.MinValue) return 0;
            try
            {
                // Local and unspecified times are shifted to UTC first, so the count starts at the
                // UTC epoch; fractional seconds stay in the double.
                DateTime utc = time.ToUniversalTime();
                TimeSpan span = utc.Subtract(date1904);
                return span.TotalSeconds;
            }
            catch (Exception ex)
            {
                Loger.WriteLine(string.Format("DateTime To 1904  Convert Exception :{0} input:{1}", ex.StackTrace, time), LogLevel.Error);
                return 0;
            }
        }

        /// <summary>
        /// Converts UTC timestamp expressed as seconds from 1970 to DateTime type value
        /// </summary>
        /// <param name="seconds">The UTC timestamp to be converted.</param>
        /// <returns>DateTime type value matching specific UTC timestamp.</returns>
        public static DateTime DateTimeFrom1970(double seconds)
        {
            if (seconds == 0 || seconds == Int64.MinValue) return DateTime.MinValue;

            if (1000 * seconds * 10000 > (double)Int64.MaxValue || 1000 * seconds * 10000 < (double)Int64.MinValue)
                return DateTime.MinValue;

            try
            {
                // For example, 86400 gives one day after the 1970 epoch, shown in local time.
                DateTime datetime = date1970.AddSeconds(seconds);
                return datetime.ToLocalTime();
            }
            catch (Exception ex)
            {
                Loger.WriteLine(string.Format("DateTime From 1970 Convert Exception :{0} input:{1}", ex.StackTrace, seconds), LogLevel.Error);
                return DateTime.MinValue;
            }
        }

        /// <summary>
        /// Converts DateTime type value to UTC timestamp expressed as seconds from 1970
        /// </summary>
        /// <param name="time">The DateTime type value to be converted.</param>
        /// <returns>Matching UTC timestamp.</returns>
        public static double DateTimeTo1970(DateTime time)
        {
            // MinValue maps to 0, so a stored 0 comes back as MinValue through DateTimeFrom1970.
            if (time == DateTime.MinValue) return 0;
            try
            {
                DateTime utc = time.ToUniversalTime();
                var span = utc.Subtract(date1970);
                return span.TotalSeconds;
            }
            catch (Exception ex)
            {
                Loger.WriteLine(string.Format("DateTime To 1970 Convert Exception :{0} input:{1}", ex.StackTrace, time), LogLevel.Error);
                return 0;
            }
        }

        /// <summary>
        /// Converts UTC timestamp expressed as seconds from 2001 to DateTime type value
        /// </summary>
        /// <param name="seconds">The UTC timestamp to be converted.</param>
        /// <returns>DateTime type value matching specific UTC timestamp.</returns>
        public static DateTime DateTimeFrom2001(double seconds)
        {
            if (seconds == 0 || seconds == Int64.MinValue) return DateTime.MinValue;

            if (1000 * seconds * 10000 > (double)Int64.MaxValue || 1000 * seconds * 10000 < (double)Int64.MinValue)
                return DateTime.MinValue;

            try
            {
                // A value above one billion has one billion removed before it is added to the 2001
                // epoch, so 1000000500 becomes 500 seconds after it.
                if (seconds > 1000000000) seconds -= 1000000000;
                DateTime datetime = date2001.AddSeconds(seconds);
                return datetime.ToLocalTime();
            }
            catch (Exception ex)
            {
                Loger.WriteLine(string.Format("DateTime From 2011 Convert Exception :{0} input:{1}", ex.StackTrace, seconds), LogLevel.Error);
                return date2001.AddMilliseconds(seconds).ToLocalTime();
            }
        }

        /// <summary>
        /// Converts DateTime type value to UTC timestamp expressed as seconds from 2001
        /// </summary>
        /// <param name="time">The DateTime type value to be converted.</param>
        /// <param name="adjust">the distance from universal time to local time.</param>
        /// <returns>Matching UTC timestamp.</returns>
        public static double DateTimeTo2001(DateTime time, long adjust)
        {
            // The adjustment is applied only when the base conversion is non-zero, so MinValue
            // still maps to 0; a base of 100 with adjust 3600 gives 3700.
            double result = DateTimeTo2001(time);

            if (result != 0)
            {
                result += adjust;
            }
            return result;
        }

        /// <summary>
        /// Converts DateTime type value to UTC timestamp expressed as seconds from 2001
        /// </summary>
        /// <param name="time">The DateTime type value to be converted.</param>
        /// <returns>Matching UTC timestamp.</returns>
        public static double DateTimeTo2001(DateTime time)
        {
            try
            {
                if (time == DateTime.MinValue) return 0;
                // The time is converted to UTC before the 2001 epoch is subtracted, so a local
                // time gives the same count as its UTC equivalent.
                return time.ToUniversalTime().Subtract(date2001).TotalSeconds;
            }
            catch (Exception ex)
            {
                Loger.WriteLine(string.Format("DateTime To 2001 Convert Exception :{0} input:{1}", ex.StackTrace, time), LogLevel.Error);
                return 0;
            }
        }

        /// <summary>
        /// Gathers the first four decimal digits found anywhere in the string, skipping every other
        /// character, and parses them. For example, "ab12cd345" gives 1234, while null, empty or
        /// digit-free input gives 0.
        /// </summary>
        public static int UTCYearStrToInt(string datetime)
        {
            if (string.IsNullOrEmpty(datetime)) return 0;

            try
            {
                string yearstr = string.Empty;
                int yearNo = 0;

                for (int i = 0; i < datetime.Length; i++)
                {
                    if (datetime[i] >= '0' && datetime[i] <= '9')
                    {
                        // yearNo counts the digits taken, and once four are in, the loop stops at
                        // the next digit.
                        if (yearNo > 3)
                            break;

                        yearstr += datetime[i];
                        yearNo++;
                    }
                }

                if (string.IsNullOrEmpty(yearstr))
                    return 0;

                return Convert.ToInt32(yearstr);
            }
            catch (Exception ex)
            {
                Loger.WriteLine(string.Format("UTCYearStrToInt Exception :{0} input:{1}", ex.StackTrace, datetime), LogLevel.Error);
                return 0;
            }
        }



        /// <summary>
        /// Only checks that a non-empty string contains an '@'; no other address rule is applied.
        /// </summary>
        public static bool IsEmail(string number)
        {
            if (!string.IsNullOrEmpty(number) && number.Contains("@"))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// The 26 upper-case letters GetRandomFileName picks from.
        /// </summary>
        private static char[] NUM = new char[] 
        {
            'A', 'B', 'C', 'D', 'E', 
            'F', 'G', 'H', 'I', 'J',
            'K', 'L', 'M', 'N', 'O', 
            'P', 'Q', 'R', 'S', 'T', 
            'U', 'V', 'W', 'X', 'Y',
            'Z'
        };

        /// <summary>
        /// Builds a four-character name from letters in NUM.
        /// </summary>
        public static string GetRandomFileName()
        {
            var sb = new StringBuilder(4);

            // Seeding from a new GUID's hash gives each call its own seed instead of the default
            // time-based one, so calls made back to back are unlikely to repeat.
            var rd = new Random(Guid.NewGuid().GetHashCode());

            for (int i = 0; i < 4; i++)
            {
                int n = rd.Next(0, 25);
                // Inserting at index i, which equals the current length, appends the letter at the
                // end.
                sb.Insert(i, NUM.GetValue(n));
            }

            return sb.ToString();
        }

        /// <summary>
        /// Builds a long from eight random values in 0 to 255: each pass adds one to the low bits
        /// and then shifts the whole value left by eight.
        /// </summary>
        public static long GenerateRandomLongId()
        {
            var guid = Guid.NewGuid();
            var rd = new Random(guid.GetHashCode());
            long id = 0;
            for (int i = 0; i < 8; i++)
            {
                id += rd.Next(Int32.MaxValue) % 256;
                id <<= 8;
            }
            return id;
        }

        /// <summary>
        /// Same byte-by-byte build as GenerateRandomLongId, over four passes into an int.
        /// </summary>
        public static int GenerateRandomIntId()
        {
            var guid = Guid.NewGuid();
            var rd = new Random(guid.GetHashCode());
            int id = 0;
            for (int i = 0; i < 4; i++)
            {
                id += rd.Next(Int32.MaxValue) % 256;
                id <<= 8;
            }
            return id;
        }


        /// <summary>
        /// Picks a number from 0 to 98, reduces it modulo rand, and formats it as F plus two
        /// digits. For example, 57 with rand 20 gives 17 and "F17", and 3 gives "F03"; rand must be
        /// non-zero, because % by 0 throws DivideByZeroException.
        /// </summary>
        public static string GetRandomMusicName(int rand)
        {
            var folder = "";

            var rd = new Random(Guid.NewGuid().GetHashCode());

            int nf = rd.Next(0, 99);
            nf %= rand;

            if (nf < 10)
                folder = "F0" + nf.ToString();
            else
                folder = "F" + nf.ToString();

            return folder;
        } 
       
        /// <summary>
        /// Returns F followed by a two-digit number from 0 to 98, giving names from F00 to F98.
        /// </summary>
        public static string GetRandomFolderName()
        {
            var folder = "";

            var rd = new Random(Guid.NewGuid().GetHashCode());

            int nf = rd.Next(0, 99);

            // Numbers below ten get a leading zero, so 7 becomes "F07".
            if (nf >= 10)
                folder = "F" + nf.ToString();
            else
                folder = "F0" + nf.ToString();

            return folder;
        }

        /// <summary>
        /// Hashes the UTF-16 bytes given by Encoding.Unicode, so the digest differs from one taken
        /// over the UTF-8 bytes of the same text, as GetFileSHA1 does.
        /// </summary>
        public static string GetSHA1String(string value)
        {
            return GetSHA1String(value, Encoding.Unicode);
        }

        /// <summary>
        /// Returns the 20-byte SHA-1 digest as 40 upper-case hex characters, two per byte through
        /// the X2 format; a null value throws from GetBytes.
        /// </summary>
        public static string GetSHA1String(string value, Encoding encoding)
        {
            using (SHA1Managed manage = new SHA1Managed())
            {
                var data = manage.ComputeHash(encoding.GetBytes(value));
                StringBuilder builder1 = new StringBuilder(data.Length);
                foreach (var b in data)
                {
                    builder1.AppendFormat("{0:X2}", b);
                }
                return builder1.ToString();
            }
        }

        /// <summary>
        /// Joins two path pieces with exactly one '/' between them: "a/" plus "/b" drops one slash,
        /// and "a" plus "b" inserts one. When exactly one side has the slash, the two pieces are
        /// simply concatenated. If either piece is null or empty, the other is returned unchanged.
        /// </summary>
        public static string PathCombile(string path, string path2)
        {
            if (!string.IsNullOrEmpty(path))
            {
                if (!string.IsNullOrEmpty(path2))
                {
                    // Only the last character of path and the first of path2 are inspected, so
                    // repeated slashes further in are kept.
                    if (path[path.Length - 1] == '/' && path2[0] == '/')
                    {
                        return path.Substring(0, path.Length - 1) + path2;
                    }
                    else if (path[path.Length - 1] != '/' && path2[0] != '/')
                    {
                        return path + '/' + path2;
                    }
                    else
                    {
                        return path + path2;
                    }
                }
                else
                {
                    return path;
                }
            }
            else
            {
                return path2;
            }
        }

        /// <summary>
        /// Deletes the file only when it exists; an exception from the check or the delete is
        /// logged instead of being passed to the caller.
        /// </summary>
        public static void DeleteFile(string fileName)
        {
            try 
            {
                if (File.Exists(fileName))
                    File.Delete(fileName);
            }
            catch (System.Exception ex)
            { 
                Loger.Write("Delete File Error: ", ex);
            }
        }

        /// <summary>
        /// Hashes the UTF-8 bytes of the string passed in, without reading any file, and returns
        /// upper-case hex; the result equals GetSHA1String(value, Encoding.UTF8).
        /// </summary>
        public static string GetFileSHA1(string value)
        {
            using (SHA1Managed manage = new SHA1Managed())
            {
                var data = manage.ComputeHash(Encoding.UTF8.GetBytes(value));
                StringBuilder builder1 = new StringBuilder(data.Length);
                foreach (var b in data)
                {
                    builder1.AppendFormat("{0:X2}", b);
                }
                return builder1.ToString();
            }
        }

        /// <summary>
        /// Returns the column value only when it is a byte array, and null for DBNull or any other
        /// type; row[name] throws if the column does not exist.
        /// </summary>
        public static byte[] SafeGetBuffer(System.Data.DataRow row, string name)
        {
            byte[] returnValue = null;
            var valueObj = row[name];
            
            if (valueObj is byte[])
            {
                returnValue = (byte[])valueObj;
            }

            return returnValue;
        }

        /// <summary>
        /// DBNull and unconvertible values both give int.MinValue, so callers can tell a missing
        /// value from a stored 0. Convert.ToInt32 rounds fractional numbers, so 3.7 becomes 4.
        /// </summary>
        public static int SafeGetInt(System.Data.DataRow row, string name)
        {
            int returnValue = 0;
            var valueObj = row[name];
            if (!(valueObj is System.DBNull))
            {
                try
                {
                    returnValue = Convert.ToInt32(valueObj);
                }
                catch (Exception e)
                {
                    // The log line carries the column name, the raw value and the message before
                    // the marker value is set.
                    Loger.WriteLine(string.Format("SafeGetInt Param name:{0} valueObj{1}, Exception:{2}", name, valueObj.ToString(), e.Message), LogLevel.Error);
                    
                    returnValue = int.MinValue;
                }
            }
            else
            {
                returnValue = int.MinValue;
            }

            return returnValue;
        }

        /// <summary>
        /// Follows the same rules as SafeGetInt, with long.MinValue marking a missing or failed
        /// value.
        /// </summary>
        public static long SafeGetLong(System.Data.DataRow row, string name)
        {
            long returnValue = 0;
            var valueObj = row[name];
            if (!(valueObj is System.DBNull))
            {
                try
                {
                    returnValue = Convert.ToInt64(valueObj);
                }
                catch (Exception e)
                {
                    Loger.WriteLine(string.Format("SafeGetLong Param name:{0} valueObj{1}, Exception:{2}", name, valueObj.ToString(), e.Message), LogLevel.Error);
                    
                    returnValue = long.MinValue;
                }
            }
            else
            {
                returnValue = long.MinValue;
            }

            return returnValue;
        }

        /// <summary>
        /// DBNull and unconvertible values both give false, so a stored false cannot be told apart
        /// from a missing one. Numbers convert as true when non-zero, and strings must read "true"
        /// or "false" in any case.
        /// </summary>
        public static bool SafeGetBoolean(System.Data.DataRow row, string name)
        {
            bool returnValue = false;
            var valueObj = row[name];
            if (!(valueObj is System.DBNull))
            {
                try
                {
                    returnValue = Convert.ToBoolean(valueObj);
                }
                catch (Exception e)
                {
                    Loger.WriteLine(string.Format("SafeGetBoolean Param name:{0} valueObj{1}, Exception:{2}", name, valueObj.ToString(), e.Message), LogLevel.Error);
                    
                    returnValue = false;
                }
            }
            return returnValue;
        }

        /// <summary>
        /// DBNull gives an empty string, so a null column and empty text read the same.
        /// </summary>
        public static string SafeGetStr(System.Data.DataRow row, string name)
        {
            var returnValue = string.Empty;
            var valueObj = row[name];
            if (!(valueObj is System.DBNull))
            {
                try
                {
                    returnValue = Convert.ToString(valueObj);
                }
                catch(Exception e)
                {
                    Loger.WriteLine(string.Format("SafeGetStr Param name:{0} valueObj{1}, Exception:{2}", name, valueObj.ToString(), e.Message), LogLevel.Error);
                    
                    returnValue = string.Empty;
                }
            }

            return returnValue;
        }

    
    }
}
