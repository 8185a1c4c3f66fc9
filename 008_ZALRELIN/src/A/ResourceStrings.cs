/*
 * Loads one embedded resource into a static byte array when the type initialises, decoding it with
 * ResourceDecoder, and serves strings from it by offset. Each entry is a length prefix followed by
 * that many bytes of UTF-16 text.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text;

namespace A
{
    internal class ResourceStrings
    {

        internal static readonly byte[] data;

        static ResourceStrings()
        {
            if (data == null)
            {
                // The resource name is stored as Base64 of its UTF-8 bytes and is turned back into
                // text before the lookup.
                string b64 = "QW5kcm9pZERldmljZSQ=";
                byte[] bb = Convert.FromBase64String(b64);
                b64 = Encoding.UTF8.GetString(bb, 0, bb.Length);
                Stream sm = Assembly.GetExecutingAssembly().GetManifestResourceStream(b64);
                data = ResourceDecoder.Read(97L, sm);
            }
        }

        /// <summary>
        /// If the top bit is clear, one byte holds the length. If the top bits are 10, two bytes
        /// hold a 14-bit length, and if they are 11, four bytes hold a 30-bit length. For example,
        /// 0x81 0x02 gives 258 bytes, which is 129 characters. A length of zero returns empty, and
        /// every other result is interned.
        /// </summary>
        internal static string Get(int offset)
        {
            int len = 0;
            if ((data[offset] & 0x80) == 0)
            {
                len = data[offset];
                offset += 1;
            }
            else if ((data[offset] & 0x40) == 0)
            {
                len = (data[offset] & ~0x80) << 8;
                len |= data[offset + 1];
                offset += 2;
            }
            else
            {
                len = (data[offset] & ~0xc0) << 24;
                len |= data[offset + 1] << 16;
                len |= data[offset + 2] << 8;
                len |= data[offset + 3];
                offset += 4;
            }
            if (len < 1)
            {
                return string.Empty;
            }
            string s = Encoding.Unicode.GetString(data, offset, len);
            return string.Intern(s);
        }

    }
}
