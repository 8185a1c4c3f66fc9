using System;
using System.ComponentModel.Design;

namespace ZALRELIN.Device
{
    public interface IDeviceConnection : IServiceContainer
    {
        IDeviceBaseInfo DeviceInfo { get; }
        IAsyncTask BeginConnect(DeviceConnectionToStatus toStatus, IntPtr wndOwner, ConnectionOptions options, SyncCompletedHandler completed, object userState);
        IAsyncTask DisConnect(SyncCompletedHandler completed, object userState);
        IAsyncTask Shutdown(DeviceShutdownKind kind, SyncCompletedHandler completed, object userState);
        DeviceConnectionMode Mode { get; }
        DeviceConnectionStatus Status { get; }
        bool IsLosted { get; }
        DateTime LostTime { get; }
        bool CheckIsPreventingEvents(PreventingEvents preventingEvents);
        event EventHandler Losted;
        event EventHandler Connected;
        event EventHandler PreventingEventsChanged;
        event EventHandler TcpListenChanged;
        bool IsPreventingEvents { get; }
        void CancelConnect();
        DeviceConnectPrepareStatus ConnectPrepareCheck();
        IAsyncTask Eject(EjectDeviceOptions options, SyncCompletedHandler completed, object userState);
    }
}
