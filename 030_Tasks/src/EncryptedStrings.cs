/*
 * Unpacks a byte table once, in the static constructor, from a manifest resource of the executing
 * assembly through StreamUnpacker, and serves strings from it by byte offset. Each entry is a
 * length prefix followed by that many bytes of UTF-16 text, and each returned string is interned,
 * so repeated lookups yield one shared instance.
 */
namespace Tasks {
    using System;

    internal class EncryptedStrings {
        internal static readonly byte[] encryptedStrings;

        static EncryptedStrings() {
            if (encryptedStrings == null) {
                // The resource name is stored as Base64 and turned back into UTF-8 text before the
                // lookup.
                string resourceName = "VGFza3Mk";
                byte[] bytes = Convert.FromBase64String(resourceName);
                resourceName = System.Text.Encoding.UTF8.GetString(bytes, 0, bytes.Length);
                System.IO.Stream s = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName);
                encryptedStrings = StreamUnpacker.TamperProofStreamUnpack(97, s);
            }
        }

        public EncryptedStrings() {
        }

        /// <summary>
        /// The top bits of the first byte pick the prefix width: 0 gives a one-byte length of 0 to
        /// 127, 10 a two-byte big-endian length of up to 14 bits, 11 a four-byte length of up to 30
        /// bits. Example: bytes 0x81 0x04 give (0x01 &lt;&lt; 8) | 0x04 = 260 bytes, that is 130
        /// UTF-16 characters read from offset + 2.
        /// </summary>
        internal static string GetString(int offset) {
            int length = 0;
            if ((encryptedStrings[offset] & 0x80) == 0) {
                length = encryptedStrings[offset];
                offset++;
            } else if ((encryptedStrings[offset] & 0x40) == 0) {
                length = (encryptedStrings[offset] & ~0x80) << 8;
                length |= encryptedStrings[offset + 1];
                offset += 2;
            } else {
                length = (encryptedStrings[offset] & ~0xC0) << 24;
                length |= encryptedStrings[offset + 1] << 16;
                length |= encryptedStrings[offset + 2] << 8;
                length |= encryptedStrings[offset + 3];
                offset += 4;
            }
            // A zero length yields the empty string without reading past the prefix.
            if (length < 1) {
                return string.Empty;
            }
            string value = System.Text.Encoding.Unicode.GetString(encryptedStrings, offset, length);
            return string.Intern(value);
        }
    }
}
