namespace ZALRELIN.Device
{
    /// <summary>
 	/// 表示单个数据对象异步保存操作接口。
 	/// </summary>
    public interface IMobileItemSync
    {
        /// <summary>
        /// 保存。
        /// </summary>
        /// <param name="callback">任务完成回调。</param>
        /// <param name="userState">客户状态对象。</param>
        /// <returns>异步操作对象。</returns>
        IAsyncTask Save(SyncItemCompletedHandler callback = null, object userState = null);
    }
}
