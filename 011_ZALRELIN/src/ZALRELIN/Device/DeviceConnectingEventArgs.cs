using System;

namespace ZALRELIN.Device
{
    /// <summary>
    /// Raised when a connect begins and when it ends: the connection's status at that moment.
    /// </summary>
    public class DeviceConnectingEventArgs : EventArgs
    {
        private DeviceConnectionStatus status;

        public DeviceConnectingEventArgs(IAsyncTaskExecution task, DeviceConnectionStatus status, bool isCancelled)
        {
            this.status = status;
        }

        public DeviceConnectionStatus Status
        {
            get { return status; }
        }
    }

    public delegate void DeviceConnectingEventHandler(object sender, DeviceConnectingEventArgs e);
}
