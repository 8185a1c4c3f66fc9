namespace ZALRELIN.Device
{
    /// <summary>
    /// 定义表示异步加载和保存操作统一接口。
    /// </summary>
    public interface IMobileSync : IMobileReadSync, IMobileWriteSync
	{
        /// <summary>
		/// 数据支持的同步方式。
		/// </summary>
		MobileSyncMethods SupportSyncMethods { get; }
	}
}
