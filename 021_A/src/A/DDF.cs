/*
 * Builds a fixed binary record in which literal byte blocks alternate with length-prefixed UTF-8
 * strings, and declares a reader-side counterpart. DDF collects strings through AppendInfo, but
 * Encode writes only the first one, placed between constant blobs and text from XDF.I. Data runs
 * Encode into a fresh MemoryStream and returns its bytes. The private WriteString(int) supplies
 * the compact length prefix that the public WriteString and Encode both use. HDF walks a byte
 * array in fixed-width steps and adds each short string it finds to a list exposed through Info.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Runtime.InteropServices;

namespace A
{
    public class DDF
    {
        /// <summary>
        /// BinaryWriter writes this as a 2-byte little-endian value at the very start of Encode,
        /// and kTrailer is written the same way as the last two bytes.
        /// </summary>
        private const ushort kHeader = 2820;
        private const ushort kTrailer = 34438;
        private const string kStreamTyped = "streamtyped";
        static readonly byte[] kNSObject = (new byte[] {0x84, 0x01, 0x40, 0x84, 0x84});
        static readonly byte[] kInfoPlrpBlob = (new byte[] {0x01, 0x0a, 0x01, 0x62, 0x0a});
        static readonly byte[] kBeginBlob = (new byte[] {
                0x84, 0x84, 0x08, 0x4e, 0x53, 0x4d, 0x75, 0x74,
                0x61, 0x62, 0x6c, 0x65, 0x53, 0x65, 0x74, 0x00,
                0x85, 0x92, 0x84, 0x85, 0x84, 0x12
	        });
        static readonly byte[] kInfoSetSetBlob = (new byte[] {0x86, 0x6e, 0x8c, 0x92});
        static readonly byte[] kInfoSetSetLengthBlob = (new byte[] {0x84, 0x02, 0x69, 0x69});
        static readonly byte[] kEndBlob = (new byte[] {0x08, 0x86, 0x86, 0x86});
        static readonly byte[] kNSSet = (new byte[] {
                0x84, 0x84, 0x05, 0x4e, 0x53, 0x53, 0x65, 0x74,
                0x00, 0x85, 0x84, 0x08, 0x81, 0x00
	        });

        /// <summary>
        /// Encode reads index 0, so AppendInfo must be called at least once before Encode or Data,
        /// or the list indexer throws ArgumentOutOfRangeException. Later entries are kept but never
        /// written.
        /// </summary>
        List<String> fInfoList = new List<String>();

	    public DDF() {}

        public void AppendInfo(String aInfo) {
            this.fInfoList.Add(aInfo);
        }

        public void Encode(Stream aStream) {
            // The writer is not disposed, which leaves aStream open for the caller. Every
            // multi-byte integer it writes is little-endian.
            BinaryWriter writer = new BinaryWriter(aStream, new UTF8Encoding(false));
            writer.Write(kHeader);
            // These bytes are written raw with no length prefix, unlike every later string, which
            // goes through WriteString.
            writer.Write(Encoding.UTF8.GetBytes(XDF.I(41399)));
            writer.Write(kNSObject);
            this.WriteString(writer, XDF.I(41422));
            writer.Write(kInfoPlrpBlob);
            this.WriteString(writer, XDF.I(41473));
            writer.Write(kInfoPlrpBlob);
            this.WriteString(writer, XDF.I(25902));
            writer.Write(kBeginBlob);
            this.WriteString(writer, XDF.I(41510));
            writer.Write(kInfoPlrpBlob);
            this.WriteString(writer, XDF.I(41541));
            writer.Write(kNSSet);
            // Only the first collected entry is emitted, as a length-prefixed UTF-8 string.
            this.WriteString(writer, this.fInfoList[0]);
            writer.Write(kInfoSetSetLengthBlob);
            // This emits just a length-coded integer with no bytes after it. The value is
            // String.Length, which is a count of UTF-16 characters.
            this.WriteString(writer, this.fInfoList[0].Length);
            writer.Write(kInfoSetSetBlob);
            this.WriteString(writer, XDF.I(41558));
            writer.Write(kInfoSetSetBlob);
            this.WriteString(writer, XDF.I(41583));
            writer.Write(kNSSet);
            this.WriteString(writer, XDF.I(41642));
            writer.Write(kInfoPlrpBlob);
            this.WriteString(writer, XDF.I(41659));
            writer.Write(kEndBlob);
            writer.Write(kTrailer);
        }

        /// <summary>
        /// A length up to 127 fits in one byte. From 128 to 32767 it gets marker 0x81 plus a 2-byte
        /// ushort, and anything larger gets 0x82 plus a 4-byte uint. For 200 the bytes are 0x81
        /// 0xC8 0x00, and for 40000 they are 0x82 followed by four bytes.
        /// </summary>
        private void WriteString(BinaryWriter aWriter, int aLength) {
            if (aLength > 32767) {
                aWriter.Write((byte)0x82);
                aWriter.Write((uint)aLength);
            } else if (aLength > 127) {
                aWriter.Write((byte)0x81);
                aWriter.Write((ushort)aLength);
            } else {
                aWriter.Write((byte)aLength);
            }
        }

        public void WriteString(BinaryWriter aWriter, string aString) {
            byte[] buffer = Encoding.UTF8.GetBytes(aString);
            // The prefix counts UTF-8 bytes, not characters: "é" is one char but two bytes, so its
            // prefix is 2.
            this.WriteString(aWriter, (Int32)(buffer.LongLength));
            aWriter.Write(buffer);
        }

        public byte[] Data {
            get {
                // Each read of Data encodes from scratch, so entries appended later show up in the
                // next result.
                using (MemoryStream stream = new MemoryStream()) {
                    this.Encode(stream);
                    return stream.ToArray();
                }
            }
        }	
    }

    public class HDF
    {
        private const ushort kHeader = 2820;
        private const ushort kTrailer = 34438;
        private const string kStreamTyped = "streamtyped";
        private List<string> fInfoList;
        private static Dictionary<string, int> sTypeTable;

        /// <summary>
        /// Each pass skips 5 bytes, reads a one-byte length and then that many UTF-8 bytes, so only
        /// strings of at most 255 bytes fit. With i = 0 and data[5] = 3, bytes 6 to 8 become one
        /// entry and i ends at 9. The loop stops once fewer than 6 bytes remain from i, and i then
        /// moves 2 further.
        /// </summary>
        private void DecodeData(byte[] data, ref int i) {
    		while (i <= data.LongLength - 6) {
                // move index to the length part of the string
                i += 5;
                int len = data[i++];
                // A length that runs past the end of data makes GetString throw
                // ArgumentOutOfRangeException.
                string info = Encoding.UTF8.GetString(data, i, len);
                i += len;
                fInfoList.Add(info);
            }
            i += 2;
        }

        private void SkipTrailer(byte[] data, ref int i) {
        }

        public IList<string> Info {
            get {
                return fInfoList;
            }
        }

        /// <summary>
        /// Pack = 1 removes padding, so the struct is 2 + 11 + 9 = 22 bytes, with signature at
        /// offset 2 and typeInfo at offset 13. The fixed buffers require compiling with unsafe code
        /// enabled.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        internal unsafe struct StreamHeader {
            public ushort version;
            public fixed byte signature[11];
            public fixed byte typeInfo[9];
        }
    }
}
