/*
 * Loads a string table from an embedded resource and offers RSA key and X.509 certificate helpers
 * built on BouncyCastle and the .NET crypto providers. On first use, XDF's static constructor
 * passes the resource stream to WDF. WDF reads a header whose inverted first byte turns DES
 * decryption and Deflate decompression on or off, then returns the decoded bytes. XDF.I(int) reads
 * length-prefixed strings from those bytes by offset, and CertificateUtils uses these strings for
 * signature names, line endings and PEM header lines. CertificateUtils strips PEM armour, parses
 * DER private keys by hand into an RSACryptoServiceProvider, generates key pairs, signs v3
 * certificates and writes keys and certificates back out as PEM text.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.OpenSsl;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;

namespace A
{
    internal class XDF
    {
        internal static readonly byte[] Data;

        static XDF()
        {
            if (Data == null)
            {
                // The resource name is stored base64-encoded and decoded as UTF-8 before the
                // manifest lookup.
                string base64 = "SU9TQ29ubmVjdGlvbiQ=";

                byte[] data = Convert.FromBase64String(base64);

                base64 = System.Text.Encoding.UTF8.GetString(data, 0, data.Length);

                System.IO.Stream stream = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(base64);

                // If WDF.I throws here, the static constructor fails and every later use of XDF
                // throws TypeInitializationException.
                Data = WDF.I(97L, stream);
            }
        }

        /// <summary>
        /// Reads a length prefix at startIndex and returns the UTF-16LE text that follows. The
        /// string is interned, so repeated lookups of one offset share one instance.
        /// </summary>
        internal static string I(int startIndex)
        {
            int length = 0;

            // There are three prefix forms. A clear top bit means one byte holds a length of
            // 0–127. Top bits 10 mean two bytes carrying 14 bits. Top bits 11 mean four bytes
            // carrying 30 bits. For example, bytes 0x81 0x04 give (0x01<<8)|0x04 = 260.
            if ((Data[startIndex] & 0x80) == 0)
            {
                length = Data[startIndex];

                startIndex++;
            }
            else if ((Data[startIndex] & 0x40) == 0)
            {
                length = (Data[startIndex] & 0x7F) << 8;

                length |= Data[startIndex + 1];
                startIndex += 2;
            }
            else
            {
                length = (Data[startIndex] & 0x3F) << 24;

                length |= Data[startIndex + 1] << 16;

                length |= Data[startIndex + 2] << 8;

                length |= Data[startIndex + 3];

                startIndex += 4;
            }
            if (length < 1)
            {
                return string.Empty;
            }
            // The length counts bytes, not characters, so a prefix of 10 yields five UTF-16
            // characters.
            string s = System.Text.Encoding.Unicode.GetString(Data, startIndex, length);

            return string.Intern(s);
        }
    }

    internal static partial class CertificateUtils
    {
        /// <summary>
        /// Reduces a PEM or raw key blob to binary via uo, then lets SXE produce the RSAParameters.
        /// </summary>
        public static RSAParameters I(byte[] rsaKey)
        {
            SXE rsaParser = new SXE(CertificateUtils.uo(rsaKey));
             return rsaParser.I();
        }

        /// <summary>
        /// Delegates to AB, which tries BB first and falls back to the hand-written parser CB.
        /// </summary>
        public static RSACryptoServiceProvider un(byte[] rsaKey)
        {
            return CertificateUtils.AB(rsaKey);
        }

        /// <summary>
        /// Treats the input as PEM only if its first line starts with the table string at 4175. In
        /// that case it joins every line that does not start with that string and base64-decodes
        /// the result. Otherwise it returns the same array unchanged.
        /// </summary>
        public static byte[] uo(byte[] pemKey)
        {
            bool isPemFormat = false;

            StringBuilder sb = new StringBuilder();

            using (StreamReader sr = new StreamReader(new MemoryStream(pemKey), Encoding.UTF8, false))
            {
                string strLine;
                int num = 0;
                while ((strLine = sr.ReadLine()) != null)
                {
                    // A blank first line counts as a non-marker line, so input that starts with a
                    // blank line is returned as binary.
                    bool flag = !string.IsNullOrEmpty(strLine) && strLine.StartsWith(XDF.I(4175));
                    if (num == 0)
                    {
                        isPemFormat = flag;
                        if (!isPemFormat)
                        {
                            break;
                        }
                    }
                    if (!flag)
                    {
                        sb.Append(strLine);
                    }
                    num += 1;
                }
            }
            if (isPemFormat)
            {
                // Lines starting with the marker, such as a closing line, are left out. Any
                // remaining text that is not valid base64 makes FromBase64String throw
                // FormatException.
                return System.Convert.FromBase64String(sb.ToString());
            }
            return pemKey;
        }

        /// <summary>
        /// Generates a 2048-bit RSA pair with public exponent 65537 and prime-test certainty 12,
        /// drawing from a fresh SecureRandom.
        /// </summary>
        public static AsymmetricCipherKeyPair I()
        {
            RsaKeyGenerationParameters parameters = new RsaKeyGenerationParameters(BigInteger.ValueOf(65537L), new SecureRandom(), 2048, 12);

            RsaKeyPairGenerator generator = new RsaKeyPairGenerator();

            generator.Init(parameters);

            return generator.GenerateKeyPair();
        }

        /// <summary>
        /// Only the modulus and exponent of rsaParam are used; they are converted to a BouncyCastle
        /// public key and passed to the certificate builder.
        /// </summary>
        public static byte[] I(RSAParameters rsaParam, AsymmetricCipherKeyPair privateKey, bool ca, bool applyKeyUsageExtension, bool applySubjectKeyIdExtension)
        {
            RsaKeyParameters bcKey = DotNetUtilities.GetRsaPublicKey(rsaParam);
            return CertificateUtils.I(bcKey, privateKey, ca, applyKeyUsageExtension, applySubjectKeyIdExtension);
        }

        /// <summary>
        /// Certifies the public half of publicKey; the signer is always privateKey.Private.
        /// </summary>
        public static byte[] I(AsymmetricCipherKeyPair publicKey, AsymmetricCipherKeyPair privateKey, bool ca, bool applyKeyUsageExtension, bool applySubjectKeyIdExtension)
        {
            AsymmetricKeyParameter asymmetricKeyParameter = publicKey.Public;
            return CertificateUtils.I(asymmetricKeyParameter, privateKey, ca, applyKeyUsageExtension, applySubjectKeyIdExtension);
        }

        /// <summary>
        /// Builds an X.509 v3 certificate for publicKey, signs it with privateKey.Private and
        /// returns its DER encoding. The serial number is always 0.
        /// </summary>
        public static byte[] I(AsymmetricKeyParameter publicKey, AsymmetricCipherKeyPair privateKey, bool ca, bool applyKeyUsageExtension, bool applySubjectKeyIdExtension)
        {
            X509V3CertificateGenerator v3CertificateGenerator = new X509V3CertificateGenerator();

            v3CertificateGenerator.SetSerialNumber(BigInteger.ValueOf(0L));

            // Not-before is set one minute earlier than UTC now, so a verifier whose clock runs
            // slightly behind still accepts the certificate. Not-after is ten calendar years after
            // that, minus three days, at the same time of day.
            DateTime now_DT = DateTime.UtcNow.AddMinutes(-1.0);

            v3CertificateGenerator.SetNotBefore(now_DT);

            v3CertificateGenerator.SetNotAfter(now_DT.AddYears(10).AddDays(-3.0));

            v3CertificateGenerator.SetPublicKey(publicKey);

            v3CertificateGenerator.SetSignatureAlgorithm(XDF.I(4186));

            // BasicConstraints is always added and marked critical; ca decides whether the
            // certificate may act as an authority.
            v3CertificateGenerator.AddExtension(X509Extensions.BasicConstraints, true, new BasicConstraints(ca));

            if (applySubjectKeyIdExtension)
            {
                SubjectPublicKeyInfo subjectPublicKeyInfo = SubjectPublicKeyInfoFactory.CreateSubjectPublicKeyInfo(publicKey);

                // When requested, the subject key identifier is the SHA-1 identifier BouncyCastle
                // derives from the encoded public key info, added as non-critical.
                v3CertificateGenerator.AddExtension(X509Extensions.SubjectKeyIdentifier, false, SubjectKeyIdentifier.CreateSha1KeyIdentifier(subjectPublicKeyInfo));
            }

            if (applyKeyUsageExtension)
            {
                // When requested, a critical KeyUsage extension is added with the fixed flags
                // value 160.
                v3CertificateGenerator.AddExtension(X509Extensions.KeyUsage, true, new KeyUsage(160));
            }

            X509Certificate bcCert = v3CertificateGenerator.Generate(privateKey.Private);
            return bcCert.GetEncoded();
        }

        /// <summary>
        /// Writes only the private key of keyPair as PEM text through PemWriter. It returns UTF-8
        /// bytes with no byte-order mark, using the table string at 2523 as the line ending.
        /// </summary>
        public static byte[] I(AsymmetricCipherKeyPair keyPair)
        {
            MemoryStream memoryStream = new MemoryStream();


            using (StreamWriter sw = new StreamWriter(memoryStream, new UTF8Encoding(false)))
            {
                sw.NewLine = XDF.I(2523);

                PemWriter pw = new PemWriter(sw);

                pw.WriteObject(keyPair.Private);

                // Flush moves the writer's buffered text into memoryStream; without it, ToArray
                // could return nothing or a truncated key.
                sw.Flush();

                return memoryStream.ToArray();
            }
        }

        /// <summary>
        /// Wraps raw bytes in armour: a header line from the table, then base64 broken into
        /// 76-character lines, then a footer line, all using the table line ending.
        /// </summary>
        public static byte[] Z(byte[] rsaKeyBytes)
        {
            MemoryStream memoryStream = new MemoryStream();

            using (StreamWriter sw = new StreamWriter(memoryStream))
            {
                sw.NewLine = XDF.I(2523);

                sw.WriteLine(XDF.I(4209));

                string encodedCert = Convert.ToBase64String(rsaKeyBytes, Base64FormattingOptions.InsertLineBreaks);

                sw.Write(encodedCert);

                // Base64 output does not end with a newline, so this WriteLine ends the last data
                // line before the footer.
                sw.WriteLine();

                sw.WriteLine(XDF.I(4264));

                sw.Flush();

                byte[] array = memoryStream.ToArray();

                return array;
            }
        }

        /// <summary>
        /// Exports the private parameters, encodes them through RXE and writes them between a
        /// header and footer from the table. ExportParameters(true) throws if the provider's key
        /// cannot be exported.
        /// </summary>
        public static byte[] Z(RSACryptoServiceProvider rsa)
        {
            MemoryStream memoryStream = new MemoryStream();

            using (StreamWriter sw = new StreamWriter(memoryStream))
            {
                sw.NewLine = XDF.I(2523);

                sw.WriteLine(XDF.I(4315));

                RSAParameters rsaParam = rsa.ExportParameters(true);

                string encodedCert = Convert.ToBase64String(RXE.AB(rsaParam).I(), Base64FormattingOptions.InsertLineBreaks);

                sw.Write(encodedCert);

                sw.WriteLine();

                sw.WriteLine(XDF.I(4378));

                sw.Flush();

                byte[] PEM_OUTPUT = memoryStream.ToArray();

                return PEM_OUTPUT;
            }
        }

        /// <summary>
        /// Strips any PEM armour first, so both BB and CB see binary input. CB is only tried when
        /// BB returns null.
        /// </summary>
        public static RSACryptoServiceProvider AB(byte[] rsaKeyBytes)
        {
            byte[] rsaKeyNoPemBytes = CertificateUtils.uo(rsaKeyBytes);


            RSACryptoServiceProvider rsaKey = CertificateUtils.BB(rsaKeyNoPemBytes);

            if (rsaKey == null)
            {
                rsaKey = CertificateUtils.CB(rsaKeyNoPemBytes);
            }
            return rsaKey;
        }

        /// <summary>
        /// Parses a DER RSA private key by hand. It checks the leading bytes, then reads eight
        /// integers in this order: modulus, e, d, p, q, dp, dq, inverse q. It then imports them
        /// into a new provider. Any mismatch or exception returns HFF.I.
        /// </summary>
        public static RSACryptoServiceProvider CB(byte[] rsaKeyBytes)
        {
            MemoryStream memoryStream = new MemoryStream(rsaKeyBytes);

            BinaryReader binaryReader = new BinaryReader(memoryStream);

            byte bt = 0;

            ushort twobytes = 0;


            try
            {


                // ReadUInt16 is little-endian, so the two header bytes are compared byte-reversed.
                // One accepted form is followed by one extra byte, the other by two; any other
                // value fails.
                twobytes = binaryReader.ReadUInt16();

                if (twobytes == 33072)
                {
                    bt = binaryReader.ReadByte();
                }
                else
                {
                    if (twobytes == 33328)
                    {
                        twobytes = binaryReader.ReadUInt16();
                    }
                    else
                    {
                        return HFF.I;
                    }
                }


                // The next two bytes, and the byte after them, must match fixed values before any
                // integer is read.
                twobytes = binaryReader.ReadUInt16();

                if (twobytes != 258)
                {
                    return HFF.I;
                }

                bt = binaryReader.ReadByte();

                if (bt != 0)
                {
                    return HFF.I;
                }

                // Each GetIntegerSize call consumes the tag, the length bytes and any leading zero
                // bytes, so ReadBytes takes just the significant bytes of each integer.
                int elementsize = CertificateUtils.GetIntegerSize(binaryReader);

                byte[] modulus = binaryReader.ReadBytes(elementsize);

                elementsize = CertificateUtils.GetIntegerSize(binaryReader);

                byte[] e = binaryReader.ReadBytes(elementsize);

                elementsize = CertificateUtils.GetIntegerSize(binaryReader);

                byte[] d = binaryReader.ReadBytes(elementsize);

                elementsize = CertificateUtils.GetIntegerSize(binaryReader);

                byte[] p = binaryReader.ReadBytes(elementsize);

                elementsize = CertificateUtils.GetIntegerSize(binaryReader);

                byte[] q = binaryReader.ReadBytes(elementsize);

                elementsize = CertificateUtils.GetIntegerSize(binaryReader);

                byte[] dp = binaryReader.ReadBytes(elementsize);

                elementsize = CertificateUtils.GetIntegerSize(binaryReader);

                byte[] dq = binaryReader.ReadBytes(elementsize);

                elementsize = CertificateUtils.GetIntegerSize(binaryReader);

                byte[] iq = binaryReader.ReadBytes(elementsize);

                CspParameters cspParam = new CspParameters();


                // A new GUID names the key container, so each call gets its own container instead
                // of opening an existing one.
                cspParam.KeyContainerName = Guid.NewGuid().ToString();

                RSACryptoServiceProvider rsa = new RSACryptoServiceProvider(cspParam);

                RSAParameters rsaParam = default(RSAParameters);

                JEF.I(ref rsaParam);


                rsaParam.Modulus = modulus;

                rsaParam.Exponent = e;

                rsaParam.D = d;

                rsaParam.P = p;

                rsaParam.Q = q;

                rsaParam.DP = dp;

                rsaParam.DQ = dq;

                rsaParam.InverseQ = iq;

                // ImportParameters throws if the parts do not form a usable key. The catch turns
                // that, and any read past the end of the data, into HFF.I.
                rsa.ImportParameters(rsaParam);

                return rsa;
            }
            catch (Exception)
            {
                return HFF.I;
            }
            finally
            {
                // The reader is closed on every path, including the early returns inside try.
                binaryReader.Close();
            }
        }

        /// <summary>
        /// Reads one integer header. The tag byte must be 2; otherwise 0 is returned. The length is
        /// then the next byte itself, or one following byte after 129, or two following bytes after
        /// 130. Leading zero content bytes are skipped and subtracted from the length. For example,
        /// bytes 2, 129, 129, 0 give 129, which drops to 128 after the zero.
        /// </summary>
        private static int GetIntegerSize(BinaryReader binaryReader)
        {
            byte byteValue = 0;

            byte highbyte = 0;

            byte lowbyte = 0;

            int elementsize = 0;

            byteValue = binaryReader.ReadByte();

            if (byteValue != 2)
            {
                return 0;
            }

            byteValue = binaryReader.ReadByte();

            if (byteValue == 129)
            {
                elementsize = binaryReader.ReadByte();
            }
            else
            {
                if (byteValue == 130)
                {
                    lowbyte = binaryReader.ReadByte();

                    highbyte = binaryReader.ReadByte();

                    // The two length bytes are stored swapped and read with BitConverter, which on
                    // a little-endian machine rebuilds the big-endian value. For example, bytes
                    // 0x01 0x00 give 256.
                    byte[] modint = ZDF.I(2);

                    modint[0] = highbyte;
                    modint[1] = lowbyte;
                    byte[] array = modint;

                    elementsize = BitConverter.ToInt16(array, 0);
                }
                else
                {
                    elementsize = byteValue;
                }
            }
            // The loop reads one byte past the last zero; the Seek(-1) steps back so that byte is
            // the first one returned by the next ReadBytes.
            while (binaryReader.ReadByte() == 0)
            {
                elementsize--;
            }
            long ignore = binaryReader.BaseStream.Seek(-1, SeekOrigin.Current);

            return elementsize;
        }
    }

    /// <summary>
    /// Decodes an embedded payload. The two static MemoryStreams are reused on every call as output
    /// buffers, which is why the I(Stream) path holds syncLock.
    /// </summary>
    internal class WDF
    {
        private static readonly object syncLock;

        private static readonly int BIG_STRING_PAYLOAD_CAPACITY;

        private static readonly int COMPRESSED_PAYLOAD_CAPACITY;



        private static readonly MemoryStream uncompressedStreamWriter;

        private static readonly MemoryStream compressedStreamWriter;

        static WDF()
        {
            uncompressedStreamWriter = CJF.I;

            compressedStreamWriter = CJF.I;

            BIG_STRING_PAYLOAD_CAPACITY = int.MaxValue;

            COMPRESSED_PAYLOAD_CAPACITY = int.MinValue;

            uncompressedStreamWriter = new MemoryStream(0);

            compressedStreamWriter = new MemoryStream(0);

            syncLock = new object();
        }

        /// <summary>
        /// Builds an 8-byte key from the assembly's public key token. The 16 hex digits after the
        /// token label are parsed as a long, and its bytes are reversed so the array follows the
        /// digits in order; for example, 0011223344556677 gives 00 11 22 … 77. Returns FEF.I when
        /// there is no token or it reads null, and null if parsing fails.
        /// </summary>
        private static byte[] ur(Assembly assembly)
        {
            try
            {
                string assemblyFullName = assembly.FullName;

                int pos = assemblyFullName.IndexOf("PublicKeyToken=");

                if (pos < 0)
                {

                    pos = assemblyFullName.IndexOf("publickeytoken=");
                }
                if (pos < 0)
                {
                    return FEF.I;
                }
                pos += 15;


                if (assemblyFullName[pos] == 'n' || assemblyFullName[pos] == 'N')
                {
                    return FEF.I;
                }


                // Substring throws if fewer than 16 characters follow the label, and long.Parse
                // throws on non-hex text; the catch turns both into the null return.
                string offset = assemblyFullName.Substring(pos, 16);

                long serverSeed = long.Parse(offset, System.Globalization.NumberStyles.HexNumber);

                byte[] tmpKey = BitConverter.GetBytes(serverSeed);

                Array.Reverse(tmpKey);

                return tmpKey;
            }
            catch
            {
            }

            return null;
        }

        /// <summary>
        /// Holds syncLock for the whole of Z, so only one thread writes the shared buffers at a
        /// time.
        /// </summary>
        internal static byte[] I(Stream strm)
        {
            byte[] result;

            object obj;

            System.Threading.Monitor.Enter(obj = syncLock);
            try
            {
                result = Z(97L, strm);
            }
            finally
            {
                System.Threading.Monitor.Exit(obj);
            }
            return result;
        }

        /// <summary>
        /// Tries the locked path first. Only if HostProtectionException escapes it does Z run
        /// without the lock; other exceptions propagate.
        /// </summary>
        internal static byte[] I(long signature, Stream strm)
        {

            try
            {
                return WDF.I(strm);
            }
            catch (System.Security.HostProtectionException)
            {
            }
            return WDF.Z(97L, strm);
        }

        /// <summary>
        /// Reads a four-byte header: the first byte is inverted into a flag mask and the other
        /// three are skipped. Mask bit 0x2 selects DES decryption and 0x8 selects Deflate, with the
        /// decrypted output feeding the inflater. For example, a first byte 0xF5 inverts to a mask
        /// whose low byte is 0x0A, turning both stages on.
        /// </summary>
        internal static byte[] Z(long signature, Stream strm)
        {


            Stream streamSource = strm;

            MemoryStream memoryStream = CJF.I;

            ushort propBitmask = (ushort)strm.ReadByte();

            propBitmask = (ushort)~propBitmask;

            for (int i = 1; i < 4; i++)
            {
                int ignored = strm.ReadByte();
            }
            if ((propBitmask & 0x2) != 0)
            {


                DESCryptoServiceProvider descp = new DESCryptoServiceProvider();

                byte[] rgbIV = ZDF.I(8);

                // The IV and the key follow the header as eight bytes each, so encrypted data
                // starts at offset 20.
                int numBytesRead = strm.Read(rgbIV, 0, 8);

                descp.IV = rgbIV;


                byte[] key = ZDF.I(8);

                int numBytesReadKey = strm.Read(key, 0, 8);
                // If all eight key bytes read from the stream are zero, ur supplies the key from
                // the executing assembly's identity instead.
                bool isDefaultKey = true;

                byte[] array = key;

                for (int i = 0; i < (int)array.Length; i++)
                {
                    byte keybyte = array[i];
                    if (keybyte != 0)
                    {
                        isDefaultKey = false;

                        break;
                    }
                }
                if (isDefaultKey)
                {
                    key = WDF.ur(System.Reflection.Assembly.GetExecutingAssembly());
                }
                descp.Key = key;

                if (uncompressedStreamWriter == null)
                {
                    if (BIG_STRING_PAYLOAD_CAPACITY == int.MaxValue)
                    {

                        uncompressedStreamWriter.Capacity = (int)strm.Length;
                    }
                    else
                    {

                        uncompressedStreamWriter.Capacity = BIG_STRING_PAYLOAD_CAPACITY;
                    }
                }
                // Position is reset to 0 so each call writes from the start of the shared buffer.
                uncompressedStreamWriter.Position = 0L;

                ICryptoTransform ict = descp.CreateDecryptor();

                int decryptInBlockSize = ict.InputBlockSize;

                int decryptOutBlockSize = ict.OutputBlockSize;

                byte[] outBuf = ZDF.I(ict.OutputBlockSize);

                byte[] inBuf = ZDF.I(ict.InputBlockSize);


                // Whole blocks are decrypted while more than one block remains after start. The
                // remainder goes through TransformFinalBlock, which also strips padding. For
                // example, with 40 encrypted bytes after the 20-byte prefix, four blocks pass
                // through the loop and the fifth through TransformFinalBlock.
                int start = (int)strm.Position;

                while (start + decryptInBlockSize < strm.Length)
                {
                    strm.Read(inBuf, 0, decryptInBlockSize);

                    int decryptLen = ict.TransformBlock(inBuf, 0, decryptInBlockSize, outBuf, 0);

                    uncompressedStreamWriter.Write(outBuf, 0, decryptLen);

                    start += decryptInBlockSize;
                }

                strm.Read(inBuf, 0, (int)(strm.Length - start));

                byte[] lastBuf = ict.TransformFinalBlock(inBuf, 0, (int)(strm.Length - start));

                uncompressedStreamWriter.Write(lastBuf, 0, (int)YDF.I(lastBuf));

                // The decrypted buffer becomes both the inflater's input and the result if no
                // decompression follows.
                streamSource = uncompressedStreamWriter;

                streamSource.Position = 0L;

                memoryStream = uncompressedStreamWriter;
            }
            if ((propBitmask & 0x8) != 0)
            {
                try
                {
                    if (compressedStreamWriter == null)
                    {
                        if (COMPRESSED_PAYLOAD_CAPACITY == int.MinValue)
                        {

                            compressedStreamWriter.Capacity = (int)streamSource.Length * 2;
                        }
                        else
                        {

                            compressedStreamWriter.Capacity = COMPRESSED_PAYLOAD_CAPACITY;
                        }
                    }
                    compressedStreamWriter.Position = 0L;



                    // Inflates from streamSource, which is the decrypted buffer or the original
                    // stream if decryption was off. It reads 1000 bytes at a time and stops after
                    // the first shorter read.
                    DeflateStream deflateStream = new DeflateStream(streamSource, CompressionMode.Decompress);

                    int bufferLength = 1000;

                    byte[] buffer = ZDF.I(bufferLength);
                    int readCnt;

                    do
                    {

                        readCnt = deflateStream.Read(buffer, 0, bufferLength);
                        if (readCnt > 0)
                        {

                            compressedStreamWriter.Write(buffer, 0, readCnt);
                        }
                    }
                    while (readCnt >= bufferLength);
                    // Any exception while inflating is swallowed, which leaves memoryStream as it
                    // was before this step.
                    memoryStream = compressedStreamWriter;
                }
                catch (Exception)
                {
                }
            }
            // When memoryStream is null, the rest of the original stream after the header is
            // returned as it is.
            if (memoryStream != null)
            {
                return memoryStream.ToArray();
            }

            byte[] remain = ZDF.I((int)checked(strm.Length - strm.Position));

            int n = strm.Read(remain, 0, (int)YDF.I(remain));

            return remain;
        }
    }
}
