namespace ZALRELIN.Device
{
    using System;

    /// <summary>
    /// All is Batch | Smart (3) and does not include Transaction.
    /// </summary>
    [Flags]
    public enum MobileSyncMethods
    {
        /// <summary>
        /// No sync method supported.
        /// </summary>
        None = 0x00,

        All = Batch | Smart,

        /// <summary>
        /// 批量操作，即每次操作都提交并返回(iPhone)。
        /// </summary>
        Batch = 0x01,

        /// <summary>
        /// 智能模式操作。此模式下将整个批量数据复制到缓存。
        /// </summary>
        Smart = 0x02,

        /// <summary>
        /// 事务操作。
        /// </summary>
        Transaction = 0x04,
    }
    
}
