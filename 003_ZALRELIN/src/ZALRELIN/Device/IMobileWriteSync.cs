namespace ZALRELIN.Device
{
    /// <summary>
    /// Asynchronous save; the callback runs when the task completes.
    /// </summary>
    public interface IMobileWriteSync
    {
        /// <summary>
        /// 保存。
        /// </summary>
        /// <param name="completed">任务完成回调。</param>
        /// <param name="userState">客户状态对象。</param>
        /// <returns>异步操作对象。</returns>
        IAsyncTask Save(SyncCompletedHandler completed = null, object userState = null);

    }
}
