using System.IO;
using System.Text;

namespace Syromex.iTunes
{
	/// <summary>
	/// EndianAwareBinaryReader reads primitive data types as binary values in a specific encoding and endian.
	/// </summary>
	public partial class EndianAwareBinaryReader : BinaryReader
	{
		private Endian endian;
		/// <summary>
		/// One scratch array serves every read, so a value must be decoded before the next read
		/// overwrites it; instances are not usable from several threads at once.
		/// </summary>
		private byte[] buffer = new byte[8];
		/// <summary>
		/// Initializes a new instance of the EndianAwareBinaryReader class based on the specified stream, character encoding, and endian.
		/// </summary>
		public EndianAwareBinaryReader(Stream input, Encoding encoding, Endian endian)
			: base(input, encoding)
		{
			this.endian = endian;
		}

		/// <summary>
		/// Initializes a new instance of the EndianAwareBinaryReader class based on the specified stream, character encoding and endian.
		/// </summary>
		public EndianAwareBinaryReader(Stream input, Endian endian)
			: this(input, Encoding.UTF8, endian)
		{
		}

		/// <summary>
		/// Reads a 64-bit floating-point value from the current stream.
		/// </summary>
		public override double ReadDouble()
		{
			// ReadDouble(byte[], int, Endian) is not declared in this file; it comes from another
			// part of this partial class.
			FillMyBuffer(8);
			return ReadDouble(buffer, 0, endian);
		}

		/// <summary>
		/// Builds the value by shifting bytes rather than through BitConverter, so the result does
		/// not depend on the byte order of the host machine.
		/// </summary>
		public static short ReadInt16(byte[] buffer, int startIndex, Endian endian)
		{
			// Little endian puts the low byte first: bytes 0x34 0x12 give 0x1234, and the same
			// bytes read as big endian give 0x3412.
			if (endian == Endian.Little)
				return (short)(buffer[startIndex + 0] | (buffer[startIndex + 1] << 8));
			else
				return (short)(buffer[startIndex + 1] | (buffer[startIndex + 0] << 8));
		}


		/// <summary>
		/// Reads a 2-byte signed integer from the current stream.
		/// </summary>
		public override short ReadInt16()
		{
			FillMyBuffer(2);
			return ReadInt16(buffer, 0, this.endian);
		}

		/// <summary>
		/// Reads a 4-byte signed integer value from the specified buffer, at the specified index and in the specified endian.
		/// </summary>
		public static int ReadInt32(byte[] buffer, int startIndex, Endian endian)
		{
			// Any value other than Endian.Little is read as big endian.
			if (endian == Endian.Little)
				// 默认是Little，缺省采用此种计算方式
				return buffer[startIndex + 0] | (buffer[startIndex + 1] << 8) | (buffer[startIndex + 2] << 16) | (buffer[startIndex + 3] << 24);
			else
				return buffer[startIndex + 3] | (buffer[startIndex + 2] << 8) | (buffer[startIndex + 1] << 16) | (buffer[startIndex + 0] << 24);
		}
		/// <summary>
		/// Reads a 4-byte signed integer from the current stream.
		/// </summary>
		public override int ReadInt32()
		{
			FillMyBuffer(4);
			return ReadInt32(buffer, 0, endian);
		}

		/// <summary>
		/// Reads a 8-byte signed integer value from the specified buffer, at the specified index and in the specified endian.
		/// </summary>
		public static long ReadInt64(byte[] buffer, int startIndex, Endian endian)
		{
			// The two halves are assembled as uint so that the widening cast to long zero-fills;
			// combining signed ints would smear the low half's sign bit over the high 32 bits.
			if (endian == Endian.Little)
			{
				uint low = (uint)(buffer[startIndex + 0] | (buffer[startIndex + 1] << 8) | (buffer[startIndex + 2] << 16) | (buffer[startIndex + 3] << 24));
				uint high = (uint)(buffer[startIndex + 4] | (buffer[startIndex + 5] << 8) | (buffer[startIndex + 6] << 16) | (buffer[startIndex + 7] << 24));
				return (((long)high) << 32) | low;
			}
			else
			{
				// In big endian the first four bytes hold the high word: 00 00 00 01 00 00 00 02
				// gives 0x0000000100000002.
				uint high = (uint)(buffer[startIndex + 3] | (buffer[startIndex + 2] << 8) | (buffer[startIndex + 1] << 16) | (buffer[startIndex + 0] << 24));
				uint low = (uint)(buffer[startIndex + 7] | (buffer[startIndex + 6] << 8) | (buffer[startIndex + 5] << 16) | (buffer[startIndex + 4] << 24));
				return (((long)high) << 32) | low;
			}
		}
		/// <summary>
		/// Reads a 8-byte signed integer from the current stream.
		/// </summary>
		public override long ReadInt64()
		{
			FillMyBuffer(8);
			return ReadInt64(buffer, 0, endian);
		}

		/// <summary>
		/// Reads a 4-byte floating point value from the current stream.
		/// </summary>
		public override float ReadSingle()
		{
			// ReadSingle(byte[], int, Endian) comes from another part of this partial class.
			FillMyBuffer(4);
			return ReadSingle(buffer, 0, endian);
		}

		/// <summary>
		/// Reads a 2-byte unsigned integer value from the specified buffer, at the specified index and in the specified endian.
		/// </summary>
		public static ushort ReadUInt16(byte[] buffer, int startIndex, Endian endian)
		{
			if (endian == Endian.Little)
				return (ushort)(buffer[startIndex + 0] | (buffer[startIndex + 1] << 8));
			else
				return (ushort)(buffer[startIndex + 1] | (buffer[startIndex + 0] << 8));
		}

		/// <summary>
		/// Reads a 2-byte unsigned integer from the current stream and advances the position of the stream by two bytes.
		/// </summary>
		public override ushort ReadUInt16()
		{
			FillMyBuffer(2);
			return ReadUInt16(buffer, 0, this.endian);
		}

		/// <summary>
		/// Reads a 4-byte unsigned integer value from the specified buffer, at the specified index and in the specified endian.
		/// </summary>
		public static uint ReadUInt32(byte[] buffer, int startIndex, Endian endian)
		{
			if (endian == Endian.Little)
				return (uint)(buffer[startIndex + 0] | (buffer[startIndex + 1] << 8) | (buffer[startIndex + 2] << 16) | (buffer[startIndex + 3] << 24));
			else
				return (uint)(buffer[startIndex + 3] | (buffer[startIndex + 2] << 8) | (buffer[startIndex + 1] << 16) | (buffer[startIndex + 0] << 24));
		}

		/// <summary>
		/// Reads a 4-byte unsigned integer from the current stream and advances the position of the stream by four bytes.
		/// </summary>
		public override uint ReadUInt32()
		{
			FillMyBuffer(4);
			return ReadUInt32(buffer, 0, this.endian);
		}

		/// <summary>
		/// Reads a 8-byte unsigned integer value from the specified buffer, at the specified index and in the specified endian.
		/// </summary>
		public static ulong ReadUInt64(byte[] buffer, int startIndex, Endian endian)
		{
			if (endian == Endian.Little)
			{
				uint low = (uint)(buffer[startIndex + 0] | (buffer[startIndex + 1] << 8) | (buffer[startIndex + 2] << 16) | (buffer[startIndex + 3] << 24));
				uint high = (uint)(buffer[startIndex + 4] | (buffer[startIndex + 5] << 8) | (buffer[startIndex + 6] << 16) | (buffer[startIndex + 7] << 24));
				return (((ulong)high) << 32) | low;
			}
			else
			{
				uint high = (uint)(buffer[startIndex + 3] | (buffer[startIndex + 2] << 8) | (buffer[startIndex + 1] << 16) | (buffer[startIndex + 0] << 24));
				uint low = (uint)(buffer[startIndex + 7] | (buffer[startIndex + 6] << 8) | (buffer[startIndex + 5] << 16) | (buffer[startIndex + 4] << 24));
				return (((ulong)high) << 32) | low;
			}
		}

		/// <summary>
		/// Reads a 8-byte unsigned integer from the current stream and advances the position of the stream by eight bytes.
		/// </summary>
		public override ulong ReadUInt64()
		{
			FillMyBuffer(8);
			return ReadUInt64(buffer, 0, endian);
		}

		/// <summary>
		/// Fills the shared buffer from BaseStream directly and bypasses BinaryReader's own
		/// buffering, so the overrides here must not be mixed with base methods that read ahead.
		/// </summary>
		private void FillMyBuffer(int numBytes)
		{
			int valueRead = 0;
			int num;

			// A single byte uses ReadByte, whose -1 return marks the end of the stream.
			if (numBytes == 1)
			{
				num = this.BaseStream.ReadByte();

				if (num == -1)
					throw new EndOfStreamException("Attempted to read past the end of the stream.");

				buffer[0] = (byte)num;
			}
			else
			{
				// Stream.Read may return fewer bytes than asked, so it loops until numBytes
				// arrive; a return of 0 means the stream ended partway and throws instead of
				// leaving a half-filled value.
				do
				{
					num = this.BaseStream.Read(buffer, valueRead, numBytes - valueRead);

					if (num == 0)
						throw new EndOfStreamException("Attempted to read past the end of the stream.");

					valueRead += num;

				}
				while (valueRead < numBytes);
			}
		}

		/// <summary>
		/// Gets or sets the byte order (endian) for all the bytes written.
		/// </summary>
		public Endian Endian { get { return this.endian; } set { this.endian = value; } }
	}
}
