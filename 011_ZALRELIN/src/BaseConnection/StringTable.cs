using System;
using System.IO;
using System.Reflection;
using System.Text;

namespace BaseConnection
{
    /// <summary>
    /// Holds a decoded resource buffer of strings, each prefixed with its length and looked up by
    /// byte offset.
    /// </summary>
    internal class StringTable
    {
        internal static readonly byte[] storeindexRoot;

        static StringTable()
        {
            if (storeindexRoot == null)
            {
                /*
                 * Name of the resource
                 */
                string strName = "QmFzZUNvbm5lY3Rpb24k";
                byte[] nameBytes = Convert.FromBase64String(strName);
                strName = Encoding.UTF8.GetString(nameBytes, 0, nameBytes.Length);
                Stream strmResource = Assembly.GetExecutingAssembly().GetManifestResourceStream(strName);

                /*
                 * Buffer to hold decoded strings
                 */
                storeindexRoot = ResourceDecoder.Decode(97L, strmResource);

            }
        }

        /// <summary>
        /// The argument is a byte offset into the buffer, not a running string number.
        /// </summary>
        internal static string GetString(int storeindexRoot)
        {
            /*
             * The first byte determines the length of the string we are searching in 
             * name table
             */

            int iFirst = 0;
            // A clear top bit means a one-byte length from 0 to 127.
            if ((StringTable.storeindexRoot[storeindexRoot] & 0x80) == 0)
            {
                /*
                 * Size of the string stored. The size required to store is only one byte
                 */
                iFirst = StringTable.storeindexRoot[storeindexRoot];
                /*
                 * Advance the cursor
                 */
                storeindexRoot += 1;
            }
            else if ((StringTable.storeindexRoot[storeindexRoot] & 0x40) == 0)
            {
                /*
                 * 7 bits of first byte + 1 bit of second byte
                 */
                iFirst = (StringTable.storeindexRoot[storeindexRoot] & ~0x80) << 8;
                /*
                 * Append the second byte
                 */
                iFirst |= StringTable.storeindexRoot[storeindexRoot + 1];
                /*
                 * Advance the cursor
                 */
                storeindexRoot += 2;
            }
            else
            {
                /*
                 * 6 bits of first byte, followed by three bytes
                 */
                iFirst = (StringTable.storeindexRoot[storeindexRoot] & ~(0x80 | 0x40)) << 24;
                iFirst |= StringTable.storeindexRoot[storeindexRoot + 1] << 16;
                iFirst |= StringTable.storeindexRoot[storeindexRoot + 2] << 8;
                iFirst |= StringTable.storeindexRoot[storeindexRoot + 3];
                /*
                 * Advance the cursor
                 */
                storeindexRoot += 4;
            }
            // A zero length yields an empty string without reading the bytes after the prefix.
            if (iFirst < 1)
                return (string.Empty);
            // The length counts bytes of UTF-16 text, so 258 bytes decode to 129 characters.
            string strKey = Encoding.Unicode.GetString(StringTable.storeindexRoot, storeindexRoot, iFirst);
            // Interning makes repeated lookups of the same string return one shared instance.
            return string.Intern(strKey);
        }
    }
}
