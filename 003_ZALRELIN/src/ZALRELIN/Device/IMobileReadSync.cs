namespace ZALRELIN.Device
{
    /// <summary>
 	/// 表示异步加载操作接口。
 	/// </summary>
    public interface IMobileReadSync
    {
        /// <summary>
 		/// 当前数据的手机同步状态。
 		/// </summary>
        SyncState SyncState {get;}

        /// <summary>
        /// Version number for change tracking; it is separate from SyncState.
        /// </summary>
        int SyncVersion { get; }

        /// <summary>
        /// 数据支持的同步方式。
        /// </summary>
        MobileSyncSupports SyncSupports { get; }

        /// <summary>
        /// 加载。
        /// </summary>
        /// <param name="completed">任务完成回调。</param>
        /// <param name="userState">客户状态对象。</param>
        /// <returns>异步操作对象。</returns>
        IAsyncTask Load(SyncCompletedHandler completed = null, object userState = null);
    }
}
