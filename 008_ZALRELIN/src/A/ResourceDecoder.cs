/*
 * Turns an embedded resource stream into bytes. The first byte holds inverted flags that say
 * whether the body is DES-encrypted and whether it is deflate-compressed. Decode decrypts into one
 * static buffer, then inflates from it into a second. It returns whichever buffer was filled last,
 * or the rest of the raw stream when result is still null. Because the buffers are static and
 * reused, ReadLocked serialises calls with a lock. Read retries without the lock only when
 * ReadLocked throws HostProtectionException.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;

namespace A
{
    internal class ResourceDecoder
    {
        /// <summary>
        /// Guards the two shared buffers below.
        /// </summary>
        private static readonly object syncRoot;
        
        /// <summary>
        /// Reused on every decrypting call; only its Position is reset to zero.
        /// </summary>
        private static readonly MemoryStream decryptBuffer;
        
        private static readonly MemoryStream inflateBuffer;
        
        static ResourceDecoder()
        {
            decryptBuffer = new MemoryStream(0);
            inflateBuffer = new MemoryStream(0);
            syncRoot = new object();
        }

        /// <summary>
        /// Parses the 16 hex digits after the token key in the assembly's full name into 8 bytes in
        /// text order. For example, "0123456789abcdef" becomes the bytes 01 23 45 67 89 ab cd ef
        /// after the reverse on a little-endian machine. The result is BW.I when the name has no
        /// token or its value starts with n. Any exception gives null.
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
                    return BW.I;
                }
                // Fifteen is the length of "PublicKeyToken=", so the index moves to the first hex
                // digit.
                index += 15;
                if ((fullName[index] == 'n') || (fullName[index] == 'N'))
                {
                    return BW.I;
                }
                string token = fullName.Substring(index, 16);
                long value = long.Parse(token, System.Globalization.NumberStyles.HexNumber);
                byte[] bytes = BitConverter.GetBytes(value);
                Array.Reverse(bytes);
                return bytes;
            }
            catch
            {
            }
            return null;
        }

        internal static byte[] ReadLocked(Stream input)
        {
            object obj;
            // Enter followed by a finally block with Exit has the same effect as a lock statement.
            Monitor.Enter(obj = syncRoot);
            byte[] result;
            try
            {
                result = Decode(97L, input);
            }
            finally
            {
                Monitor.Exit(obj);
            }
            return result;
        }

        internal static byte[] Read(long key, Stream input)
        {
            try
            {
                return ReadLocked(input);
            }
            catch (System.Security.HostProtectionException)
            {
            }
            // Decodes again without taking the lock.
            return Decode(97L, input);
        }

        internal static byte[] Decode(long key, Stream input)
        {
            Stream source = input;
            MemoryStream result = AW.I;
            // The stored byte is inverted, so 0xF5 becomes 0xFF0A, which has both bit 2 (DES) and
            // bit 8 (deflate) set. The three bytes that follow are skipped.
            ushort flags = (ushort) input.ReadByte();
            flags = (ushort) ~flags;
            for (int i = 1; i < 4; i++)
            {
                input.ReadByte();
            }

            if ((flags & 2) != 0)
            {
                DESCryptoServiceProvider des = new DESCryptoServiceProvider();
                byte[] iv = KS.I(8);
                // Eight IV bytes are read first, then eight key bytes.
                input.Read(iv, 0, 8);
                des.IV = iv;
                byte[] desKey = KS.I(8);
                input.Read(desKey, 0, 8);
                bool keyEmpty = true;
                for (int i = 0; i < FU.I(desKey); i++)
                {
                    if (desKey[i] != 0)
                    {
                        keyEmpty = false;
                        break;
                    }
                }
                // A stored key of all zeros is replaced by the executing assembly's public key
                // token.
                if (keyEmpty)
                {
                    desKey = GetPublicKeyToken(Assembly.GetExecutingAssembly());
                }
                des.Key = desKey;
                decryptBuffer.Position = 0L;
                ICryptoTransform decryptor = des.CreateDecryptor();
                int inputBlockSize = decryptor.InputBlockSize;
                byte[] outputBlock = KS.I(decryptor.OutputBlockSize);
                byte[] inputBlock = KS.I(decryptor.InputBlockSize);
                // Full blocks are transformed while more than one block remains; the last block
                // goes to TransformFinalBlock. For example, with 8-byte blocks, a start at 20 and
                // a length of 44, the loop handles 20 and 28, and the final call gets 8 bytes.
                int position = (int) input.Position;
                while (position + inputBlockSize < input.Length)
                {
                    input.Read(inputBlock, 0, inputBlockSize);
                    int written = decryptor.TransformBlock(inputBlock, 0, inputBlockSize, outputBlock, 0);
                    decryptBuffer.Write(outputBlock, 0, written);
                    position += inputBlockSize;
                }
                input.Read(inputBlock, 0, (int) (input.Length - position));
                byte[] finalBlock = decryptor.TransformFinalBlock(inputBlock, 0, (int) (input.Length - position));
                decryptBuffer.Write(finalBlock, 0, (int) FU.I(finalBlock));
                source = decryptBuffer;
                source.Position = 0L;
                result = decryptBuffer;
            }
            
            if ((flags & 8) != 0)
            {
                try
                {
                    inflateBuffer.Position = 0L;
                    // Reads from the decrypted buffer when DES was applied, and otherwise from the
                    // input itself.
                    var inflater = new DeflateStream(source, CompressionMode.Decompress);
                    int chunkSize = 1000;
                    byte[] chunk = KS.I(chunkSize);
                    int read;
                    do
                    {
                        read = inflater.Read(chunk, 0, chunkSize);
                        if (read > 0)
                        {
                            inflateBuffer.Write(chunk, 0, read);
                        }
                    }
                    while (read >= chunkSize);
                    result = inflateBuffer;
                }
                catch (System.Exception)
                {
                }
            }
            if (result != null)
            {
                return result.ToArray();
            }
            // Returns everything after the 4-byte header unchanged.
            byte[] rest = KS.I((int) (input.Length - input.Position));
            input.Read(rest, 0, (int) FU.I(rest));
            return rest;
        }

    }

}
