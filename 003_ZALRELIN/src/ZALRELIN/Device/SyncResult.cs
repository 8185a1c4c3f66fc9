namespace ZALRELIN.Device
{
    /// <summary>
    /// 表示一个异步同步的结果指示符。
    /// </summary>
    public enum SyncResult
    {
        /// <summary>
        /// 未知。
        /// 主要用于异步操作尚未结束时或手机被拔出等。
        /// </summary>
        Unknown,

        /// <summary>
        /// 成功。
        /// </summary>
        Success,

        /// <summary>
        /// 失败。
        /// </summary>
        Failed,

        /// <summary>
        /// 超时。
        /// </summary>
        Timeout,

        /// <summary>
        /// 取消。
        /// </summary>
        Cancelled,
    }
}
