using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace ZALRELIN.Common
{
    /// <summary>
    /// MD5 and SHA-1 digests as hex strings, lower case unless upperCase is set.
    /// </summary>
    public static class HashHelper
    {
        public static string ComputeMD5(string text, Encoding encoding, bool upperCase)
        {
            using (MD5 md5 = MD5.Create())
            {
                return ToHex(md5.ComputeHash(encoding.GetBytes(text)), upperCase);
            }
        }

        public static string ComputeSHA1(string text, Encoding encoding, bool upperCase)
        {
            using (SHA1 sha1 = SHA1.Create())
            {
                return ToHex(sha1.ComputeHash(encoding.GetBytes(text)), upperCase);
            }
        }

        public static string ComputeFileMD5(string path, bool upperCase)
        {
            using (MD5 md5 = MD5.Create())
            using (FileStream stream = File.OpenRead(path))
            {
                return ToHex(md5.ComputeHash(stream), upperCase);
            }
        }

        private static string ToHex(byte[] hash, bool upperCase)
        {
            StringBuilder builder = new StringBuilder(hash.Length * 2);
            string format = upperCase ? "X2" : "x2";
            foreach (byte b in hash)
            {
                builder.Append(b.ToString(format));
            }
            return builder.ToString();
        }
    }
}
