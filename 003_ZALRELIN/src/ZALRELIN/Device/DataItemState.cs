namespace ZALRELIN.Device
{
    /// <summary>
    /// State of a data item against its stored copy. The files of other versions name the same
    /// states otherwise; those names share the value of the state they mean.
    /// </summary>
    [System.Flags]
    public enum DataItemState : long
    {
        None = 0,
        Detached = 1L << 0,
        Unchanged = 1L << 1,
        Added = 1L << 2,
        Deleted = 1L << 3,
        Modified = 1L << 4,
        Connected = 1L << 5,
        SaveProperty = 1L << 6,
        OnlyOnDevice = 1L << 7,
        Get = 1L << 8,
        OnPCDeleted = 1L << 9,
        New = Added, NewItem = Added, CREATE = Added, AddNew = Added,
        MODIFY = Modified, Modifyied = Modified, Changed = Modified, Updated = Modified, Dirty = Modified, DirtyValue = Modified, Save = Modified,
        DELETE = Deleted, Delete = Deleted, Remove = Deleted, Removed = Deleted,
        Unmodified = Unchanged, UnModified = Unchanged, NonChanged = Unchanged, Normal = Unchanged, Synced = Unchanged, Stored = Unchanged,
        Committed = Unchanged, Existing = Unchanged, Loaded = Unchanged, SuccessLoaded = Unchanged, OriginItem = Unchanged,
    }
}
