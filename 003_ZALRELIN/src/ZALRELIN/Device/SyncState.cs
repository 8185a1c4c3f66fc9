namespace ZALRELIN.Device
{
    public enum SyncState
    {
        /// <summary>
        /// 创建一个新实例
        /// </summary>
        None,
        /// <summary>
        /// 加载中。
        /// </summary>
        Loading,
        /// <summary>
        /// 已加载。能够 CommitChanges
        /// </summary>
        Loaded,

        /// <summary>
        /// 正在保存。
        /// </summary>
        Saving,
        
        /// <summary>
        /// 出错。
        /// </summary>
        Error
    }
}
