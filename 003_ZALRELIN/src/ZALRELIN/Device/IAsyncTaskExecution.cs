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

        bool WaitTaskDone(IAsyncTask task, int millisecondsTimeout, double weight);

        bool ExecuteTask(IAsyncTask task, double weight);

        bool ExecuteTask(IAsyncTask task, string name, object value, double weight);

        bool ExecuteTask(IAsyncTask task, string name, object value, string valueName, double weight);

        bool OnStepChanging(string name, object value);

        void OnStepChanged(double weight);
    }
}
