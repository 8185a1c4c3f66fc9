/*
 * Unpacks a byte stream whose first byte, stored inverted, carries flags: bit value 2 selects DES
 * decryption of the payload and bit value 8 selects Deflate decompression, applied in that order
 * with the decrypted bytes feeding the inflater. Both stages write into two static MemoryStreams
 * that every call rewinds and reuses, so the public I(Stream) entry holds a shared monitor for the
 * whole of Z. The DES key is read from the stream, and when all eight key bytes are zero it is
 * replaced by the executing assembly's public key token, parsed out of its full name. If no stage
 * has set an output stream, the unread tail of the input is returned as is.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Security.Cryptography;

namespace A {
    class MYJ {
        /// <summary>
        /// Monitor object taken by I(Stream) so that only one call at a time writes into the shared
        /// decrypt and inflate buffers.
        /// </summary>
        private static readonly object syncRoot;
        private static readonly int decryptCapacity;
        private static readonly int inflateCapacity;
        /// <summary>
        /// Shared across calls and rewound rather than recreated on each call, which is why callers
        /// go through the syncRoot lock.
        /// </summary>
        private static readonly MemoryStream decryptBuffer;
        private static readonly MemoryStream inflateBuffer;
        private static readonly byte reserved;

        static MYJ() {
            decryptBuffer = MZJ.I;
            inflateBuffer = MZJ.I;
            decryptCapacity = 2147483647;
            inflateCapacity = -2147483648;
            decryptBuffer = new MemoryStream(0);
            inflateBuffer = new MemoryStream(0);
            syncRoot = new object();
        }

        /// <summary>
        /// Returns the simple name, the text before the first comma of the full name; "Lib,
        /// Culture=neutral" gives "Lib", and a name with no comma is returned whole.
        /// </summary>
        private static string GetAssemblyName(Assembly assembly) {
            string name = assembly.FullName;
            int comma = name.IndexOf(',');
            if (comma >= 0) {
                name = name.Substring(0, comma);
            }
            return name;
        }

        /// <summary>
        /// Turns the 16 hex digits after the token marker in the assembly's full name into 8 bytes.
        /// The marker is searched in two capitalizations, and any exception while parsing ends in a
        /// null result.
        /// </summary>
        private static byte[] GetPublicKeyToken(Assembly assembly) {
            try {
                string fullName = assembly.FullName;
                int index = fullName.IndexOf("PublicKeyToken=");
                if (index < 0) {
                    index = fullName.IndexOf("publickeytoken=");
                }
                if (index < 0) {
                    return PZJ.I;
                }
                // 15 is the length of "PublicKeyToken=", so index now points at the first
                // character of the token value.
                index = index + 15;
                // A token written as the word null starts with n or N; that case returns PZJ.I
                // instead of trying to parse hex.
                if ((index > 0) && (fullName[index] == 'n' || fullName[index] == 'N')) {
                    return PZJ.I;
                }
                string text = fullName.Substring(index, 16);
                long token = long.Parse(text, System.Globalization.NumberStyles.HexNumber);
                // On a little-endian machine BitConverter writes the least significant byte first,
                // and reversing restores written order: digits "0123456789abcdef" give bytes 01 23
                // 45 67 89 ab cd ef.
                byte[] tokenBytes = BitConverter.GetBytes(token);
                Array.Reverse((Array)tokenBytes);
                return tokenBytes;
            }
            catch { }
            // Reached only after an exception was swallowed, for example when fewer than 16
            // characters follow the marker or they are not hex.
            return null;
        }

        /// <summary>
        /// Runs Z while holding the syncRoot monitor; the finally block releases the lock even when
        /// Z throws, so a failed call cannot block later ones.
        /// </summary>
        internal static byte[] I(Stream stream) {
            byte[] result;
            object lockObject;
            System.Threading.Monitor.Enter(lockObject = syncRoot);
            try {
                result = Z(97L, stream);
            }
            finally {
                System.Threading.Monitor.Exit(lockObject);
            }
            return result;
        }

        /// <summary>
        /// When the locked path throws HostProtectionException, Z is called again directly, without
        /// taking the monitor.
        /// </summary>
        internal static byte[] I(long seed, Stream stream) {
            try {
                return I(stream);
            }
            catch (System.Security.HostProtectionException) {
                return Z(97L, stream);
            }
        }

        /// <summary>
        /// Reads a 4-byte header, then optionally an 8-byte IV and 8-byte key, then the payload.
        /// Each stage that runs replaces output with the stream holding its result, and that
        /// stream's full contents are returned.
        /// </summary>
        internal static byte[] Z(long seed, Stream input) {
            Stream source = input;
            MemoryStream output = MZJ.I;
            // The first byte is inverted before testing: a raw 0xF5 becomes 0xFF0A, so bits 2 and
            // 8 are both set and the data is decrypted, then inflated. At end of stream ReadByte
            // gives -1, which becomes 0xFFFF and inverts to 0, so no stage runs.
            ushort flags = (ushort)input.ReadByte();
            flags = (ushort)~flags;
            // Discards the other three header bytes, so the payload, or the IV when encrypted,
            // starts at offset 4.
            for (int i = 1; i < 4; i++) {
                int skipped = input.ReadByte();
            }
            if ((flags & 2) != 0) {
                DESCryptoServiceProvider des = new DESCryptoServiceProvider();
                // DES works on 64-bit blocks with a 64-bit key, so exactly 8 IV bytes and 8 key
                // bytes follow the header.
                byte[] iv = NZJ.I(8);
                int ivRead = input.Read(iv, 0, 8);
                des.IV = iv;
                byte[] key = NZJ.I(8);
                int keyRead = input.Read(key, 0, 8);
                bool keyIsEmpty = true;
                byte[] keyBytes = key;
                for (int index = 0; index < OZJ.I(keyBytes); index++) {
                    byte current = keyBytes[index];
                    if (current != 0) {
                        keyIsEmpty = false;
                        break;
                    }
                }
                if (keyIsEmpty) {
                    key = GetPublicKeyToken(Assembly.GetExecutingAssembly());
                }
                des.Key = key;
                if (decryptBuffer == null) {
                    if (decryptCapacity == int.MaxValue) {
                        decryptBuffer.Capacity = (int)input.Length;
                    }
                    else {
                        decryptBuffer.Capacity = decryptCapacity;
                    }
                }
                // Rewinds the shared buffer so that this call's plaintext is written from position
                // 0.
                decryptBuffer.Position = 0L;
                ICryptoTransform transform = des.CreateDecryptor();
                int inputBlockSize = transform.InputBlockSize;
                int outputBlockSize = transform.OutputBlockSize;
                byte[] outputBlock = NZJ.I(transform.OutputBlockSize);
                byte[] inputBlock = NZJ.I(transform.InputBlockSize);
                // Full blocks go through TransformBlock only while more input lies beyond the
                // current block, so the last block always reaches TransformFinalBlock, which
                // removes padding. For a 44-byte stream positioned at 20: the blocks at 20 and 28
                // pass the test (28 < 44, 36 < 44), the test fails at 36 (44 < 44), and the final
                // call gets 8 bytes.
                int position = (int)input.Position;
                while (position + (int)inputBlockSize < input.Length) {
                    input.Read(inputBlock, 0, inputBlockSize);
                    int written = transform.TransformBlock(inputBlock, 0, inputBlockSize, outputBlock, 0);
                    decryptBuffer.Write(outputBlock, 0, written);
                    position += inputBlockSize;
                }
                input.Read(inputBlock, 0, (int)(input.Length - (long)(position)));
                byte[] finalBlock = transform.TransformFinalBlock(inputBlock, 0, (int)(input.Length - (long)(position)));
                decryptBuffer.Write(finalBlock, 0, (int)OZJ.I(finalBlock));
                // The decrypted bytes become both the inflater's source and the result if bit 8 is
                // not set.
                source = decryptBuffer;
                source.Position = 0L;
                output = decryptBuffer;
            }
            if ((flags & 8) != 0) {
                try {
                    if (inflateBuffer == null) {
                        if (inflateCapacity == int.MinValue) {
                            inflateBuffer.Capacity = (int)source.Length * 2;
                        }
                        else {
                            inflateBuffer.Capacity = inflateCapacity;
                        }
                    }
                    // Rewinds the shared inflate buffer so that this call's decompressed bytes
                    // start at position 0.
                    inflateBuffer.Position = 0L;
                    // Inflates whichever stream is current: the decrypted buffer, or the raw input
                    // positioned just after the header.
                    System.IO.Compression.DeflateStream deflate = new DeflateStream(source, CompressionMode.Decompress);
                    int chunkSize = 1000;
                    byte[] chunk = NZJ.I(chunkSize);
                    int read;
                    // Reads in 1000-byte chunks and stops at the first read that returns fewer
                    // than 1000 bytes, including a read of 0 at end of data.
                    do {
                        read = deflate.Read(chunk, 0, chunkSize);
                        if (read > 0) {
                            inflateBuffer.Write(chunk, 0, read);
                        }
                    }
                    while (read >= chunkSize);
                    // output switches to the inflated bytes only when decompression finishes
                    // without an exception; any exception is swallowed and leaves the previous
                    // output in place.
                    output = inflateBuffer;
                }
                catch (Exception) {
                }
            }
            if (output != null) {
                return output.ToArray();
            }
            // Copies whatever input remains after the bytes already consumed; the checked
            // conversion throws OverflowException if more than int.MaxValue bytes remain.
            byte[] remaining = NZJ.I(checked((int)(unchecked(input.Length - input.Position))));
            input.Read(remaining, 0, (int)OZJ.I(remaining));
            return remaining;
        }
    }
}
