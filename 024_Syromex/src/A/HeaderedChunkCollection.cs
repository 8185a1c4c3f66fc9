/*
 * Works like ChunkCollection over the child chunks whose names match childName, but also records a
 * header chunk during the same scan and keeps the item count there rather than in the container.
 * UpdateCount is attached to container.FB and container.GB and writes items.Count as a 4-byte int
 * at offset 0 of header.FB, so it relies on the constructor having found a header. Name and
 * collectionType are stored for callers and subclasses.
 */
using System;
using System.Collections;

namespace A;

public abstract class HeaderedChunkCollection : ICollection, IEnumerable
{
	private ArrayList items;

	protected BHH byteOrder = BHH.Z;

	protected GIH container;

	protected CIH header;

	protected int collectionType;

	private string name;

	public string Name => name;

	public int Count => items.Count;

	public bool IsSynchronized => items.IsSynchronized;

	public object SyncRoot => items.SyncRoot;

	public EHH this[int index] => PJH.I(items[index]);

	public HeaderedChunkCollection(GIH container, string childName, string headerName, string name, BHH order, int collectionType)
	{
		items = new ArrayList();
		byteOrder = order;
		this.collectionType = collectionType;
		this.container = container;
		foreach (object current in container.FB)
		{
			BIH chunk = QJH.I(current);
			if (RJH.I(chunk) != null)
			{
				GIH child = SJH.I(chunk);
				if (TJH.I(child.FB, childName))
				{
					EHH item = CreateItem(child);
					items.Add(item);
					OnItemAdded(item);
				}
			}
			else if (UJH.I(chunk) != null)
			{
				// Chunks rejected by RJH.I but accepted by UJH.I are header candidates; when
				// several match headerName, the last one scanned becomes header.
				if (TJH.I(VJH.I(chunk).FB, headerName))
				{
					header = VJH.I(chunk);
				}
			}
		}
		this.name = name;
		container.FB += UpdateCount;
		container.GB += UpdateCount;
	}

	private void UpdateCount(object sender, DIH e)
	{
		EndianWriter.PutBytes(header.FB, 0, items.Count, byteOrder);
	}

	protected abstract EHH CreateItem(GIH chunk);

	protected virtual void OnItemAdded(EHH item)
	{
	}

	protected virtual void OnItemRemoved(EHH item)
	{
	}

	protected void AddItem(EHH item)
	{
		items.Add(item);
		container.FB.I(item.I);
		OnItemAdded(item);
	}

	public bool RemoveItem(EHH item)
	{
		items.Remove(item);
		container.FB.AB(item.I);
		OnItemRemoved(item);
		return true;
	}

	public bool RemoveAt(int index)
	{
		EHH item = this[index];
		return RemoveItem(item);
	}

	public void CopyTo(Array array, int index)
	{
		items.CopyTo(array, index);
	}

	public IEnumerator GetEnumerator()
	{
		return items.GetEnumerator();
	}
}
