/*
 * Turns a stream with a 4-byte header into a byte array, decrypting it with DES and/or inflating
 * it with Deflate depending on flag bits in the first header byte. The DES key is read from the
 * stream, or taken from the executing assembly's public key token when every key byte read is
 * zero. Both stages write into static MemoryStream buffers shared by all calls. I(Stream) holds a
 * static lock around the work, and I(long, Stream) calls Z without that lock when the locked path
 * throws HostProtectionException.
 */
using System;
using System.Data;
using System.IO;
using System.Security;
using System.Security.Cryptography;
using System.Text;
using System.Reflection;
using System.Data.Common;
using System.IO.Compression;

namespace A
{
    internal class XHJ
    {
        /// <summary>
        /// Guards the shared buffers. Only I(Stream) takes this lock; Z itself does not.
        /// </summary>
        private static readonly object locker = new object();
        /// <summary>
        /// Int32.MaxValue here and Int32.MinValue below are marker values that Z compares against
        /// when sizing the buffers.
        /// </summary>
        private static readonly int maxBufferSize = Int32.MaxValue;
        private static readonly int maxDeflateBufferSize = Int32.MinValue;
        private static readonly MemoryStream srBuffer = YKJ.I;
        private static readonly MemoryStream dsBuffer = YKJ.I;

        /// <summary>
        /// Runs after the field initializers, so both buffers start as empty MemoryStreams rather
        /// than YKJ.I.
        /// </summary>
        static XHJ()
        {
            maxBufferSize = Int32.MaxValue;
            maxDeflateBufferSize = Int32.MinValue;

            srBuffer = new MemoryStream(0);
            dsBuffer = new MemoryStream(0);
        }

        private static string GetFalconAssemblyName(Assembly sa)
        {
            // retrieve FullName
            string strFullName = sa.FullName;

            // get shorter name
            int firstCommaIndex = strFullName.IndexOf(',');
            if (firstCommaIndex >= 0)
            {
                strFullName = strFullName.Substring(0, firstCommaIndex);
            }

            return strFullName;
        }

        /// <summary>
        /// Parses the 16 hex digits after PublicKeyToken= (in either spelling) into 8 bytes in text
        /// order. Returns DJJ.I when there is no token or the token is null, and null on any
        /// exception.
        /// </summary>
        private static byte[] GetAssemblyPublicKeyToken(Assembly sa)
        {
            try
            {
                // retrieve FullName
                string strFullName = sa.FullName;

                // get public token
                int keyIndex = strFullName.IndexOf("PublicKeyToken=");

                if (keyIndex < 0)
                {
                    keyIndex = strFullName.IndexOf("publickeytoken=");
                }

                if (keyIndex < 0)
                {
                    return DJJ.I;
                }

                // 15 is the length of "PublicKeyToken=", so keyIndex now points at the first
                // character of the token.
                keyIndex += 15;
                if (strFullName[keyIndex] == 'n' || strFullName[keyIndex] == 'N')
                {
                    return DJJ.I;
                }
                
                string strKeyToken = strFullName.Substring(keyIndex, 16);
                Int64 iKeyToken = Int64.Parse(strKeyToken, System.Globalization.NumberStyles.HexNumber);
                byte[] bKeyToken = BitConverter.GetBytes(iKeyToken);
                // On little-endian machines BitConverter puts the low byte first, and reversing
                // restores the text order: 0123456789abcdef becomes 01 23 45 67 89 AB CD EF.
                Array.Reverse(bKeyToken);
                return bKeyToken;
            }
            catch { }

            return null;
        }

        internal static byte[] I(Stream I)
        {
            lock (locker)
            {
                return Z(97L, I);
            }
        }

        /// <summary>
        /// If the locked path throws HostProtectionException, calls Z directly without the lock.
        /// </summary>
        internal static byte[] I(long I, Stream Z)
        {
            try
            {
                return XHJ.I(Z);
            }
            catch (HostProtectionException)
            {
                return XHJ.Z(97L, Z);
            }
        }

        internal static byte[] Z(long I, Stream Z)
        {
            Stream input = Z;
            MemoryStream result = YKJ.I;

            ushort flags = (ushort)Z.ReadByte();
            // The flag byte is stored complemented: 0xF5 becomes 0xFF0A here, which sets both bit
            // 2 (DES) and bit 8 (Deflate). At end of stream ReadByte returns -1, which complements
            // to 0, so neither stage runs.
            flags = (ushort)~flags;

            // The next three header bytes are read and discarded, so any IV and key read next
            // start at offset 4.
            for (int skip = 1; skip < 4; ++skip)
            {
                int ignored = Z.ReadByte();
            }

            if ((flags & 2) != 0)
            {
                DESCryptoServiceProvider des = new DESCryptoServiceProvider();
                
                byte[] iv = RIJ.I(8);
                int ivRead = Z.Read(iv, 0, 8);
                des.IV = iv;

                byte[] key = RIJ.I(8);
                Z.Read(key, 0, 8);

                bool keyEmpty = true;
                byte[] keyBytes = key;
                for (int k = 0; k < (int)SIJ.I(keyBytes); k++)
                {
                    byte keyByte = keyBytes[k];

                    if (keyByte != 0)
                    {
                        keyEmpty = false;
                        break;
                    }
                }
                // When every key byte is zero, the key comes from the executing assembly's public
                // key token instead.
                if (keyEmpty)
                {
                    key = GetAssemblyPublicKeyToken(Assembly.GetExecutingAssembly());
                }

                des.Key = key;

                if (srBuffer == null)
                {
                    if (maxBufferSize == Int32.MaxValue)
                    {
                        srBuffer.Capacity = (int)Z.Length;
                    }
                    else
                    {
                        srBuffer.Capacity = maxBufferSize;
                    }
                }
                srBuffer.Position = 0; // do this, just in case

                // Decrypt the input stream 
                ICryptoTransform decryptor = des.CreateDecryptor();
                int inputBlockSize = decryptor.InputBlockSize;
                int outputBlockSize = decryptor.OutputBlockSize;
                byte[] outputBlock = RIJ.I(decryptor.OutputBlockSize);
                byte[] inputBlock = RIJ.I(decryptor.InputBlockSize);

                int position = (int)Z.Position;
                // Strict less-than leaves the last block, full or partial, to TransformFinalBlock,
                // which also removes the padding. For example, after the 20 bytes of header, IV
                // and key, 24 bytes of ciphertext give a length of 44. The blocks at 20 and 28 go
                // through the loop, and the 8 bytes at 36 go to the final call.
                while (position + inputBlockSize < Z.Length)
                {
                    Z.Read(inputBlock, 0, inputBlockSize);
                    int written = decryptor.TransformBlock(inputBlock, 0, inputBlockSize, outputBlock, 0);
                    srBuffer.Write(outputBlock, 0, written);
                    position += inputBlockSize;
                }

                // Also read and decrypt whatever is left at the end
                int lastRead = Z.Read(inputBlock, 0, (int)(Z.Length - position));
                byte[] lastBlock = decryptor.TransformFinalBlock(inputBlock, 0, (int)(Z.Length - position));
                srBuffer.Write(lastBlock, 0, (int)SIJ.I(lastBlock));

                // Deflate, if requested, reads the decrypted bytes from the start of srBuffer.
                input = srBuffer;
                input.Position = 0;
                result = srBuffer;
            }

            if ((flags & 8) != 0)
            {
                // An exception during inflation is swallowed, leaving result as it was before this
                // stage.
                try
                {
                    if (dsBuffer == null)
                    {
                        if (maxDeflateBufferSize == Int32.MinValue)
                        {
                            dsBuffer.Capacity = ((int)input.Length * 2);
                        }
                        else
                        {
                            dsBuffer.Capacity = maxDeflateBufferSize;
                        }
                    }
                    dsBuffer.Position = 0; // do this, just in case

                    // Inflates from input, which is the decrypted buffer when bit 2 was set and
                    // the source stream otherwise.
                    DeflateStream inflater = new DeflateStream(input, CompressionMode.Decompress);

                    int chunkSize = 1000;
                    byte[] chunk = RIJ.I(chunkSize);
                    int read;
                    do
                    {
                        // The loop ends on the first read that returns fewer than 1000 bytes.
                        read = inflater.Read(chunk, 0, chunkSize);
                        if (read > 0)
                        {
                            dsBuffer.Write(chunk, 0, read);
                        }
                    } while (read >= chunkSize);
                    result = dsBuffer;
                }
                catch (Exception)
                {
                }
            }

            if (result != null)
            {
                // ToArray copies the whole buffer regardless of its current position.
                return result.ToArray();
            }

            // Reached only when result is null. Returns the rest of the source after the bytes
            // already read. The checked cast throws OverflowException if more than Int32.MaxValue
            // bytes remain.
            byte[] raw =
                RIJ.I(
                    checked((int)(unchecked(Z.Length - Z.Position))));
            Z.Read(raw, 0, (int)SIJ.I(raw));
            return raw;
        }
    }
}
