/*
 * Turns a resource stream into plain bytes: a header byte picks optional DES decryption and then
 * optional Deflate decompression, and anything left undecoded is returned as raw bytes. Decode
 * serialises callers on SyncRoot because DecodeCore writes into two static MemoryStreams shared by
 * every call. When the stream carries an all-zero DES key, the executing assembly's public key
 * token is used as the key instead. The small sealed classes after the decoder each wrap one cast,
 * allocation, comparison or concatenation, or hold a single static field. The file ends with a
 * four-value enum and an interface of media-conversion settings.
 */
namespace A {
	using System;
	using System.IO;
	using System.Globalization;
	using System.Xml;
	using System.Threading;
	using System.Drawing;
	using System.Drawing.Imaging;
	using System.IO.Compression;
	using System.Security.Cryptography;
	using System.Text;
	using System.Reflection;
	using Syromex.COM;
	using Syromex.Multimedia;
	using TagLib;
	using Syromex.Multimedia.MediaInfo;
	
	internal class ResourceDecoder {
                /// <summary>
                /// Guards DecryptBuffer and InflateBuffer, which every DecodeCore call repositions
                /// and overwrites.
                /// </summary>
                private static readonly object SyncRoot;
                
                /// <summary>
                /// Int32.MaxValue is a sentinel that the decrypt branch checks to size the buffer
                /// from the input length instead of this value.
                /// </summary>
                private static readonly int DecryptCapacity;
                
                /// <summary>
                /// Int32.MinValue is a sentinel that the inflate branch checks to size the buffer
                /// at twice the source length instead of this value.
                /// </summary>
                private static readonly int InflateCapacity;
                
                private static readonly MemoryStream DecryptBuffer;
                
                private static readonly MemoryStream InflateBuffer;
                
                private static readonly byte Reserved;
                
                /// <summary>
                /// The buffers first take whatever DefaultMemoryStream.Value holds and are then
                /// replaced with empty, growable streams, so after this constructor neither buffer
                /// is null.
                /// </summary>
                static ResourceDecoder() {
                        DecryptBuffer = DefaultMemoryStream.Value;
                        InflateBuffer = DefaultMemoryStream.Value;
                        DecryptCapacity = Int32.MaxValue;
                        InflateCapacity = Int32.MinValue;
                        
                        DecryptBuffer = new MemoryStream(0);
                        InflateBuffer = new MemoryStream(0);
                        SyncRoot = new object();
                }
                
                public ResourceDecoder() {
                }
                
                /// <summary>
                /// Returns the simple name, meaning the text before the first comma of FullName;
                /// "Lib, Culture=neutral" gives "Lib", and a name without a comma comes back whole.
                /// </summary>
                private static string GetAssemblyName(Assembly assembly) {
                        string name = assembly.FullName;
                        int index = name.IndexOf(',');
                        if (index >= 0) {
                                name = name.Substring(0, index);
                        }
                        return name;
                }
                
                /// <summary>
                /// Parses the 16 hex digits after "PublicKeyToken=" into 8 bytes in the same order
                /// they are written; "0123456789abcdef" gives 01 23 45 67 89 AB CD EF.
                /// </summary>
                private static byte[] GetPublicKeyToken(Assembly assembly) {
                        try {
                                string name = assembly.FullName;
                                int index = name.IndexOf("PublicKeyToken=");
                                // Checks the exact-case spelling first and the all-lowercase
                                // spelling second; any other casing counts as having no token.
                                if (index < 0) {
                                        index = name.IndexOf("publickeytoken=");
                                }
                                if (index < 0) {
                                        return DefaultBytes.Value;
                                }
                                // Skips the 15 characters of "PublicKeyToken=" so the index sits
                                // on the first hex digit.
                                index += 15;
                                // A value starting with n or N is taken as "null", meaning an
                                // unsigned assembly, and gives DefaultBytes.Value rather than a
                                // parsed token.
                                if ((name[index] == 'n') || (name[index] == 'N')) {
                                        return DefaultBytes.Value;
                                }
                                string token = name.Substring(index, 16);
                                long tokenValue = Int64.Parse(token, NumberStyles.HexNumber);
                                // On a little-endian machine GetBytes puts the low byte first, so
                                // the reversal restores the order of the text.
                                byte[] tokenBytes = BitConverter.GetBytes(tokenValue);
                                Array.Reverse(tokenBytes);
                                return tokenBytes;
                        }
                        catch {
                        }
                        // Reached only after an exception, such as fewer than 16 characters after
                        // the '=' or non-hex text, so callers then get null.
                        return null;
                }
                
                /// <summary>
                /// The public entry point: DecodeCore runs under the lock with the fixed value 97.
                /// </summary>
                internal static byte[] Decode(Stream input) {
                        byte[] result;
                        lock (SyncRoot) {
                                result = DecodeCore(97L, input);
                        }
                        return result;
                }
                
                /// <summary>
                /// If Decode throws HostProtectionException, DecodeCore is called again directly,
                /// without the lock. The seed argument is not used on either path; both pass 97.
                /// </summary>
                internal static byte[] Decode(long seed, Stream input) {
                        try {
                                return ResourceDecoder.Decode(input);
                        }
                        catch (System.Security.HostProtectionException) {
                                return ResourceDecoder.DecodeCore(97L, input);
                        }
                }
                
                /// <summary>
                /// Reads a 4-byte header, decrypts if flag 2 is set, then inflates the current data
                /// if flag 8 is set, and returns the last stage's buffer as an array. The input
                /// must be readable and must report Length and Position.
                /// </summary>
                internal static byte[] DecodeCore(long seed, Stream input) {
                        Stream source = input;
                        MemoryStream result = DefaultMemoryStream.Value;
                        // The first header byte is stored inverted. Byte 0xF5 becomes 0xFF0A,
                        // which has bits 2 and 8 set, so both stages run. At end of stream
                        // ReadByte returns -1, which inverts to 0, so neither stage runs.
                        ushort flags = ((ushort) (input.ReadByte()));
                        flags = ((ushort) ~flags);
                        int index;
                        // The other three header bytes are read only to move past them.
                        for (index = 1; index < 4; index++) {
                                input.ReadByte();
                        }
                        // After the header, the encrypted layout is an 8-byte IV, an 8-byte key,
                        // and then ciphertext up to the end of the stream.
                        if ((flags & 2) != 0) {
                                DESCryptoServiceProvider des = new DESCryptoServiceProvider();
                                byte[] iv = ByteArrayFactory.Create(8);
                                input.Read(iv, 0, 8);
                                des.IV = iv;
                                byte[] key = ByteArrayFactory.Create(8);
                                input.Read(key, 0, 8);
                                bool keyIsEmpty = true;
                                byte[] keyBytes;
                                keyBytes = key;
                                for (int i = 0; i < (int) ByteArrayLength.Get(keyBytes); i++) {
                                        byte value = keyBytes[i];
                                        if (value != 0) {
                                                keyIsEmpty = false;
                                                break;
                                        }
                                }
                                // An all-zero key means the key comes from the executing
                                // assembly's public key token.
                                if (keyIsEmpty) {
                                        key = ResourceDecoder.GetPublicKeyToken(Assembly.GetExecutingAssembly());
                                }
                                des.Key = key;
                                // Because the static constructor always creates the buffer, this
                                // sizing branch only matters if the field is null, and the
                                // sentinel then chooses the input length.
                                if (DecryptBuffer == null) {
                                        if (DecryptCapacity == Int32.MaxValue) {
                                                DecryptBuffer.Capacity = ((int) (input.Length));
                                        }
                                        else {
                                                DecryptBuffer.Capacity = DecryptCapacity;
                                        }
                                }
                                // Writing restarts at offset 0 of the shared buffer, so each call
                                // overwrites the previous call's data in place.
                                DecryptBuffer.Position = 0;
                                ICryptoTransform decryptor = des.CreateDecryptor();
                                int inputBlockSize = decryptor.InputBlockSize;
                                byte[] outputBlock = ByteArrayFactory.Create(decryptor.OutputBlockSize);
                                byte[] inputBlock = ByteArrayFactory.Create(decryptor.InputBlockSize);
                                int position = ((int) (input.Position));
                                // Only blocks that end strictly before the end of the stream go
                                // through TransformBlock, so the last block always reaches
                                // TransformFinalBlock, which removes padding. With a length of 44
                                // and the position at 20 after the header, blocks start at 20 and
                                // 28, and the block at 36 is the final one.
                                while (position + inputBlockSize < input.Length) {
                                        input.Read(inputBlock, 0, inputBlockSize);
                                        int written = decryptor.TransformBlock(inputBlock, 0, inputBlockSize, outputBlock, 0);
                                        DecryptBuffer.Write(outputBlock, 0, written);
                                        position += inputBlockSize;
                                }
                                // The remaining byte count is at most one block, because the loop
                                // stopped once position plus one block reached the length.
                                input.Read(inputBlock, 0, ((int) (input.Length - position)));
                                byte[] finalBlock = decryptor.TransformFinalBlock(inputBlock, 0, ((int) (input.Length - position)));
                                DecryptBuffer.Write(finalBlock, 0, ((int) ByteArrayLength.Get(finalBlock)));
                                // The decrypted buffer, rewound to 0, becomes the input of the
                                // inflate stage, and it is also the result if inflation does not
                                // run.
                                source = DecryptBuffer;
                                source.Position = 0;
                                result = DecryptBuffer;
                        }
                        if ((flags & 8) != 0) {
                                try {
                                        // The same sentinel scheme as the decrypt buffer, sized at
                                        // twice the source length when the field is null.
                                        if (InflateBuffer == null) {
                                                if (InflateCapacity == Int32.MinValue) {
                                                        InflateBuffer.Capacity = ((int) (source.Length)) * 2;
                                                }
                                                else {
                                                        InflateBuffer.Capacity = InflateCapacity;
                                                }
                                        }
                                        InflateBuffer.Position = 0;
                                        DeflateStream inflater = new DeflateStream(source, CompressionMode.Decompress);
                                        int bufferSize = 1000;
                                        byte[] buffer = ByteArrayFactory.Create(bufferSize);
                                        int read;
                                        // Reads 1000-byte chunks and stops after the first read
                                        // that returns fewer bytes, including 0 at the end of the
                                        // data.
                                        do {
                                                read = inflater.Read(buffer, 0, bufferSize);
                                                if (read > 0) {
                                                        InflateBuffer.Write(buffer, 0, read);
                                                }
                                        }
                                        while (read >= bufferSize);
                                        result = InflateBuffer;
                                }
                                catch (Exception) {
                                }
                        }
                        // ToArray copies the buffer from offset 0 to its current length.
                        if (result != null) {
                                return result.ToArray();
                        }
                        // Fallback when no buffer was produced: copies the unread rest of the
                        // input, after the header, as-is.
                        byte[] data = ByteArrayFactory.Create(((int) (input.Length - input.Position)));
                        input.Read(data, 0, ((int) ByteArrayLength.Get(data)));
                        return data;
                }
        }
        /// <summary>
        /// Each of these Cast helpers uses "as", which gives null instead of throwing when the
        /// object is not of the target type.
        /// </summary>
        internal sealed class PILCast {
                internal static PIL From(object value) {
                        return value as PIL;
                }
        }
        internal sealed class MJLCast {
                internal static MJL From(object value) {
                        return value as MJL;
                }
        }
        internal sealed class ByteArrayFactory {
                internal static byte[] Create(int length) {
                        return new byte[length];
                }
        }
        internal sealed class DateTimeReset {
                internal static void Reset(ref DateTime value) {
                        value = default(DateTime);
                }
        }
        internal sealed class DateTimeInequality {
                internal static bool Check(DateTime left, DateTime right) {
                        return left != right;
                }
        }
        internal sealed class StringConcat2 {
                internal static string Concat(string first, string second) {
                        return first + second;
                }
        }
        internal sealed class ComObjectAliveCast {
                internal static IComObjectAlive From(object value) {
                        return value as IComObjectAlive;
                }
        }
        internal sealed class HJLCast {
                internal static HJL From(object value) {
                        return value as HJL;
                }
        }
        internal sealed class StringConcat3 {
                internal static string Concat(string first, string second, string third) {
                        return first + second + third;
                }
        }
        internal sealed class UJLArrayFactory {
                internal static IDataSource[] Create(int length) {
                        return new IDataSource[length];
                }
        }
        /// <summary>
        /// Unlike the "as" helpers, this cast throws InvalidCastException when the value is not an
        /// XmlElement.
        /// </summary>
        internal sealed class XmlElementCast {
                internal static XmlElement From(object value) {
                        return ((XmlElement) (value));
                }
        }
        /// <summary>
        /// A direct cast that throws when the value does not implement IEncodeParameters.
        /// </summary>
        internal sealed class AXHCast {
                internal static IEncodeParameters From(object value) {
                        return ((IEncodeParameters) (value));
                }
        }
        internal sealed class TimeSpanReset {
                internal static void Reset(ref TimeSpan value) {
                        value = default(TimeSpan);
                }
        }
        internal sealed class TimeSpanInequality {
                internal static bool Check(TimeSpan left, TimeSpan right) {
                        return left != right;
                }
        }
        internal sealed class TimeSpanGreaterThan {
                internal static bool Check(TimeSpan left, TimeSpan right) {
                        return left > right;
                }
        }
        internal sealed class StringEquality {
                internal static bool Check(string left, string right) {
                        return left == right;
                }
        }
        /// <summary>
        /// Returns the array length as an unsigned native integer; DecodeCore casts the byte-array
        /// version back to int for loop bounds and counts.
        /// </summary>
        internal sealed class PictureArrayLength {
                internal static nuint Get(IPicture[] pictures) {
                        return (nuint) pictures.Length;
                }
        }
        internal sealed class ByteArrayLength {
                internal static nuint Get(byte[] bytes) {
                        return (nuint) bytes.Length;
                }
        }
        
        /// <summary>
        /// Static holder fields like this one are not assigned anywhere in this file; the
        /// MemoryStream and byte-array holders are read in ResourceDecoder.
        /// </summary>
        internal sealed class DefaultMetaFile {
                internal static TagLib.File Value;
        }
        
        internal sealed class DefaultRemoteMediaInfo {
                internal static IRemoteMediaInfo Value;
        }
        
        internal sealed class DefaultMemoryStream {
                internal static MemoryStream Value;
        }
        
        internal sealed class DefaultAutoResetEvent {
                internal static AutoResetEvent Value;
        }
        
        internal sealed class DefaultLQM {
                internal static IMediaConvertProgress Value;
        }
        
        internal sealed class DefaultDQM {
                internal static IRemoteMediaConverter Value;
        }
        public enum OQI : int {
                
                I = 0,
                
                Z = 1,
                
                AB = 2,
                
                BB = 3,
        }
        /// <summary>
        /// A settings contract for a conversion job: encode parameters, where output goes, and
        /// post-processing switches. These include merging into one file named by MergedFilename,
        /// and clip start, length and fade lengths as doubles.
        /// </summary>
        public interface PQI {
                IEncodeParameters EncodeParams {
                        get;
                }
                string OutputLocation {
                        get;
                        set;
                }
                bool OpenFolderOnComplete {
                        get;
                        set;
                }
                bool DeleteOriginalFile {
                        get;
                        set;
                }
                bool AddToITunes {
                        get;
                        set;
                }
                bool Merge {
                        get;
                        set;
                }
                string MergedFilename {
                        get;
                        set;
                }
                double ClipStartTime {
                        get;
                        set;
                }
                double ClipLength {
                        get;
                        set;
                }
                double FadeInLength {
                        get;
                        set;
                }
                double FadeOutLength {
                        get;
                        set;
                }
        }
        internal sealed class DefaultObject {
                internal static object Value;
        }
        internal sealed class DefaultBitmap {
                internal static Bitmap Value;
        }
        /// <summary>
        /// GetPublicKeyToken returns this value when the assembly name has no token or has a null
        /// token.
        /// </summary>
        internal sealed class DefaultBytes {
                internal static byte[] Value;
        }
}
