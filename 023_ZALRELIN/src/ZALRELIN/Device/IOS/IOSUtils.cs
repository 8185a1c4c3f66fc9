/*
 * Static helpers for the iOS device code. Four wrappers pass conversions between DateTime and
 * seconds counted from the 1970 or 2001 epoch to DateTimeUtils. IsEmail tests a string for an '@'.
 * The SafeGet readers each read one DataRow column by name and return a typed value. None of them
 * throw on DBNull or on a failed Convert call; they return a per-type fallback instead and log
 * conversion failures at error level through Loger.
 */
using System;
using ZALRELIN.Common;
using System.Data;

namespace ZALRELIN.Device.IOS
{
    static class IOSUtils
    {
        public static DateTime DateTimeFrom1970(double seconds)
        {
            return DateTimeUtils.DateTimeFrom1970(seconds);
        }

        public static double DateTimeTo1970(DateTime time)
        {
            return DateTimeUtils.ToEpoch1970(time);
        }

        public static DateTime DateTimeFrom2001(double seconds)
        {
            return DateTimeUtils.DateTimeFrom2001(seconds);
        }

        public static double DateTimeTo2001(DateTime time)
        {
            return DateTimeUtils.ToEpoch2001(time);
        }

        /// <summary>
        /// Returns true for any non-empty string that contains '@', with no further format check.
        /// For example, "a@b" gives true, while "12345", "" and null give false.
        /// </summary>
        public static bool IsEmail(string number)
        {
            if (!String.IsNullOrEmpty(number) && number.Contains("@"))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        #region Safely Get DataRow value.
        /// <summary>
        /// Returns the stored array reference itself only when the cell holds a byte[]; DBNull or
        /// any other type gives null. The DataRow indexer still throws if no column has this name.
        /// </summary>
        public static byte[] SafeGetBuffer(DataRow row, string name)
        {
            byte[] buffer = null;
            object valueObj = row[name];
            if (valueObj is byte[])
            {
                buffer = (byte[])valueObj;
            }
            return buffer;
        }

        /// <summary>
        /// DBNull and failed conversions both give Int32.MinValue, so that value also stands for
        /// "no usable number". Convert.ToInt32 accepts numeric strings and other numeric types:
        /// "42" gives 42, while "abc" (FormatException) or 3000000000L (OverflowException) is
        /// logged and gives MinValue.
        /// </summary>
        public static int SafeGetInt(DataRow row, String name)
        {
            int value = 0;
            object valueObj = row[name];
            if (!(valueObj is DBNull))
            {
                try
                {
                    value = Convert.ToInt32(valueObj);
                }
                catch (Exception ex)
                {
                    Loger.WriteLine(String.Format("SafeGetInt Param name:{0} valueObj{1}, Exception:{2}", name, valueObj.ToString(), ex.Message), LogLevel.Error);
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
        /// Same scheme as SafeGetInt but widened to 64 bits, with Int64.MinValue as the fallback
        /// for DBNull and for any value that Convert.ToInt64 rejects.
        /// </summary>
        public static long SafeGetLong(DataRow row, String name)
        {
            long value = 0;
            object valueObj = row[name];
            if (!(valueObj is DBNull))
            {
                try
                {
                    value = Convert.ToInt64(valueObj);
                }
                catch (Exception ex)
                {
                    Loger.WriteLine(String.Format("SafeGetLong Param name:{0} valueObj{1}, Exception:{2}", name, valueObj.ToString(), ex.Message), LogLevel.Error);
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
        /// DBNull and failures both yield false, so false cannot tell a missing cell from a stored
        /// false. Convert.ToBoolean maps any non-zero number to true and parses "True"/"false", but
        /// a string such as "1" throws FormatException and is logged.
        /// </summary>
        public static bool SafeGetBoolean(DataRow row, String name)
        {
            bool value = false;
            object valueObj = row[name];
            if (!(valueObj is DBNull))
            {
                try
                {
                    value = Convert.ToBoolean(valueObj);
                }
                catch (Exception ex)
                {
                    Loger.WriteLine(String.Format("SafeGetBoolean Param name:{0} valueObj{1}, Exception:{2}", name, valueObj.ToString(), ex.Message), LogLevel.Error);
                    value = false;
                }
            }
            return value;
        }

        /// <summary>
        /// DBNull gives String.Empty rather than null, so callers always receive a string. The
        /// catch is reached only if the value's own string conversion throws.
        /// </summary>
        public static string SafeGetStr(DataRow row, String name)
        {
            string value = String.Empty;
            object valueObj = row[name];
            if (!(valueObj is DBNull))
            {
                try
                {
                    value = Convert.ToString(valueObj);
                }
                catch (Exception ex)
                {
                    Loger.WriteLine(String.Format("SafeGetStr Param name:{0} valueObj{1}, Exception:{2}", name, valueObj.ToString(), ex.Message), LogLevel.Error);
                    value = String.Empty;
                }
            }
            return value;
        }

        #endregion
    }
}
