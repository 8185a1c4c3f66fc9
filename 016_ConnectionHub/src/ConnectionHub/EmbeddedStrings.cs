/*
 * Decodes one manifest resource through ResourceDecoder in the static constructor and serves
 * strings from the resulting bytes by offset. Each entry is a big-endian length prefix of one, two
 * or four bytes, chosen by the top bits of its first byte. The prefix is followed by that many
 * bytes of UTF-16 text, which Get decodes and interns.
 */
using System;
using System.IO;
using System.Text;
using System.Reflection;
using System.Security.Cryptography;
using System.Timers;
using System.Resources;
using ZALRELIN.Device;
using ZALRELIN.Device.Interop;


namespace ConnectionHub
{
    class EmbeddedStrings
    {
        static internal readonly byte[] Data;
        static EmbeddedStrings()
        {

            if (Data == null)
            {
                string resourceName = "Q29ubmVjdGlvbkh1YiQ=";

                byte[] nameBytes = System.Convert.FromBase64String(resourceName);

                resourceName = System.Text.Encoding.UTF8.GetString(nameBytes, 0, nameBytes.Length);

                Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName);

                Data = ResourceDecoder.Decode(97, stream);

            }
        }
        internal static string Get(int index)
        {

            int length;
            // Top bit clear: the byte itself is the length, 0 to 127, so 0x0A means 10 bytes, five
            // characters.
            if ((Data[index] & 0x80) == 0)
            {
                length = Data[index];
                index++;
            }
            else if ((Data[index] & 0x40) == 0)
            {
                // Bits 10: two bytes with the top bit masked, so 0x81 0x00 gives 256.
                length = (Data[index] & ~0x80) << 8;
                length |= Data[index + 1];
                index += 2;
            }
            else
            {

                length = (Data[index] & ~0xC0) << 24;
                length |= Data[index + 1] << 16;
                length |= Data[index + 2] << 8;
                length |= Data[index + 3];
                index += 4;
            }


            if (length < 1)
                return string.Empty;

            string text = Encoding.Unicode.GetString(Data, index, length);

            return string.Intern(text);
        }
    }
}
