/*
 * Loads an embedded resource once, decodes it into a byte array, and serves strings from that
 * array by byte offset. Each entry is a length prefix followed by UTF-16 bytes.
 */
namespace PelmeVia
{
    using System;
    using System.Drawing.Printing;
    using System.IO;
    using System.Reflection;
    using System.Resources;
    using System.Runtime.CompilerServices;
    using System.Text;

    internal class ResourceStrings
    {
        internal static readonly byte[] data;

        static ResourceStrings()
        {
            if (data == null)
            {
                string resourceName = "U0VJT1NEZXZpY2Uk";
                byte[] nameBytes = Convert.FromBase64String(resourceName);
                // The resource name is stored as Base64 of UTF-8 bytes and turned back into text
                // before the lookup.
                resourceName = Encoding.UTF8.GetString(nameBytes, 0, nameBytes.Length);
                Stream resource = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName);
                data = ResourceDecoder.Decode(97L, resource);
            }
        }

        /// <summary>
        /// The index is a byte offset into data, not an entry number. A clear high bit means a
        /// 1-byte length of 0–127. Top bits 10 mean a 14-bit length over 2 bytes, and top bits 11
        /// mean a 30-bit length over 4 bytes. For example, bytes 0x81 0x04 give
        /// (0x01&lt;&lt;8)|0x04 = 260, and the text then starts at index+2.
        /// </summary>
        internal static string Get(int index)
        {
            int length = 0;
            if ((data[index] & 0x80) == 0)
            {
                length = data[index];
                index++;
            }
            else if ((data[index] & 0x40) == 0)
            {
                length = ((data[index] & ~0x80) << 8);
                length |= data[index + 1];
                index += 2;
            }
            else
            {
                length = ((data[index] & ~0xC0) << 24);
                length |= data[index + 1] << 16;
                length |= data[index + 2] << 8;
                length |= data[index + 3];
                index += 4;
            }
            if (length < 1)
            {
                return string.Empty;
            }

            // The length counts bytes, not characters, so 260 bytes decode to 130 UTF-16
            // characters.
            string text = Encoding.Unicode.GetString(data, index, length);
            return string.Intern(text);
        }
    }
}
