namespace ZALRELIN.Device {
    using System;
    using Tasks;

    /// <summary>
    /// Callbacks a task sends to the sinks advised on its connection point; the GUID of this
    /// interface finds that connection point.
    /// </summary>
    public interface IAsyncTaskHandlers {
        void AsyncProgressChanged(object sender, IProgressInfo args);
        void AsyncCompleted(object sender, ITaskResult args);
        void StateChanged(object sender, EventArgs args);
        void Canceling(object sender, EventArgs args);
        void StepChanged(object sender, ITaskStepResult args);
    }
}
