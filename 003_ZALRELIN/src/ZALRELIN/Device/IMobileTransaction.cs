namespace ZALRELIN.Device
{
    /// <summary>
    /// 表示异步事务操作接口。
    /// </summary>
    public interface IMobileTransaction
    {
        /// <summary>
        /// 开始事务。
        /// </summary>
        /// <returns>成功返回 true; 否则返回 false。</returns>
        bool BeginTransaction();

        /// <summary>
        /// 回滚事务（忽略之前的所有修改）。
        /// </summary>
        void Rollback();

        /// <summary>
        /// 将所有修改提交到手机。
        /// </summary>
        /// <param name="callback">任务完成回调。</param>
        /// <param name="userState">客户状态对象。</param>
        /// <returns>异步操作对象。</returns>
        IAsyncTask Commit(SyncCompletedHandler callback = null, object userState = null);

    }

}
