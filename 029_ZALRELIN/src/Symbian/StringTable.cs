/*
 * Loads one embedded resource into the static byte array data once, decoding it through
 * ResourceDecoder, and serves strings from it by byte offset. Each string is a length prefix of
 * one, two or four bytes followed by UTF-16 little-endian text, and Get returns the interned
 * string.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text;

namespace Symbian
{
    internal class StringTable
    {
        internal static readonly byte[] data;

        static StringTable()
        {
            if (data == null)
            {
                // The resource name is stored as Base64 and turned back into UTF-8 text before the
                // lookup.
                string resourceName = "U3ltYmlhbkRldmljZSQ=";
                byte[] nameBytes = Convert.FromBase64String(resourceName);
                resourceName = Encoding.UTF8.GetString(nameBytes, 0, nameBytes.Length);
                Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName);
                data = ResourceDecoder.Decode(97L, stream);
            }
        }

        /// <summary>
        /// The top bits of the first byte pick the prefix size: 0 means one byte up to 127, 10
        /// means a 14-bit length in two bytes, and 11 means a 30-bit length in four. Bytes 0x81
        /// 0x04 give (0x01&lt;&lt;8)|0x04 = 260 bytes, which is 130 characters, because the length
        /// counts bytes. A zero length gives an empty string, and an offset outside data throws
        /// IndexOutOfRangeException.
        /// </summary>
        internal static string Get(int offset)
        {
            int length;
            if ((data[offset] & 0x80) == 0)
            {
                length = data[offset];
                offset++;
            }
            else if ((data[offset] & 0x40) == 0)
            {
                length = (data[offset] & 0x7F) << 8;
                length |= data[offset + 1];
                offset += 2;
            }
            else
            {
                length = (data[offset] & 0x3F) << 24;
                length |= data[offset + 1] << 16;
                length |= data[offset + 2] << 8;
                length |= data[offset + 3];
                offset += 4;
            }

            if (length < 1)
            {
                return string.Empty;
            }

            string text = Encoding.Unicode.GetString(data, offset, length);
            return string.Intern(text);
        }
    }
}
