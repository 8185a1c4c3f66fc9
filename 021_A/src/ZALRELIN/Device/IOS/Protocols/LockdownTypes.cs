using System;

namespace ZALRELIN.Device.IOS.Protocols
{
    /// <summary>
    /// Outcome of a lockdown request: Success, a transport failure of this client (Undefined,
    /// MuxConnect, NotConnected, Read, Write, TimeOut, InvalidResponse, SslFailed), or the error
    /// the device answered with, named as the device names it.
    /// </summary>
    public enum LockdownErrorCode
    {
        Success = 0,
        Undefined,
        MuxConnect,
        NotConnected,
        Read,
        Write,
        TimeOut,
        InvalidResponse,
        SslFailed,
        UnknownError,
        PasswordProtected,
        InvalidHostID,
        InvalidPairRecord,
        MissingHostID,
        MissingPairRecord,
        InvalidService,
        MissingValue,
        SessionInactive,
        InvalidSessionID,
        ServiceProhibited,
        ServiceLimit,
        EscrowLocked,
        EscrowFailure,
        PairingDialogResponsePending,
        UserDeniedPairing,
        PairingProhibited,
    }

    /// <summary>
    /// Resources of one device that callers take turns on (see AMDevice.GetResLock).
    /// </summary>
    public enum AMDeviceResKey
    {
        Camera,
        Photo,
    }

    /// <summary>
    /// Which multiplexing service answers: none found yet, Apple's, or the program's own.
    /// </summary>
    public enum AppleMobileServiceType
    {
        Unknown,
        None,
        Apple,
        MobileGo,
    }

    /// <summary>
    /// Names of device services started through lockdown.
    /// </summary>
    public static class AppleMobileServices
    {
        public const string DiagnosticsRelay = "com.apple.mobile.diagnostics_relay";
    }

    public static class BackupService
    {
        public static readonly string ServiceName = "com.apple.mobilebackup2";
    }

    public class DeviceArriveEventArgs : EventArgs
    {
        public DeviceArriveEventArgs(bool isArrived)
        {
            IsArrived = isArrived;
        }

        public bool IsArrived { get; private set; }
    }

    public delegate void DeviceArriveEventHandler(object sender, DeviceArriveEventArgs e);

    /// <summary>
    /// A device the multiplexing daemon reports as attached: its daemon id and UDID. Paired and
    /// UnPaired tell of the daemon's pairing notices; Disposed of its removal.
    /// </summary>
    public class AMDeviceId : IDisposable
    {
        public AMDeviceId(int id, ushort productId, string udid, int locationId)
        {
            Id = id;
            UDID = udid;
        }

        public int Id { get; private set; }
        public string UDID { get; private set; }

        public event EventHandler Paired;
        public event EventHandler UnPaired;

        internal void OnPaired()
        {
            EventHandler eh = Paired;
            if (eh != null)
                eh(this, EventArgs.Empty);
        }

        internal void OnUnPaired()
        {
            EventHandler eh = UnPaired;
            if (eh != null)
                eh(this, EventArgs.Empty);
        }

        public void Dispose()
        {
            Paired = null;
            UnPaired = null;
        }
    }
}
