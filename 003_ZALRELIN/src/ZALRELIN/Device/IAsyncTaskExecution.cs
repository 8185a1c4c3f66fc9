namespace ZALRELIN.Device
{
    public interface IAsyncTaskExecution
    {
        bool IsCancelled { get; }

        bool CanContinue { get; }

        void Sleep(int millisecondsTimeout);

        bool ExecuteTask(IAsyncTask task);

        bool ExecuteTask(AsyncTask task);

        bool WaitTaskDone(IAsyncTask task, int millisecondsTimeout);
    }
}
