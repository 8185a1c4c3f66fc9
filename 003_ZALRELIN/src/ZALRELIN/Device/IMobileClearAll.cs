namespace ZALRELIN.Device
{
    /// <summary>
    /// 清空操作接口。
    /// </summary>
    public interface IMobileClearAll
    {
        /// <summary>
        /// 清除所有数据。
        /// </summary>
        /// <param name="callback">任务完成回调。</param>
        /// <param name="userState">客户状态对象。</param>
        /// <returns>异步操作对象。</returns>
        IAsyncTask ClearAll(SyncCompletedHandler callback = null, object userState = null);
    }
}
