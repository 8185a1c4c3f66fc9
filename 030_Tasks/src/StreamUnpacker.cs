/*
 * Turns a packed stream into a byte array. A header byte whose bitwise complement holds the flags
 * comes first, then three skipped bytes, then a body that may be DES-decrypted and then
 * Deflate-decompressed. Both stages write into shared static MemoryStream buffers reused on each
 * call, so the lock-taking entry point serializes callers around them. If no stage produces
 * output, the bytes after the header are returned as they are.
 */
namespace Tasks {
    using System;
    using System.Reflection;
    using System.IO;
    using System.IO.Compression;
    using System.Security.Cryptography;

    internal class StreamUnpacker {
        private static readonly int m_maximumDecryptedSize;
        private static readonly int m_maximumDecompressedSize;
        /// <summary>
        /// Shared output buffers for the two stages; each call rewrites them from position 0.
        /// </summary>
        private static readonly MemoryStream m_decrypted;
        private static readonly MemoryStream m_decompressed;
        private static readonly object TAMPER_PROOF_SYNCHRONIZE = new object();
        private static readonly byte mMagic;

        /// <summary>
        /// Both buffers start empty with capacity 0 and grow as they are written.
        /// </summary>
        static StreamUnpacker() {
            m_decrypted = (MemoryStream)null;
            m_decompressed = (MemoryStream)null;
            m_maximumDecryptedSize = int.MaxValue;
            m_maximumDecompressedSize = int.MinValue;
            m_decrypted = new MemoryStream(0);
            m_decompressed = new MemoryStream(0);
        }

        /// <summary>
        /// Returns FullName up to its first comma, or all of it if there is none; "Lib,
        /// Culture=neutral" gives "Lib".
        /// </summary>
        private static string BaseName(Assembly asm) {
            string s = asm.FullName;
            int pos = s.IndexOf(',');
            if (pos >= 0)
                s = s.Substring(0, pos);
            return s;
        }

        /// <summary>
        /// Takes the 16 hex digits after PublicKeyToken= (either case) and returns them as 8 bytes
        /// in written order: BitConverter gives little-endian bytes on a little-endian machine and
        /// Array.Reverse restores the text order. Returns null if there is no token, if the token
        /// is null, or on any parse error.
        /// </summary>
        private static byte[] GetAssemblyPublicKeyToken(Assembly asm) {
            try {
                string an = asm.FullName;
                int pos = an.IndexOf("PublicKeyToken=");
                if (pos < 0) {
                    pos = an.IndexOf("publickeytoken=");
                }
                if (pos < 0)
                    return null;
                // 15 is the length of "PublicKeyToken=", so pos now points at the first hex digit.
                pos += 15;
                if (an[pos] == 'n' || an[pos] == 'N')
                    return null;
                string spk = an.Substring(pos, 16);
                long l = long.Parse(spk, System.Globalization.NumberStyles.HexNumber);
                byte[] res = BitConverter.GetBytes(l);
                Array.Reverse(res);
                return res;
            } catch{
			}
            return null;
        }

        /// <summary>
        /// Holds the shared lock so concurrent callers cannot interleave writes into the static
        /// buffers.
        /// </summary>
        internal static byte[] TamperProofStreamUnpack(Stream input) {
            byte[] result;
            lock (TAMPER_PROOF_SYNCHRONIZE) {
                result = UnpackStream(97, input);
            }
            return result;
        }

        /// <summary>
        /// If taking the locked path throws HostProtectionException, it unpacks without the lock.
        /// </summary>
        internal static byte[] TamperProofStreamUnpack(long handle, Stream input) {
            try {
                return StreamUnpacker.TamperProofStreamUnpack(input);
            } catch (System.Security.HostProtectionException) {
                return StreamUnpacker.UnpackStream(97, input);
            }
        }

        /// <summary>
        /// The first byte is complemented into flags: 0x2 selects DES decryption and 0x8
        /// decompression. A stored 0xF5 gives low byte 0x0A, which turns on both.
        /// </summary>
        internal static byte[] UnpackStream(long handle, Stream input) {
            Stream src = input;
            MemoryStream dst = (MemoryStream)null;
            ushort flags = (ushort)input.ReadByte();
            flags = (ushort)(~flags);
            for (int i = 1; i < 4; ++i)
                input.ReadByte();

            if ((flags & 0x2) != 0) {
                // The next 16 bytes hold the IV, then the key, 8 bytes each.
                DESCryptoServiceProvider cryptic = new DESCryptoServiceProvider();
                byte[] iv = new byte[8];
                input.Read(iv, 0, 8);
                cryptic.IV = iv;

                byte[] key = new byte[8];
                input.Read(key, 0, 8);

                // A key of eight zero bytes is replaced by the executing assembly's public key
                // token.
                bool autoKey = true;
                foreach (byte b in key) {
                    if (b != (byte)0) {
                        autoKey = false;
                        break;
                    }
                }
                if (autoKey)
                    key = StreamUnpacker.GetAssemblyPublicKeyToken(Assembly.GetExecutingAssembly());

                cryptic.Key = key;

                if (m_decrypted == null) {
                    if (m_maximumDecryptedSize == int.MaxValue)
                        m_decrypted.Capacity = (int)input.Length;
                    else
                        m_decrypted.Capacity = m_maximumDecryptedSize;
                }
                m_decrypted.Position = (long)0;
                ICryptoTransform dec = cryptic.CreateDecryptor();
                int decInputBlockSize = dec.InputBlockSize;
                int decOutputBlockSize = dec.OutputBlockSize;
                byte[] decOut = new byte[dec.OutputBlockSize];
                byte[] decIn = new byte[dec.InputBlockSize];
                // Full blocks are decrypted while more than one block remains, so
                // TransformFinalBlock always gets the last block and handles its padding. With
                // 8-byte blocks, a length of 100 and a start of 20, nine blocks run (pos 20 to 84)
                // and the final 8 bytes go to TransformFinalBlock.
                int pos = (int)input.Position;
                for (; pos + decInputBlockSize < input.Length; pos += decInputBlockSize) {
                    int n = input.Read(decIn, 0, decInputBlockSize);
                    int bytesOut = dec.TransformBlock(decIn, 0, decInputBlockSize, decOut, 0);
                    m_decrypted.Write(decOut, 0, bytesOut);
                }
                int n1 = input.Read(decIn, (int)0, (int)(input.Length - pos));
                byte[] finalBlock = dec.TransformFinalBlock(decIn, 0, (int)(input.Length - pos));
                m_decrypted.Write(finalBlock, 0, finalBlock.Length);

                // Later steps read from the decrypted buffer, and it is returned unless inflating
                // replaces it.
                src = m_decrypted;
                src.Position = 0;
                dst = m_decrypted;
            }

            // Reads in chunks of 1000 (0x3e8) bytes and stops after the first read that returns
            // fewer than 1000.
            if ((flags & 0x8) != 0) {
                try {
                    if (m_decompressed == null) {
                        if (m_maximumDecompressedSize == int.MinValue)
                            m_decompressed.Capacity = (int)src.Length * 2;
                        else
                            m_decompressed.Capacity = m_maximumDecompressedSize;
                    }
                    m_decompressed.Position = 0;
                    DeflateStream inflate = new DeflateStream(src, CompressionMode.Decompress);
                    int chunk = 0x3e8;
                    byte[] buffer = new byte[chunk];
                    int count;
                    do {
                        count = inflate.Read(buffer, 0, chunk);
                        if (count > 0) {
                            m_decompressed.Write(buffer, 0, count);
                        }
                    }
                    while (count >= chunk);
                    // Reached only if inflating succeeds; otherwise the catch drops the error and
                    // dst stays as decryption left it, or null.
                    dst = m_decompressed;
                } catch (Exception) {
                }
            }

            // ToArray returns a copy, so the caller's array is not tied to the reused buffer.
            if (dst != null)
                return dst.ToArray();
            else {
                byte[] rest = new byte[input.Length - input.Position];
                input.Read(rest, 0, rest.Length);
                return rest;
            }
        }
    }
}
