using System;

namespace ZALRELIN.Device
{
    /// <summary>
    /// Raised as a connect comes to its last step: handlers do the device's own part of the
    /// connect on the connect task and set Status to what the connection ends in.
    /// </summary>
    public class DeviceConnectionEventArgs : EventArgs
    {
        private IAsyncTaskExecution task;

        public DeviceConnectionEventArgs(IAsyncTaskExecution task, DeviceConnectionStatus status, DeviceConnectionToStatus toStatus)
        {
            this.task = task;
            this.Status = status;
        }

        public IAsyncTaskExecution Task
        {
            get { return task; }
        }

        public DeviceConnectionStatus Status { get; set; }
    }

    public delegate void DeviceConnectionEventHandler(object sender, DeviceConnectionEventArgs e);
}
