using System.IO;
using System.Text;

namespace Syromex.iTunes
{
	/// <summary>
	/// EndianAwareBinaryWriter extends <see cref="BinaryWriter"/> to write primitive data types as binary values in a specific encoding and endian.
	/// </summary>
	public partial class EndianAwareBinaryWriter : BinaryWriter
	{
		/// <summary>
		/// The start value is always replaced by the constructor.
		/// </summary>
		private Endian endian = Endian.Big;
		/// <summary>
		/// Shared scratch array: each value is encoded here and then written to OutStream, so one
		/// writer must not be used from several threads at once.
		/// </summary>
		private byte[] buffer = new byte[8];

		/// <summary>
		/// Initializes a new instance of the EndianAwareBinaryWriter class based on the specified stream, encoding and endian.
		/// </summary>
		public EndianAwareBinaryWriter(Stream output, Encoding encoding, Endian endian)
			: base(output, encoding)
		{
			this.endian = endian;
		}

		/// <summary>
		/// Initializes a new instance of the EndianAwareBinaryWriter class based on the specified stream and endian.
		/// </summary>
		public EndianAwareBinaryWriter(Stream output, Endian endian)
			: this(output, Encoding.UTF8, endian)
		{
		}

		/// <summary>
		/// Writes a 8-byte floating-point value to the current stream and advances the stream position by eight bytes.
		/// </summary>
		public override void Write(double value)
		{
			// Write(byte[], int, double, Endian) comes from another part of this partial class.
			Write(buffer, 0, value, endian);
			OutStream.Write(buffer, 0, 8);
		}

		/// <summary>
		/// Writes a 2-byte signed integer to the current stream and advances the stream position by two bytes.
		/// </summary>
		public override void Write(short value)
		{
			Write(buffer, 0, value, endian);
			OutStream.Write(buffer, 0, 2);
		}

		/// <summary>
		/// Writes a 2-byte signed integer value to the specified buffer, starting at the specified offset and in the specified anden.
		/// </summary>
		public static void Write(byte[] buffer, int offset, short value, Endian endian)
		{
			if (endian == Endian.Little)
			{
				buffer[offset + 0] = (byte)(value);
				buffer[offset + 1] = (byte)((value >> 8));
			}
			else
			{
				buffer[offset + 1] = (byte)(value);
				buffer[offset + 0] = (byte)((value >> 8));
			}
		}

		/// <summary>
		/// Writes a 4-byte signed integer to the current stream and advances the stream position by four bytes.
		/// </summary>
		public override void Write(int value)
		{
			// The int overload is named WriteInt; a plain static Write(byte[], int, int, Endian)
			// would clash with the short overload when it is called with an int literal.
			WriteInt(buffer, 0, value, endian);
			OutStream.Write(buffer, 0, 4);
		}

		/// <summary>
		/// Writes a 4-byte signed integer value to the specified buffer, starting at the specified offset and in the specified anden.
		/// </summary>
		public static void WriteInt(byte[] buffer, int offset, int value, Endian endian)
		{
			// Any value other than Endian.Little is written as big endian: 0x01020304 becomes 01
			// 02 03 04, and 04 03 02 01 in little endian.
			if (endian == Endian.Little)
			{
				buffer[offset + 0] = (byte)(value);
				buffer[offset + 1] = (byte)((value >> 8));
				buffer[offset + 2] = (byte)((value >> 16));
				buffer[offset + 3] = (byte)((value >> 24));
			}
			else
			{
				buffer[offset + 3] = (byte)(value);
				buffer[offset + 2] = (byte)((value >> 8));
				buffer[offset + 1] = (byte)((value >> 16));
				buffer[offset + 0] = (byte)((value >> 24));
			}
		}

		/// <summary>
		/// Writes a 8-byte signed integer to the current stream and advances the stream position by eight bytes.
		/// </summary>
		public override void Write(long value)
		{
			Write(buffer, 0, value, endian);
			OutStream.Write(buffer, 0, 8);
		}

		/// <summary>
		/// Writes a 8-byte signed integer value to the specified buffer, starting at the specified offset and in the specified anden.
		/// </summary>
		public static void Write(byte[] buffer, int offset, long value, Endian endian)
		{
			// Each shift keeps only the low 8 bits after the byte cast, so sign extension of
			// negative values does not affect the bytes.
			if (endian == Endian.Little)
			{
				buffer[offset + 0] = (byte)(value);
				buffer[offset + 1] = (byte)((value >> 8));
				buffer[offset + 2] = (byte)((value >> 16));
				buffer[offset + 3] = (byte)((value >> 24));
				buffer[offset + 4] = (byte)((value >> 32));
				buffer[offset + 5] = (byte)((value >> 40));
				buffer[offset + 6] = (byte)((value >> 48));
				buffer[offset + 7] = (byte)((value >> 56));
			}
			else
			{
				buffer[offset + 7] = (byte)(value);
				buffer[offset + 6] = (byte)((value >> 8));
				buffer[offset + 5] = (byte)((value >> 16));
				buffer[offset + 4] = (byte)((value >> 24));
				buffer[offset + 3] = (byte)((value >> 32));
				buffer[offset + 2] = (byte)((value >> 40));
				buffer[offset + 1] = (byte)((value >> 48));
				buffer[offset + 0] = (byte)((value >> 56));
			}
		}

		/// <summary>
		/// Writes a 4-byte floating-point value to the current stream and advances the stream position by four bytes.
		/// </summary>
		public override void Write(float value)
		{
			// Write(byte[], int, float, Endian) comes from another part of this partial class.
			Write(buffer, 0, value, endian);
			OutStream.Write(buffer, 0, 4);
		}

		/// <summary>
		/// Writes a 2-byte unsigned integer to the current stream and advances the stream position by two bytes.
		/// </summary>
		public override void Write(ushort value)
		{
			Write(buffer, 0, value, endian);
			OutStream.Write(buffer, 0, 2);
		}

		/// <summary>
		/// Writes a 2-byte unsigned integer value to the specified buffer, starting at the specified offset and in the specified anden.
		/// </summary>
		public static void Write(byte[] buffer, int offset, ushort value, Endian endian)
		{
			if (endian == Endian.Little)
			{
				buffer[offset + 0] = (byte)(value);
				buffer[offset + 1] = (byte)((value >> 8));
			}
			else
			{
				buffer[offset + 1] = (byte)(value);
				buffer[offset + 0] = (byte)((value >> 8));
			}
		}

		/// <summary>
		/// Writes a 4-byte unsigned integer to the current stream and advances the stream position by four bytes.
		/// </summary>
		public override void Write(uint value)
		{
			Write(buffer, 0, value, endian);
			OutStream.Write(buffer, 0, 4);
		}

		/// <summary>
		/// Writes a 4-byte unsigned integer value to the specified buffer, starting at the specified offset and in the specified anden.
		/// </summary>
		public static void Write(byte[] buffer, int offset, uint value, Endian endian)
		{
			if (endian == Endian.Little)
			{
				buffer[offset + 0] = (byte)(value);
				buffer[offset + 1] = (byte)((value >> 8));
				buffer[offset + 2] = (byte)((value >> 16));
				buffer[offset + 3] = (byte)((value >> 24));
			}
			else
			{
				buffer[offset + 3] = (byte)(value);
				buffer[offset + 2] = (byte)((value >> 8));
				buffer[offset + 1] = (byte)((value >> 16));
				buffer[offset + 0] = (byte)((value >> 24));
			}
		}

		/// <summary>
		/// Writes a 8-byte unsigned integer to the current stream and advances the stream position by eight bytes.
		/// </summary>
		public override void Write(ulong value)
		{
			Write(buffer, 0, value, endian);
			OutStream.Write(buffer, 0, 8);
		}

		/// <summary>
		/// Writes a 8-byte unsigned integer value to the specified buffer, starting at the specified offset and in the specified anden.
		/// </summary>
		public static void Write(byte[] buffer, int offset, ulong value, Endian endian)
		{
			if (endian == Endian.Little)
			{
				buffer[offset + 0] = (byte)(value);
				buffer[offset + 1] = (byte)((value >> 8));
				buffer[offset + 2] = (byte)((value >> 16));
				buffer[offset + 3] = (byte)((value >> 24));
				buffer[offset + 4] = (byte)((value >> 32));
				buffer[offset + 5] = (byte)((value >> 40));
				buffer[offset + 6] = (byte)((value >> 48));
				buffer[offset + 7] = (byte)((value >> 56));
			}
			else
			{
				buffer[offset + 7] = (byte)(value);
				buffer[offset + 6] = (byte)((value >> 8));
				buffer[offset + 5] = (byte)((value >> 16));
				buffer[offset + 4] = (byte)((value >> 24));
				buffer[offset + 3] = (byte)((value >> 32));
				buffer[offset + 2] = (byte)((value >> 40));
				buffer[offset + 1] = (byte)((value >> 48));
				buffer[offset + 0] = (byte)((value >> 56));
			}
		}

		/// <summary>
		/// Gets or sets the byte order (endian) for all the bytes written.
		/// </summary>
		public Endian Endian { get { return this.endian; } set { this.endian = value; } }
	}
}
