/*
 * Loads a named manifest resource once in the static constructor, unpacks it through MYJ into a
 * static byte table, and serves interned strings from that table by byte offset.
 */
using System;
using System.Resources;
using System.Reflection;
using System.Text;

namespace A
{
    // from resource reader
    class NYJ
    {
        internal static readonly byte[] o;

        static NYJ()
        {
            if (o == null)
            {
                var bytes = Convert.FromBase64String("U3ltYmlhbkNvbm5lY3Rpb24k");
                var name = System.Text.Encoding.UTF8.GetString(bytes, 0, bytes.Length);
                var str = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(name);
                o = MYJ.I(97L, str);
            }
        }

        /// <summary>
        /// Each entry is a length prefix followed by UTF-16 bytes, where the length counts bytes,
        /// not characters. The top bits of the first byte pick a 1-, 2- or 4-byte prefix: 0x05
        /// gives 5 from one byte, while 0x81 0x02 gives (1 &lt;&lt; 8) | 2 = 258 from two. When
        /// both top bits are set, the remaining 30 bits of four bytes are used.
        /// </summary>
        internal static string I(int offset)
        {
            int length = 0;
            if ((o[offset] & 128) == 0)
            {
                length = o[offset];
                offset++;
            }
            else if ((o[offset] & 64) == 0)
            {
                length = ((o[offset] & ~128) << 8);
                length |= o[offset + 1];
                offset += 2;
            }
            else
            {
                length = ((o[offset] & ~192) << 24);
                length |= (o[offset + 1] << 16);
                length |= (o[offset + 2] << 8);
                length |= o[offset + 3];
                offset += 4;
            }
            if (length < 1)
                return string.Empty;
            // Decodes length bytes, so a length of 4 yields two characters.
            string text = System.Text.Encoding.Unicode.GetString(o, offset, length);
            return (string.Intern(text));
        }
    }
}
