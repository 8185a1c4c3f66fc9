/*
 * Reads fixed-size numbers from a stream in a chosen byte order by overriding BinaryReader's
 * numeric reads. Each Read override first fills the shared buffer with exactly the needed byte
 * count through ReadIntoBuffer. The integer reads then decode it with the matching static ToXxx
 * converter, which callers holding a byte array can also use directly. When the order equals
 * default(BHH), bytes are taken least significant first; any other value takes them most
 * significant first.
 */
using System.IO;
using System.Text;

namespace A;

public partial class EndianReader : BinaryReader
{
	private BHH byteOrder;

	/// <summary>
	/// Every Read override shares this buffer and refills it from offset 0, so it must hold at
	/// least 8 bytes for ReadDouble and ReadInt64.
	/// </summary>
	private byte[] buffer = OJH.I(8);

	public BHH ByteOrder
	{
		get
		{
			return byteOrder;
		}
		set
		{
			byteOrder = value;
		}
	}

	public EndianReader(Stream input, Encoding encoding, BHH order)
		: base(input, encoding)
	{
		byteOrder = order;
	}

	public EndianReader(Stream input, BHH order)
		: this(input, Encoding.UTF8, order)
	{
	}

	public override double ReadDouble()
	{
		ReadIntoBuffer(8);
		return I(buffer, 0, byteOrder);
	}

	public static short ToInt16(byte[] value, int startIndex, BHH order)
	{
		// Example: bytes 0x01, 0x02 give 0x0201 = 513 under default(BHH) and 0x0102 = 258
		// otherwise; the short cast keeps the sign, so 0xFF, 0xFF gives -1.
		if (order == default(BHH))
		{
			return (short)(value[startIndex] | (value[1 + startIndex] << 8));
		}
		return (short)(value[1 + startIndex] | (value[startIndex] << 8));
	}

	public override short ReadInt16()
	{
		ReadIntoBuffer(2);
		return ToInt16(buffer, 0, byteOrder);
	}

	public static int ToInt32(byte[] value, int startIndex, BHH order)
	{
		if (order == default(BHH))
		{
			return value[startIndex] | (value[1 + startIndex] << 8) | (value[2 + startIndex] << 16) | (value[3 + startIndex] << 24);
		}
		return value[3 + startIndex] | (value[2 + startIndex] << 8) | (value[1 + startIndex] << 16) | (value[startIndex] << 24);
	}

	public override int ReadInt32()
	{
		ReadIntoBuffer(4);
		return ToInt32(buffer, 0, byteOrder);
	}

	public static long ToInt64(byte[] value, int startIndex, BHH order)
	{
		if (order == default(BHH))
		{
			// Each half is built as a uint before widening, so a set top bit in the low word is
			// not sign-extended into the upper 32 bits of the result.
			uint low = (uint)(value[startIndex] | (value[1 + startIndex] << 8) | (value[2 + startIndex] << 16) | (value[3 + startIndex] << 24));
			uint high = (uint)(value[4 + startIndex] | (value[5 + startIndex] << 8) | (value[6 + startIndex] << 16) | (value[7 + startIndex] << 24));
			return ((long)high << 32) | low;
		}
		// In the other order the first four bytes form the upper word, so bytes 00 00 00 01 00 00
		// 00 02 give 0x0000000100000002.
		uint upper = (uint)(value[3 + startIndex] | (value[2 + startIndex] << 8) | (value[1 + startIndex] << 16) | (value[startIndex] << 24));
		uint lower = (uint)(value[7 + startIndex] | (value[6 + startIndex] << 8) | (value[5 + startIndex] << 16) | (value[4 + startIndex] << 24));
		return ((long)upper << 32) | lower;
	}

	public override long ReadInt64()
	{
		ReadIntoBuffer(8);
		return ToInt64(buffer, 0, byteOrder);
	}

	public override float ReadSingle()
	{
		ReadIntoBuffer(4);
		return eh(buffer, 0, byteOrder);
	}

	public static ushort ToUInt16(byte[] value, int startIndex, BHH order)
	{
		if (order == default(BHH))
		{
			return (ushort)(value[startIndex] | (value[1 + startIndex] << 8));
		}
		return (ushort)(value[1 + startIndex] | (value[startIndex] << 8));
	}

	public override ushort ReadUInt16()
	{
		ReadIntoBuffer(2);
		return ToUInt16(buffer, 0, byteOrder);
	}

	public static uint ToUInt32(byte[] value, int startIndex, BHH order)
	{
		if (order == default(BHH))
		{
			return (uint)(value[startIndex] | (value[1 + startIndex] << 8) | (value[2 + startIndex] << 16) | (value[3 + startIndex] << 24));
		}
		return (uint)(value[3 + startIndex] | (value[2 + startIndex] << 8) | (value[1 + startIndex] << 16) | (value[startIndex] << 24));
	}

	public override uint ReadUInt32()
	{
		ReadIntoBuffer(4);
		return ToUInt32(buffer, 0, byteOrder);
	}

	public static ulong ToUInt64(byte[] value, int startIndex, BHH order)
	{
		if (order == default(BHH))
		{
			uint low = (uint)(value[startIndex] | (value[1 + startIndex] << 8) | (value[2 + startIndex] << 16) | (value[3 + startIndex] << 24));
			uint high = (uint)(value[4 + startIndex] | (value[5 + startIndex] << 8) | (value[6 + startIndex] << 16) | (value[7 + startIndex] << 24));
			return ((ulong)high << 32) | low;
		}
		uint upper = (uint)(value[3 + startIndex] | (value[2 + startIndex] << 8) | (value[1 + startIndex] << 16) | (value[startIndex] << 24));
		uint lower = (uint)(value[7 + startIndex] | (value[6 + startIndex] << 8) | (value[5 + startIndex] << 16) | (value[4 + startIndex] << 24));
		return ((ulong)upper << 32) | lower;
	}

	public override ulong ReadUInt64()
	{
		ReadIntoBuffer(8);
		return ToUInt64(buffer, 0, byteOrder);
	}

	private void ReadIntoBuffer(int count)
	{
		int offset = 0;
		int read = 0;
		// A single byte comes from ReadByte, which signals end of stream with -1 rather than 0.
		if (count == 1)
		{
			read = BaseStream.ReadByte();
			if (read == -1)
			{
				throw new EndOfStreamException(NJH.I(1));
			}
			buffer[0] = (byte)read;
			return;
		}
		// Stream.Read may return fewer bytes than asked, so the loop keeps reading into the rest
		// of the buffer until count bytes have arrived; a return of 0 means the stream ended early
		// and throws.
		do
		{
			read = BaseStream.Read(buffer, offset, count - offset);
			if (read == 0)
			{
				throw new EndOfStreamException(NJH.I(1));
			}
			offset += read;
		}
		while (offset < count);
	}
}
