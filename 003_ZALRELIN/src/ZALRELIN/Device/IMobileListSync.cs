namespace ZALRELIN.Device
{
    /// <summary>
	/// 表示列表式数据批量异步保存操作接口。
	/// </summary>
    public interface IMobileListSync : IMobileSync
	{
        /// <summary>
        /// 保存。
        /// </summary>
        /// <param name="allCompleted">任务完成回调。</param>
        /// <param name="itemCompleted">单项完成回调。</param>
        /// <param name="userState">客户状态对象。</param>
        /// <returns>异步操作对象。</returns>
        IAsyncTask Save(SyncCompletedHandler allCompleted, SyncItemCompletedHandler itemCompleted, object userState);
	}
}
