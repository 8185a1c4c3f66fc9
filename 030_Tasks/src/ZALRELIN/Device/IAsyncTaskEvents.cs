namespace ZALRELIN.Device {
    using System;

    /// <summary>
    /// The .NET events of a background task. TaskEventSink raises each one again when the COM
    /// callback of the same name in IAsyncTaskHandlers comes in.
    /// </summary>
    public interface IAsyncTaskEvents {
        event IProgressChangedEventHandler AsyncProgressChanged;
        event IAsyncTaskCompletedEventHandler AsyncCompleted;
        event EventHandler Canceling;
        event EventHandler StateChanged;
        event IAsyncTaskStepEventHandler StepChanged;
    }
}
