/*
 * Presents the container's child chunks whose names match childName as an ICollection of EHH
 * items. The list is built by the constructor's scan and is changed afterwards only through
 * AddItem and RemoveItem, which update the list and container.FB together and then call the
 * subclass hooks. UpdateCount is attached to container.FB and container.GB and writes items.Count
 * as a 4-byte int at offset 0 of container.FB in byteOrder.
 */
using System;
using System.Collections;

namespace A;

public abstract class ChunkCollection : ICollection, IEnumerable
{
	private ArrayList items;

	protected GIH container;

	protected BHH byteOrder;

	public int Count => items.Count;

	public bool IsSynchronized => items.IsSynchronized;

	public object SyncRoot => items.SyncRoot;

	public EHH this[int index] => PJH.I(items[index]);

	public ChunkCollection(GIH container, string childName, BHH order)
	{
		items = new ArrayList();
		this.container = container;
		byteOrder = order;
		foreach (object current in container.FB)
		{
			BIH chunk = QJH.I(current);
			if (RJH.I(chunk) == null)
			{
				continue;
			}
			GIH child = SJH.I(chunk);
			if (TJH.I(child.FB, childName))
			{
				EHH item = CreateItem(child);
				items.Add(item);
				OnItemAdded(item);
			}
		}
		container.FB += UpdateCount;
		container.GB += UpdateCount;
	}

	private void UpdateCount(object sender, DIH e)
	{
		EndianWriter.PutBytes(container.FB, 0, items.Count, byteOrder);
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

	protected bool RemoveItem(EHH item)
	{
		// The item is removed from the list and from container.FB without checking that it was
		// there, and the method returns true in every case.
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
