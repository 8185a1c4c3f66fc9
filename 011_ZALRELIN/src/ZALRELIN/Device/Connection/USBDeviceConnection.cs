using System;
using ZALRELIN.Device.Interop;

namespace ZALRELIN.Device.Connection
{
    /// <summary>
    /// The base of connections to a device on USB. A connect waits for the device to be ready and
    /// runs the connection's connect steps, raising BeginConnected and EndConnected (and Connected
    /// when it ends online) around them. The fix-offline task restarts a device node that has gone
    /// offline and waits for it to come back.
    /// </summary>
    public abstract class USBDeviceConnection : DeviceConnection, IUSBDeviceConnection
    {
        /// <summary>The events held back while a device node is restarted.</summary>
        private const PreventingEvents NodeRestartEvents = PreventingEvents.DeviceArrived | PreventingEvents.DeviceRemoved
            | PreventingEvents.DeviceDetached | PreventingEvents.DeviceReconnecting | PreventingEvents.DeviceReset
            | PreventingEvents.DeviceDFUModeChanged;

        protected USBDeviceConnection(USBDeviceBaseInfo baseInfo)
            : base(baseInfo, DeviceConnectionMode.USB)
        {
        }

        public new USBDeviceBaseInfo DeviceInfo
        {
            get { return (USBDeviceBaseInfo)base.DeviceInfo; }
        }

        IUSBDeviceBaseInfo IUSBDeviceConnection.DeviceInfo
        {
            get { return DeviceInfo; }
        }

        public override AsyncTask GetBeginConnectTask(DeviceConnectionToStatus toStatus, IntPtr wndOwner, ConnectionOptions options, SyncCompletedHandler completed, object userState)
        {
            return new USBConnectTask(this, toStatus, wndOwner, options, completed, userState);
        }

        /// <summary>
        /// Called once the device's drivers are in place, before the connect goes on; a connection
        /// that needs its own services started does it here.
        /// </summary>
        public virtual bool DriverInitialize(IAsyncTaskExecution parentTask, bool installSuccess)
        {
            if (parentTask != null && !IsOnline)
            {
                parentTask.OnStepChanging(string.Empty, TaskStep.Driver);
            }
            return true;
        }

        /// <summary>
        /// Waits for a driver install started for this device to end; nothing in the program starts
        /// one (the driver install chain is left out), so there is none to wait for: true.
        /// </summary>
        public bool WaitDriverInstallDone(IAsyncTaskExecution task, int millisecondsTimeout)
        {
            return true;
        }

        public AsyncTask GetFixOfflineTask(bool blockEvents)
        {
            return AsyncTask.NewTask(string.Empty, DoFixOffline, blockEvents, null, null);
        }

        /// <summary>
        /// Enables the device node again and, once it is back, waits up to three seconds for the
        /// system to finish installing it before reading the node and the device info anew. With
        /// blockEvents the device events raised meanwhile are held back.
        /// </summary>
        protected virtual bool DoFixOffline(IAsyncTaskExecution task, bool blockEvents)
        {
            if (blockEvents)
            {
                BeginPreventEvents(NodeRestartEvents);
            }
            try
            {
                bool ready = task.WaitTaskDone(DeviceInfo.DeviceNode.ChangeState(DeviceNodeStateChange.Enable), 30000);
                if (ready)
                {
                    task.Sleep(1000);
                    WaitNoPendingInstall(task, 3000);
                    DeviceInfo.DeviceNode.Refresh(true);
                    DeviceInfo.Refresh();
                }
                return ready;
            }
            finally
            {
                if (blockEvents)
                {
                    EndPreventEvents(true);
                }
            }
        }

        /// <summary>
        /// Polls, until the timeout, whether the system still has an install pending for the
        /// device; true when it has none left.
        /// </summary>
        public bool WaitNoPendingInstall(IAsyncTaskExecution task, int millisecondsTimeout)
        {
            bool done = false;
            int start = Environment.TickCount;
            while (Environment.TickCount - start < millisecondsTimeout && (task == null || !task.IsCancelled))
            {
                DeviceHelper.WaitResult result = DeviceHelper.WaitNoPendingInstallEvents(DeviceInfo.Id, 20);
                done = result == DeviceHelper.WaitResult.Object0;
                if (result != DeviceHelper.WaitResult.Timeout)
                {
                    break;
                }
            }
            return done;
        }

        protected override bool DoEject(IAsyncTaskExecution task, EjectDeviceOptions options)
        {
            return DoDisConnect(task, null) && DeviceInfo.DeviceNode.Eject(options) && base.DoEject(task, options);
        }

        /// <summary>
        /// The connect of a USB device: nothing to do when the connection already is where it is
        /// asked to go; otherwise the connection's connect steps run between BeginConnected and
        /// EndConnected, and a connect that did not get past Connecting ends as NoDriver.
        /// </summary>
        private class USBConnectTask : AsyncTask
        {
            private readonly USBDeviceConnection connection;
            private readonly DeviceConnectionToStatus toStatus;
            private readonly IntPtr wndOwner;
            private readonly ConnectionOptions options;

            public USBConnectTask(USBDeviceConnection connection, DeviceConnectionToStatus toStatus, IntPtr wndOwner, ConnectionOptions options,
                SyncCompletedHandler completed, object userState)
                : base(completed, userState)
            {
                this.connection = connection;
                this.toStatus = toStatus;
                this.wndOwner = wndOwner;
                this.options = options;
            }

            protected override bool OnWork(object workUserState)
            {
                switch (toStatus)
                {
                    case DeviceConnectionToStatus.Connected:
                    case DeviceConnectionToStatus.Ready:
                        if (connection.Status == DeviceConnectionStatus.Connected || connection.Status == DeviceConnectionStatus.Debuggee)
                            return true;
                        break;
                    case DeviceConnectionToStatus.Debuggee:
                        if (connection.Status == DeviceConnectionStatus.Debuggee)
                            return true;
                        break;
                }
                connection.Status = DeviceConnectionStatus.Connecting;
                connection.OnBeginConnected(this);
                try
                {
                    return ExecuteTask(connection.GetConnectTask(toStatus, wndOwner, options, null, null));
                }
                finally
                {
                    if (connection.Status == DeviceConnectionStatus.Connecting)
                        connection.Status = DeviceConnectionStatus.NoDriver;
                    DeviceConnectingEventArgs e = new DeviceConnectingEventArgs(this, connection.Status, IsCancelled);
                    if (connection.IsOnline)
                        connection.OnConnected(e);
                    connection.OnEndConnected(e);
                }
            }
        }
    }
}
