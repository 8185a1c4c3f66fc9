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
    }
}
