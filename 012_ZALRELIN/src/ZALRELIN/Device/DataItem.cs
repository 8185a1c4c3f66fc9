    /*
     * Tracks one record through an edit-and-commit cycle using three references: the committed
     * original, the current record and a pending edit copy. The item state is never stored.
     * ItemState derives it from which of the first two are null or the same object, so every
     * operation works by reassigning those references. Each change runs the item's own
     * OnItemChanging/OnItemChanged hooks and, when the item is attached, the owning list's
     * matching events around the swap. Attached items leave the list once they no longer exist. A
     * typical cycle is BeginEdit, setting Record, EndEdit, then AcceptChanges or RejectChanges.
     */
    using System;


namespace ZALRELIN.Device
{
    /// <summary>
    /// T must be cloneable so BeginEdit and SetModified can take a separate copy, and constructible
    /// so a missing record can be replaced by an empty one.
    /// </summary>
    public abstract class DataItem<T> : IDataItem
        where T : class, ICloneable, new()
    {
        protected IDataItemListInternal ownerList;
        /// <summary>
        /// oldRecord is the committed original and newRecord the current record; they are compared
        /// by reference, so two distinct but equal records still count as a change.
        /// </summary>
        T oldRecord, newRecord;
        /// <summary>
        /// tempRecord holds the copy being edited between BeginEdit and EndEdit. After a deleted
        /// item is committed, or an added item is deleted, it keeps the last record so Record still
        /// returns it.
        /// </summary>
        T tempRecord;


        public DataItem()
        {
            // A new item has no original, so once attached it reports Added.
            this.newRecord = new T();
        }
        public DataItem(T record)
        {
            // A null argument is replaced by an empty record so the item always starts with a
            // current record.
            if (record == null)
                record = new T();
            this.newRecord = record;
        }

        public void Attach(IDataItemListInternal owner)
        {
            this.ownerList = owner;
        }

        public void Detach()
        {
            // The current record is kept while the original is cleared, so if the item is attached
            // again it reports Added.
            this.tempRecord = null;
            this.oldRecord = null;
            this.ownerList = null;
        }

        public void BeginEdit()
        {
            // Added items get no copy, so Record writes go straight to the current record. A
            // repeated call keeps the existing edit copy, and a deleted item gets none because
            // cloning a null current record yields null.
            if (this.tempRecord == null && this.ItemState != DataItemState.Added)
            {
                this.tempRecord = CopyRecord(this.newRecord);
            }

        }
        public void EndEdit()
        {
            // Does nothing without a pending edit, or when the current record has been deleted.
            if (this.newRecord != null && this.tempRecord != null)
            {

                if (ownerList != null)
                {
                    // The item hook runs before the list's Changing event and after its Changed
                    // event, so list handlers see the swap nested inside the item's own
                    // notifications.
                    OnItemChanging(DataItemAction.Modify);
                    ownerList.RaiseItemChanging(this, DataItemAction.Modify);

                    // Installing the edit copy as the current record makes it differ from the
                    // original, so an Unchanged item now reports Modified.
                    this.newRecord = tempRecord;
                    this.tempRecord = null;

                    ownerList.RaiseItemChanged(this, DataItemAction.Modify);
                    OnItemChanged(DataItemAction.Modify);
                }
                else
                {
                    OnItemChanging(DataItemAction.Modify);


                    this.newRecord = tempRecord;
                    this.tempRecord = null;


                    OnItemChanged(DataItemAction.Modify);
                }
            }
        }
        public void CancelEdit()
        {
            this.tempRecord = null;
        }

        public virtual void AcceptChanges()
        {
            // A pending edit is applied first so that it becomes part of what is committed.
            this.EndEdit();
            // When both references are the same object, as for an Unchanged item, there is nothing
            // to commit and no events fire.
            if (this.newRecord != this.oldRecord)
            {
                if (ownerList != null)
                {
                    // The state is captured before the swap because afterwards the references
                    // match and ItemState no longer shows what changed.
                    var oldItemState = this.ItemState;

                    OnItemChanging(DataItemAction.AcceptChanges);
                    ownerList.RaiseItemChanging(this, DataItemAction.AcceptChanges);

                    // For a deleted item the current record is null, so the original is kept in
                    // tempRecord, where the Record getter still finds it after both slots are
                    // cleared.
                    if (oldItemState == DataItemState.Deleted)
                        this.tempRecord = this.newRecord != null ? this.newRecord : this.oldRecord;
                    // Copying the current reference into the original turns Added or Modified into
                    // Unchanged, and Deleted into Detached since both become null.
                    this.oldRecord = this.newRecord;

                    ownerList.RaiseItemChanged(this, DataItemAction.AcceptChanges);
                    OnItemChanged(DataItemAction.AcceptChanges);

                    // Commit events receive the state from before acceptance, so handlers know
                    // whether the item had been Added, Modified or Deleted.
                    ownerList.RaiseItemCommiting(this, oldItemState);

                    if (oldItemState == DataItemState.Deleted)
                    {
                        newRecord = null;
                        // A committed deletion leaves the list before ItemCommited fires, and the
                        // list's base handler for that event then bumps its version.
                        ownerList.ListRemove(this);
                    }

                    ownerList.RaiseItemCommited(this, oldItemState);
                }
                else
                {
                    var oldItemState = this.ItemState;

                    OnItemChanging(DataItemAction.AcceptChanges);

                    if (oldItemState == DataItemState.Deleted)
                        this.tempRecord = this.newRecord != null ? this.newRecord : this.oldRecord;
                    this.oldRecord = this.newRecord;

                    OnItemChanged(DataItemAction.AcceptChanges);


                    if (oldItemState == DataItemState.Deleted)
                        newRecord = null;

                }
            }
        }
        T CopyRecord(T srcRecord)
        {
            if (srcRecord != null)
                return (T)srcRecord.Clone();
            return null;
        }

        public void RejectChanges()
        {
            this.CancelEdit();
            // Only items whose original and current records differ have anything to roll back.
            if (this.newRecord != this.oldRecord)
            {
                if (ownerList != null)
                {
                    var oldItemState = this.ItemState;

                    OnItemChanging(DataItemAction.RejectChanges);
                    ownerList.RaiseItemChanging(this, DataItemAction.RejectChanges);

                    // With an original, the current record is put back to it, reverting Modified
                    // or Deleted to Unchanged. An added item has no original, so its record stays
                    // in place while the events fire.
                    if (this.oldRecord != null)
                    {
                        this.newRecord = this.oldRecord;
                    }

                    ownerList.RaiseItemChanged(this, DataItemAction.RejectChanges);
                    OnItemChanged(DataItemAction.RejectChanges);


                    // A rejected addition is cleared and removed from the list after the Changed
                    // events, leaving it Detached.
                    if (oldItemState == DataItemState.Added)
                    {
                        newRecord = null;
                        ownerList.ListRemove(this);
                    }
                }
                else
                {
                    var oldItemState = this.ItemState;

                    OnItemChanging(DataItemAction.RejectChanges);

                    if (this.oldRecord != null)
                    {
                        this.newRecord = this.oldRecord;
                    }


                    OnItemChanged(DataItemAction.RejectChanges);

                    if (oldItemState == DataItemState.Added)
                        newRecord = null;


                }
            }
        }

        public void Delete()
        {
            // Items that are already deleted have no current record and are skipped.
            if (this.newRecord != null)
            {
                if (ownerList != null)
                {
                    var oldItemState = this.ItemState;

                    OnItemChanging(DataItemAction.Delete);
                    ownerList.RaiseItemChanging(this, DataItemAction.Delete);

                    // Deleting keeps the committed original and clears the current record. An added
                    // item has no original, so its current record moves into the original slot and
                    // the events report Deleted.
                    if (this.oldRecord == null)
                        this.oldRecord = this.newRecord;
                    this.newRecord = null;

                    ownerList.RaiseItemChanged(this, DataItemAction.Delete);
                    OnItemChanged(DataItemAction.Delete);

                    // A deleted addition is not kept as a pending deletion. Its record moves into
                    // tempRecord, the original is cleared so the state becomes Detached, and the
                    // item leaves the list at once.
                    if (oldItemState == DataItemState.Added)
                    {
                        this.tempRecord = this.oldRecord;
                        this.oldRecord = null;
                        ownerList.ListRemove(this);
                    }
                }
                else
                {
                    var oldItemState = this.ItemState;

                    OnItemChanging(DataItemAction.Delete);
                    if (this.oldRecord == null)
                        this.oldRecord = this.newRecord;
                    this.newRecord = null;
                    OnItemChanged(DataItemAction.Delete);

                    if (oldItemState == DataItemState.Added)
                    {
                        this.tempRecord = this.oldRecord;
                        this.oldRecord = null;
                    }


                }
            }
        }
        public void SetAdded()
        {
            // Only Unchanged items may be marked. Clearing the original then makes the current
            // record look new, so the item reports Added.
            if (this.ItemState != DataItemState.Unchanged)
                throw new InvalidOperationException("SetAddedAndModifiedCalledOnnonUnchanged");

            OnItemChanging(DataItemAction.Add);
            if (ownerList != null)
            {
                ownerList.RaiseItemChanging(this, DataItemAction.Add);
            }

            this.oldRecord = null;

            if (ownerList != null)
            {
                ownerList.RaiseItemChanged(this, DataItemAction.Add);
            }
            OnItemChanged(DataItemAction.Add);

        }

        public void SetModified()
        {
            // Added items already count as changed and are left alone; any other item must be
            // Unchanged.
            if (this.ItemState != DataItemState.Added)
            {
                if (this.ItemState != DataItemState.Unchanged)
                    throw new InvalidOperationException("SetAddedAndModifiedCalledOnnonUnchanged");

                OnItemChanging(DataItemAction.Modify);
                if (ownerList != null)
                {
                    ownerList.RaiseItemChanging(this, DataItemAction.Modify);
                }

                // A clone of the original gives the current record a different reference, which
                // alone makes ItemState report Modified even though the data is equal.
                this.newRecord = this.CopyRecord(this.oldRecord);

                if (ownerList != null)
                {
                    ownerList.RaiseItemChanged(this, DataItemAction.Modify);
                }
                OnItemChanged(DataItemAction.Modify);
            }
        }

        /// <summary>
        /// Empty hooks for derived items; they run around every state change, attached or not.
        /// </summary>
        protected virtual void OnItemChanging(DataItemAction action)
        {

        }
        protected virtual void OnItemChanged(DataItemAction action)
        {

        }

        public bool Modified
        {
            get
            {
                // DataItemState is tested as flags: any of Added, Modified or Deleted means there
                // is something to commit.
                return (this.ItemState & (DataItemState.Added | DataItemState.Modified | DataItemState.Deleted)) != 0;
            }
        }

        /// <summary>
        /// Prefers the edit copy, then the current record, then the original, so a deleted item
        /// still exposes its last committed data.
        /// </summary>
        public virtual T Record
        {
            get
            {
                if (this.tempRecord != null)
                    return this.tempRecord;
                if (this.newRecord != null)
                    return this.newRecord;
                else if (this.oldRecord != null)
                    return this.oldRecord;
                return null;
            }
            set
            {
                // When an edit is pending, only the edit copy takes the value, so CancelEdit
                // still restores the current record.
                if (this.tempRecord != null)
                    this.tempRecord = value;
                else
                    this.newRecord = value;
            }
        }

        object IDataItem.Record { get { return this.Record; } }

        object IDataItem.OriginalRecord { get { return this.OriginalRecord; } }


        /// <summary>
        /// Throws for added items, which have no original.
        /// </summary>
        public T OriginalRecord
        {
            get
            {
                if (oldRecord == null)
                    throw new InvalidOperationException("NoOriginalData");
                return oldRecord;
            }

        }

        public T CurrentRecord
        {
            get
            {
                if (newRecord == null)
                    throw new InvalidOperationException("NoCurrentData");
                return newRecord;
            }

        }

        /// <summary>
        /// Example: after construction and attach, old is null and new is set, giving Added. After
        /// AcceptChanges both point to one record, giving Unchanged. After BeginEdit, an edit and
        /// EndEdit they differ, giving Modified. After Delete the current record is null, giving
        /// Deleted.
        /// </summary>
        public DataItemState ItemState
        {
            get
            {
                if (this.ownerList == null)
                    return DataItemState.Detached;
                else if (oldRecord == newRecord)
                {
                    if (oldRecord == null)
                        return DataItemState.Detached;
                    return DataItemState.Unchanged;
                }
                else if (oldRecord == null)
                    return DataItemState.Added;
                else if (newRecord == null)
                    return DataItemState.Deleted;
                else
                    return DataItemState.Modified;
            }

        }

        /// <summary>
        /// True for Added, Modified and Unchanged items, that is, the ones that remain after
        /// committing.
        /// </summary>
        public bool ItemExists
        {
            get
            {
                var itemState = this.ItemState;
                return itemState == DataItemState.Added || itemState == DataItemState.Modified || itemState == DataItemState.Unchanged;
            }
        }

        /// <summary>
        /// Unlike Modified, this ignores attachment, so a detached item with distinct records still
        /// reports a change.
        /// </summary>
        public bool HasChange { get { return this.oldRecord != this.newRecord; } }
    }
}
