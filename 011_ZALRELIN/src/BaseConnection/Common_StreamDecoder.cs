/*
 * Undoes an optional DES encryption and an optional Deflate compression on a stream and returns
 * the resulting bytes. When neither flag is set it returns the rest of the stream unchanged. The
 * first byte, bitwise inverted, holds the flags, and three more header bytes are skipped; the DES
 * IV and key follow when encryption is flagged. Decoded data passes through two static
 * MemoryStream buffers that are reused on every call, so TransformStreamToByteArray runs each
 * decode under _sDecryptLock and copies each result out with ToArray.
 */
using System;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Security;
using System.Security.Cryptography;
using System.Threading;

namespace BaseConnection
{
    // 解密解压缩传入的流, 得到解密解压缩后的数据, 未加密且未压缩时返回原始数据
    internal class Common_StreamDecoder
    {
        /// <summary>
        /// Guards the two shared buffers below for the length of a decode.
        /// </summary>
        private static readonly object _sDecryptLock;
        private static readonly int _sMaxDecryptedSize;
        private static readonly int _sMaxDeflatedSize;
        /// <summary>
        /// Reused output buffer for decrypted bytes; it is cleared at the start of each decryption,
        /// so its contents hold only until the next call.
        /// </summary>
        private static readonly MemoryStream _sMemoryDecrypted;
        /// <summary>
        /// Reused output buffer for inflated bytes, cleared the same way at the start of each
        /// inflate.
        /// </summary>
        private static readonly MemoryStream _sMemoryDeflated;

        // Methods
        static Common_StreamDecoder()
        {
            _sMaxDecryptedSize = 0x7fffffff;
            _sMaxDeflatedSize = -2147483648;
            _sMemoryDecrypted = new MemoryStream(0);
            _sMemoryDeflated = new MemoryStream(0);
            _sDecryptLock = new object();
        }
        public Common_StreamDecoder()
        {
        }

        // 解析出程序集的名称
        private static string GetAssemblyName(Assembly assembly)
        {
            // FullName has the form 'Name, Version=..., Culture=..., PublicKeyToken=...', so the
            // text before the first comma is the simple name; without a comma the whole string is
            // returned.
            string assemblyName = assembly.FullName;
            int iIndex = assemblyName.IndexOf(',');
            if (iIndex >= 0)
            {
                assemblyName = assemblyName.Substring(0, iIndex);
            }
            return assemblyName;
        }
        // 解析出程序集的PublicKeyToken
        private static byte[] GetPublicKey(Assembly assembly)
        {
            try
            {
                string assemblyName = assembly.FullName;
                // Tries the capitalized key first, then the lower-case spelling; IndexOf is
                // case-sensitive here, so any other casing returns null.
                int iNameIndex = assemblyName.IndexOf("PublicKeyToken=");
                if (iNameIndex < 0)
                {
                    iNameIndex = assemblyName.IndexOf("publickeytoken=");
                }
                if (iNameIndex < 0)
                {
                    return null;
                }
                // Moves past the 15 characters of 'PublicKeyToken=' to the token's first
                // character.
                iNameIndex += 15;
                // An assembly without a strong name shows 'PublicKeyToken=null', which yields
                // null.
                if (assemblyName[iNameIndex] == 'n' || assemblyName[iNameIndex] == 'N')
                {
                    return null;
                }
                // A token is 16 hex digits, which is 8 bytes, the same length as a DES key; a
                // short string or a parse failure lands in the catch and returns null.
                string PublicKey = assemblyName.Substring(iNameIndex, 16);
                long a = long.Parse(PublicKey, NumberStyles.HexNumber);
                byte[] aBytes = BitConverter.GetBytes(a);
                // BitConverter puts the long's low byte first on little-endian machines, and
                // reversing restores the textual order, so '0123456789abcdef' becomes 01 23 45 67
                // 89 AB CD EF.
                Array.Reverse(aBytes);
                return aBytes;
            }
            catch
            {
            }
            return null;
        }

        internal static byte[] TransformStreamToByteArray(Stream inStream)
        {
            byte[] result;
            // Holding the lock for the whole decode stops another thread from clearing the shared
            // buffers while they are in use.
            Monitor.Enter(_sDecryptLock);
            try
            {
                result = DecodeStream(97L, inStream);
            }
            finally
            {
                Monitor.Exit(_sDecryptLock);
            }
            return result;
        }
        /// <summary>
        /// Delegates to the locked overload; if that throws HostProtectionException, it decodes
        /// again directly without taking the lock.
        /// </summary>
        internal static byte[] TransformStreamToByteArray(long originalLength, Stream inStream)
        {
            try
            {
                return TransformStreamToByteArray(inStream);
            }
            catch (HostProtectionException)
            {
                // Try the fallback.
                return DecodeStream(97L, inStream);
            }
        }
        internal static byte[] DecodeStream(long originalLength, Stream inStream)
        {
            Stream aStream = inStream;
            MemoryStream decryptedStream = null;
            // ReadByte returns -1 at end of stream, which casts to 0xFFFF and inverts to 0, so an
            // empty stream has no flags. Example: a first byte of 0xF5 inverts to low byte 0x0A,
            // which sets both 0x02 (DES) and 0x08 (Deflate).
            ushort aAttrs = (ushort)inStream.ReadByte();
            aAttrs = (ushort)~aAttrs;
            // Skips header bytes 1 to 3, so any payload starts at offset 4.
            for (int i = 1; i < 4; i++)
            {
                int skipped = inStream.ReadByte();
            }
            // The layout after the header is an 8-byte IV, an 8-byte key, and then ciphertext to
            // the end of the stream.
            if ((aAttrs & 0x02) != 0)
            {
                DESCryptoServiceProvider aDESProvider = new DESCryptoServiceProvider();

                byte[] msgIV = new byte[8];
                int rateIV = inStream.Read(msgIV, 0, 8);
                aDESProvider.IV = msgIV;

                byte[] msgKey = new byte[8];
                int rateKey = inStream.Read(msgKey, 0, 8);
                bool bKey = true;
                for (int i = 0; i < msgKey.Length; i++)
                {
                    if (0 != msgKey[i])
                    {
                        // the valid key is detected
                        bKey = false;
                        break;
                    }
                }
                // When the key field is all zero, the executing assembly's public key token is
                // used as the key.
                if (bKey)
                {
                    msgKey = GetPublicKey(Assembly.GetExecutingAssembly());
                }
                aDESProvider.Key = msgKey;
                if (_sMemoryDecrypted == null)
                {
                    if (_sMaxDecryptedSize == int.MaxValue)
                    {
                        _sMemoryDecrypted.Capacity = (int)inStream.Length;
                    }
                    else
                    {
                        _sMemoryDecrypted.Capacity = _sMaxDecryptedSize;
                    }
                }
                // Position and SetLength(0) empty the shared buffer without reallocating it.
                _sMemoryDecrypted.Position = 0;
                _sMemoryDecrypted.SetLength(0);

                ICryptoTransform aTransform = aDESProvider.CreateDecryptor();
                int inBlockSize = aTransform.InputBlockSize;
                int outBlockSize = aTransform.OutputBlockSize;

                byte[] outBuffer = new byte[aTransform.OutputBlockSize];
                byte[] inBuffer = new byte[aTransform.InputBlockSize];

                long iStart = inStream.Position;
                // Transforms whole blocks while more than one block remains, leaving the last 1 to
                // inBlockSize bytes for TransformFinalBlock, which removes the padding. Example
                // with 8-byte blocks and 24 ciphertext bytes from position p: the blocks at p and
                // p+8 go through the loop, then p+16+8 < p+24 fails, so the last 8 bytes are the
                // final block.
                while (iStart + inBlockSize < inStream.Length)
                {
                    int rateInBlock = inStream.Read(inBuffer, 0, inBlockSize);
                    int rateOutBlock = aTransform.TransformBlock(inBuffer, 0, inBlockSize, outBuffer, 0);
                    // Writes only the count that TransformBlock returns, not a full output block.
                    _sMemoryDecrypted.Write(outBuffer, 0, rateOutBlock);
                    iStart += inBlockSize;
                }
                int rateInBlock1 = inStream.Read(inBuffer, 0, (int)(inStream.Length - iStart));
                byte[] finalBuffer = aTransform.TransformFinalBlock(inBuffer, 0, (int)(inStream.Length - iStart));
                _sMemoryDecrypted.Write(finalBuffer, 0, finalBuffer.Length);

                // Points the inflate step at the decrypted bytes, so compression is undone after
                // decryption.
                aStream = _sMemoryDecrypted;
                aStream.Position = 0;
                decryptedStream = _sMemoryDecrypted;
            }
            // When the data is compressed but not encrypted, aStream is still the input stream,
            // positioned just after the header.
            if ((aAttrs & 0x08) != 0)
            {
                // Any exception while inflating is swallowed and decryptedStream keeps its earlier
                // value, so an encrypted input then returns its decrypted, still-compressed bytes.
                try
                {
                    if (_sMemoryDeflated == null)
                    {
                        if (_sMaxDeflatedSize == int.MinValue)
                        {
                            _sMemoryDeflated.Capacity = (int)aStream.Length * 2;
                        }
                        else
                        {
                            _sMemoryDeflated.Capacity = _sMaxDeflatedSize;
                        }
                    }

                    _sMemoryDeflated.Position = 0;
                    _sMemoryDeflated.SetLength(0);
                    DeflateStream aDeflate = new DeflateStream(aStream, CompressionMode.Decompress);
                    int buffSize = 1000;
                    byte[] inflate = new byte[buffSize];
                    int rate;
                    // Copies inflated output in reads of 1000 bytes until a read returns fewer
                    // than 1000.
                    do
                    {
                        rate = aDeflate.Read(inflate, 0, buffSize);
                        if (rate > 0)
                        {
                            _sMemoryDeflated.Write(inflate, 0, rate);
                        }
                    } while (rate >= buffSize);

                    decryptedStream = _sMemoryDeflated;
                }
                catch (Exception)
                {
                }
            }

            // ToArray copies the shared buffer, so the returned array stays valid after the next
            // call reuses that buffer.
            if (decryptedStream != null)
            {
                return decryptedStream.ToArray();
            }
            else
            {
                // Unflagged input returns everything after the 4-byte header; for example, a
                // 10-byte stream gives 6 bytes.
                byte[] msgBuffer = new byte[inStream.Length - inStream.Position];
                int rateMsgBuffer = inStream.Read(msgBuffer, 0, msgBuffer.Length);
                // 未加密且未解压缩，流中读取原始数据
                return msgBuffer;
            }
        }
    }
}
