/*
 * Turns an embedded resource stream into bytes, steered by an inverted flags byte at its start. It
 * can apply DES decryption into sDecryptBuffer, Deflate inflation into sInflateBuffer, both, or
 * neither. The two buffers are static and reused across calls, so Decode holds sLock around
 * DecodeCore. The overload with a number retries DecodeCore unlocked if the locked path throws
 * HostProtectionException.
 */
using System;
using System.IO;
using System.Text;
using System.Reflection;
using System.Security.Cryptography;
using System.Timers;
using System.Resources;
using System.Globalization;
using ZALRELIN.Device;
using ZALRELIN.Device.Interop;


namespace ConnectionHub
{
    class ResourceDecoder
    {
        private static readonly object sLock;

        private static readonly MemoryStream sDecryptBuffer;
        private static readonly MemoryStream sInflateBuffer;

        static ResourceDecoder()
        {
            sDecryptBuffer = new MemoryStream(0);
            sInflateBuffer = new MemoryStream(0);

            sLock = new object();
        }

        /// <summary>
        /// Returns the 16 hex digits after PublicKeyToken= in the assembly's full name as 8 bytes.
        /// No token, or one starting with n, gives DefaultBytes.Value, and any exception gives
        /// null.
        /// </summary>
        private static byte[] GetPublicKeyToken(Assembly assembly)
        {
            string fullName;
            int index;
            long token;

            try
            {
                fullName = assembly.FullName;
                index = fullName.IndexOf("PublicKeyToken=");

                if (index < 0)
                {
                    index = fullName.IndexOf("publickeytoken=");

                }

                if (index < 0)
                {
                    return DefaultBytes.Value;

                }

                // 15 is the length of "PublicKeyToken=", so index now points at the first hex
                // digit.
                index += 15;

                if (fullName[index] == 'n' || fullName[index] == 'N')
                {
                    return DefaultBytes.Value;

                }


                string tokenText = fullName.Substring(index, 16);
                token = long.Parse(tokenText, System.Globalization.NumberStyles.HexNumber);

                byte[] tokenBytes = BitConverter.GetBytes(token);
                // On a little-endian machine the reverse restores text order: digits
                // 0011223344556677 give bytes 00, 11, and so on up to 77.
                Array.Reverse(tokenBytes);
                return tokenBytes;
            }
            catch
            {
            }

            return null;
        }

        internal static byte[] Decode(Stream stream)
        {
            byte[] result;

            // The lock guards the static buffers DecodeCore writes into.
            lock (sLock)
            {

                result = DecodeCore(97, stream);

            }

            return result;
        }

        internal static byte[] Decode(long reserved, Stream stream)
        {

            try
            {

                return Decode(stream);
            }
            catch (System.Security.HostProtectionException)
            {
                return DecodeCore(97, stream);
            }

        }





        internal static byte[] DecodeCore(long reserved, Stream stream)
        {

            Stream source = stream;
            MemoryStream result = DefaultStream.Value;


            // An empty stream reads -1, which casts to 0xFFFF and inverts to 0, so no step runs; a
            // stored 0xF5 inverts to low byte 0x0A, setting both 2 and 8.
            ushort flags = (ushort)stream.ReadByte();

            flags = (ushort)~flags;



            int headerIndex;

            // Three further header bytes are read and discarded.
            for (headerIndex = 1; headerIndex < 4; headerIndex++)
            {


                stream.ReadByte();
            }

            if ((flags & 2) != 0)
            {// DES:

                DESCryptoServiceProvider des = new DESCryptoServiceProvider();


                byte[] iv = ByteArrayFactory.Create(8);


                // An 8-byte IV and then an 8-byte key follow the header.
                stream.Read(iv, 0, 8);
                des.IV = iv;


                byte[] key = ByteArrayFactory.Create(8);
                stream.Read(key, 0, 8);

                bool keyIsEmpty = true;


                for (int keyIndex = 0; keyIndex < key.Length; keyIndex++)
                {

                    byte value = key[keyIndex];
                    if (value != 0)
                    {
                        keyIsEmpty = false;
                        break;
                    }
                }

                // When every key byte read is zero, the key comes from the assembly's public key
                // token instead.
                if (keyIsEmpty == true)
                {
                    key = GetPublicKeyToken(Assembly.GetExecutingAssembly());

                }

                des.Key = key;

                sDecryptBuffer.Position = 0;



                ICryptoTransform decryptor = des.CreateDecryptor();

                int inputBlockSize = decryptor.InputBlockSize;


                byte[] outputBlock = ByteArrayFactory.Create(decryptor.OutputBlockSize);
                byte[] inputBlock = ByteArrayFactory.Create(decryptor.InputBlockSize);

                int position;
                int written;

                position = (int)stream.Position;




                // Whole blocks go through TransformBlock while more than one block remains, and
                // the rest goes to TransformFinalBlock, which strips the padding. With 24 bytes
                // left and 8-byte blocks, two blocks stream and the third is final.
                for (; position + inputBlockSize < stream.Length; position += inputBlockSize)
                {
                    stream.Read(inputBlock, 0, inputBlockSize);



                    written = decryptor.TransformBlock(inputBlock, 0, inputBlockSize, outputBlock, 0);
                    sDecryptBuffer.Write(outputBlock, 0, written);


                }
                stream.Read(inputBlock, 0, (int)(stream.Length - position));
                byte[] finalBlock = decryptor.TransformFinalBlock(inputBlock, 0, (int)(stream.Length - position));
                sDecryptBuffer.Write(finalBlock, 0, (int)finalBlock.Length);
                source = sDecryptBuffer;
                source.Position = 0;






                result = sDecryptBuffer;

            }



            if ((flags & 8) != 0)
            {// Deflate:

                // An exception while inflating is dropped, leaving result as the DES buffer or
                // DefaultStream.Value.
                try
                {
                    sInflateBuffer.Position = 0;

                    // Inflates from source: the decrypted buffer if DES ran, the raw stream
                    // otherwise.
                    System.IO.Compression.DeflateStream inflater = new System.IO.Compression.DeflateStream(source, System.IO.Compression.CompressionMode.Decompress);

                    int chunkSize = 1000;
                    byte[] chunk = ByteArrayFactory.Create(chunkSize);
                    int read;

                    do
                    {

                        read = inflater.Read(chunk, 0, chunkSize);

                        if (read > 0)
                        {
                            sInflateBuffer.Write(chunk, 0, read);
                        }
                    } while (read >= chunkSize);


                    result = sInflateBuffer;
                }
                catch (System.Exception)
                {
                }
            }




            // When no step produced a buffer and DefaultStream.Value is null, the bytes after the
            // header come back unchanged.
            if (result != null)
            {


                return result.ToArray();
            }
            else
            {


                byte[] raw = ByteArrayFactory.Create((int)(stream.Length - stream.Position));

                stream.Read(raw, 0, (int)raw.Length);

                return raw;
            }
        }

    }
}
