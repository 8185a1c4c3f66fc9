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

    /// <summary>
    /// The work of a task made by AsyncTask.NewTask, with the arguments given there.
    /// </summary>
    public delegate bool AsyncTaskFunction(AsyncTask task);

    public delegate bool AsyncTaskFunction<T1>(AsyncTask task, T1 arg1);

    public delegate bool AsyncTaskFunction<T1, T2>(AsyncTask task, T1 arg1, T2 arg2);

    public delegate bool AsyncTaskFunction<T1, T2, T3>(AsyncTask task, T1 arg1, T2 arg2, T3 arg3);
}
