/*
 * A virtual connection to a backup device: connecting runs the device-info load task, while
 * readiness and disconnecting do no device work.
 */
using System;
using ZALRELIN.Device.Connection;

namespace ZALRELIN.Device.WinPhone
{
    class BackupConnection : VirtualDeviceConnection
    {
        WinPhoneBackupDevice device;

        public BackupConnection(WinPhoneBackupDevice device, string path)
            : base(new BackupBaseInfo(path), DeviceConnectionMode.All)
        {
            this.device = device;
        }

        protected override bool DoConnect(IAsyncTaskExecution parentTask, DeviceConnectionToStatus toStatus, IntPtr wndOwner, ConnectionOptions options)
        {
            // The load task runs under parentTask; when ExecuteTask returns true the status
            // becomes Connected, and that same value goes back to the caller.
            bool hasError = parentTask.ExecuteTask(device.DeviceInfo.GetLoadTask(null, null));
            if (hasError)
                Status = DeviceConnectionStatus.Connected;
            return hasError;
        }

        public override DeviceConnectPrepareStatus ConnectPrepareCheck()
        {
            // All four prepare flags are reported whatever the state, so the preparation check
            // always passes.
            return DeviceConnectPrepareStatus.DeviceRecognized
                | DeviceConnectPrepareStatus.HasMdmDaemon
                | DeviceConnectPrepareStatus.HasServicesService
                | DeviceConnectPrepareStatus.HasServicesSession;
        }

        protected override bool DoWaitReady(IAsyncTaskExecution task, WaitReadyState expectState, ConnectionOptions options)
        {
            // Waiting for readiness succeeds at once.
            return true;
        }

        protected override bool DoDisConnect(IAsyncTaskExecution task, object userState)
        {
            return false;
        }
    }
}
