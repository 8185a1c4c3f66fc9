/*
 * Static helpers in several groups: conversions between DateTime and second or millisecond counts
 * from fixed epochs (1904, 1970, 2001); short random names and ids, each seeded from the hash of a
 * new Guid; file and directory operations that return bools; byte-array search and Guid
 * arithmetic; and typed reads from DataRow columns. The conversions map a count of 0 to
 * DateTime.MinValue and back. Many methods catch their failures, write them through Loger at
 * LOG_ERROR and return a default value instead of throwing. The class shares no mutable state; its
 * only static fields are the letter table and the 1970 epoch.
 */
using System;
using Microsoft.Win32;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Data;
using System.Text;
using System.IO;
using ZALRELIN.Common;

namespace ZALRELIN.Device.BELVORIA
{
    public static class IOSUtils
    {
        /// <summary>
        /// The 26 uppercase letters in order, indexed by GetRandomFileName; index 0 is 'A'.
        /// </summary>
        private static char[] NUM = new char[] { 'A', 'B', 'C', 'D', 'E', 'F', 'G', 'H', 'I', 'J', 'K', 'L', 'M', 'N', 'O', 'P', 'Q', 'R', 'S', 'T', 'U', 'V', 'W', 'X', 'Y', 'Z' };
        /// <summary>
        /// Its Kind is Unspecified, which ToLocalTime treats as UTC and Subtract ignores, so both
        /// millisecond converters count from midnight UTC.
        /// </summary>
        static readonly DateTime originalDateTime = new DateTime(1970, 1, 1, 0, 0, 0);
        #region 静态方法
        /// <summary>
        /// 将自1970年代开始的秒数转换为时间格式
        /// </summary>
        /// <param name="seconds">自1970年代开始的秒数</param>
        /// <returns>时间格式</returns>
        public static DateTime SmartToDateTime(long seconds)
        {
            // Counts above 1,000,000,000 are read as seconds since 1970 and the rest as seconds
            // since 2001. For example, 1,500,000,000 goes to DateTimeFrom1970 and 600,000,000 goes
            // to DateTimeFrom2001; both return values of Kind Utc.
            if (seconds > 1000000000)
            {
                return DateTimeFrom1970(seconds);
            }
            else
            {
                return DateTimeFrom2001(seconds);
            }
        }
        public static bool IsEmail(string number)
        {
            // Any non-empty string that contains '@' counts; no other format check is made.
            if (string.IsNullOrEmpty(number) == false && number.Contains("@"))
            {
                return true;
            }
            else
            {
                return false;
            }
        }


        /// <summary>
        /// The argument is used as milliseconds since the 1970 epoch in UTC, and the result is
        /// shifted to local time; for example, 86,400,000 gives one day after the epoch, in local
        /// time.
        /// </summary>
        public static DateTime AutoUTCToDateTime(long seconds)
        {
            if (seconds == 0)
            {
                return DateTime.MinValue;
            }
            if (seconds != 0)
            {
                try
                {
                    return originalDateTime.AddMilliseconds(seconds).ToLocalTime();
                }
                catch (ArgumentOutOfRangeException)
                {

                    return originalDateTime.AddMilliseconds(seconds).ToLocalTime();
                }

            }
            else
            {
                return DateTime.MinValue;
            }
        }  
        public static long AutoDateTimeToUTC(DateTime time)
        {
            if (time == DateTime.MinValue)
            {
                return 0;
            }
            if (time != DateTime.MinValue)
            {
                TimeZone tz = TimeZone.CurrentTimeZone;
                // The input is converted to UTC first, so Local and Unspecified values are shifted
                // by the machine's offset; the long cast drops fractions of a millisecond.
                return (long)(time.ToUniversalTime().Subtract(originalDateTime).TotalMilliseconds);
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Works like DateTimeFrom1904, but the base is 08:00 on the epoch day, so the same count
        /// comes out eight hours later; the result is marked Local without any time-zone
        /// conversion.
        /// </summary>
        public static DateTime DateTimeFrom1904_8(long seconds)
        {
            if (seconds == 0)
            {
                return DateTime.MinValue;
            }

            DateTime result = new DateTime(1904, 1, 1, 8, 0, 0, 0, DateTimeFormatInfo.InvariantInfo.Calendar,
                 DateTimeKind.Local);
            // AddSeconds throws when the result falls outside the DateTime range; the exception is
            // logged and MinValue is returned, the same value used for an input of 0.
            try
            {
                return result.AddSeconds(seconds);
            }
            catch (Exception ex)
            {
                Loger.WriteLine(string.Format("DateTime From 1904  Convert Exception :{0} input:{1}", ex.StackTrace, seconds), LogLevel.LOG_ERROR);
                return DateTime.MinValue;
            }
        }
        /// <summary>
        /// Counts seconds from midnight at the start of 1904, with Kind Local; for example, 86,400
        /// gives midnight on the next day.
        /// </summary>
        public static DateTime DateTimeFrom1904(long seconds)
        {
            if (seconds == 0)
            {
                return DateTime.MinValue;
            }

            DateTime result = new DateTime(1904, 1, 1, 0, 0, 0, 0, DateTimeFormatInfo.InvariantInfo.Calendar,
                 DateTimeKind.Local);
            try
            {
                return result.AddSeconds(seconds);
            }
            catch (Exception ex)
            {
                Loger.WriteLine(string.Format("DateTime From 1904  Convert Exception :{0} input:{1}", ex.StackTrace, seconds), LogLevel.LOG_ERROR);
                return DateTime.MinValue;

            }
        }

        public static long DateTimeTo1904(DateTime time)
        {
            if (time == DateTime.MinValue)
            {
                return 0;
            }

            DateTime src = new DateTime(1904, 1, 1, 0, 0, 0, 0, DateTimeFormatInfo.InvariantInfo.Calendar,
                 DateTimeKind.Local);

            try
            {
                // Subtract ignores Kind, so a UTC value is measured as if it were local; the long
                // cast truncates, so 86,401.9 seconds past the base gives 86,401.
                TimeSpan span = time.Subtract(src);
                return (long)span.TotalSeconds;
            }
            catch (Exception ex)
            {
                Loger.WriteLine(string.Format("DateTime To 1904  Convert Exception :{0} input:{1}", ex.StackTrace, time), LogLevel.LOG_ERROR);
                return 0;

            }
        }
        // 已修复时区的时间
        public static DateTime DateTimeFrom1970(long seconds)
        {
            if (seconds == 0)
            {
                return DateTime.MinValue;
            }
            // The base has Kind Utc and AddSeconds keeps it, so results are UTC and are not
            // converted to local time.
            DateTime result = new DateTime(1970, 1, 1, 0, 0, 0, 0, DateTimeFormatInfo.InvariantInfo.Calendar,
                 DateTimeKind.Utc);

            try
            {
                return result.AddSeconds(seconds);
            }
            catch (Exception ex)
            {
                Loger.WriteLine(string.Format("DateTime From 1970 Convert Exception :{0} input:{1}", ex.StackTrace, seconds), LogLevel.LOG_ERROR);
                return DateTime.MinValue;
            }
        }

        public static long DateTimeTo1970(DateTime time)
        {
            if (time == DateTime.MinValue)
            {
                return 0;
            }
            DateTime src = new DateTime(1970, 1, 1, 0, 0, 0, 0, DateTimeFormatInfo.InvariantInfo.Calendar,
                 DateTimeKind.Utc);

            try
            {
                // The time is subtracted as given, without any conversion to UTC; for example, a
                // value one hour past the epoch returns 3,600.
                TimeSpan span = time.Subtract(src);
                return (long)span.TotalSeconds;
            }
            catch (Exception ex)
            {
                Loger.WriteLine(string.Format("DateTime To 1970 Convert Exception :{0} input:{1}", ex.StackTrace, time), LogLevel.LOG_ERROR);
                return 0;

            }
        }

        public static DateTime DateTimeFrom2001(long seconds)
        {
            if (seconds == 0)
            {
                return DateTime.MinValue;
            }

            try
            {
                DateTime result = new DateTime(2001, 1, 1, 0, 0, 0, 0, DateTimeFormatInfo.InvariantInfo.Calendar,
                     DateTimeKind.Utc);

                // Counts above 1,000,000,000 lose that amount before they are added, so
                // 1,000,000,500 becomes 500 seconds past the 2001 base. SmartToDateTime passes
                // only counts up to that value, so this branch is reached only by direct callers.
                if (seconds > 1000000000)
                {
                    seconds = seconds - 1000000000;
                }
                return result.AddSeconds(seconds);
            }
            catch (Exception ex)
            {
                Loger.WriteLine(string.Format("DateTime From 2011 Convert Exception :{0} input:{1}", ex.StackTrace, seconds), LogLevel.LOG_ERROR);
                return DateTime.MinValue;
            }
        }
        public static long DateTimeTo2001(DateTime time)
        {
            try
            {

                if (time == DateTime.MinValue)
                {
                    return 0;
                }
                DateTime src = new DateTime(2001, 1, 1, 0, 0, 0, 0, DateTimeFormatInfo.InvariantInfo.Calendar,
                    DateTimeKind.Utc);
                // The 1,000,000,000 offset that DateTimeFrom2001 removes is not added back, so a
                // round trip returns the original count only for counts up to that value.
                long seconds = (long)time.Subtract(src).TotalSeconds;
                return seconds;
            }
            catch (Exception ex)
            {
                Loger.WriteLine(string.Format("DateTime To 2001 Convert Exception :{0} input:{1}", ex.StackTrace, time), LogLevel.LOG_ERROR);
                return 0;
            }
        }
        /// <summary>
        /// With a middle name the order is first, middle, last; otherwise last comes before first
        /// when the system reports double-byte character set support. Trim removes spaces left by
        /// empty parts, so ("", "Ann", "") gives "Ann".
        /// </summary>
        static public string GetFullName(string middle, string first, string last)
        {
            if (!string.IsNullOrEmpty(middle))
            {
                return string.Format("{0} {1} {2}", first, middle, last).Trim();
            }
            else
            {
                if (GetSystemMetrics(SM_DBCSENABLED) != 0)
                    return string.Format("{0} {1}", last, first).Trim();
                else
                    return string.Format("{0} {1}", first, last).Trim();
            }
        }

        /// <summary>
        /// ExactSpelling makes the call bind to the export name exactly as written, with no A or W
        /// suffix lookup.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto, ExactSpelling = true)]
        static extern int GetSystemMetrics(int nIndex);
        const int SM_DBCSENABLED = 42;

        // 生成随机的4个字符的数组
        public static string GetRandomFileName()
        {
            // Next(0, 25) has an exclusive upper bound and yields indices 0 to 24, so each of the
            // four characters is one of 'A' through 'Y'.
            StringBuilder sb = new StringBuilder(4);
            int length = Guid.NewGuid().GetHashCode();
            Random rand = new Random(length);
            for (int count = 0; count < 4; count++)
            {
                int index = rand.Next(0, 25);
                sb.Insert(count, NUM.GetValue(index));
            }
            return sb.ToString();
        }
        public static long GenerateRandomLongId()
        {
            int length = Guid.NewGuid().GetHashCode();
            Random rand = new Random(length);
            long result = 0;
            for (int count = 0; count < 8; count++)
            {
                result += rand.Next(Int32.MaxValue) % 256;
                result <<= 8;
            }
            return result;
        }
        public static int GenerateRandomIntId()
        {
            int length = Guid.NewGuid().GetHashCode();
            Random rand = new Random(length);
            int result = 0;
            for (int count = 0; count < 4; count++)
            {
                result += rand.Next(Int32.MaxValue) % 256;
                result <<= 8;
            }
            return result;
        }
        /// <summary>
        /// Next(0, 99) yields 0 to 98, and values below 10 get a leading zero, so 7 gives "F07" and
        /// 42 gives "F42".
        /// </summary>
        public static string GetRandomFolderName()
        {
            string randStr;
            int length = Guid.NewGuid().GetHashCode();
            Random rand = new Random(length);
            int num = rand.Next(0, 99);
            if (num >= 10)
            {
                randStr = "F" + num.ToString();
            }
            else
            {
                randStr = "F0" + num.ToString();
            }
            return randStr;
        }

        /// <summary>
        /// The 0–98 draw is reduced modulo rand, so rand must be nonzero; for example, rand 20 and
        /// a draw of 57 give 17 and "F17", while rand 0 throws DivideByZeroException.
        /// </summary>
        public static string GetRandomMusicName(int rand)
        {
            string randStr;
            int length = Guid.NewGuid().GetHashCode();
            Random random = new Random(length);
            int num = random.Next(0, 99);
            num = num % rand;
            if (num < 10)
            {
                randStr = "F0" + num.ToString();
            }
            else
            {
                randStr = "F" + num.ToString();
            }

            return randStr;
        }

        //替换路径中的非法字符
        public static string ReplaceFileNameInvliadChars(string fileName, char replaceChar)
        {
            // Null gives an empty string. Otherwise each character in
            // Path.GetInvalidFileNameChars, including directory separators, is replaced one for
            // one, so the length stays the same; on Windows "a:b?c" with '_' gives "a_b_c".
            if (fileName == null)
            {
                return string.Empty;
            }

            StringBuilder builder = new StringBuilder(fileName.Length);
            char[] invalidChars = Path.GetInvalidFileNameChars();

            for (int index = 0; index < fileName.Length; index++)
            {
                char c = fileName[index];
                if (CharInArray(c, invalidChars))
                {
                    builder.Append(replaceChar);
                }
                else
                {
                    builder.Append(c);
                }
            }
            return builder.ToString();
        }

        public static string GetChildKey(string strcontent, string startkey, string endkey)
        {
            string result = string.Empty;
            try
            {
                // CR LF pairs and all spaces are removed before searching, so the result never
                // contains spaces. For "<a> 12 </a>" with keys "<a>" and "</a>", the search string
                // becomes "<a>12</a>", nstart is 0, nend is 5, the length is 5 - 0 - 3 = 2, and
                // the result is "12". A missing key makes Substring throw, and the catch returns
                // an empty string.
                strcontent = strcontent.Replace("\r\n", string.Empty);
                strcontent = strcontent.Replace(" ", string.Empty);

                int nstart = strcontent.IndexOf(startkey);
                string temp = strcontent.Substring(nstart);
                int nend = nstart + temp.IndexOf(endkey);
                int resultlength = nend - nstart - startkey.Length;
                if (nstart + startkey.Length >= strcontent.Length)
                {
                    result = string.Empty;
                }
                else
                {
                    result = strcontent.Substring(nstart + startkey.Length, resultlength);
                }
            }
            catch (Exception ex)
            {
                result = string.Empty;
                Loger.WriteLine(strcontent + ",  GetChildKey failed" + ex.Message, LogLevel.LOG_ERROR);
            }
            return result;
        }

        #endregion

        #region 私有方法
        private static bool CharInArray(char ch, char[] array)
        {
            foreach (char c in array)
            {
                if (ch == c)
                {
                    return true;
                }
            }
            return false;
        }
        #endregion

        /// <summary>
        /// 检查是否安装了iTunes
        /// </summary>
        /// <returns>是否ture/false</returns>
        private const string itunesRegPath = @"SOFTWARE\Apple Computer, Inc.\iPod\RegisteredApps\4";
        private const string itunesCoreDllPath = @"SOFTWARE\Apple Inc.\Apple Mobile Device Support\Shared";
        /// <summary>
        /// Returns true only when both HKLM subkeys can be opened; a missing key or an access error
        /// gives false. The lookups follow the registry view of the current process.
        /// </summary>
        public static bool IsSetupiTunes()
        {
            try
            {
                RegistryKey itunesReg = Registry.LocalMachine.OpenSubKey(itunesRegPath);
                RegistryKey appleMobileReg = Registry.LocalMachine.OpenSubKey(itunesCoreDllPath);
                if (itunesReg != null && appleMobileReg != null)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// A null, empty or missing path counts as success. If the first recursive delete throws,
        /// one retry follows after a two-second pause, and only the retry's result is returned and
        /// logged.
        /// </summary>
        public static bool DelDir(string dirPath)
        {
            bool success = true;
            try
            {
                if (string.IsNullOrEmpty(dirPath) == false && Directory.Exists(dirPath) == true)
                {
                    Directory.Delete(dirPath, true);
                }
            }
            catch (Exception)
            {
                for (int i = 0; i < 1; i++)
                {
                    try
                    {
                        System.Threading.Thread.Sleep(2000);
                        Directory.Delete(dirPath, true);
                        success = true;
                    }
                    catch (Exception ex)
                    {
                        Loger.WriteLine("DelDir failed: " + ex.Message, LogLevel.LOG_ERROR);
                        success = false;
                    }
                }
            }
            return success;
        }
        /// <summary>
        /// Copies rather than moves, so OldPath stays in place. With Delfile set, NewPath is
        /// deleted first; File.Delete does not throw for a missing file in an existing directory.
        /// Returns false when OldPath is missing or any step throws, and true otherwise.
        /// </summary>
        public static bool TransFile(string OldPath, string NewPath, bool Delfile = true)
        {
            bool success = true;
            try
            {
                if (File.Exists(OldPath) == false)
                {
                    return false;
                }
                if (Delfile == true)
                {
                    File.Delete(NewPath);
                }
                File.Copy(OldPath, NewPath, true);
                if (File.Exists(NewPath) == true)
                {
                    success = true;
                }
            }
            catch (Exception ex)
            {
                Loger.WriteLine("TransFile failed: " + ex.Message, LogLevel.LOG_ERROR);
                success = false;
            }
            return success;
        }

        /// <summary>
        /// Returns true for a missing file or a zero-length file; if the check itself throws, it
        /// returns false, the same answer as for a file with content.
        /// </summary>
        public static bool IsFileNullEmpty(string Filepath)
        {
            bool nullEmpty = false;
            try
            {
                if (File.Exists(Filepath) == false)
                {
                    return true;
                }
                FileInfo info = new FileInfo(Filepath);
                if (info.Length <= 0)
                {
                    nullEmpty = true;
                }
            }
            catch (Exception ex)
            {
                Loger.WriteLine("IsFileNullEmpty failed: " + ex.Message, LogLevel.LOG_ERROR);
                nullEmpty = false;
            }
            return nullEmpty;
        }
        /// <summary>
        /// Blocks the calling thread and polls once per second, sleeping before each check;
        /// nSecodes is the number of checks, and at least one is made even for 0 or negative
        /// values. For example, 3 waits up to about three seconds.
        /// </summary>
        public static bool WaitCreatedFile(string Filepath, int nSecodes)
        {
            bool result = false;
            try
            {
                int nCount = 0;
                do
                {
                    System.Threading.Thread.Sleep(1000);
                    if (IsFileNullEmpty(Filepath) == false)
                    {
                        result = true;
                        break;
                    }
                    nCount++;
                } while (nCount < nSecodes);

            }
            catch (Exception ex)
            {
                Loger.WriteLine("WaitCreatedFile  failed: " + ex.Message, LogLevel.LOG_ERROR);
            }
            return result;
        }

        /// <summary>
        /// Any existing file is removed before the buffer is written in full; a failure is logged
        /// and reported as false.
        /// </summary>
        public static bool CreateFileAndWriteBuffer(string Filepath, byte[] Filebuff)
        {
            bool result = true;
            try
            {
                if (File.Exists(Filepath) == true)
                {
                    File.Delete(Filepath);
                }
                FileStream write = new FileStream(Filepath, FileMode.Create);
                write.Write(Filebuff, 0, Filebuff.Length);
                write.Close();
            }
            catch (Exception ex)
            {
                Loger.WriteLine("CreateFileAndWriteBuffer failed: " + ex.Message, LogLevel.LOG_ERROR);
                result = false;
            }
            return result;
        }
        /// <summary>
        /// When the file is missing, Filebuff stays null and false is returned; otherwise the array
        /// is sized from FileInfo.Length before a single Read call.
        /// </summary>
        public static bool GetFileBuffer(string Filepath, out byte[] Filebuff)
        {
            bool result = true;
            Filebuff = null;
            try
            {
                if (File.Exists(Filepath) == false)
                {
                    Loger.WriteLine(Filepath + "  GetFileBuffer is not Exsit", LogLevel.LOG_ERROR);
                    return false;
                }
                FileInfo info = new FileInfo(Filepath);
                Filebuff = new byte[info.Length];
                FileStream reader = new FileStream(Filepath, FileMode.Open, FileAccess.Read, FileShare.Read);
                reader.Read(Filebuff, 0, (int)info.Length);
                reader.Close();
            }
            catch (Exception ex)
            {
                Loger.WriteLine("GetFileBuffer failed: " + ex.Message, LogLevel.LOG_ERROR);
                result = false;
            }
            return result;
        }


        //find out the subbuff => array2    
        public static int FindIndex(byte[] array, byte[] array2, int startindex)
        {

            // Returns the first index at or after startindex where array2 occurs in array, or -1.
            // The outer loop stops once fewer than array2.Length bytes remain. For example, {2,3}
            // in {1,2,3} from 0 gives 1. An empty array2 matches at startindex whenever startindex
            // lies inside array.
            for (int i = startindex; i < array.Length; i++)
            {
                if (i + array2.Length <= array.Length)
                {
                    int j = 0;
                    for (; j < array2.Length; j++)
                    {
                        if (array[i + j] != array2[j])
                        {
                            break;
                        }
                    }
                    if (j == array2.Length)
                    {
                        return i;
                    }
                }
                else
                {
                    break;
                }
            }
            return -1;
        }

        /// <summary>
        /// Returns null for DBNull or any value that is not byte[]; an unknown column name still
        /// throws from the DataRow indexer.
        /// </summary>
        public static byte[] ReadByteArray(DataRow row, string key)
        {
            byte[] ret = null;
            object obj = row[key];
            if (obj is byte[])
            {
                ret = (byte[])obj;
            }
            return ret;
        }

        /// <summary>
        /// Reads bytes 0–7 of each array as a big-endian unsigned number (the reversal undoes
        /// BitConverter's little-endian order on little-endian machines) and compares bytes 8–15
        /// only when the first halves are equal. Returns true only when a is strictly greater, so
        /// equal buffers give false. Both arrays need at least 16 bytes.
        /// </summary>
        public static bool CompareGuid(byte[] a, byte[] b)
        {
            byte[] dataa = new byte[8];
            Array.Copy(a, 0, dataa, 0, 8);
            Array.Reverse(dataa);
            ulong ma = BitConverter.ToUInt64(dataa, 0);

            byte[] datab = new byte[8];
            Array.Copy(b, 0, datab, 0, 8);
            Array.Reverse(datab);
            ulong mb = BitConverter.ToUInt64(datab, 0);

            if (ma == mb)
            {
                byte[] dataaa = new byte[8];
                Array.Copy(a, 8, dataaa, 0, 8);
                Array.Reverse(dataaa);
                ulong muhigha = BitConverter.ToUInt64(dataaa, 0);
                byte[] databb = new byte[8];
                Array.Copy(b, 8, databb, 0, 8);
                Array.Reverse(databb);
                ulong muhighb = BitConverter.ToUInt64(databb, 0);
                return muhigha > muhighb;
            }
            return (ma > mb);
        }
        /// <summary>
        /// Treats bytes 8–15 as a big-endian counter, adds 1 and writes the result back into
        /// guidBuffer, which changes the caller's array; for example, trailing bytes 00 FF become
        /// 01 00.
        /// </summary>
        public static Guid IncreaseGuid(byte[] guidBuffer)
        {
            byte[] nullower = new byte[8];
            byte[] nullhigh = new byte[8];

            //ignore the lower address
            Array.Copy(guidBuffer, 8, nullhigh, 0, 8);
            Array.Reverse(nullhigh);
            ulong max = BitConverter.ToUInt64(nullhigh, 0);

            try
            {
                // checked turns an increment past ulong.MaxValue into an OverflowException, which
                // moves the carry into bytes 0–7 in the catch below.
                max = checked(max + 1);
                nullhigh = BitConverter.GetBytes(max);
                Array.Reverse(nullhigh);
                Array.Copy(nullhigh, 0, guidBuffer, 8, 8);
                return new Guid(guidBuffer);
            }
            catch
            {
                //nullhigh is max ,increase nulllower;
                Array.Copy(guidBuffer, 0, nullower, 0, 8);
                Array.Reverse(nullower);
                ulong min = BitConverter.ToUInt64(nullower, 0);
                // Bytes 0–7 are incremented, the whole buffer is zeroed (which clears bytes 8–15),
                // and the new first half is written back with each adjacent pair of bytes swapped.
                // When both halves are all 0xFF, an Exception is thrown.
                try
                {
                    min = checked(min + 1);
                    Array.Clear(guidBuffer, 0, guidBuffer.Length);
                    nullower = BitConverter.GetBytes(min);
                    Array.Reverse(nullower);
                    for (int i = 0; i < 4; i++)
                    {
                        byte swap = nullower[i * 2];
                        nullower[i * 2] = nullower[i * 2 + 1];
                        nullower[i * 2 + 1] = swap;
                    }
                    Array.Copy(nullower, 0, guidBuffer, 0, 8);
                    return new Guid(guidBuffer);
                }
                catch
                {
                    // means  nulllower is out of max number
                    throw new Exception("Out of Guid Max ,you ars so niu B");
                }

            }
        }
        /// <summary>
        /// Guid.ToByteArray stores the first three fields little-endian, so bytes 0–7 are not in
        /// the Guid's string order; bytes 8–15 are.
        /// </summary>
        public static Guid IncreaseGUID(Guid guid)
        {
            byte[] guidBytes = guid.ToByteArray();
            return IncreaseGuid(guidBytes);
        }

        /// <summary>
        /// Rotates the 32 bits to the left with wraparound, and nBits is taken modulo 32:
        /// RotateLeft(1, 33) gives 2. The uint cast makes the right shift logical. With nBits 0, C#
        /// masks the shift of 32 to 0, so the value comes back unchanged.
        /// </summary>
        public static int RotateLeft(int value, int nBits)
        {
            nBits = nBits % 32;

            return (value << nBits) | (int)((uint)value >> (32 - nBits));
        }

        /// <summary>
        /// The 0–98 draw modulo 3 gives only "F00", "F01" or "F02".
        /// </summary>
        public static string GetRandomShufllName()
        {
            string randStr;
            int length = Guid.NewGuid().GetHashCode();
            Random random = new Random(length);
            int num = random.Next(0, 99);
            num = num % 3;
            randStr = "F0" + num.ToString();
            return randStr;
        }


        /// <summary>
        /// Behaves exactly like ReadByteArray.
        /// </summary>
        public static byte[] SafeGetBuffer(DataRow row, string name)
        {
            byte[] value = null;
            object obj = row[name];
            if (obj is byte[])
                value = (byte[])obj;
            return value;
        }

        /// <summary>
        /// DBNull and an unconvertible value both return Int32.MinValue, so 0 comes only from a
        /// stored value. Convert rounds non-integers half to even, so 2.5 gives 2 and 3.5 gives 4.
        /// </summary>
        public static int SafeGetInt(DataRow row, string name)
        {
            int value = 0;
            object obj = row[name];
            // abnormal when DBNull
            if (!(obj is DBNull))
            {
                try
                {
                    value = Convert.ToInt32(obj);
                }
                catch (Exception ex)
                {
                    Loger.WriteLine(string.Format("SafeGetInt Param name:{0} valueObj{1}, Exception:{2}", name, obj.ToString(), ex.Message), LogLevel.LOG_ERROR);
                    value = Int32.MinValue;
                }
            }
            else
            {
                value = Int32.MinValue;
            }
            return value;
        }

        /// <summary>
        /// Same rules as SafeGetInt, with Int64.MinValue as the marker value.
        /// </summary>
        public static long SafeGetLong(DataRow row, string name)
        {
            long value = 0;
            object obj = row[name];
            // abnormal when DBNull
            if (!(obj is DBNull))
            {
                try
                {
                    value = Convert.ToInt64(obj);
                }
                catch (Exception ex)
                {
                    Loger.WriteLine(string.Format("SafeGetLong Param name:{0} valueObj{1}, Exception:{2}", name, obj.ToString(), ex.Message), LogLevel.LOG_ERROR);
                    value = Int64.MinValue;
                }
            }
            else
            {
                value = Int64.MinValue;
            }
            return value;
        }

        /// <summary>
        /// DBNull and conversion failures both give false, the same as a stored false;
        /// Convert.ToBoolean accepts "True" and "False" strings and treats any nonzero number as
        /// true.
        /// </summary>
        public static bool SafeGetBoolean(DataRow row, string name)
        {
            bool value = false;
            object obj = row[name];
            // abnormal when DBNull
            if (!(obj is DBNull))
            {
                try
                {
                    value = Convert.ToBoolean(obj);
                }
                catch (Exception ex)
                {
                    Loger.WriteLine(string.Format("SafeGetBoolean Param name:{0} valueObj{1}, Exception:{2}", name, obj.ToString(), ex.Message), LogLevel.LOG_ERROR);
                    value = false;
                }
            }
            return value;
        }

        /// <summary>
        /// DBNull gives string.Empty; other values pass through Convert.ToString with the current
        /// culture, so a double uses the local decimal separator.
        /// </summary>
        public static string SafeGetStr(DataRow row, string name)
        {
            string value = string.Empty;
            object obj = row[name];
            // abnormal when DBNull
            if (!(obj is DBNull))
            {
                try
                {
                    value = Convert.ToString(obj);
                }
                catch (Exception ex)
                {
                    Loger.WriteLine(string.Format("SafeGetStr Param name:{0} valueObj{1}, Exception:{2}", name, obj.ToString(), ex.Message), LogLevel.LOG_ERROR);
                    value = string.Empty;
                }
            }
            return value;
        }
    }
}
