namespace ZALRELIN.Device
{
    /// <summary>
    /// Runs the tasks handed to it in the order they come.
    /// </summary>
    public interface IAsyncTaskScheduler
    {
        void Add(AsyncTask task);

        void Start(AsyncTask task);

        void Clear();
    }
}
