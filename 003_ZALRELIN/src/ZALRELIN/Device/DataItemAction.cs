namespace ZALRELIN.Device
{
    /// <summary>
    /// What happened to a data item in a change event.
    /// </summary>
    public enum DataItemAction
    {
        Delete = 1,
        Change = 2,
        Rollback = 3,
        Commit = 4,
        Add = 5,
        AddItem = 6,
        RemoveItem = 7,
        ChangeItem = 8,
        Remove = 9,
        Update = 10,
        Replace = 11,
        PropertyChanged = 12,
        Insert = 13,
        Clear = 14,
        AssignProperties = 15,
        SetAttribute = 16,
        AssignId = 17,
        Modify = 18,
        AcceptChanges = 19,
        RejectChanges = 20,
        ItemAdded = 21,
        ItemRemoved = 22,
        ItemChanged = 23,
        Added = Add,
        Removed = 25,
        ValueChanged = 26,
        Property = 27,
        Item_Changed = 28,
        SetAllValue = 29,
        ItemNoRecordChanged = 30,
        ItemNoRecordAdded = 31,
        Modified = 32,
        Reset = 33,
        ModifyState = 34,
        AddedToDevice = Commit,
        AddedToList = Add,
        ItemStateChange = 37,
    }
}
