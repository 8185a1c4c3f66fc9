/*
 * Reads typed values out of DataRow columns and turns DBNull and failed conversions into fixed
 * fallback values instead of exceptions, logging each conversion failure. It also declares one
 * native entry point that hands back a path string through an out parameter.
 */
using System;
using System.Runtime.InteropServices;
using ZALRELIN.Common;
using System.Data;

namespace ZALRELIN.Device.BlackBerry
{
	public static class BBS10Util
	{
		#region Get Backup Path

        /// <summary>
        /// The string comes back marshalled as a BSTR, and ExactSpelling makes the runtime look up
        /// only this exact export name, with no A or W suffix added.
        /// </summary>
        [DllImport("iMobileDevice.dylib", ExactSpelling = true)]
        public static extern int GetBerryBackupPath([MarshalAs(UnmanagedType.BStr)] out string outPath);

		#endregion Get Backup Path
        /// <summary>
        /// DBNull and a failed conversion both give int.MinValue, so a caller can only tell them
        /// apart through the error log. For example, a column holding "abc" logs a FormatException
        /// and returns int.MinValue. The row[name] lookup sits outside the try, so an unknown
        /// column name still throws to the caller.
        /// </summary>
        public static int SafeGetInt(DataRow row, string name)
        {
            int val = 0;
            object valObj = row[name];
            if (!(valObj is DBNull))
            {
                try
                {
                    val = Convert.ToInt32(valObj);
                }
                catch (Exception e)
                {
                    Loger.WriteLine(string.Format("SafeGetInt error:{0}", e.Message), LogLevel.Error);
                    val = int.MinValue;
                }
            }
            else
            {
                val = int.MinValue;
            }
            return val;
        }

        /// <summary>
        /// Same rules as SafeGetInt: DBNull or a failed Convert.ToInt64 gives long.MinValue, and an
        /// unknown column throws before the try.
        /// </summary>
        public static long SafeGetLong(DataRow row, string name)
        {
            long val = 0;
            object valObj = row[name];
            if (!(valObj is DBNull))
            {
                try
                {
                    val = Convert.ToInt64(valObj);
                }
                catch (Exception e)
                {
                    Loger.WriteLine(string.Format("SafeGetLong error:{0}", e.Message), LogLevel.Error);
                    val = long.MinValue;
                }
            }
            else
            {
                val = long.MinValue;
            }
            return val;

        }

        /// <summary>
        /// DBNull and a failed conversion both give false, which looks the same as a stored false.
        /// Convert.ToBoolean accepts numbers (nonzero is true) and the strings "True" or "False",
        /// so a string column holding "1" is logged and read as false.
        /// </summary>
        public static bool SafeGetBoolean(DataRow row, string name)
        {
            bool val = false;
            object valObj = row[name];
            if (!(valObj is DBNull))
            {
                try
                {
                    val = Convert.ToBoolean(valObj);
                }
                catch (Exception e)
                {
                    Loger.WriteLine(string.Format("SafeGetBoolean error:{0}", e.Message), LogLevel.Error);
                    val = false;
                }
            }
            return val;
        }

        /// <summary>
        /// DBNull gives an empty string rather than null.
        /// </summary>
        public static string SafeGetStr(DataRow row, string name)
        {
            string str = string.Empty;
            object val = row[name];
            if (!(val is DBNull))
            {
                try
                {
                    str = Convert.ToString(val);
                }
                catch (Exception e)
                {
                    Loger.WriteLine(string.Format("SafeGetStr error:{0}", e.Message), LogLevel.Error);
                    str = string.Empty;
                }
            }
            return str;
        }
	}
}
