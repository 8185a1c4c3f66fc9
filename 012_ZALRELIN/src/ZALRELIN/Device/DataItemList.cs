/*
 * Holds items of type T in an ordered list while exposing them through the item interface TI, and
 * drives their change tracking. Public add and insert attach each item and raise the inherited
 * ItemChanging and ItemChanged events. Public removal only calls the item's Delete, so unchanged
 * or modified items stay in the list as Deleted until AcceptChanges, while added ones drop out at
 * once through ListRemove. The List-prefixed methods change the storage without events or state
 * changes. Bulk accept and reject delegate to each item, which may remove itself from this list
 * during the call.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace ZALRELIN.Device
{
    /// <summary>
    /// T must be both an IDataItem and a TI, so items can be handed out as TI and cast back when
    /// they come in; a TI argument that is not a T throws InvalidCastException.
    /// </summary>
    [Obfuscation]
    public class DataItemList<T, TI> : DataItemListInternal, IDataItemList, IList<TI>, ICollection
        where T : IDataItem, TI
    {
        List<T> list;

        public DataItemList()
        {
            list = new List<T>();
        }

        public override void ListRemove(IDataItem item)
        {
            list.Remove((T)item);
        }

        public void ListSort(Comparison<T> comparison)
        {
            list.Sort(comparison);
        }
        public void ListSort(IComparer<T> comparer)
        {
            list.Sort(comparer);
        }

        public void AcceptChanges()
        {
            // Iterates a snapshot because accepting a deleted item removes it from the list, which
            // would break enumeration of the live list.
            foreach (var item in list.ToArray())
            {
                item.AcceptChanges();
            }
        }
        public void AcceptChanges(DataItemState states)
        {
            foreach (var item in list.ToArray())
            {
                if ((item.ItemState & states) != DataItemState.None)
                    item.AcceptChanges();
            }
        }
        public void RejectChanges()
        {
            // A snapshot again, since rejecting an added item removes it.
            foreach (var item in list.ToArray())
            {
                item.RejectChanges();
            }
        }

        public T[] GetSubChanges(DataItemState mainItemState)
        {
            // Example: a state of Added returns every item, Modified returns only the changed
            // items, and any other state returns an empty array.
            if (mainItemState == DataItemState.Added)
                return list.ToArray();
            else if (mainItemState == DataItemState.Modified)
                return GetChanges(DataItemState.Added | DataItemState.Modified | DataItemState.Deleted);
            else
                return new T[0];
        }
        public T[] GetChanges()
        {
            return GetChanges(DataItemState.Added | DataItemState.Modified | DataItemState.Deleted);
        }
        public void SetModified()
        {
            // Iterates the live list. The first item that is Modified or Deleted throws, and the
            // items before it stay marked.
            foreach (var item in list)
            {
                item.SetModified();
            }
        }

        public bool Modified
        {
            get
            {
                DataItemState mask = DataItemState.Added | DataItemState.Modified | DataItemState.Deleted;
                foreach (var item in list)
                {
                    if ((item.ItemState & mask) != DataItemState.None)
                        return true;
                }
                return false;
            }
        }


        public T[] GetChanges(DataItemState states)
        {
            // The local list shadows the field and is sized to the full count, which includes
            // deleted items.
            var list = new List<T>(this.Count);
            foreach (var item in this.list)
            {
                if ((item.ItemState & states) != DataItemState.None)
                    list.Add(item);
            }

            return list.ToArray();
        }

        /// <summary>
        /// Attaches and stores the item without raising events.
        /// </summary>
        public void ListAdd(T item)
        {
            item.Attach(this);
            list.Add(item);

        }

        public void ListRemove(T item)
        {
            list.Remove(item);
        }

        public void ListRemoveAt(int index)
        {
            list.RemoveAt(index);
        }

        public void ListClear()
        {
            // Bumps the version before emptying the storage; the items are neither detached nor
            // notified.
            this.IncVersion();
            list.Clear();

        }

        void AddInternal(T item)
        {
            item.Attach(this);

            // Changing fires after Attach, so handlers see the item as attached and Added. ListAdd
            // attaches it a second time, which with DataItem only reassigns the same owner.
            this.RaiseItemChanging(item, DataItemAction.Add);
            this.ListAdd(item);
            this.RaiseItemChanged(item, DataItemAction.Add);

        }

        void RemoveInternal(T item)
        {
            item.Delete();
        }

        public virtual void Add(T item)
        {
            AddInternal(item);
        }

        public void Add(TI item)
        {
            Add((T)item);
        }

        public void Insert(int index, T item)
        {
            item.Attach(this);

            this.RaiseItemChanging(item, DataItemAction.Add);
            list.Insert(index, item);
            this.RaiseItemChanged(item, DataItemAction.Add);
        }

        public void Insert(int index, TI item)
        {
            this.Insert(index, (T)item);
        }

        /// <summary>
        /// Returns true whenever the item is found, even though an unchanged or modified item stays
        /// in the list as Deleted.
        /// </summary>
        public bool Remove(TI item)
        {
            var index = this.IndexOf(item);
            bool success = index >= 0;
            if (success)
                RemoveInternal((T)item);
            return success;
        }

        public void RemoveAt(int index)
        {
            RemoveInternal(list[index]);
        }

        public void Clear()
        {
            // Walks backwards because deleting an added item removes it and shifts the items after
            // it. A failure on one item is swallowed so the rest are still deleted.
            for (int i = list.Count - 1; i >= 0; i--)
            {
                try
                {
                    RemoveInternal(list[i]);
                }
                catch { }
            }
        }

        public int IndexOf(TI item)
        {
            return list.IndexOf((T)item);
        }

        public bool Contains(TI item)
        {
            return list.Contains((T)item);
        }

        public T[] ToArray()
        {
            return list.ToArray();
        }

        public void CopyTo(T[] array, int arrayIndex)
        {
            list.CopyTo(array, arrayIndex);

        }
        public void CopyTo(TI[] array, int arrayIndex)
        {
            for (int i = 0; i < list.Count; i++)
            {
                array[i + arrayIndex] = (TI)list[i];
            }
        }
        public void CopyTo(Array array, int arrayIndex)
        {
            ((ICollection)list).CopyTo(array, arrayIndex);
        }

        public TI this[int index]
        {
            get
            {
                return list[index];
            }
            // Deletes the current item and inserts the new one, attached and with events, at its position.
            set
            {
                // Example: replacing an Unchanged item at index 2 marks it Deleted but keeps it,
                // so the new item lands at 2 and the deleted one moves to 3. An Added item is
                // removed first, so the new one takes its slot.
                RemoveInternal(list[index]);
                this.Insert(index, (T)value);
            }
        }

        /// <summary>
        /// Count includes deleted items, whose Record still returns their last data, so the array
        /// covers every stored item; a record that is not an R throws InvalidCastException.
        /// </summary>
        public R[] GetRecords<R>() where R : DataRecord
        {
            R[] records = new R[Count];

            int i = 0;
            foreach (IDataItem item in this)
            {
                records[i++] = (R)item.Record;
            }

            return records;

        }




        public int Count
        {
            get
            {
                return list.Count;
            }
        }

        /// <summary>
        /// Counts only Unchanged and Modified items, so added and deleted ones are both left out.
        /// </summary>
        public int ExitsCount
        {
            get
            {
                int count = 0;
                foreach (IDataItem item in list)
                {
                    switch (item.ItemState)
                    {
                        case DataItemState.Unchanged:
                        case DataItemState.Modified:
                            count++;
                            break;
                    }
                }
                return count;
            }
        }

        public bool IsReadOnly
        {
            get
            {
                return ((IList)list).IsReadOnly;
            }
        }

        public bool IsSynchronized
        {
            get
            {
                return ((ICollection)list).IsSynchronized;
            }
        }

        public object SyncRoot
        {
            get
            {
                return ((ICollection)list).SyncRoot;
            }
        }

        /// <summary>
        /// Adapts the T enumerator to IEnumerator&lt;TI&gt;; each T converts to TI through the
        /// generic constraint.
        /// </summary>
        [Serializable]
        public struct TIEnumerator : IEnumerator<TI>
        {
            IEnumerator<T> list;
            internal TIEnumerator(IEnumerator<T> list)
            {
                this.list = list;
            }

            public void Dispose()

            {
            }

            public bool MoveNext()
            {
                return list.MoveNext();
            }

            public TI Current
            {
                get { return list.Current; }
            }

            #region IEnumerator Members

            object IEnumerator.Current
            {
                get { return list.Current; }
            }

            void IEnumerator.Reset()
            {
                list.Reset();
            }

            #endregion
        }


        #region IEnumerable<TI> Members

        IEnumerator<TI> IEnumerable<TI>.GetEnumerator()
        {
            // Wraps the list's own enumerator, so changing the list during enumeration still
            // throws on the next MoveNext.
            return new TIEnumerator(list.GetEnumerator());
        }

        #endregion

        #region IEnumerable Members

        IEnumerator IEnumerable.GetEnumerator()
        {
            return ((IEnumerable)list).GetEnumerator();
        }

        #endregion
    }
}
