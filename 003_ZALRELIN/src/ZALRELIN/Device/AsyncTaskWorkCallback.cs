namespace ZALRELIN.Device
{
    /// <summary>
    /// 异步任务工作回调。
    /// </summary>
    /// <param name="sender">异步任务对象</param>
    /// <param name="userState">用户状态对象。参见<see cref="IAsyncTask.AsyncState"/></param>
    /// <returns>
    /// 任务工作结果。
    /// true: 工作正确完成。这决定回调完成后异步任务最终的状态。
    /// false: 工作未正常完成。它收到了取消,或者需要重启工作。
    /// </returns>
    public delegate bool AsyncTaskWorkCallback(AsyncTask sender, object userState);
}
