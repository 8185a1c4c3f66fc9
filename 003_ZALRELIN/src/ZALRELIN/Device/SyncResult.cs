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
        // Names other versions' files give the members above.
        OK = Success, Ok = Success, Succeeded = Success, Successed = Success, Succeed = Success,
        Successful = Success, Completed = Success,
        Error = Failed, Fail = Failed, Failure = Failed, FailError = Failed, SyncError = Failed,
        Cancel = Cancelled, Canceled = Cancelled, UserCanceled = Cancelled, UserAbort = Cancelled,
        TimeOut = Timeout,
        Running = Unknown,
    }
}
