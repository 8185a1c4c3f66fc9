/*
 * A connection that stands for opening a backup file rather than reaching a device. Connecting
 * runs the device's info load task under the caller's task and marks the connection Ready only
 * when that succeeds. The prepare check and the readiness wait both come down to the path being
 * non-empty and naming an existing file.
 */
using System;
using System.IO;
using ZALRELIN.Device.Connection;

namespace ZALRELIN.Device.BlackBerry
{
    class BackupConnection : VirtualDeviceConnection
    {

        BlackBerryDevice device;
        string path;
        public BackupConnection(BlackBerryDevice device, string path)
            : base(new BackupBaseInfo(path), DeviceConnectionMode.Backup)
        {
            this.device = device;
            this.path = path;
        }

        protected override bool DoConnect(IAsyncTaskExecution parentTask, DeviceConnectionToStatus toStatus, IntPtr wndOwner, ConnectionOptions options)
        {
            // DeviceInfo reads from this same file; if the load fails, the status is left as it
            // was and false goes back to the caller.
            bool bRes = parentTask.ExecuteTask(device.DeviceInfo.GetLoadTask(null, null));
            if (bRes)
            {
                this.Status = DeviceConnectionStatus.Ready;
            }
            return bRes;
        }
        public override DeviceConnectPrepareStatus ConnectPrepareCheck()
        {
            return this.IsValidatedPath ? DeviceConnectPrepareStatus.AllArgumentOK : DeviceConnectPrepareStatus.None;
        }
        protected override bool DoWaitReady(IAsyncTaskExecution task, WaitReadyState expectState, ConnectionOptions options)
        {
            // Nothing is awaited: the answer is whether the file exists at the moment of the call,
            // whatever expectState asks for.
            return IsValidatedPath;
        }

        public string Path
        {
            get
            {
                return path;
            }
        }
        internal bool IsValidatedPath
        {
            get { return !string.IsNullOrEmpty(path) && File.Exists(path); }
        }
    }
}
