/*
 * Turns an embedded resource stream into bytes, guided by flags in its first header byte. Bit 2
 * means the body is DES-encrypted with an IV and key read from the stream, and bit 8 means it is
 * deflate-compressed, undone after decryption when both are set. DecodeCore writes into two static
 * MemoryStreams shared by every call, so Decode runs it through DecodeLocked under a static lock
 * and falls back to an unlocked call only on HostProtectionException.
 */
using System;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Security;
using System.Security.Cryptography;
using A;

namespace Symbian
{
    internal class ResourceDecoder
    {
        private static readonly object syncRoot;
        private static readonly MemoryStream decryptBuffer;
        /// <summary>
        /// Scratch buffers reused by each call; each is reset to position 0 before use, which is
        /// why calls go through the lock.
        /// </summary>
        private static readonly MemoryStream inflateBuffer;

        static ResourceDecoder()
        {
            decryptBuffer = new MemoryStream(0);
            inflateBuffer = new MemoryStream(0);
            syncRoot = new object();
        }

        /// <summary>
        /// Parses the 16 hex digits after the token label into 8 bytes in written order. On a
        /// little-endian host GetBytes gives the least significant byte first and the reverse
        /// restores text order, so "0123456789abcdef" becomes 01 23 45 67 89 ab cd ef. Returns
        /// XFK.I when the name has no token or a "null" token, and null when parsing throws.
        /// </summary>
        private static byte[] GetPublicKeyToken(Assembly assembly)
        {
            try
            {
                string fullName = assembly.FullName;
                int index = fullName.IndexOf("PublicKeyToken=");
                if (index < 0)
                {
                    index = fullName.IndexOf("publickeytoken=");
                }
                if (index < 0)
                {
                    return XFK.I;
                }
                // 15 is the length of the "PublicKeyToken=" label, so index now points at the
                // first digit.
                index += 15;
                if (fullName[index] == 'n' || fullName[index] == 'N')
                {
                    return XFK.I;
                }
                string token = fullName.Substring(index, 16);
                long value = long.Parse(token, NumberStyles.HexNumber);
                byte[] bytes = BitConverter.GetBytes(value);
                Array.Reverse(bytes);
                return bytes;
            }
            catch
            {
            }
            return null;
        }

        internal static byte[] DecodeLocked(Stream input)
        {
            lock (syncRoot)
            {
                return DecodeCore(97L, input);
            }
        }

        /// <summary>
        /// Both paths pass 97L to DecodeCore, whatever seed is given.
        /// </summary>
        internal static byte[] Decode(long seed, Stream input)
        {
            try
            {
                return DecodeLocked(input);
            }
            catch (HostProtectionException)
            {
                return DecodeCore(97L, input);
            }
        }

        internal static byte[] DecodeCore(long seed, Stream input)
        {
            Stream source = input;
            MemoryStream result = WFK.I;
            // Only the first of four header bytes carries flags, and the other three are skipped.
            // A first byte 0xF5 complements to 0xFF0A as a ushort, which sets bits 2 and 8, so
            // that body is decrypted and then inflated. An empty stream reads -1, which
            // complements to 0, so no flags are set.
            ushort flags = (ushort)input.ReadByte();
            flags = (ushort)~flags;
            for (int i = 1; i < 4; i++)
            {
                input.ReadByte();
            }

            if ((flags & 2) != 0)
            {
                DESCryptoServiceProvider des = new DESCryptoServiceProvider();
                byte[] iv = PDK.I(8);
                // The IV and key are the next 8 bytes each, read in that order.
                input.Read(iv, 0, 8);
                des.IV = iv;
                byte[] key = PDK.I(8);
                input.Read(key, 0, 8);

                // When every key byte is zero, the key comes from the executing assembly's public
                // key token instead.
                bool emptyKey = true;
                for (int i = 0; i < (int)QDK.I(key); i++)
                {
                    if (key[i] != 0)
                    {
                        emptyKey = false;
                        break;
                    }
                }
                if (emptyKey)
                {
                    key = GetPublicKeyToken(Assembly.GetExecutingAssembly());
                }
                des.Key = key;

                decryptBuffer.Position = 0L;
                ICryptoTransform decryptor = des.CreateDecryptor();
                int blockSize = decryptor.InputBlockSize;
                byte[] output = PDK.I(decryptor.OutputBlockSize);
                byte[] block = PDK.I(decryptor.InputBlockSize);
                int position = (int)input.Position;
                // Whole blocks are fed while more than one block remains, and the remainder, which
                // may be a full block, goes to TransformFinalBlock for padding removal. After a
                // 20-byte header, a 24-byte body gives two TransformBlock calls and a final 8-byte
                // block.
                for (; position + blockSize < input.Length; position += blockSize)
                {
                    input.Read(block, 0, blockSize);
                    int written = decryptor.TransformBlock(block, 0, blockSize, output, 0);
                    decryptBuffer.Write(output, 0, written);
                }
                input.Read(block, 0, (int)(input.Length - position));
                byte[] lastBlock = decryptor.TransformFinalBlock(block, 0, (int)(input.Length - position));
                decryptBuffer.Write(lastBlock, 0, (int)QDK.I(lastBlock));
                source = decryptBuffer;
                source.Position = 0L;
                result = decryptBuffer;
            }

            if ((flags & 8) != 0)
            {
                try
                {
                    inflateBuffer.Position = 0L;
                    // Inflates from the decrypted buffer when bit 2 was set, otherwise straight
                    // from the input after the header.
                    DeflateStream inflater = new DeflateStream(source, CompressionMode.Decompress);
                    int chunkSize = 1000;
                    byte[] chunk = PDK.I(chunkSize);
                    int read;
                    do
                    {
                        read = inflater.Read(chunk, 0, chunkSize);
                        if (read > 0)
                        {
                            inflateBuffer.Write(chunk, 0, read);
                        }
                    } while (read >= chunkSize);
                    result = inflateBuffer;
                }
                catch (Exception)
                {
                }
            }

            // When result is null, the bytes after the header are returned as they are.
            if (result != null)
            {
                return result.ToArray();
            }

            byte[] raw = PDK.I((int)(input.Length - input.Position));
            input.Read(raw, 0, (int)QDK.I(raw));
            return raw;
        }
    }
}
