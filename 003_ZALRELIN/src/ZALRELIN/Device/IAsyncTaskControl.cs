namespace ZALRELIN.Device
{
    /// <summary>
    /// A task that is made first and started by whoever gets it.
    /// </summary>
    public interface IAsyncTaskControl : IAsyncTask
    {
        bool Start();
        /// <summary>
        /// Waits for the task and gives its result (null when it did not succeed).
        /// </summary>
        object WaitResultValue();
    }
}
