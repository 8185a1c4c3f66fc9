using System;

namespace ZALRELIN.Device
{
    /// <summary>
    /// Raised when a connect begins and when it ends: the connect task, the connection's status
    /// at that moment and whether the connect was cancelled.
    /// </summary>
    public class DeviceConnectingEventArgs : EventArgs
    {
        private IAsyncTaskExecution task;
        private DeviceConnectionStatus status;
        private bool isCancelled;

        public DeviceConnectingEventArgs(IAsyncTaskExecution task, DeviceConnectionStatus status, bool isCancelled)
        {
            this.task = task;
            this.status = status;
            this.isCancelled = isCancelled;
        }

        public IAsyncTaskExecution Task
        {
            get { return task; }
        }

        public DeviceConnectionStatus Status
        {
            get { return status; }
        }

        public bool IsCancelled
        {
            get { return isCancelled; }
        }
    }

    public delegate void DeviceConnectingEventHandler(object sender, DeviceConnectingEventArgs e);
}
