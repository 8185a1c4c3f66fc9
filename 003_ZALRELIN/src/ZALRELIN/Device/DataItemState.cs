namespace ZALRELIN.Device
{
    /// <summary>
    /// State of a data item against its stored copy.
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
        Synced = 1L << 6,
        Modifyied = 1L << 7,
        Unmodified = 1L << 8,
        Normal = 1L << 9,
        Loaded = 1L << 10,
        SuccessLoaded = 1L << 11,
        New = 1L << 12,
        NewItem = 1L << 13,
        OriginItem = 1L << 14,
        DELETE = 1L << 15,
        MODIFY = 1L << 16,
        CREATE = 1L << 17,
        DirtyValue = 1L << 18,
        Stored = 1L << 19,
        Removed = 1L << 20,
        OnPCDeleted = 1L << 21,
        NonChanged = 1L << 22,
        Changed = 1L << 23,
        Committed = 1L << 24,
        Existing = 1L << 25,
        Save = 1L << 26,
        SaveProperty = 1L << 27,
        Remove = 1L << 28,
        UnModified = 1L << 29,
        Get = 1L << 30,
        Delete = 1L << 31,
        OnlyOnDevice = 1L << 32,
        AddNew = 1L << 33,
        Dirty = 1L << 34,
        Updated = 1L << 35,
    }
}
