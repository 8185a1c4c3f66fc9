namespace ZALRELIN.Device
{
    /// <summary>
    /// 指定支持操作的方式。
    /// </summary>
    public enum SyncItemAction
    {
        /// <summary>
        /// None is 0; the other values follow from 1.
        /// </summary>
        None = 0,
        Add,
        Delete,
        Change,
        // Names other versions' files give the members above.
        New = Add, Added = Add,
        Update = Change, Modified = Change, Changed = Change, Save = Change,
        Remove = Delete, Deleted = Delete,
        Default = None, Unknown = None,
    }
}
