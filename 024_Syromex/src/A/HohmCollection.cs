/*
 * Specializes ChunkCollection for Hohm records, matching children by the same NJH.I(92) name that
 * HohmBase uses, and adds lookup and update by HohmKind. Every lookup by kind goes through Find,
 * which returns the first record of that kind in collection order. With duplicates, the later
 * records are never read, changed or removed here.
 */
using Syromex.iTunes;

namespace A;

public class HohmCollection : ChunkCollection
{
	public HohmCollection(GIH container, BHH order)
		: base(container, NJH.I(92), order)
	{
	}

	protected override EHH CreateItem(GIH chunk)
	{
		return new Hohm(chunk, byteOrder);
	}

	public void Add(HohmKind kind, string text)
	{
		// New text is stored as JHH.Z unless the kind is a feed URL (JHH.I) or Location (JHH.AB).
		JHH encoding = JHH.Z;
		if (kind == HohmKind.AlbumFeedURL || kind == HohmKind.FeedURL)
		{
			encoding = JHH.I;
		}
		else if (kind == HohmKind.Location)
		{
			encoding = JHH.AB;
		}
		Hohm item = new Hohm(kind, encoding, text, byteOrder);
		AddItem(item);
	}

	public void Add(HohmKind kind, byte[] data)
	{
		Hohm item = new Hohm(kind, data, byteOrder);
		AddItem(item);
	}

	public Hohm Find(HohmKind kind)
	{
		foreach (object current in this)
		{
			Hohm item = YJH.I(current);
			if (item.Kind == kind)
			{
				return item;
			}
		}
		return null;
	}

	public string GetString(HohmKind kind)
	{
		Hohm item = Find(kind);
		if (item != null)
		{
			return item.GetText();
		}
		return string.Empty;
	}

	public bool Remove(HohmKind kind)
	{
		Hohm item = Find(kind);
		if (item != null)
		{
			return RemoveItem(item);
		}
		return false;
	}

	public bool TryGetString(HohmKind kind, out string text)
	{
		Hohm item = Find(kind);
		if (item != null)
		{
			text = item.GetText();
			return true;
		}
		text = string.Empty;
		return false;
	}

	public void SetString(HohmKind kind, string text)
	{
		if (text == null)
		{
			text = string.Empty;
		}
		Hohm item = Find(kind);
		if (item != null)
		{
			// An existing record keeps its current encoding kind; only new records get the
			// encoding chosen by Add.
			item.SetText(text);
		}
		else
		{
			Add(kind, text);
		}
	}

	public byte[] GetBytes(HohmKind kind)
	{
		Hohm item = Find(kind);
		if (item != null)
		{
			return item.GetData();
		}
		return OJH.I(0);
	}

	public bool TryGetBytes(HohmKind kind, out byte[] data)
	{
		Hohm item = Find(kind);
		if (item != null)
		{
			data = item.GetData();
			return true;
		}
		data = null;
		return false;
	}

	public void SetBytes(HohmKind kind, byte[] data)
	{
		// A missing kind with null data adds nothing, while an existing record is given the data
		// as is.
		Hohm item = Find(kind);
		if (item != null)
		{
			item.SetData(data);
		}
		else if (data != null)
		{
			Add(kind, data);
		}
	}

	public bool Contains(HohmKind kind)
	{
		return !ReferenceEquals(Find(kind), XJH.I);
	}
}
