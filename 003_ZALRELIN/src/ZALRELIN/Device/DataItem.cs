/*
 * Tracks rows that keep an original and a current record, so that edits, additions and deletions
 * can be committed or rolled back like rows of a database table. DataItemList stores the rows,
 * attaches each one to itself, and relays change and commit notifications through the events of
 * DataItemListInternal. DataItem<T> works out its state by comparing its old and new record
 * references, and it calls back into its owner list to raise those events and to take itself out
 * of the list. A commit raises Changing, Changed, Commiting and Commited in that order, and
 * OnItemCommited then bumps the list's version counter. DataRecord gives records a shallow Clone,
 * which is used for edit copies.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace ZALRELIN.Device
{
    /// <summary>
    /// Non-generic base through which an item reaches its owner: items call the internal Raise
    /// methods and ListRemove without knowing the list's element types.
    /// </summary>
    public abstract class DataItemListInternal
    {
        /// <summary>
        /// Counter read through SyncVersion; IncVersion raises it by one, at the end of
        /// OnItemCommited and in ListClear.
        /// </summary>
        protected int version = 0;

        public int SyncVersion
        {
            get
            {
                return this.version;
            }
        }

        public event DataItemChangeEventHandler ItemChanging;
        public event DataItemChangeEventHandler ItemChanged;

        public event DataItemCommitEventHandler ItemCommiting;
        public event DataItemCommitEventHandler ItemCommited;

        /// <summary>
        /// Pre-increment returns the new value: a version of 4 becomes 5, and 5 is returned.
        /// </summary>
        public int IncVersion()
        {
            return ++this.version;
        }

        /// <summary>
        /// Lets an item take itself out of the typed list without raising events; items call it
        /// once a deletion or a rolled-back addition is final.
        /// </summary>
        internal abstract void ListRemove(IDataItem item);

        internal void RaiseItemChanging(IDataItem row, DataItemAction action)
        {
            DataItemChangeEventArgs e = new DataItemChangeEventArgs(row, action);
            OnItemChanging(e);
        }

        internal void RaiseItemChanged(IDataItem row, DataItemAction action)
        {
            DataItemChangeEventArgs e = new DataItemChangeEventArgs(row, action);
            OnItemChanged(e);
        }

        internal void RaiseItemCommiting(IDataItem row, DataItemState state)
        {
            DataItemCommitEventArgs e = new DataItemCommitEventArgs(row, state);
            OnItemCommiting(e);
        }

        internal void RaiseItemCommited(IDataItem row, DataItemState state)
        {
            DataItemCommitEventArgs e = new DataItemCommitEventArgs(row, state);
            OnItemCommited(e);
        }

        protected virtual void OnItemChanging(DataItemChangeEventArgs e)
        {
            // The handler is copied to a local before the null test, so a handler that
            // unsubscribes in between cannot cause a null invocation.
            DataItemChangeEventHandler handle = ItemChanging;
            if (handle != null)
            {
                handle(this, e);
            }
        }

        protected virtual void OnItemChanged(DataItemChangeEventArgs e)
        {
            DataItemChangeEventHandler handle = ItemChanged;
            if (handle != null)
            {
                handle(this, e);
            }
        }

        protected virtual void OnItemCommiting(DataItemCommitEventArgs e)
        {
            DataItemCommitEventHandler handle = ItemCommiting;
            if (handle != null)
            {
                handle(this, e);
            }
        }

        protected virtual void OnItemCommited(DataItemCommitEventArgs e)
        {
            DataItemCommitEventHandler handle = ItemCommited;
            if (handle != null)
            {
                handle(this, e);
            }
            // The version rises after the handlers run, so ItemCommited handlers still see the old
            // SyncVersion.
            this.IncVersion();
        }
    }

    /// <summary>
    /// 行列表，一般匹配一张数据库表
    /// </summary>
    public class DataItemList<T, TI> : DataItemListInternal, IDataItemList,
        IList<TI>, ICollection where T : IDataItem, TI
    {
        /// <summary>
        /// Backing store. The interface members cast between TI and T, so a TI argument that is not
        /// a T makes the cast throw InvalidCastException.
        /// </summary>
        private List<T> list;

        public DataItemList()
        {
            this.list = new List<T>();
        }

        public bool Modified
        {
            get
            {
                // True as soon as any row's state shares a bit with Added, Deleted or Modified.
                DataItemState state = DataItemState.Added | DataItemState.Deleted | DataItemState.Modified;
                foreach (T row in list)
                {
                    if ((row.ItemState & state) != 0)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        public TI this[int index]
        {
            get
            {
                return list[index];
            }
            set
            {
                // Deletes the current item and inserts the new one, attached and with events, at
                // its position.
                this.RemoveInternal(this.list[index]);
                // If the old row was Added, Delete took it out of the list and the new row takes
                // its slot; otherwise the old row stays, marked Deleted, and shifts to index + 1,
                // so Count grows by one.
                Insert(index, (T)value);
            }
        }

        public int Count
        {
            get
            {
                return list.Count;
            }
        }

        public bool IsReadOnly
        {
            get
            {
                return ((IList)this.list).IsReadOnly;
            }
        }

        public bool IsSynchronized
        {
            get
            {
                return ((IList)this.list).IsSynchronized;
            }
        }

        public object SyncRoot
        {
            get
            {
                return ((IList)this.list).SyncRoot;
            }
        }

        /// <summary>
        /// The cast is needed because items reach this method through the non-generic base.
        /// </summary>
        internal override void ListRemove(IDataItem item)
        {
            this.list.Remove((T)item);
        }

        /// <summary>
        /// Sorts in place without raising events or changing the version.
        /// </summary>
        public void ListSort(IComparer<T> comparer)
        {
            this.list.Sort(comparer);
        }

        public void ListSort(Comparison<T> comparison)
        {
            this.list.Sort(comparison);
        }

        public void AcceptChanges()
        {
            // Iterates a snapshot, because committing a Deleted row removes it from the list,
            // which would break a foreach over the live list.
            T[] rows = list.ToArray();
            foreach (T row in rows)
            {
                row.AcceptChanges();
            }
        }

        public void AcceptChanges(DataItemState states)
        {
            T[] rows = list.ToArray();
            foreach (T row in rows)
            {
                if ((row.ItemState & states) != 0)
                {
                    row.AcceptChanges();
                }
            }
        }

        public void RejectChanges()
        {
            // Snapshot for the same reason: rolling back an Added row removes it from the list.
            T[] rows = list.ToArray();
            foreach (T row in rows)
            {
                row.RejectChanges();
            }
        }

        /// <summary>
        /// Picks the change set of child rows for a parent row's state: an added parent sends every
        /// child, a modified parent sends only the changed children, and any other parent state
        /// sends none.
        /// </summary>
        public T[] GetSubChanges(DataItemState mainItemState)
        {
            if (mainItemState == DataItemState.Added)
            {
                return list.ToArray();
            }
            else if (mainItemState == DataItemState.Modified)
            {
                return GetChanges(DataItemState.Added | DataItemState.Deleted | DataItemState.Modified);
            }
            else
            {
                return new T[0];
            }
        }

        public T[] GetChanges()
        {
            return GetChanges(DataItemState.Added | DataItemState.Deleted | DataItemState.Modified);
        }

        public void SetModified()
        {
            foreach (T row in this.list)
            {
                row.SetModified();
            }
        }

        public T[] GetChanges(DataItemState states)
        {
            // The capacity is the full count, which is the upper bound on matches.
            List<T> rows = new List<T>(this.Count);
            foreach (T row in this.list)
            {
                if ((row.ItemState & states) != 0)
                {
                    rows.Add(row);
                }
            }
            return rows.ToArray();
        }

        #region IList<T>

        /// <summary>
        /// Attaches and appends without events, unlike Add, which goes through AddInternal.
        /// </summary>
        public void ListAdd(T item)
        {
            item.Attach(this);
            list.Add(item);
        }

        /// <summary>
        /// ListRemove and ListRemoveAt drop rows from storage without calling Delete or raising
        /// events, and the row keeps this list as its owner.
        /// </summary>
        public void ListRemove(T item)
        {
            list.Remove(item);
        }

        public void ListRemoveAt(int index)
        {
            list.RemoveAt(index);
        }

        /// <summary>
        /// Bumps the version, then empties storage with no events; the rows keep their owner
        /// reference.
        /// </summary>
        public void ListClear()
        {
            int version = this.IncVersion();
            list.Clear();
        }

        /// <summary>
        /// Attach runs before RaiseItemChanging, so handlers see the new row as Added (owner set,
        /// no original record) rather than Detached; the second attach inside ListAdd reassigns the
        /// same owner.
        /// </summary>
        private void AddInternal(T item)
        {
            item.Attach(this);
            RaiseItemChanging(item, DataItemAction.Add);
            this.ListAdd(item);
            RaiseItemChanged(item, DataItemAction.Add);
        }

        /// <summary>
        /// Removal through the IList members is a soft delete; DataItem.Delete decides which rows
        /// actually leave the list.
        /// </summary>
        private void RemoveInternal(T item)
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
            RaiseItemChanging(item, DataItemAction.Add);
            list.Insert(index, item);
            RaiseItemChanged(item, DataItemAction.Add);
        }

        public void Insert(int index, TI item)
        {
            Insert(index, (T)item);
        }

        /// <summary>
        /// Returns true when the row was found, even if Delete leaves it in the list as a Deleted
        /// row, so Contains can still be true afterwards.
        /// </summary>
        public bool Remove(TI item)
        {
            int index = IndexOf(item);
            bool result = (index >= 0);
            if (result)
            {
                this.RemoveInternal((T)item);
            }
            return result;
        }

        public void RemoveAt(int index)
        {
            this.RemoveInternal(this.list[index]);
        }

        /// <summary>
        /// 清除当前列表的所有行项
        /// </summary>
        public void Clear()
        {
            // Uses a snapshot because deleting Added rows removes them during the loop; Unchanged
            // and Modified rows remain as Deleted rows, so Count need not drop to zero.
            foreach (T item in list.ToArray())
            {
                this.RemoveInternal(item);
            }
        }

        public int IndexOf(TI item)
        {
            return this.list.IndexOf((T)item);
        }

        public bool Contains(TI item)
        {
            return this.list.Contains((T)item);
        }

        #endregion // IList<T>

        /// <summary>
        /// The first item whose int key is the id, or the default when none has it.
        /// </summary>
        public T Find(int id)
        {
            // Linear scan; rows that do not implement IIntIdKeyDataItem are skipped.
            foreach (T item in this.list)
            {
                IIntIdKeyDataItem keyItem = item as IIntIdKeyDataItem;
                if (keyItem != null && keyItem.Id == id)
                {
                    return item;
                }
            }
            return default(T);
        }

        public T[] ToArray()
        {
            return this.list.ToArray();
        }

        public void CopyTo(T[] array, int arrayIndex)
        {
            this.list.CopyTo(array, arrayIndex);
        }

        /// <summary>
        /// Copies element by element into the TI array; an array too short from arrayIndex onward
        /// makes the indexer throw IndexOutOfRangeException.
        /// </summary>
        public void CopyTo(TI[] array, int arrayIndex)
        {
            for (int i = 0; i < this.list.Count; i++)
            {
                array[i + arrayIndex] = list[i];
            }
        }

        public void CopyTo(Array array, int arrayIndex)
        {
            ((IList)this.list).CopyTo(array, arrayIndex);
        }

        /// <summary>
        /// Collects each row's Record. For DataItem rows this is the edit copy while an edit is
        /// open, and the original record for a Deleted row; a record that is not an R makes the
        /// cast throw.
        /// </summary>
        public R[] GetRecords<R>() where R : DataRecord
        {
            R[] records = new R[this.Count];
            int i = 0;
            foreach (TI ti in this)
            {
                IDataItem item = (IDataItem)ti;
                records[i++] = (R)item.Record;
            }
            return records;
        }

        #region IEnumerable<T> 成员

        /// <summary>
        /// Struct adapter that exposes the list's T enumerator as an IEnumerator&lt;TI&gt;; each
        /// member forwards to the wrapped enumerator.
        /// </summary>
        [Serializable]
        public struct TIEnumerator : IEnumerator<TI>
        {
            private IEnumerator<T> list;

            internal TIEnumerator(IEnumerator<T> list)
            {
                this.list = list;
            }

            #region IEnumerator 成员

            Object IEnumerator.Current
            {
                get
                {
                    return this.list.Current;
                }
            }

            public TI Current
            {
                get
                {
                    return this.list.Current;
                }
            }

            public void Dispose()
            {
            }

            public bool MoveNext()
            {
                return this.list.MoveNext();
            }

            void IEnumerator.Reset()
            {
                this.list.Reset();
            }

            #endregion
        }

        IEnumerator<TI> IEnumerable<TI>.GetEnumerator()
        {
            return new TIEnumerator(this.list.GetEnumerator());
        }

        #endregion

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.list.GetEnumerator();
        }
    }

    /// <summary>
    /// 表示行对象
    /// </summary>
    public abstract class DataItem<T> : IDataItem
        where T : class, ICloneable, new()
    {
        /// <summary>
        /// Null means Detached: ItemState checks the owner before it checks anything else.
        /// </summary>
        protected DataItemListInternal ownerList;
        /// <summary>
        /// oldRecord is the last committed record, newRecord the current one and tempRecord the
        /// copy held between BeginEdit and EndEdit; ItemState compares old and new by reference.
        /// </summary>
        private T oldRecord;
        private T newRecord;
        private T tempRecord;

        /// <summary>
        /// 使用默认构造函数初始化新的 DataItem<T> 实例
        /// </summary>
        public DataItem()
        {
            this.newRecord = new T();
        }

        /// <summary>
        /// 使用指定的记录初始化 DataItem<T> 的新实例
        /// </summary>
        public DataItem(T record)
        {
            // A null record is replaced by a fresh one, so a new item always starts with a current
            // record.
            if (record == null)
            {
                record = new T();
            }
            this.newRecord = record;
        }

        object IDataItem.OriginalRecord { get { return this.OriginalRecord; } }

        object IDataItem.Record
        {
            get
            {
                return this.Record;
            }
        }

        public bool Modified
        {
            get
            {
                return (this.ItemState & (DataItemState.Added | DataItemState.Deleted | DataItemState.Modified)) != 0;
            }
        }

        /// <summary>
        /// 表示项的当前记录（如果编辑过返回临时记录）
        /// </summary>
        public virtual T Record
        {
            get
            {
                // The order is tempRecord, newRecord, oldRecord: an open edit shows first, and a
                // Deleted row, which has no current record, still shows its original.
                if (this.tempRecord != null)
                {
                    return this.tempRecord;
                }
                else if (this.newRecord != null)
                {
                    return this.newRecord;
                }
                else if (this.oldRecord != null)
                {
                    return this.oldRecord;
                }
                return null;
            }
            set
            {
                // A setter call during an open edit replaces only the edit copy, so CancelEdit
                // still restores the current record.
                if (this.tempRecord != null)
                {
                    this.tempRecord = value;
                }
                else
                {
                    this.newRecord = value;
                }
            }
        }

        /// <summary>
        /// 表示项的原始记录
        /// </summary>
        public T OriginalRecord
        {
            get
            {
                // Throws for an Added row, which has never been committed.
                if (this.oldRecord == null)
                {
                    throw new InvalidOperationException("NoOriginalData");
                }
                return this.oldRecord;
            }
        }

        /// <summary>
        /// 表示项的当前记录
        /// </summary>
        public T CurrentRecord
        {
            get
            {
                // Throws for a Deleted row, whose current record was cleared.
                if (this.newRecord == null)
                {
                    throw new InvalidOperationException("NoCurrentData");
                }
                return this.newRecord;
            }
        }

        /// <summary>
        /// 获取该行项的当前状态
        /// </summary>
        public DataItemState ItemState
        {
            // The state follows from references. A new row in a list has old null and new set, so
            // it is Added. After AcceptChanges both point at the same record, so it is Unchanged.
            // Delete clears new, so the row is Deleted, and EndEdit or SetModified puts a
            // different object in new, so it is Modified.
            get
            {
                if (this.ownerList == null)
                {
                    return DataItemState.Detached;
                }
                else if (this.oldRecord == this.newRecord)
                {
                    if (this.oldRecord == null)
                    {
                        return DataItemState.Detached;
                    }
                    return DataItemState.Unchanged;
                }
                else if (this.oldRecord == null)
                {
                    return DataItemState.Added;
                }
                else if (this.newRecord == null)
                {
                    return DataItemState.Deleted;
                }
                return DataItemState.Modified;
            }
        }

        /// <summary>
        /// 获取该行项是否存在于列表中
        /// </summary>
        public bool ItemExists
        {
            get
            {
                DataItemState itemState = this.ItemState;
                return (itemState == DataItemState.Added
                        || itemState == DataItemState.Modified
                        || itemState == DataItemState.Unchanged);
            }
        }

        /// <summary>
        /// 当前值被更改过，指示编辑，删除，添加行项
        /// </summary>
        public bool HasChange
        {
            get
            {
                // Compares references only, so fields changed directly on the shared record of an
                // Unchanged row alter old and new together and do not count as a change.
                return (oldRecord != newRecord);
            }
        }

        /// <summary>
        /// Only sets the owner; it does not add the item to any list.
        /// </summary>
        public void Attach(DataItemListInternal owner)
        {
            this.ownerList = owner;
        }

        /// <summary>
        /// Drops the committed record and any edit copy, so a row attached again with a current
        /// record reads as Added.
        /// </summary>
        public void Detach()
        {
            this.tempRecord = null;
            this.oldRecord = null;
            this.ownerList = null;
        }

        /// <summary>
        /// Clones the current record as the edit copy. An Added row gets no copy and is edited in
        /// place, and a Deleted row gets a null copy, so no edit opens for it. A second call while
        /// an edit is open keeps the first copy.
        /// </summary>
        public void BeginEdit()
        {
            if (this.tempRecord == null)
            {
                if (ItemState != DataItemState.Added)
                {
                    this.tempRecord = CopyRecord(this.newRecord);
                }
            }
        }

        public void EndEdit()
        {
            if (this.ownerList != null)
            {
                // Publishing the copy gives new a different reference from old, which turns an
                // Unchanged row into Modified; nothing happens without an owner, without an open
                // edit or for a Deleted row.
                if (this.newRecord != null && this.tempRecord != null)
                {
                    ownerList.RaiseItemChanging(this, DataItemAction.Change);
                    this.newRecord = this.tempRecord;
                    this.tempRecord = null;
                    ownerList.RaiseItemChanged(this, DataItemAction.Change);
                }
            }
        }

        /// <summary>
        /// Drops the edit copy; edits that an Added row received in place are not undone.
        /// </summary>
        public void CancelEdit()
        {
            this.tempRecord = null;
        }

        /// <summary>
        /// 提交行项的修改
        /// </summary>
        public virtual void AcceptChanges()
        {
            // Any open edit is published first, so it becomes part of the commit.
            EndEdit();
            if (this.ownerList != null && this.newRecord != this.oldRecord)
            {
                // The state is read before the records move; afterwards the row would look
                // Unchanged or Detached.
                DataItemState state = this.ItemState;

                this.ownerList.RaiseItemChanging(this, DataItemAction.Commit);
                if (state == DataItemState.Deleted)
                {
                    // For a Deleted row the original is parked in tempRecord, so that once
                    // oldRecord takes the null newRecord, Record still has a value for the commit
                    // handlers.
                    this.tempRecord = (this.newRecord == null) ? this.oldRecord : this.newRecord;
                }
                this.oldRecord = this.newRecord;
                this.ownerList.RaiseItemChanged(this, DataItemAction.Commit);
                this.ownerList.RaiseItemCommiting(this, state);

                // A committed deletion leaves the list; with both records null the row then reads
                // as Detached while it still holds its owner.
                if (state == DataItemState.Deleted)
                {
                    this.newRecord = null;
                    this.ownerList.ListRemove(this);
                }
                // Raised last, so its handlers see a deleted row already removed, and the list's
                // version rises after them.
                this.ownerList.RaiseItemCommited(this, state);
            }
        }

        /// <summary>
        /// Shallow for DataRecord, whose Clone is MemberwiseClone; other record types decide their
        /// own depth.
        /// </summary>
        private T CopyRecord(T srcRecord)
        {
            if (srcRecord != null)
            {
                return (T)srcRecord.Clone();
            }
            return null;
        }

        /// <summary>
        /// 回滚行项的修改
        /// </summary>
        public void RejectChanges()
        {
            // Any open edit is dropped first.
            CancelEdit();
            if (this.ownerList != null)
            {
                if (this.newRecord != this.oldRecord)
                {
                    DataItemState state = this.ItemState;
                    this.ownerList.RaiseItemChanging(this, DataItemAction.Rollback);

                    // Restores the original for Modified and Deleted rows; an Added row has no
                    // original, so its current record stays until the removal below.
                    if (this.oldRecord != null)
                    {
                        this.newRecord = this.oldRecord;
                    }

                    this.ownerList.RaiseItemChanged(this, DataItemAction.Rollback);
                    // A rolled-back addition is cleared and leaves the list; with both records
                    // null it then reads as Detached.
                    if (state == DataItemState.Added)
                    {
                        this.newRecord = null;
                        this.ownerList.ListRemove(this);
                    }
                }
            }
        }

        /// <summary>
        /// 标记行项为删除状态
        /// </summary>
        public void Delete()
        {
            // Only a row with an owner and a current record can be deleted, so a second Delete
            // does nothing.
            if (this.ownerList != null && this.newRecord != null)
            {
                DataItemState state = this.ItemState;
                this.OnItemChanging(DataItemAction.Delete);
                this.ownerList.RaiseItemChanging(this, DataItemAction.Delete);
                // For an Unchanged row old already equals new; for a Modified row the original is
                // kept and the edited current record is dropped.
                if (this.oldRecord == null)
                {
                    this.oldRecord = this.newRecord;
                }
                this.newRecord = null;
                this.ownerList.RaiseItemChanged(this, DataItemAction.Delete);
                this.OnItemChanged(DataItemAction.Delete);
                // An Added row has nothing committed to delete, so it leaves the list at once; its
                // record is parked in tempRecord, which Record then returns, and with old and new
                // both null the row reads as Detached.
                if (state == DataItemState.Added)
                {
                    this.tempRecord = this.oldRecord;
                    this.oldRecord = null;
                    this.ownerList.ListRemove(this);
                }
            }
        }

        /// <summary>
        /// 设置项为已添加状态，必须是未修改状态
        /// </summary>
        public void SetAdded()
        {
            // Passing this check also means the row has an owner for the calls below; clearing the
            // original then makes the next commit treat the record as new.
            if (this.ItemState != DataItemState.Unchanged)
            {
                throw new InvalidOperationException("SetAddedAndModifiedCalledOnnonUnchanged");
            }
            this.OnItemChanging(DataItemAction.Add);
            this.ownerList.RaiseItemChanging(this, DataItemAction.Add);
            this.oldRecord = null;
            this.ownerList.RaiseItemChanged(this, DataItemAction.Add);
            this.OnItemChanged(DataItemAction.Add);
        }

        /// <summary>
        /// 设置项为已修改状态，必须是未修改状态
        /// </summary>
        public void SetModified()
        {
            // Added rows stay Added. An Unchanged row gets a shallow clone as its current record,
            // which differs by reference, so the row reads as Modified.
            if (this.ItemState != DataItemState.Added)
            {
                if (this.ItemState != DataItemState.Unchanged)
                {
                    throw new InvalidOperationException("SetAddedAndModifiedCalledOnnonUnchanged");
                }
                this.OnItemChanging(DataItemAction.Change);
                this.ownerList.RaiseItemChanging(this, DataItemAction.Change);
                this.newRecord = CopyRecord(this.oldRecord);
                this.ownerList.RaiseItemChanged(this, DataItemAction.Change);
                this.OnItemChanged(DataItemAction.Change);
            }
        }

        /// <summary>
        /// Per-row hooks that Delete, SetAdded and SetModified call around the list notifications,
        /// while EndEdit, AcceptChanges and RejectChanges do not; here they do nothing.
        /// </summary>
        protected virtual void OnItemChanging(DataItemAction action)
        {
        }

        protected virtual void OnItemChanged(DataItemAction action)
        {
        }
    }

    /// <summary>
    /// Base record type whose Clone copies fields shallowly, so reference-type fields of an edit
    /// copy still point at the original's objects.
    /// </summary>
    public class DataRecord : ICloneable
    {
        public DataRecord()
        {
        }

        public virtual object Clone()
        {
            return this.MemberwiseClone();
        }
    }
}
