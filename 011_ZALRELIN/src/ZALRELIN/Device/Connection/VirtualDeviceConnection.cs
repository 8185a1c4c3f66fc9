using System;

namespace ZALRELIN.Device.Connection
{
    /// <summary>
    /// The base of connections that stand for a device without a device behind them (a backup
    /// archive, a music library): the whole connect is one synchronous DoConnect, run on the
    /// connect task.
    /// </summary>
    public abstract class VirtualDeviceConnection : DeviceConnection
    {
        protected VirtualDeviceConnection(DeviceBaseInfo baseInfo, DeviceConnectionMode mode)
            : base(baseInfo, mode)
        {
        }

        protected abstract bool DoConnect(IAsyncTaskExecution parentTask, DeviceConnectionToStatus toStatus, IntPtr wndOwner, ConnectionOptions options);

        public override AsyncTask GetBeginConnectTask(DeviceConnectionToStatus toStatus, IntPtr wndOwner, ConnectionOptions options, SyncCompletedHandler completed, object userState)
        {
            return new AsyncTask((task, state) => DoConnect(task, toStatus, wndOwner, options), null, completed, userState);
        }
    }
}
