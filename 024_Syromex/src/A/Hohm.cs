/*
 * Reads and writes one record whose first sub-chunk holds either text or raw bytes, on top of the
 * kind, parameter and extra header kept by HohmBase. Text content is laid out as an encoding kind
 * int at offset 0, a byte length int at offset 4 and the encoded bytes from offset 16, with all
 * ints in the record's byte order. GetText decodes that many bytes counting back from
 * AKH.I(content.FB). FindText scans a container for the first record of a given kind without
 * building a collection.
 */
using System;
using System.Text;
using Syromex.iTunes;

namespace A;

public class Hohm : HohmBase, EHH
{
	public Hohm(BIH source, BHH order)
		: base(source, order)
	{
	}

	public Hohm(HohmKind kind, JHH encoding, string text, BHH order)
		: base(kind, 2, 0, order)
	{
		SetText(encoding, text);
	}

	public Hohm(HohmKind kind, byte[] data, BHH order)
		: base(kind, 0, 0, order)
	{
		SetData(data);
	}

	internal HIH Content
	{
		// Throws InvalidOperationException when there is no sub-chunk or when ZJH.I rejects the
		// first one, so GetText, SetText(string) and the encoding lookup all need existing
		// content.
		get
		{
			if (chunk.FB.Count <= 0)
			{
				throw new InvalidOperationException();
			}
			HIH content = ZJH.I(chunk.FB[0]);
			if (content == null)
			{
				throw new InvalidOperationException();
			}
			return content;
		}
	}

	public void SetText(string text)
	{
		SetText(GetEncodingKind(), text);
	}

	public string GetText()
	{
		HIH content = Content;
		int length = EndianReader.ToInt32(content.FB, 4, byteOrder);
		return GetEncoding(GetEncodingKind()).GetString(content.FB, (int)AKH.I(content.FB) - length, length);
	}

	public void SetData(byte[] data)
	{
		if (chunk != null && chunk.FB.Count > 0)
		{
			HIH content = ZJH.I(chunk.FB[0]);
			if (content != null)
			{
				content.FB = data;
				return;
			}
		}
		HIH newContent = new HIH(data);
		chunk.FB.I(newContent);
	}

	public byte[] GetData()
	{
		if (chunk != null && chunk.FB.Count > 0)
		{
			HIH content = ZJH.I(chunk.FB[0]);
			if (content != null)
			{
				return BKH.I(content.FB.Clone());
			}
		}
		return OJH.I(0);
	}

	private JHH GetEncodingKind()
	{
		return (JHH)EndianReader.ToInt32(Content.FB, 0, byteOrder);
	}

	private Encoding GetEncoding(JHH kind)
	{
		switch (kind)
		{
		case JHH.I:
			return Encoding.ASCII;
		// The UTF-16 byte order follows the record: big-endian when byteOrder is BHH.Z,
		// little-endian otherwise.
		case JHH.Z:
			if (byteOrder == BHH.Z)
			{
				return Encoding.BigEndianUnicode;
			}
			return Encoding.Unicode;
		case JHH.AB:
			return Encoding.UTF8;
		case JHH.BB:
			return Encoding.GetEncoding(NJH.I(101));
		default:
			return Encoding.Default;
		}
	}

	public void SetText(JHH encoding, string text)
	{
		byte[] bytes;
		// JHH.BB text is stored under JHH.Z as UTF-16 in the record's byte order, so a record
		// written here never keeps JHH.BB as its kind.
		if (encoding == JHH.BB)
		{
			encoding = JHH.Z;
			bytes = GetEncoding(encoding).GetBytes(text);
		}
		else
		{
			bytes = GetEncoding(encoding).GetBytes(text);
		}
		int headerSize = 16;
		byte[] data = OJH.I((int)AKH.I(bytes) + headerSize);
		EndianWriter.PutBytes(data, 0, (int)encoding, byteOrder);
		EndianWriter.PutBytes(data, 4, (int)AKH.I(bytes), byteOrder);
		Array.Copy(bytes, 0, data, headerSize, (int)AKH.I(bytes));
		// An existing first sub-chunk has its bytes replaced; otherwise a new one is appended.
		if (chunk.FB.Count > 0)
		{
			HIH content = ZJH.I(chunk.FB[0]);
			content.FB = data;
			return;
		}
		HIH newContent = new HIH(data);
		chunk.FB.I(newContent);
	}

	public static string FindText(GIH container, HohmKind kind, BHH order)
	{
		foreach (object current in container.FB)
		{
			BIH source = QJH.I(current);
			if (RJH.I(source) == null)
			{
				continue;
			}
			GIH child = SJH.I(source);
			if (TJH.I(child.FB, NJH.I(92)))
			{
				Hohm item = new Hohm(source, order);
				if (item.Kind == kind)
				{
					return item.GetText();
				}
			}
		}
		return string.Empty;
	}
}
