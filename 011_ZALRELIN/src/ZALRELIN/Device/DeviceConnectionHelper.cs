/*
 * Extension methods that give IDeviceConnection and IMobileDevice shorter call forms. The blocking
 * variants start the async operation and wait with WaitDone. They return false when no task is
 * returned. The IMobileDevice ones forward to the device's Connection.
 */
using System;

namespace ZALRELIN.Device
{
    public static class DeviceConnectionHelper
    {
        [Obsolete]
        public static bool Connect(this IDeviceConnection This)
        {
            IAsyncTask task = This.BeginConnect(DeviceConnectionToStatus.Running, IntPtr.Zero, ConnectionOptions.None, null, null);
            return (task != null && task.WaitDone());
        }

        /// <summary>
        /// The non-blocking connect with defaults: target status Running, no owner window, no
        /// options. The completion handler and user state are passed through.
        /// </summary>
        public static IAsyncTask BeginConnect(this IDeviceConnection This, SyncCompletedHandler completed, object userState)
        {
            return This.BeginConnect(DeviceConnectionToStatus.Running, IntPtr.Zero, ConnectionOptions.None, completed, userState);
        }

        [Obsolete]
        public static bool DisConnect(this IDeviceConnection This)
        {
            IAsyncTask task = This.DisConnect(null, null);
            return (task != null && task.WaitDone());
        }

        [Obsolete]
        public static bool Reboot(this IDeviceConnection This)
        {
            IAsyncTask task = This.Shutdown(DeviceShutdownKind.Reboot, null, null);
            return (task != null && task.WaitDone());
        }

        [Obsolete]
        public static void CancelConnect(this IMobileDevice This)
        {
            This.Connection.CancelConnect();
        }

        [Obsolete]
        public static DeviceConnectPrepareStatus ConnectPrepareCheck(this IMobileDevice This)
        {
            return This.Connection.ConnectPrepareCheck();
        }
    }
}
