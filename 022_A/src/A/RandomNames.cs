/*
 * Produces random values for naming and ids: short letter names, folder names with two digits, and
 * random 64-bit and 32-bit ids. All of them share one Random instance.
 */
using System;
using System.Text;

namespace A
{
    internal static class RandomNames
    {
        /// <summary>
        /// Seeded from the hash of a new GUID, so separate runs get different sequences.
        /// </summary>
        private static readonly Random random = new Random(Guid.NewGuid().GetHashCode());
        public static string GetRandomFileName()
        {
            var sb = new StringBuilder(4);
            for (var i = 0; i < 4; i++)
            {
                // Next(0, 25) returns 0 to 24, so each character is a letter from A through Y, and
                // four of them give names such as KQBD.
                sb.Append((char)(65 + random.Next(0, 25)));
            }
            return sb.ToString();
        }
        public static long GenerateRandomLongId()
        {
            var buft = new byte[8];
            random.NextBytes(buft);
            var valueint = BitConverter.ToInt64(buft, 0);
            return valueint;
        }
        public static int GenerateRandomIntId()
        {
            var buft = new byte[4];
            random.NextBytes(buft);
            var valueint = BitConverter.ToInt32(buft, 0);
            return valueint;
        }
        public static string GetRandomFolderName()
        {
            // The {0:00} format pads the number to two digits, so 7 becomes 07; Next(0, 99)
            // returns 0 to 98.
            return string.Format("IPHONE_IPOD_{0:00}", random.Next(0, 99));
        }

        public static string GetRandomFolderName(int count)
        {
            // The modulo keeps the index below count, so 57 % 4 = 1 gives IPHONE_IPOD_01; a count
            // of zero throws DivideByZeroException.
            var index = random.Next(0, 99) % count;
            return string.Format("IPHONE_IPOD_{0:00}", index);
        }
    }
}
