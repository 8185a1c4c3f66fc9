using System;

namespace ZALRELIN.Device
{
    public interface IMobileDevice
    {
        IFileManager FileManager { get; }
        event DeviceShutdowningEventHandler Shutdowning;
        IDeviceConnection Connection { get; }
        IDeviceInfo DeviceInfo { get; }
        IContactManager ContactManager { get; }
        DeviceCapacitabilities Capacitabilities { get; }
        ISmsManager SmsManager { get; }
        bool IsOnline { get; }
        event EventHandler Connected;
        event EventHandler DisConnected;
        event EventHandler BeginConnected;
        event EventHandler EndConnected;
        bool IsStorageExists { get; }
        DeviceConnectionStatus Status { get; }
        DeviceConnectionMode ConnectionMode { get; }
        IAsyncTask BeginConnect(AsyncCallback callback, object state);
        IStorageSpaceInfos StorageInfos { get; }
        IAsyncTask WaitReady(WaitReadyState expectState, SyncCompletedHandler callback, object state);
        bool Connect();
        string Address { get; }
        bool DisConnect();
        bool EnterRestoreMode();
        bool LeaveRestoreMode();
        bool IsBlockingEvents { get; set; }
        bool Reboot();
        IAppManager AppManager { get; }
        ICallManager CallManager { get; }
        IDaemonManager DaemonManager { get; }
        IPhotoManager PhotoManager { get; }
        IMusicManager MusicManager { get; }
        IVideoManager VideoManager { get; }
        IWipeManager WipeManager { get; }
    }
}
