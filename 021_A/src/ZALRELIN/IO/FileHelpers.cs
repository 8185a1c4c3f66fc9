using System;
using System.IO;
using System.Security.Cryptography;
using ZALRELIN.Common;
using ZALRELIN.Device;

namespace ZALRELIN
{
    /// <summary>
    /// A local file that may be created, written and deleted.
    /// </summary>
    public class MutableFileInfo : FileConsumer
    {
        public MutableFileInfo(string path)
            : base(path)
        {
        }

        /// <summary>
        /// Deletes the file if it is there; a failure is only logged.
        /// </summary>
        public bool SafeDelete()
        {
            try
            {
                if (File.Exists(FullName))
                    File.Delete(FullName);
                return true;
            }
            catch (Exception ex)
            {
                Loger.WriteLine("Delete " + FullName + " Error: ", ex);
                return false;
            }
        }
    }

    public static class FileSystemInfoHelper
    {
        /// <summary>
        /// The item itself when it can be read, else a provider of the local file of that name.
        /// </summary>
        public static IFileProvider GetProvider(this IFileInfo fileInfo)
        {
            return fileInfo as IFileProvider ?? new FileProvider(fileInfo.FullName);
        }

        /// <summary>
        /// The SHA-1 of the content, in hex.
        /// </summary>
        public static string ComputeSHA1(this IFileProvider provider, bool upperCase)
        {
            using (Stream stream = provider.OpenRead(FileOptions.SequentialScan))
            using (SHA1 sha1 = SHA1.Create())
            {
                return sha1.ComputeHash(stream).ToHexString(upperCase);
            }
        }

        /// <summary>
        /// The length of an item that has one (a file), else 0.
        /// </summary>
        public static long GetLength(this IFileSystemInfo info)
        {
            IFileSystemInfoLength withLength = info as IFileSystemInfoLength;
            if (withLength != null)
                return withLength.Length;
            IFileInfo file = info as IFileInfo;
            return file != null ? file.Length : 0;
        }
    }
}

namespace ZALRELIN.Common.Data
{
    using System.Data;

    /// <summary>
    /// Column values of a row read from a database, with NULL (or a missing column) given as the
    /// default.
    /// </summary>
    public static class DataRowExtensions
    {
        private static object Get(DataRow row, string name)
        {
            if (row.Table.Columns.Contains(name))
            {
                object value = row[name];
                return value == DBNull.Value ? null : value;
            }
            return null;
        }

        public static string SafeGetStr(this DataRow row, string name, string defaultValue)
        {
            object value = Get(row, name);
            return value == null ? defaultValue : Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
        }

        public static int SafeGetInt(this DataRow row, string name)
        {
            object value = Get(row, name);
            return value == null ? 0 : Convert.ToInt32(value, System.Globalization.CultureInfo.InvariantCulture);
        }

        public static byte[] SafeGetBuffer(this DataRow row, string name)
        {
            return Get(row, name) as byte[];
        }
    }
}
