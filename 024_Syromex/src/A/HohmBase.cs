/*
 * Holds one record chunk and reads its header fields in place: Kind from offset 0, Parameter from
 * offset 4 (also writable) and Extra from offset 8, each a 4-byte int in byteOrder. The second
 * constructor writes the same three fields into a new header.
 */
using Syromex.iTunes;

namespace A;

public class HohmBase
{
	protected GIH chunk;

	protected BHH byteOrder;

	public HohmKind Kind => (HohmKind)EndianReader.ToInt32(chunk.FB, 0, byteOrder);

	public int Parameter
	{
		get
		{
			return EndianReader.ToInt32(chunk.FB, 4, byteOrder);
		}
		set
		{
			EndianWriter.PutBytes(chunk.FB, 4, value, byteOrder);
		}
	}

	public int Extra => EndianReader.ToInt32(chunk.FB, 8, byteOrder);

	public BIH I => chunk;

	public HohmBase(BIH source, BHH order)
	{
		byteOrder = order;
		chunk = VIH.I(source, NJH.I(92));
	}

	public HohmBase(HohmKind kind, int parameter, int extra, BHH order)
	{
		byteOrder = order;
		byte[] header = OJH.I(12);
		EndianWriter.PutBytes(header, 0, (int)kind, order);
		EndianWriter.PutBytes(header, 4, parameter, order);
		EndianWriter.PutBytes(header, 8, extra, order);
		chunk = new GIH(NJH.I(92), header);
	}
}
