namespace ZALRELIN.Device
{
    /// <summary>
    /// 表示多项异步操作。
    /// </summary>
    public interface IMultiAsyncTask
    {
        /// <summary>
        /// 任务列表。
        /// </summary>
        IAsyncTask[] Tasks { get; }
    }
}
