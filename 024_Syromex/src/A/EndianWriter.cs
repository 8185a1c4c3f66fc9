/*
 * Writes fixed-size numbers to a stream in a chosen byte order, mirroring EndianReader. Each Write
 * override encodes the value into the shared buffer with a static PutBytes overload or I, then
 * writes just that value's byte count straight to OutStream. The PutBytes overloads are also used
 * on their own to patch numbers inside existing byte arrays, as the chunk collections, Hohm and
 * HohmBase do. default(BHH) puts the least significant byte first; any other order puts it last.
 */
using System.IO;
using System.Text;

namespace A;

public partial class EndianWriter : BinaryWriter
{
	/// <summary>
	/// The field starts as BHH.Z, but both constructors overwrite it with their order argument.
	/// </summary>
	private BHH byteOrder = BHH.Z;

	/// <summary>
	/// Every Write override shares this buffer; the 8-byte writes for double, long and ulong need
	/// it to hold at least 8 bytes.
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

	public EndianWriter(Stream output, Encoding encoding, BHH order)
		: base(output, encoding)
	{
		byteOrder = order;
	}

	public EndianWriter(Stream output, BHH order)
		: this(output, Encoding.UTF8, order)
	{
	}

	public override void Write(double value)
	{
		I(buffer, 0, value, byteOrder);
		base.OutStream.Write(buffer, 0, 8);
	}

	public override void Write(short value)
	{
		PutBytes(buffer, 0, value, byteOrder);
		// Only the 2 bytes just encoded are written; the rest of buffer may still hold bytes from
		// an earlier value.
		base.OutStream.Write(buffer, 0, 2);
	}

	public static void PutBytes(byte[] target, int startIndex, short value, BHH order)
	{
		// Example: 0x0102 becomes 02 01 under default(BHH) and 01 02 otherwise.
		if (order == default(BHH))
		{
			target[startIndex] = (byte)value;
			target[1 + startIndex] = (byte)(value >> 8);
		}
		else
		{
			target[1 + startIndex] = (byte)value;
			target[startIndex] = (byte)(value >> 8);
		}
	}

	public override void Write(int value)
	{
		PutBytes(buffer, 0, value, byteOrder);
		base.OutStream.Write(buffer, 0, 4);
	}

	public static void PutBytes(byte[] target, int startIndex, int value, BHH order)
	{
		// Example: 0x01020304 becomes 04 03 02 01 under default(BHH) and 01 02 03 04 otherwise.
		// Each byte cast keeps only the low 8 bits, so the arithmetic shift of a negative value
		// does no harm.
		if (order == default(BHH))
		{
			target[startIndex] = (byte)value;
			target[1 + startIndex] = (byte)(value >> 8);
			target[2 + startIndex] = (byte)(value >> 16);
			target[3 + startIndex] = (byte)(value >> 24);
		}
		else
		{
			target[3 + startIndex] = (byte)value;
			target[2 + startIndex] = (byte)(value >> 8);
			target[1 + startIndex] = (byte)(value >> 16);
			target[startIndex] = (byte)(value >> 24);
		}
	}

	public override void Write(long value)
	{
		PutBytes(buffer, 0, value, byteOrder);
		base.OutStream.Write(buffer, 0, 8);
	}

	public static void PutBytes(byte[] target, int startIndex, long value, BHH order)
	{
		// Bytes 0 to 7 receive the value from least to most significant byte here; the else branch
		// stores the same bytes in reverse positions.
		if (order == default(BHH))
		{
			target[startIndex] = (byte)value;
			target[1 + startIndex] = (byte)(value >> 8);
			target[2 + startIndex] = (byte)(value >> 16);
			target[3 + startIndex] = (byte)(value >> 24);
			target[4 + startIndex] = (byte)(value >> 32);
			target[5 + startIndex] = (byte)(value >> 40);
			target[6 + startIndex] = (byte)(value >> 48);
			target[7 + startIndex] = (byte)(value >> 56);
		}
		else
		{
			target[7 + startIndex] = (byte)value;
			target[6 + startIndex] = (byte)(value >> 8);
			target[5 + startIndex] = (byte)(value >> 16);
			target[4 + startIndex] = (byte)(value >> 24);
			target[3 + startIndex] = (byte)(value >> 32);
			target[2 + startIndex] = (byte)(value >> 40);
			target[1 + startIndex] = (byte)(value >> 48);
			target[startIndex] = (byte)(value >> 56);
		}
	}

	public override void Write(float value)
	{
		I(buffer, 0, value, byteOrder);
		base.OutStream.Write(buffer, 0, 4);
	}

	public override void Write(ushort value)
	{
		PutBytes(buffer, 0, value, byteOrder);
		base.OutStream.Write(buffer, 0, 2);
	}

	public static void PutBytes(byte[] target, int startIndex, ushort value, BHH order)
	{
		// The layout matches the short overload; the unsigned value shifts in zeros, which the
		// byte casts would discard anyway.
		if (order == default(BHH))
		{
			target[startIndex] = (byte)value;
			target[1 + startIndex] = (byte)(value >> 8);
		}
		else
		{
			target[1 + startIndex] = (byte)value;
			target[startIndex] = (byte)(value >> 8);
		}
	}

	public override void Write(uint value)
	{
		PutBytes(buffer, 0, value, byteOrder);
		base.OutStream.Write(buffer, 0, 4);
	}

	public static void PutBytes(byte[] target, int startIndex, uint value, BHH order)
	{
		if (order == default(BHH))
		{
			target[startIndex] = (byte)value;
			target[1 + startIndex] = (byte)(value >> 8);
			target[2 + startIndex] = (byte)(value >> 16);
			target[3 + startIndex] = (byte)(value >> 24);
		}
		else
		{
			target[3 + startIndex] = (byte)value;
			target[2 + startIndex] = (byte)(value >> 8);
			target[1 + startIndex] = (byte)(value >> 16);
			target[startIndex] = (byte)(value >> 24);
		}
	}

	public override void Write(ulong value)
	{
		PutBytes(buffer, 0, value, byteOrder);
		base.OutStream.Write(buffer, 0, 8);
	}

	public static void PutBytes(byte[] target, int startIndex, ulong value, BHH order)
	{
		if (order == default(BHH))
		{
			target[startIndex] = (byte)value;
			target[1 + startIndex] = (byte)(value >> 8);
			target[2 + startIndex] = (byte)(value >> 16);
			target[3 + startIndex] = (byte)(value >> 24);
			target[4 + startIndex] = (byte)(value >> 32);
			target[5 + startIndex] = (byte)(value >> 40);
			target[6 + startIndex] = (byte)(value >> 48);
			target[7 + startIndex] = (byte)(value >> 56);
		}
		else
		{
			target[7 + startIndex] = (byte)value;
			target[6 + startIndex] = (byte)(value >> 8);
			target[5 + startIndex] = (byte)(value >> 16);
			target[4 + startIndex] = (byte)(value >> 24);
			target[3 + startIndex] = (byte)(value >> 32);
			target[2 + startIndex] = (byte)(value >> 40);
			target[1 + startIndex] = (byte)(value >> 48);
			target[startIndex] = (byte)(value >> 56);
		}
	}
}
